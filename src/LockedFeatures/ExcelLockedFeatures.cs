/*
 * Registers the spreadsheet's premium-gated features with the inherited registry. Each entry ties
 * a feature id to a dialog title key, a message key, an image name and a list of related-feature
 * texts. Those lists are fetched from the injected IRelatedFeatures during registration, one call
 * per id, so an id the provider rejects makes registration itself throw. Several ids share one
 * title, message and image key set.
 */
using MSAppNS.LockedFeatures;
using System;

namespace Spreadsheet.LockedFeatures
{
    public class ExcelLockedFeatures : LockedFeaturesBase
    {
        /// <summary>
        /// Title and message keys plus an image name for each dialog group. Features in the same
        /// group pass the same three values, and a few registrations further down pass their keys
        /// as literals instead of through these constants.
        /// </summary>
        private const String DataValidationTitleKey = "DataValidationPremiumFeatureDialogTitle";
        private const String DataValidationMsgKey = "DataValidationPremiumFeatureDialogMessage";
        private const String DataValidationImageSource = "SheetsDataValidation";

        private const String GroupUngroupTitleKey = "GroupUngroupPremiumFeatureDialogTitle";
        private const string GroupUngroupMsgKey = "GroupUngroupPremiumFeatureDialogMessage";
        private const string GroupUngroupImageSource = "SheetsGroup";

        private const String SubtotalsTitleKey = "SubtotalsPremiumFeatureDialogTitle";
        private const String SubtotalsMsgKey = "SubtotalsPremiumFeatureDialogMessage";
        private const string SubtotalsImageSource = "SheetsSubtotals";

        private const String ConditionalFormattingTitleKey =
                                "ConditionalFormattingPremiumFeatureDialogTitle";
        private const String ConditionalFormattingMsgKey =
                                "ConditionalFormattingPremiumFeatureDialogMessage";
        private const String ConditionalFormattingImageSource = "SheetsConditionalFormatting";

        private const String FormatPainterTitleKey =
                                        "SheetsFormatPainterPremiumFeatureDialogTitle";
        private const String FormatPainterMsgKey =
                                        "SheetsFormatPainterPremiumFeatureDialogMessage";
        private const String FormatPainterImageSource = "SheetsFormatPainter";

        private const String FilteringTitleKey = "FiltersPremiumFeatureDialogTitle";
        private const String FilteringMsgKey = "FiltersPremiumFeatureDialogMessage";
        private const String FilteringImageSource = "SheetsFilters";

        private const String ProtectImageSource = "SheetsProtect";

        private const String PrintImageSource = "SheetsPrintWatermark";

        private const string InsertOnlinePictureImageSource = "SheetsOnlinePicture";

        private const string ChangeAuthorImageSource = "SheetsChangeAuthor";

        private const string DefineNamesTitleKey = "DefineNamePremiumFeatureDialogTitle";
        private const string DefineNamesMsgKey = "DefineNamePremiumFeatureDialogMessage";
        private const string DefineNamesImageSource = "SheetsNames";

        private const string InsertTableTitleKey = "InsertTablePremiumFeatureDialogTitle";
        private const string InsertTableMsgKey = "InsertTablePremiumFeatureDialogMessage";
        private const string InsertTableImageSource = "SheetsTable";

        private const string ConvertFromPdfTitleKey = "ConvertPdfToExcelDialogTitle";
        private const string ConvertFromPdfMsgKey = "ConvertPdfToExcelDialogMessage";
        private const string ConvertFromPdfImageSource = "SheetsExport";

        private const string ConvertFromAppleiWorkFileImageSource = "SheetsiWork";
        /// <summary>
        /// Source of every related list except the one for the iWork conversion entry. It is
        /// checked for null once, in the constructor, rather than at each lookup.
        /// </summary>
        private readonly IRelatedFeatures relatedFeatures;

        public ExcelLockedFeatures(IRelatedFeatures relatedFeatures)
        {
            // Throws ArgumentNullException on null, so RegisterFeatures can call the provider
            // without its own checks.
            this.relatedFeatures = relatedFeatures ??
                                    throw new ArgumentNullException("relatedFeatures");
        }

