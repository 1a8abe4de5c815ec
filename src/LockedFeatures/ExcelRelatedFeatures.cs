/*
 * Supplies, for each feature id, the resource keys of other features to list as related.
 * GetRelatedFeatures is a switch that routes ids, often several at once, to private builders. Each
 * builder returns a new List, so callers never share or alter a stored instance. An unknown id
 * throws ArgumentException. Most lists carry six keys and leave out the entry that describes the
 * requesting feature itself.
 */
using MSAppNS.LockedFeatures;
using System.Collections.Generic;

namespace Spreadsheet.LockedFeatures
{
    public class ExcelRelatedFeatures : CommonRelatedFeatures
    {
        /// <summary>
        /// Constant keys for texts used in several lists. The encrypt, print-and-export and
        /// drive-storage texts appear below as literals and have no constants.
        /// </summary>
        private const string GroupUngroupRelatedFeatureText = "SheetsGroupUngroupRelatedFeatureText";
        private const string UseFormatPainterRelatedFeatureText = "SheetsUseFormatPainterRelatedFeatureText";
        private const string ApplyConditionalFormattingRelatedFeatureText = "ConditionalFormattingPremiumRelatedFeatureDialogMessage";
        private const string ConditionalFormattingAndValidationRelatedFeatureText = "SheetsConditionalFormatingAndValidationRelatedFeatureText";
        private const string AddSubtotalsRelatedFeatureText = "SheetsAddSubtotalsRelatedFeatureText";
        private const string UseSubtotalsAndFiltersFeatureText = "SheetsUseSubtotalsAndFiltersRelatedFeatureText";
        private const string DataValidationRelatedFeatureText = "SheetsDataValidationRelatedFeatureText";

        /// <summary>
        /// Case labels fall through in groups, so adding an id means adding a label to the right
        /// group. Any id without a label reaches default and throws, and the exception reaches the
        /// caller that registers a feature or invokes a tip factory for that id.
        /// </summary>
        public override IEnumerable<string> GetRelatedFeatures(string featureId)
        {
            switch (featureId)
            {
                case "Data Validation":
                case "Validate Circle Data":

                    return GetDataValidationRelatedFeatures();

                case "Group Data":
                case "Ungroup Data":
                // Group/Ungroup Data is not registered as a locked feature. It is the id that tip
                // 8 passes, and without this label that tip's factory would throw.
                case "Group/Ungroup Data":

                    return GetDataGroupingRelatedFeatures();

                case "Data Subtotal":

                    return GetSubtotalsRelatedFeatures();

                case "Highlight Cell Rules":
                case "Manage Rules":
                case "Top Bottom Average Rules":
                case "Custom Formula":
                case "Clear Rules":
                    return GetConditionalFormattingRelatedFeatures();

                case "Format Painter":

                    return GetFormatPainterRelatedFeatures();

                case "Filter":
                    return GetFilteringRelatedFeatures();

                case "Protect Document":

                    return GetProtectDocumentRelatedFeatures();

                case "RemoveWatermark":
                case "Print":
                    return GetPrintDocumentRelatedFeatures();

                case "Insert Online Picture":

                    return GetInsertOnlinePictureRelatedFeatures();

                case "Change Author":

                    return GetChangeAuthorRelatedFeatures();

                case "Define Names":

                    return GetDefineNamesRelatedFeatures();

                case "Insert Table":
                    return GetInsertTableNamesRelatedFeatures();

                // The export and conversion ids, plus two ids used only by tips (Cross-platform
                // and the storage tip's id), all map to the export list.
                case "Export To PDF":
                case "Cross-platform":
                case "Convert From PDF":
                case "MobiDrive":

                    return GetExportToPdfRelatedFeatures();

                // Example: "Protect" instead of "Protect Document" matches no label and throws
                // ArgumentException with the message "Not supported feature".
                default:

                    throw new System.ArgumentException("Not supported feature");
            }
        }

        /// <summary>
        /// Used for both validation ids. The list uses the conditional-formatting-only text and
        /// omits the validation text, while the subtotal, filter and print lists use the combined
        /// formatting-and-validation key instead.
        /// </summary>
        private IEnumerable<string> GetDataValidationRelatedFeatures()
        {
            return new List<string> { ApplyConditionalFormattingRelatedFeatureText,
                                      GroupUngroupRelatedFeatureText,
                                      UseSubtotalsAndFiltersFeatureText,
                                      "EncryptAndProtectDocumentsRelatedFeatureText",
                                      UseFormatPainterRelatedFeatureText,
                                      "PrintAndExportRelatedFeatureText"};
        }

        private IEnumerable<string> GetDataGroupingRelatedFeatures()
        {
            return new List<string> { ApplyConditionalFormattingRelatedFeatureText,
                                      DataValidationRelatedFeatureText,
                                      UseSubtotalsAndFiltersFeatureText,
                                      "EncryptAndProtectDocumentsRelatedFeatureText",
                                      UseFormatPainterRelatedFeatureText,
                                      "PrintAndExportRelatedFeatureText"};
        }

