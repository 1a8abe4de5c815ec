using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// One entry of the "Allow" list of the data validation dialog, with the labels and cue
    /// texts of its value fields.
    /// </summary>
    internal class DataValidationRuleItem
    {
        public DVType DVType { get; set; }
        public string DisplayText { get; set; }
        public bool HasDataOptions { get; set; } = true;
        public string ValueLabel { get; set; }
        public string Value1Label { get; set; }
        public string Value2Label { get; set; }
        public string ValueLabelWord { get; set; }
        public string Value1LabelWord { get; set; }
        public string Value2LabelWord { get; set; }
        public string ValueCueText { get; set; }
        public string Value1CueText { get; set; }
        public string Value2CueText { get; set; }

        public override string ToString() => DisplayText;
    }

    /// <summary>
    /// One entry of the operator list. By default an operator takes both limits (between, not
    /// between); the others say which single value they use.
    /// </summary>
    internal class DataValidationOperator
    {
        public ExcelLibInterop.OperatorType OperatorType { get; set; }
        public string DisplayText { get; set; }
        public bool IsUsingValue { get; set; }
        public bool IsUsingValue1 { get; set; } = true;
        public bool IsUsingValue2 { get; set; } = true;

        public override string ToString() => DisplayText;
    }
}
