/*
 * Provides the numbered tip-of-the-day entries. Each key from 1 to 11 maps to a factory that
 * builds a TipOfTheDayViewModel from an image name, a title key, a tip message key, a feature id
 * and that id's related list. The related list is fetched from the injected IRelatedFeatures only
 * when a factory is invoked. So an id the provider rejects fails at that moment, not when Tips is
 * read.
 */
using MSAppNS.Controls.Dialogs.TipOfTheDay;
using MSAppNS.LockedFeatures;
using System;
using System.Collections.Generic;

namespace Spreadsheet.LockedFeatures
{
    public class ExcelTipsOfTheDay : TipsOfTheDaysBase
    {
        private readonly IRelatedFeatures relatedFeatures;

        public ExcelTipsOfTheDay(IRelatedFeatures relatedFeatures)
        {
            // Rejects a null provider up front, because every factory captures this field and
            // calls it later.
            this.relatedFeatures = relatedFeatures ??
                                    throw new ArgumentNullException("relatedFeatures");
        }

        /// <summary>
        /// Each read builds a fresh dictionary and fresh closures, and no instance is kept between
        /// reads. The keys run contiguously from 1 to 11.
        /// </summary>
        public override Dictionary<int, Func<TipOfTheDayViewModel>> Tips
        {
            get
            {
                // The image and title arguments reuse the strings of the locked-feature constants,
                // for example SheetsFilters and FiltersPremiumFeatureDialogTitle for tip 1, while
                // the message argument is a tip-specific key. Tip 8 passes Group/Ungroup Data, an
                // id the related-features switch accepts even though it is not registered as a
                // locked feature.
                return new Dictionary<int, Func<TipOfTheDayViewModel>>
            {
                {
                    1,
                    () => new TipOfTheDayViewModel(
                        "SheetsFilters", "FiltersPremiumFeatureDialogTitle", "FilteringTipOfTheDay",
                        "Filter",
                        relatedFeatures.GetRelatedFeatures("Filter"))
                },
                {
                    2,
                    () => new TipOfTheDayViewModel(
                        "SheetsExport", "ConvertPdfToExcelDialogTitle", "SheetsConvertFromPdfTipOfTheDay",
                        "Convert From PDF",
                        relatedFeatures.GetRelatedFeatures("Convert From PDF"))
                },
                {
                    3,
                    () => new TipOfTheDayViewModel(
                        "DriveStorage", "DriveStorageFeatureDialogTitle", "DriveStorageTipOfTheDay",
                        "MobiDrive",
                        relatedFeatures.GetRelatedFeatures("MobiDrive"))
                },
                {
                    4,
                    () => new TipOfTheDayViewModel(
                        "SheetsTable", "InsertTablePremiumFeatureDialogTitle", "InsertTableTipOfTheDay",
                        "Insert Table",
                        relatedFeatures.GetRelatedFeatures("Insert Table"))
                },
                {
                    5,
                    () => new TipOfTheDayViewModel(
                        "MobileDevices", "MobileDevicesFeatureDialogTitle", "MobileDevicesTipOfTheDay",
                        "Cross-platform",
                        relatedFeatures.GetRelatedFeatures("Cross-platform"))
                },
                {
                    6,
                    () => new TipOfTheDayViewModel(
                        "SheetsProtect", "ProtectDocumentPremiumFeatureDialogTitle", "ProtectDocumentTipOfTheDay",
                        "Protect Document",
                        relatedFeatures.GetRelatedFeatures("Protect Document"))
                },
                {
                    7,
                    () => new TipOfTheDayViewModel(
                        "SheetsFormatPainter", "SheetsFormatPainterPremiumFeatureDialogTitle",
                        "FormatPainterTipOfTheDay", "Format Painter",
                        relatedFeatures.GetRelatedFeatures("Format Painter"))
                },
                {
                    8,
                    () => new TipOfTheDayViewModel(
                        "SheetsGroup", "GroupUngroupPremiumFeatureDialogTitle",
                        "GroupDataTipOfTheDay", "Group/Ungroup Data",
                        relatedFeatures.GetRelatedFeatures("Group/Ungroup Data"))
                },
                {
                    9,
                    () => new TipOfTheDayViewModel(
                        "SheetsDataValidation", "DataValidationPremiumFeatureDialogTitle", "ValidateCircleDataTipOfTheDay",
                        "Validate Circle Data",
                        relatedFeatures.GetRelatedFeatures("Validate Circle Data"))
                },
                {
                    10,
                    () => new TipOfTheDayViewModel(
                        "SheetsOnlinePicture", "InsertOnlinePicturePremiumFeatureDialogTitle", "InsertOnlinePictureTipOfTheDay",
                        "Insert Online Picture",
                        relatedFeatures.GetRelatedFeatures("Insert Online Picture"))
                },
                {
                    11,
                    () => new TipOfTheDayViewModel(
                        "SheetsNames", "DefineNamePremiumFeatureDialogTitle", "DefineNamesTipOfTheDay",
                        "Define Names",
                        relatedFeatures.GetRelatedFeatures("Define Names"))
                }
            };
            }

        }
    }
}
