/*
 * Child view model for a rule whose condition is a formula, kept in the rule data's Value1. The
 * library checks validity; Validate also shows a message box on failure, and DoApplyChanges
 * applies only valid formulas. UpdateData adds a leading '=' when it is missing.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using MSAppNS;
using System.Windows;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class ExpressionConditionalRuleDialogViewModel : BaseConditionalFormatDialogViewModel
    {
        public ExpressionConditionalRuleDialogViewModel()
        {
            // Only this constructor sets the rule type; the other keeps whatever type the given
            // data carries.
            data.RuleType = (int)ExcelLibInterop.RuleType.RT_Expression;
        }

        public bool CanApplyChanges
        {
            get { return IsValid(); }
        }


        public ExpressionConditionalRuleDialogViewModel(ExcelLibInterop.ConditionalFormatData data)
        {
            this.data = data;
        }

        /// <summary>
        /// maps to data.Value1
        /// </summary>
        public string FormulaText
        {
            get { return data.Value1;}
            set
            {
                if(value != data.Value1)
                {
                    data.Value1 = value;
                    NotifyPropertyChanged("FormulaText");
                }
            }
        }

        internal override bool IsValid()
        {
            return  ExcelLib.IsValidFormulaString(FormulaText);
        }

        internal override bool Validate()
        {
            bool res = IsValid();

            if (!res)
            {
                MSMessageBox.Show(LocalizersRegistry.Localize("ErrFormula_NotAFormulaString"),
                              LocalizersRegistry.Localize("SheetsApplicationName"),
                              MSMessageBoxButton.OK);
            }

            return res;
        }

        protected override void DoApplyChanges()
        {
            if (Validate())
                base.DoApplyChanges();
        }

        protected override void FormatChanged()
        {
            // Any format change resets the preview image.
            PreviewImage = null;
        }

        protected override void UpdateData()
        {
            // Example: "A1>5" becomes "=A1>5"; a null or empty formula, or one already starting
            // with '=', is left unchanged.
            if (!string.IsNullOrEmpty(data.Value1) && data.Value1[0] != '=')
            {
                data.Value1 = "=" + data.Value1;
            }
        }


    }
}
