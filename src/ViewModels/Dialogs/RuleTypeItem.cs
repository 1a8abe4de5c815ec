/*
 * Pairs a localized display label with a conditional-format rule type, stored as an int, and
 * carries optional conditional-format data and a view model reference.
 */
using ExcelLibInterop;
using MobiSystems;
using OfficeSuite.Localization;


namespace Spreadsheet.ViewModels.Dialogs
{
    //Getting the definition of the categories
    internal class RuleTypeItem
    {
        internal RuleTypeItem(string stringId, RuleType ruleType)
        {
            DisplayText = LocalizersRegistry.Localize(stringId);
            DefaultType = (int)ruleType;
        }
        public string DisplayText { get; }
        internal int DefaultType { get; set; }
        internal ConditionalFormatData data { get; set; }
        internal BaseConditionalFormatDialogViewModel vm { get; set; }
    }
}
