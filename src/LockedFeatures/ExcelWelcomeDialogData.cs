/*
 * Holds the welcome onboarding data: a title key, a second string argument, and three paid
 * features, each a feature key paired with its description key. The auto-property initializer runs
 * once per instance, so every read returns the same WelcomeDialogInfo.
 */
using MSAppNS.Controls.Dialogs.WelcomeOnboarding;
using System.Collections.Generic;

namespace Spreadsheet.LockedFeatures
{
    public class ExcelWelcomeDialogData : IWelcomeDialogData
    {
        public WelcomeDialogInfo DialogInfo { get; } = new WelcomeDialogInfo("SheetsWelcomeOBTitle", "OB_Sheets",
                                new List<PaidFeature>()                                        {
                                                new PaidFeature("SheetsWelcomeOBFeature1", "SheetsWelcomeOBDescription1"),
                                                new PaidFeature("SheetsWelcomeOBFeature2", "SheetsWelcomeOBDescription2"),
                                                new PaidFeature("SheetsWelcomeOBFeature3", "SheetsWelcomeOBDescription3")});

    }
}
