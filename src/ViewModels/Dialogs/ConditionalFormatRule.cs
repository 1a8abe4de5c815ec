/*
 * Builds readable, localized descriptions of conditional formatting rules, opens an editor dialog
 * chosen by rule type, and wraps one rule as a bindable item for a rules list.
 * ConditionalFormatExtensions switches on a rule's RuleType and OperatorType codes and builds the
 * text in a StringBuilder. Edit picks a dialog and view model for each rule type.
 * CondtionalFormatRule holds a rule id and gets its ConditionalFormatData lazily through ExcelLib.
 * Its RuleName, Format, Range and PreviewImage are computed on first read, cached, and cleared by
 * Reset when Data is replaced. Range text and the data's RangesToApplyTo list are converted in
 * both directions using the current culture's list separator.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using ExcelLibInterop;
using MSAppNS.Utils;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.Utils;
using Size = System.Windows.Size;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// Extension methods on ConditionalFormatData. Only GenerateRuleName and Edit are visible
    /// outside the class, and the description helpers feed the text that GenerateRuleName returns.
    /// </summary>
    internal static class ConditionalFormatExtensions
    {
        #region Helper Methods
        /// <summary>
        /// Maps a rule type code to a localized category label, with four text-matching types
        /// sharing one key. A type without a case leaves the key null, and that null is what gets
        /// passed to Localize.
        /// </summary>
        private static string getRuleTypeString(int type)
        {
            string localizerKey = null;

            switch ((RuleType)type)
            {
                case RuleType.RT_CellIs:
                    localizerKey = "Excel_CF_CellValue";
                    break;
                case RuleType.RT_ContainsText:
                case RuleType.RT_NotContainsText:
                case RuleType.RT_BeginsWith:
                case RuleType.RT_EndsWith:
                    localizerKey = "Excel_CF_SpecificText";
                    break;
                case RuleType.RT_ContainsBlanks:
                    localizerKey = "Excel_CF_Blanks";
                    break;
                case RuleType.RT_NotContainsBlanks:
                    localizerKey = "Excel_CF_NoBlanks";
                    break;
                case RuleType.RT_ContainsErrors:
                    localizerKey = "Excel_CF_Errors";
                    break;
                case RuleType.RT_NotContainsErrors:
                    localizerKey = "Excel_CF_NoErrors";
                    break;
                case RuleType.RT_UniqueValues:
                    localizerKey = "Excel_CF_Unique";
                    break;
                case RuleType.RT_DuplicateValues:
                    localizerKey = "Excel_CF_Duplicate";
                    break;
                case RuleType.RT_TimePeriod:
                    localizerKey = "Excel_CF_DatesOccurring";
                    break;
                default:
                    break;
            }

            return LocalizersRegistry.Localize(localizerKey);
        }

        /// <summary>
        /// Maps a cell-value operator code to its localized label. Codes outside the eight listed
        /// operators leave the key null.
        /// </summary>
        private static string getRuleCellIsOperatorString(int type)
        {
            string localizerKey = null;

            switch ((OperatorType)type)
            {
                case OperatorType.OT_Equal:
                    localizerKey = "Excel_CF_EqualTo";
                    break;
                case OperatorType.OT_NotEqual:
                    localizerKey = "Excel_CF_NotEqualTo";
                    break;
                case OperatorType.OT_LessThan:
                    localizerKey = "Excel_CF_LessThan";
                    break;
                case OperatorType.OT_LessThanOrEqual:
                    localizerKey = "Excel_CF_LessEqual";
                    break;
                case OperatorType.OT_GreaterThan:
                    localizerKey = "Excel_CF_GreaterThan";
                    break;
                case OperatorType.OT_GreaterThanOrEqual:
                    localizerKey = "Excel_CF_GreaterEqual";
                    break;
                case OperatorType.OT_Between:
                    localizerKey = "Excel_CF_Between";
                    break;
                case OperatorType.OT_NotBetween:
                    localizerKey = "Excel_CF_NotBetween";
                    break;
                default:
                    break;
            }

            return LocalizersRegistry.Localize(localizerKey);
        }

        /// <summary>
        /// Uses the same time-period keys as appendRuleTimePeriod, but it calls Localize even when
        /// an unlisted period leaves the key null.
        /// </summary>
        private static string getRuleTimePeriodOperatorString(int type)
        {
            string localizerKey = null;

            switch ((TimePeriodType)type)
            {
                case TimePeriodType.TP_Yesterday:
                    localizerKey = "Excel_CFDescr_dates_occurring_yesterday";
                    break;
                case TimePeriodType.TP_Today:
                    localizerKey = "Excel_CFDescr_dates_occurring_today";
                    break;
                case TimePeriodType.TP_Tomorrow:
                    localizerKey = "Excel_CFDescr_dates_occurring_tomorrow";
                    break;
                case TimePeriodType.TP_Last7Days:
                    localizerKey = "Excel_CFDescr_dates_occurring_last_7_days";
                    break;
                case TimePeriodType.TP_LastWeek:
                    localizerKey = "Excel_CFDescr_dates_occurring_last_week";
                    break;
                case TimePeriodType.TP_ThisWeek:
                    localizerKey = "Excel_CFDescr_dates_occurring_this_week";
                    break;
                case TimePeriodType.TP_NextWeek:
                    localizerKey = "Excel_CFDescr_dates_occurring_next_week";
                    break;
                case TimePeriodType.TP_LastMonth:
                    localizerKey = "Excel_CFDescr_dates_occurring_last_month";
                    break;
                case TimePeriodType.TP_ThisMonth:
                    localizerKey = "Excel_CFDescr_dates_occurring_this_month";
                    break;
                case TimePeriodType.TP_NextMonth:
                    localizerKey = "Excel_CFDescr_dates_occurring_next_month";
                    break;
                default:
                    break;
            }

            return LocalizersRegistry.Localize(localizerKey);
        }

        /// <summary>
        /// Gives the label for the four text-matching rule types. Any other rule type matches no
        /// case, so the key stays null.
        /// </summary>
        private static string getRuleOperatorString(int type)
        {
            string localizerKey = null;

            switch ((RuleType)type)
            {
                case RuleType.RT_BeginsWith:
                    localizerKey = "Excel_CF_BeginsWith";
                    break;
                case RuleType.RT_EndsWith:
                    localizerKey = "Excel_CF_EndsWith";
                    break;
                case RuleType.RT_ContainsText:
                    localizerKey = "Excel_CF_Contains";
                    break;
                case RuleType.RT_NotContainsText:
                    localizerKey = "Excel_CF_NotContains";
                    break;
            }

            return LocalizersRegistry.Localize(localizerKey);
        }
        #endregion Helper Methods

        #region Promps
        /// <summary>
        /// Dispatches on the rule type. Compound types call an append helper that writes into the
        /// shared builder, and simple types append one localized phrase. Unique and duplicate join
        /// two localized words with a space, as "&lt;unique&gt; &lt;values&gt;". A rule type with
        /// no case returns an empty string.
        /// </summary>
        private static string getStringDescriptionForRule(ConditionalFormatData data)
        {
            StringBuilder descriptionString = new StringBuilder();

            switch ((RuleType)data.RuleType)
            {
                case RuleType.RT_CellIs:
                    appendRuleCellIs(data, descriptionString);
                    break;
                case RuleType.RT_ContainsText:
                case RuleType.RT_NotContainsText:
                case RuleType.RT_BeginsWith:
                case RuleType.RT_EndsWith:
                    appendRuleSpecificText(data, descriptionString);
                    break;
                case RuleType.RT_ContainsBlanks:
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_blank"));
                    break;
                case RuleType.RT_NotContainsBlanks:
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_no_blank"));
                    break;
                case RuleType.RT_ContainsErrors:
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_error"));
                    break;
                case RuleType.RT_NotContainsErrors:
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_no_error"));
                    break;
                case RuleType.RT_UniqueValues:
                    descriptionString.AppendFormat("{0} {1}", LocalizersRegistry.Localize("Excel_CF_Unique"), LocalizersRegistry.Localize("Label_Values"));
                    break;
                case RuleType.RT_DuplicateValues:
                    descriptionString.AppendFormat("{0} {1}", LocalizersRegistry.Localize("Excel_CF_Duplicate"), LocalizersRegistry.Localize("Label_Values"));
                    break;
                case RuleType.RT_ColorScale:
                    descriptionString.Append(LocalizersRegistry.Localize("Label_ColorScales"));
                    break;
                case RuleType.RT_DataBar:
                    descriptionString.Append(LocalizersRegistry.Localize("Label_DataBars"));
                    break;
                case RuleType.RT_Average:
                    appendRuleAverage(data, descriptionString);
                    break;
                case RuleType.RT_TopN:
                    appendRuleTopBottom(data, descriptionString);
                    break;
                case RuleType.RT_TimePeriod:
                    appendRuleTimePeriod(data, descriptionString);
                    break;
                case RuleType.RT_Expression:
                    appendExpressionRule(data, descriptionString);
                    break;
                default:
                    break;
            }

            return descriptionString.ToString();
        }

        private static void appendExpressionRule(ConditionalFormatData data, StringBuilder descriptionString)
        {
            // The localized text is used as a composite format string, with Value1 minus one
            // leading '=' as argument {0}. A formula "=A1>5" is inserted as "A1>5".
            descriptionString.AppendFormat(LocalizersRegistry.Localize("Excel_CFDescr_Formula"), fixDataString(data.Value1));
        }

        private static void appendRuleTimePeriod(ConditionalFormatData data, StringBuilder descriptionString)
        {
            string localizerKey = null;

            // For this rule type, OperatorType holds a time period code, so it is cast to
            // TimePeriodType instead of OperatorType.
            switch ((TimePeriodType)data.OperatorType)
            {
                case TimePeriodType.TP_Yesterday:
                    localizerKey = "Excel_CFDescr_dates_occurring_yesterday";
                    break;
                case TimePeriodType.TP_Today:
                    localizerKey = "Excel_CFDescr_dates_occurring_today";
                    break;
                case TimePeriodType.TP_Tomorrow:
                    localizerKey = "Excel_CFDescr_dates_occurring_tomorrow";
                    break;
                case TimePeriodType.TP_Last7Days:
                    localizerKey = "Excel_CFDescr_dates_occurring_last_7_days";
                    break;
                case TimePeriodType.TP_LastWeek:
                    localizerKey = "Excel_CFDescr_dates_occurring_last_week";
                    break;
                case TimePeriodType.TP_ThisWeek:
                    localizerKey = "Excel_CFDescr_dates_occurring_this_week";
                    break;
                case TimePeriodType.TP_NextWeek:
                    localizerKey = "Excel_CFDescr_dates_occurring_next_week";
                    break;
                case TimePeriodType.TP_LastMonth:
                    localizerKey = "Excel_CFDescr_dates_occurring_last_month";
                    break;
                case TimePeriodType.TP_ThisMonth:
                    localizerKey = "Excel_CFDescr_dates_occurring_this_month";
                    break;
                case TimePeriodType.TP_NextMonth:
                    localizerKey = "Excel_CFDescr_dates_occurring_next_month";
                    break;
            }

            // Unlike the label helpers above, an unknown period appends nothing here rather than
            // localizing a null key.
            if (string.IsNullOrEmpty(localizerKey) == false)
            {
                descriptionString.Append(LocalizersRegistry.Localize(localizerKey));
            }
        }

        private static void appendRuleTopBottom(ConditionalFormatData data, StringBuilder descriptionString)
        {
            // Produces "<top or bottom> <rank>", plus "%" when IsPercent is set. Top with Rank 10
            // and IsPercent gives "<top> 10%". AppendFormat formats Rank with the current culture.
            if (data.IsTop == false)
            {
                descriptionString.Append(LocalizersRegistry.Localize("Excel_CF_Bottom"));
            }
            else
            {
                descriptionString.Append(LocalizersRegistry.Localize("Excel_CF_Top"));
            }

            descriptionString.AppendFormat(" {0}", data.Rank);

            if (data.IsPercent == true)
            {
                descriptionString.Append("%");
            }
        }

        private static void appendRuleAverage(ConditionalFormatData data, StringBuilder descriptionString)
        {
            // The deviation count is appended to the key, so NumDeviations 2 looks up
            // "Excel_CFDescr_std_dev2" and each count needs its own key. A zero or negative count
            // skips this prefix.
            if (data.NumDeviations > 0)
            {
                descriptionString.AppendFormat("{0} ", LocalizersRegistry.Localize("Excel_CFDescr_std_dev" + data.NumDeviations.ToString()));
            }

            // The parts are appended in this order: deviations, "equal to or", then above or
            // below, and each of the first two ends with a space. When IsAboveAverage is false,
            // the below-average phrase is used.
            if (data.IsEqualAverage == true)
            {
                descriptionString.AppendFormat("{0} ", LocalizersRegistry.Localize("Excel_CFDescr_equal_to_or"));
            }

            if (data.IsAboveAverage == true)
                descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_above_average"));
            else
                descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_below_average"));

        }

        private static void appendRuleSpecificText(ConditionalFormatData data, StringBuilder descriptionString)
        {
            // Yields "<cell value> <verb> 'text'", with the match text in single quotes. A text
            // that begins with '=' loses that sign, so "=abc" shows as 'abc'.
            descriptionString.AppendFormat("{0} ", LocalizersRegistry.Localize("Excel_CFDescr_cell_value"));

            // Switches on RuleType again because the caller sends all four text types here. Any
            // other type would get only the prefix and the quoted value.
            switch ((RuleType)data.RuleType)
            {
                case RuleType.RT_ContainsText:
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_contains"));
                    break;
                case RuleType.RT_NotContainsText:
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_does_not_contain"));
                    break;
                case RuleType.RT_BeginsWith:
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_begins_with"));
                    break;
                case RuleType.RT_EndsWith:
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_ends_with"));
                    break;
            }

            descriptionString.AppendFormat(" '{0}'", fixDataString(data.Value1));
        }

        /// <summary>
        /// Strips exactly one leading '=', so "==1" becomes "=1". Null and empty values are
        /// returned unchanged, so a null Value1 adds no text where it is appended.
        /// </summary>
        private static string fixDataString(string val)
        {
            if (string.IsNullOrEmpty(val) == false && val[0] == '=')
            {
                return val.Substring(1); // Remove the first '=' sign
            }
            else
            {
                return val;
            }
        }

        /// <summary>
        /// Comparison operators are written as symbols with no space before the value: Equal with
        /// Value1 "=5" gives "&lt;cell value&gt; =5". Between and NotBetween use localized words
        /// and also add Value2. Value1 "=1" with Value2 "=10" gives "&lt;cell value&gt;
        /// &lt;between&gt;1 &lt;and&gt; 10".
        /// </summary>
        private static void appendRuleCellIs(ConditionalFormatData data, StringBuilder descriptionString)
        {
            descriptionString.AppendFormat("{0} ", LocalizersRegistry.Localize("Excel_CFDescr_cell_value"));

            bool appendValue2 = false;

            switch ((OperatorType)data.OperatorType)
            {
                case OperatorType.OT_Equal:
                    descriptionString.Append("=");
                    break;
                case OperatorType.OT_LessThan:
                    descriptionString.Append("<");
                    break;
                case OperatorType.OT_LessThanOrEqual:
                    descriptionString.Append("<=");
                    break;
                case OperatorType.OT_NotEqual:
                    descriptionString.Append("<>");
                    break;
                case OperatorType.OT_GreaterThanOrEqual:
                    descriptionString.Append(">=");
                    break;
                case OperatorType.OT_GreaterThan:
                    descriptionString.Append(">");
                    break;
                case OperatorType.OT_Between:
                    appendValue2 = true;
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_between"));
                    break;
                case OperatorType.OT_NotBetween:
                    appendValue2 = true;
                    descriptionString.Append(LocalizersRegistry.Localize("Excel_CFDescr_not_between"));
                    break;
                default:
                    break;
            }

            descriptionString.Append(fixDataString(data.Value1));
            // Value2 is added only for the two range operators, and only when it is non-empty
            // after the '=' is stripped. A Value2 of just "=" is therefore dropped.
            if (appendValue2 == true && string.IsNullOrEmpty(fixDataString(data.Value2)) == false)
            {
                descriptionString.AppendFormat(" {0} {1}", LocalizersRegistry.Localize("Excel_CFDescr_and"), fixDataString(data.Value2));
            }
        }
        #endregion Localized Prompts
        /// <summary>
        /// Generate the name for this rule.
        /// </summary>
        internal static string GenerateRuleName(this ConditionalFormatData data)
        {
            // Rebuilds the text on every call. CondtionalFormatRule caches the result in its
            // RuleName.
            return getStringDescriptionForRule(data);
        }

        /// <summary>
        /// Show edit window for the rule.
        /// </summary>
        internal static ConditionalFormatData Edit(this ConditionalFormatData data, object parent)
        {
            ConditionalFormatData newData = null;

            RuleType ruleType = (RuleType)data.RuleType;
            // Each branch builds a dialog, gives it a view model over a clone of data, and passes
            // parent to DialogService.ShowDialog. The color scale, data bar and top/bottom/average
            // branches run ApplyChanges only when ShowDialog returns true. A false or null result
            // skips it, and the highlight and expression branches never call it here.
            switch (ruleType)
            {
                case RuleType.RT_CellIs:
                case RuleType.RT_ContainsText:
                case RuleType.RT_NotContainsText:
                case RuleType.RT_BeginsWith:
                case RuleType.RT_EndsWith:
                case RuleType.RT_ContainsBlanks:
                case RuleType.RT_NotContainsBlanks:
                case RuleType.RT_ContainsErrors:
                case RuleType.RT_NotContainsErrors:
                case RuleType.RT_UniqueValues:
                case RuleType.RT_DuplicateValues:
                case RuleType.RT_TimePeriod:
                case RuleType.RT_SpecificText:
                    {
                        HighlightCellRulesDialog dialog = new HighlightCellRulesDialog();
                        // The view model gets a clone, so it never holds the caller's data
                        // instance itself.
                        HighlightCellRulesDialogViewModel model = new HighlightCellRulesDialogViewModel((ConditionalFormatData)data.Clone());
                        dialog.DataContext = model;
                        // Command bindings are attached before ShowDialog, so they are in place
                        // for the whole time the dialog is open.
                        model.SetupCommandBindings(dialog.CommandBindings);
                        DialogService.ShowDialog(dialog, parent); // for edit
                        break;
                    }
                case RuleType.RT_ColorScale:
                    {
                        ColorScalesDialog dialog = new ColorScalesDialog();
                        ColorScalesDialogViewModel model = new ColorScalesDialogViewModel((ConditionalFormatData)data.Clone());
                        dialog.DataContext = model;
                        model.SetupCommandBindings(dialog.CommandBindings);
                        if (DialogService.ShowDialog(dialog, parent) == true)
                        {
                            model.ApplyChanges.Execute(null);
                        }
                        break;
                    }
                case RuleType.RT_DataBar:
                    {
                        DataBarsDialog dialog = new DataBarsDialog();
                        DataBarsDialogViewModel model = new DataBarsDialogViewModel((ConditionalFormatData)data.Clone());
                        dialog.DataContext = model;
                        model.SetupCommandBindings(dialog.CommandBindings);
                        if (DialogService.ShowDialog(dialog, parent) == true)
                        {
                            model.ApplyChanges.Execute(null);
                        }
                        break;
                    }
                case RuleType.RT_Average:
                case RuleType.RT_TopN:
                    {
                        TopBottomAverageRulesDialog dialog = new TopBottomAverageRulesDialog();
                        TopBottomAverageRulesViewModel model = new TopBottomAverageRulesViewModel((ConditionalFormatData)data.Clone());
                        dialog.DataContext = model;
                        model.SetupCommandBindings(dialog.CommandBindings);
                        if (DialogService.ShowDialog(dialog, parent) == true)
                        {
                            model.ApplyChanges.Execute(null);
                        }
                        break;
                    }
                case RuleType.RT_Expression:
                    {
                        ExpressionConditionalFormatDialog dialog = new ExpressionConditionalFormatDialog();
                        ExpressionConditionalRuleDialogViewModel model = new ExpressionConditionalRuleDialogViewModel((ConditionalFormatData)data.Clone());
                        dialog.DataContext = model;
                        // This branch sets up no command bindings before showing the dialog.
                        DialogService.ShowDialog(dialog, parent);
                        break;
                    }
                default:
                    break;
            }

            return newData;
        }

    }
    /// <summary>
    /// A bindable row for one conditional format rule. Display values are computed lazily from the
    /// rule data and cached until Reset. The Format, Range and Data setters set IsModified, which
    /// callers can read.
    /// </summary>
    public class CondtionalFormatRule : INotifyPropertyChanged
    {
        /// <summary>
        /// Cached display values. Null or empty means not yet computed, and the getters rebuild
        /// them.
        /// </summary>
        private string ruleName;
        private string format;
        private string range;
        private ImageSource previewImage;
        /// <summary>
        /// Filled by the constructor, the Data setter, or on demand by EnsureData.
        /// </summary>
        private ConditionalFormatData data;

        public int IndexInArray { get; set; }
        /// <summary>
        /// Identifies the rule when its data is fetched through ExcelLib.GetConditionalFormatData.
        /// </summary>
        internal UIntPtr RuleId { get; private set; }
        internal bool IsModified { get; private set; }
        /// <summary>
        /// Replacing Data with a different instance calls Reset, which clears the cached name,
        /// format, range and preview, and then marks the rule modified. Assigning the same reference
        /// does nothing.
        /// </summary>
        internal ConditionalFormatData Data
        {
            get { return this.data; }
            set
            {
                if (this.data != value)
                {
                    this.data = value;
                    // Reset sets IsModified to false, so the flag must be set after it. Otherwise
                    // the replacement would not count as a change.
                    this.Reset();
                    this.IsModified = true;
                    this.NotifyPropertyChanged("Data");
                }
            }
        }
        public CondtionalFormatRule(UIntPtr ruleId)
        {
            this.RuleId = ruleId;
            // A rule id equal to uint.MaxValue gets a new, empty ConditionalFormatData, so
            // EnsureData never calls ExcelLib for it. Any other id leaves data null until a value
            // first needs it.
            if (ruleId.ToUInt64() == uint.MaxValue)
            {
                data = new ConditionalFormatData();
            }
        }

        public string RuleName
        {
            get
            {
                // An empty string counts as not cached, so a name that comes out empty is
                // generated again on each read.
                if (string.IsNullOrEmpty(this.ruleName))
                {
                    this.ruleName = GenerateRuleName();
                }
                return this.ruleName;
            }
        }

        public string Format
        {
            get
            {
                // Assigning null or "" to Format is stored and marks the rule modified, but the
                // next read replaces it with a generated value.
                if (string.IsNullOrEmpty(this.format))
                {
                    this.format = GenerateRuleFormat();
                }
                return this.format;
            }
            set
            {
                if (this.format != value)
                {
                    this.format = value;
                    this.IsModified = true;
                    this.NotifyPropertyChanged("Format");
                }
            }
        }

        public string Range
        {
            get
            {
                // An empty Range is rebuilt from data.RangesToApplyTo on the next read.
                if (string.IsNullOrEmpty(this.range))
                {
                    this.range = this.GenerateRuleRange();
                }
                return this.range;
            }
            set
            {
                if (this.range != value)
                {
                    this.range = value;
                    // Setting Range rewrites data.RangesToApplyTo at once, so the text and the
                    // list stay in step. The stored text is kept as assigned, not regenerated.
                    this.ParseRanges();
                    this.IsModified = true;
                    this.NotifyPropertyChanged("Range");
                }
            }
        }

        public ImageSource PreviewImage
        {
            get
            {
                // The preview is rendered once, at 200 by 24, with the current DPI on both axes.
                // The last argument is true when the main window flows right to left; with no main
                // window the ?. comparison gives false. Reset clears the cached image, so the next
                // read renders it again.
                if (this.previewImage == null)
                {
                    this.EnsureData();
                    this.previewImage = ExcelLib.GetPreviewForConditionalFormat(new Size(200, 24), this.Data, UIHelper.GetCurrentDPI(), UIHelper.GetCurrentDPI(), Application.Current.MainWindow?.FlowDirection == FlowDirection.RightToLeft);
                }
                return this.previewImage;
            }
            set
            {
                // Unlike Format and Range, this setter does not mark the rule modified.
                if (value != this.previewImage)
                {
                    this.previewImage = value;
                    this.NotifyPropertyChanged("PreviewImage");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Joins the ranges behind a leading "=" with the culture's list separator. Ranges A1:B2
        /// and D4 with "," give "=A1:B2,D4", and no ranges give "=". ParseRanges drops a leading
        /// "=" before it splits the text.
        /// </summary>
        private string GenerateRuleRange()
        {
            this.EnsureData();
            string val = "=";
            bool first = true;
            // The separator comes from the current culture, and ParseRanges reads the same value,
            // so text generated here splits back into the same list under that culture.
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            foreach (string rangeNames in data.RangesToApplyTo)
            {
                if (first == false)
                {
                    val = val + separator;
                }
                first = false;
                val = val + rangeNames;
            }

            return val;
        }

        private void ParseRanges()
        {
            // The list is cleared first, so null or empty range text leaves the data with no
            // ranges.
            data.RangesToApplyTo.Clear();

            if (string.IsNullOrEmpty(range))
                return;

            var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            // For "=A1:B2,,D4" with ",", rest is "A1:B2,,D4". The separator at 5 adds "A1:B2", the
            // next one at index 0 adds nothing, and the tail "D4" is added after the loop. Empty
            // pieces between doubled separators are skipped.
            string rest = range.StartsWith("=") ? range.Substring(1) : range;
            int iSep = rest.IndexOf(separator);
            
            while (iSep > -1)
            {
                if (iSep > 0)
                {
                    data.RangesToApplyTo.Add(rest.Substring(0, iSep));
                }
                // Advancing by separator.Length handles list separators longer than one character.
                rest = rest.Substring(iSep + separator.Length);
                iSep = rest.IndexOf(separator);
            }

            if (!string.IsNullOrEmpty(rest))
            {
                data.RangesToApplyTo.Add(rest);
            }
        }

        private void EnsureData()
        {
            // Each computed value calls this first, but the fetch happens only once because later
            // calls find data non-null.
            if (this.data == null)
            {
                this.data = ExcelLib.GetConditionalFormatData(this.RuleId);
            }
        }

        private string GenerateRuleFormat()
        {            
            this.EnsureData();
            return "Not Implemented";
        }

        private string GenerateRuleName()
        {
            this.EnsureData();
            // Delegates to the extension method of the same name. RuleName caches what it returns.
            return this.data.GenerateRuleName();
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Clears each cached value and raises a change for each one, so bound views read them
        /// again and the getters regenerate them. It leaves data and RuleId as they are and clears
        /// IsModified; the Data setter sets the flag back to true afterwards.
        /// </summary>
        internal void Reset()
        {
            this.ruleName = null;
            this.NotifyPropertyChanged("RuleName");
            this.format = null;
            this.NotifyPropertyChanged("Format");
            this.range = null;
            this.NotifyPropertyChanged("Range");
            this.previewImage = null;
            this.NotifyPropertyChanged("PreviewImage");
            this.IsModified = false;
        }
    }
}