        /// <summary>
        /// Puts the combined formatting-and-validation key first and keeps the
        /// subtotals-and-filters text.
        /// </summary>
        private IEnumerable<string> GetSubtotalsRelatedFeatures()
        {
            return new List<string> { ConditionalFormattingAndValidationRelatedFeatureText,
                                        GroupUngroupRelatedFeatureText,
                                        UseSubtotalsAndFiltersFeatureText,
                                        "EncryptAndProtectDocumentsRelatedFeatureText",
                                        UseFormatPainterRelatedFeatureText,
                                        "PrintAndExportRelatedFeatureText" };
        }

        private IEnumerable<string> GetConditionalFormattingRelatedFeatures()
        {
            return new List<string> { DataValidationRelatedFeatureText,
                                        GroupUngroupRelatedFeatureText,
                                        UseSubtotalsAndFiltersFeatureText,
                                        "EncryptAndProtectDocumentsRelatedFeatureText",
                                        UseFormatPainterRelatedFeatureText,
                                        "PrintAndExportRelatedFeatureText"};
        }

        private IEnumerable<string> GetFormatPainterRelatedFeatures()
        {
            return new List<string> {   ApplyConditionalFormattingRelatedFeatureText,
                                        DataValidationRelatedFeatureText,
                                        GroupUngroupRelatedFeatureText,
                                        UseSubtotalsAndFiltersFeatureText,
                                        "EncryptAndProtectDocumentsRelatedFeatureText",
                                        "PrintAndExportRelatedFeatureText"};
        }

        /// <summary>
        /// The only five-entry list. It has no print-and-export text and uses the add-subtotals key
        /// in place of the subtotals-and-filters one.
        /// </summary>
        private IEnumerable<string> GetFilteringRelatedFeatures()
        {
            return new List<string> {   ConditionalFormattingAndValidationRelatedFeatureText,
                                        GroupUngroupRelatedFeatureText,
                                        AddSubtotalsRelatedFeatureText,
                                        "EncryptAndProtectDocumentsRelatedFeatureText",
                                        UseFormatPainterRelatedFeatureText};
        }

        private IEnumerable<string> GetProtectDocumentRelatedFeatures()
        {
            return new List<string> { ApplyConditionalFormattingRelatedFeatureText,
                                        DataValidationRelatedFeatureText,
                                        GroupUngroupRelatedFeatureText,
                                        UseSubtotalsAndFiltersFeatureText,
                                        UseFormatPainterRelatedFeatureText,
                                        "PrintAndExportRelatedFeatureText"};
        }

        /// <summary>
        /// Shared by Print and RemoveWatermark. It swaps the print-and-export text for the
        /// drive-storage text and uses the add-subtotals key.
        /// </summary>
        private IEnumerable<string> GetPrintDocumentRelatedFeatures()
        {
            return new List<string> {   ConditionalFormattingAndValidationRelatedFeatureText,
                                        GroupUngroupRelatedFeatureText,
                                        AddSubtotalsRelatedFeatureText,
                                        "EncryptAndProtectDocumentsRelatedFeatureText",
                                        UseFormatPainterRelatedFeatureText,
                                        "ExpandDriveStorageRelatedFeatureText"};
        }

        /// <summary>
        /// Base list for online pictures. The change-author, table and defined-names ids reuse it
        /// unchanged through the three wrappers below.
        /// </summary>
        private IEnumerable<string> GetInsertOnlinePictureRelatedFeatures()
        {
            return new List<string> {   ConditionalFormattingAndValidationRelatedFeatureText,
                                        GroupUngroupRelatedFeatureText,
                                        UseSubtotalsAndFiltersFeatureText,
                                        "EncryptAndProtectDocumentsRelatedFeatureText",
                                        UseFormatPainterRelatedFeatureText,
                                        "PrintAndExportRelatedFeatureText"};
        }

        /// <summary>
        /// Each wrapper calls the builder anew, so every caller gets its own list instance.
        /// </summary>
        private IEnumerable<string> GetChangeAuthorRelatedFeatures()
        {
            return GetInsertOnlinePictureRelatedFeatures();
        }

        private IEnumerable<string> GetInsertTableNamesRelatedFeatures()
        {
            return GetInsertOnlinePictureRelatedFeatures();
        }

        private IEnumerable<string> GetDefineNamesRelatedFeatures()
        {
            return GetInsertOnlinePictureRelatedFeatures();
        }

        /// <summary>
        /// The six-entry list without the print-and-export text, used by the export, conversion and
        /// two tip-only ids.
        /// </summary>
        private IEnumerable<string> GetExportToPdfRelatedFeatures()
        {
            return new List<string> { ApplyConditionalFormattingRelatedFeatureText,
                                        DataValidationRelatedFeatureText,
                                        GroupUngroupRelatedFeatureText,
                                        UseSubtotalsAndFiltersFeatureText,
                                        "EncryptAndProtectDocumentsRelatedFeatureText",
                                        UseFormatPainterRelatedFeatureText};
        }
    }
}