        /// <summary>
        /// Each AddFeature call uses the id twice: as the key being registered and as the
        /// GetRelatedFeatures lookup. The two strings must stay identical for the matching list to
        /// attach. RemoveWatermark, the last entry, is the one exception.
        /// </summary>
        protected override void RegisterFeatures()
        {
            // Data Validation and Validate Circle Data register under separate ids but with
            // identical title, message and image keys. Each still asks for its own related list,
            // and the shown switch maps both ids to the same set.
            AddFeature("Data Validation", DataValidationTitleKey, DataValidationMsgKey, 
                        DataValidationImageSource, relatedFeatures.GetRelatedFeatures("Data Validation"));
            AddFeature("Validate Circle Data", DataValidationTitleKey, DataValidationMsgKey,
                        DataValidationImageSource, relatedFeatures.GetRelatedFeatures("Validate Circle Data"));

            // Group and ungroup share one key set in the same way, and the switch gives them one
            // related list.
            AddFeature("Group Data", GroupUngroupTitleKey, GroupUngroupMsgKey, 
                        GroupUngroupImageSource, relatedFeatures.GetRelatedFeatures("Group Data"));
            AddFeature("Ungroup Data", GroupUngroupTitleKey, GroupUngroupMsgKey, 
                        GroupUngroupImageSource, relatedFeatures.GetRelatedFeatures("Ungroup Data"));

            AddFeature("Data Subtotal", SubtotalsTitleKey, SubtotalsMsgKey, 
                        SubtotalsImageSource, relatedFeatures.GetRelatedFeatures("Data Subtotal"));

            // The five conditional-formatting rule commands, from Highlight Cell Rules down to
            // Manage Rules, all reuse the conditional-formatting keys and image.
            AddFeature("Highlight Cell Rules", ConditionalFormattingTitleKey,
                        ConditionalFormattingMsgKey, ConditionalFormattingImageSource, 
                        relatedFeatures.GetRelatedFeatures("Highlight Cell Rules"));

            AddFeature("Top Bottom Average Rules", ConditionalFormattingTitleKey,
                        ConditionalFormattingMsgKey, ConditionalFormattingImageSource,
                        relatedFeatures.GetRelatedFeatures("Top Bottom Average Rules"));

            AddFeature("Custom Formula", ConditionalFormattingTitleKey,
                        ConditionalFormattingMsgKey, ConditionalFormattingImageSource,
                        relatedFeatures.GetRelatedFeatures("Custom Formula"));

            AddFeature("Clear Rules", ConditionalFormattingTitleKey,
                        ConditionalFormattingMsgKey, ConditionalFormattingImageSource,
                        relatedFeatures.GetRelatedFeatures("Clear Rules"));

            AddFeature("Manage Rules", ConditionalFormattingTitleKey,
                        ConditionalFormattingMsgKey, ConditionalFormattingImageSource, 
                        relatedFeatures.GetRelatedFeatures("Manage Rules"));

            AddFeature("Format Painter", FormatPainterTitleKey, FormatPainterMsgKey, 
                        FormatPainterImageSource, relatedFeatures.GetRelatedFeatures("Format Painter"));

            AddFeature("Filter", FilteringTitleKey, FilteringMsgKey, 
                        FilteringImageSource, relatedFeatures.GetRelatedFeatures("Filter"));

            // The protect, print, online picture and author entries pass literal title and message
            // keys rather than constants, so renaming those resources means editing these strings
            // in place.
            AddFeature("Protect Document", "ProtectDocumentPremiumFeatureDialogTitle",
                        "ProtectDocumentFeatureMessage", ProtectImageSource, 
                        relatedFeatures.GetRelatedFeatures("Protect Document"));

            // Print is one of two registrations that pass a trailing true to AddFeature; Export To
            // PDF is the other. RemoveWatermark reuses Print's keys without the flag.
            AddFeature("Print", "PrintDocumentPremiumFeatureDialogTitle", 
                        "PrintDocumentPremiumFeatureDialogMessage", PrintImageSource, 
                        relatedFeatures.GetRelatedFeatures("Print"), true);

            AddFeature("Insert Online Picture", "InsertOnlinePicturePremiumFeatureDialogTitle",
                        "InsertOnlinePicturePremiumFeatureDialogMessage", InsertOnlinePictureImageSource,
                        relatedFeatures.GetRelatedFeatures("Insert Online Picture"));

            AddFeature("Change Author", "ChangeAuthorTitle",
                        "ChangeAuthorgMessage", ChangeAuthorImageSource,
                        relatedFeatures.GetRelatedFeatures("Change Author"));

            AddFeature("Define Names",
                        DefineNamesTitleKey, DefineNamesMsgKey, DefineNamesImageSource,
                        relatedFeatures.GetRelatedFeatures("Define Names"));

            AddFeature("Insert Table",
                         InsertTableTitleKey, InsertTableMsgKey, InsertTableImageSource,
                         relatedFeatures.GetRelatedFeatures("Insert Table"));

            AddFeature("Convert From PDF",
                         ConvertFromPdfTitleKey, ConvertFromPdfMsgKey, ConvertFromPdfImageSource,
                         relatedFeatures.GetRelatedFeatures("Convert From PDF"));

            // Shares its image name with Convert From PDF, but uses its own title and message
            // keys.
            AddFeature("Export To PDF",
                        "ExportToPdfPremiumFeatureDialogTitle",
                        "ExportToPdfPremiumFeatureDialogMessage",
                         ConvertFromPdfImageSource,
                         relatedFeatures.GetRelatedFeatures("Export To PDF"), true);

            // The related list here comes from an inherited helper rather than from
            // relatedFeatures, so this entry does not depend on the injected provider knowing its
            // id.
            AddFeature("Convert From Apple iWork File",
                         "ConvertAppleiWorkFilesTitle",
                         "ConvertAppleiWorkFilesMessage",
                         ConvertFromAppleiWorkFileImageSource,
                         GetConvertAppleiWorkFilesRelatedFeatures());

            // Reuses Print's title, message, image and related list, and looks up "Print" instead
            // of its own id. The shown switch also maps RemoveWatermark to the print list, so
            // either lookup yields the same entries.
            AddFeature("RemoveWatermark",
                        "PrintDocumentPremiumFeatureDialogTitle", "PrintDocumentPremiumFeatureDialogMessage",
                        PrintImageSource, relatedFeatures.GetRelatedFeatures("Print"));
        }
    }
}
