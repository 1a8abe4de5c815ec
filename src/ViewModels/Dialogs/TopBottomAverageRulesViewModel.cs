/*
 * Lists the choices of the top/bottom and average rule dialog and maps the chosen one to and from
 * a ConditionalFormatData. The view model builds a fixed list of items once. A new rule selects
 * the first item; an edited rule selects the item that matches it. UpdateData writes the selected
 * item's flags into the shared data, and adds the rank only for top or bottom rules. Changing the
 * choice or the rank re-raises CanApplyChanges and resets PreviewImage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// One choice of the top/bottom and average rules: top or bottom N (items or percent), or
    /// above or below the average, optionally including it or by whole standard deviations.
    /// </summary>
    internal class TopBottomRuleItem
    {
        /// <summary>
        /// Type decides which flags count: Top and Percent for RT_TopN, and Above, Equal and
        /// Deviations for RT_Average. The other flags stay false or 0 in that item.
        /// </summary>
        internal RuleType Type;
        internal bool Top, Percent, Above, Equal;
        internal int Deviations;

        public string DisplayText { get; set; }

        public override string ToString() => DisplayText;

        /// <summary>
        /// A rule matches only with the same type and the same flags. A null flag in the data
        /// counts as false, so a rule with IsTop null matches a bottom item.
        /// </summary>
        internal bool Matches(ConditionalFormatData data)
        {
            if (data.RuleType != (int)Type)
                return false;
            if (Type == RuleType.RT_TopN)
                return (data.IsTop == true) == Top && (data.IsPercent == true) == Percent;
            // Deviations must match exactly. A rule 2 standard deviations above matches only the
            // item built with 2, not the plain above-average item.
            return (data.IsAboveAverage == true) == Above && (data.IsEqualAverage == true) == Equal && data.NumDeviations == Deviations;
        }

        /// <summary>
        /// Writes every flag, including those its type ignores, so a rule switched from average to
        /// top loses its average settings.
        /// </summary>
        internal void WriteTo(ConditionalFormatData data)
        {
            data.RuleType = (int)Type;
            data.IsTop = Top;
            data.IsPercent = Percent;
            data.IsAboveAverage = Above;
            data.IsEqualAverage = Equal;
            data.NumDeviations = Deviations;
        }
    }

    /// <summary>
    /// Conditional format rules that compare a cell with the rest of its range. A top or bottom
    /// rule also takes a rank: 1 to 1000 items, or 1 to 100 percent.
    /// </summary>
    internal class TopBottomAverageRulesViewModel : BaseConditionalFormatDialogViewModel
    {
        /// <summary>
        /// The rank a new rule starts with. It is also kept when an edited top or bottom rule
        /// carries no positive rank.
        /// </summary>
        const int DefaultRank = 10;

        readonly List<TopBottomRuleItem> rules = new List<TopBottomRuleItem>();
        TopBottomRuleItem selectedRule;
        int rank = DefaultRank;

        /// <summary>
        /// A new rule starts on rules[0], the top N items choice, with rank 10.
        /// </summary>
        public TopBottomAverageRulesViewModel()
        {
            CommonInit();
            SelectedRule = rules[0];
        }

        /// <summary>
        /// SetData, not this constructor, chooses the item and the rank.
        /// </summary>
        public TopBottomAverageRulesViewModel(ConditionalFormatData data)
        {
            CommonInit();
            SetData(data);
        }

        /// <summary>
        /// Builds the choices in list order: top, top %, bottom, bottom %, four average items, then
        /// 1 to 3 deviations above and below. That makes 14 items, with rules[0] being top N items.
        /// </summary>
        void CommonInit()
        {
            string top = LocalizersRegistry.Localize("Excel_CF_Top");
            string bottom = LocalizersRegistry.Localize("Excel_CF_Bottom");
            string above = LocalizersRegistry.Localize("Excel_CFDescr_above_average");
            string below = LocalizersRegistry.Localize("Excel_CFDescr_below_average");
            // The trailing space separates this prefix from the above or below text it is joined
            // to.
            string equal = LocalizersRegistry.Localize("Excel_CFDescr_equal_to_or") + " ";

            AddTop(top, true, false);
            AddTop(top + " %", true, true);
            AddTop(bottom, false, false);
            AddTop(bottom + " %", false, true);
            AddAverage(above, true, false, 0);
            AddAverage(below, false, false, 0);
            AddAverage(equal + above, true, true, 0);
            AddAverage(equal + below, false, true, 0);
            for (int deviations = 1; deviations <= 3; deviations++)
            {
                // The resource key takes the deviation count as its suffix, giving keys ending in
                // 1, 2 and 3.
                string text = LocalizersRegistry.Localize("Excel_CFDescr_std_dev" + deviations) + " ";
                AddAverage(text + above, true, false, deviations);
                AddAverage(text + below, false, false, deviations);
            }
        }

        void AddTop(string text, bool top, bool percent)
        {
            rules.Add(new TopBottomRuleItem { DisplayText = text, Type = RuleType.RT_TopN, Top = top, Percent = percent });
        }

        void AddAverage(string text, bool above, bool equal, int deviations)
        {
            rules.Add(new TopBottomRuleItem { DisplayText = text, Type = RuleType.RT_Average, Above = above, Equal = equal, Deviations = deviations });
        }

        public List<TopBottomRuleItem> Rules => rules;

        public TopBottomRuleItem SelectedRule
        {
            get => selectedRule;
            set
            {
                // A null choice is ignored, so the model keeps its last choice when a list clears
                // its selection. HasRank and CanApplyChanges depend on the choice and are raised
                // with it.
                if (value != null && value != selectedRule)
                {
                    selectedRule = value;
                    NotifyPropertyChanged(nameof(SelectedRule));
                    NotifyPropertyChanged(nameof(HasRank));
                    NotifyPropertyChanged(nameof(CanApplyChanges));
                    // Resets the preview made for the previous choice; Rank and FormatChanged
                    // reset it the same way.
                    PreviewImage = null;
                }
            }
        }

        /// <summary>
        /// False also while no choice is set.
        /// </summary>
        public bool HasRank => selectedRule?.Type == RuleType.RT_TopN;

        public int Rank
        {
            get => rank;
            set
            {
                // An out-of-range rank is still stored. CanApplyChanges then reports false, and
                // Validate refuses it.
                if (value != rank)
                {
                    rank = value;
                    NotifyPropertyChanged(nameof(Rank));
                    NotifyPropertyChanged(nameof(CanApplyChanges));
                    PreviewImage = null;
                }
            }
        }

        public bool CanApplyChanges => IsValid();

        internal void SetupCommandBindings(CommandBindingCollection commandBindings)
        {
        }

        /// <summary>
        /// Takes over the rule to edit; a rule that matches no choice shows as the first one.
        /// </summary>
        internal void SetData(ConditionalFormatData data)
        {
            this.data = data;
            // Takes the rank only from a top or bottom rule with a positive rank; otherwise the
            // current rank (10 on a fresh model) stays. The field is set directly, which is why
            // Rank is raised by hand below.
            if (data.RuleType == (int)RuleType.RT_TopN && data.Rank > 0)
                rank = (int)data.Rank;
            // A rule matching no choice falls back to rules[0]. Selecting it through the property
            // raises HasRank and CanApplyChanges.
            SelectedRule = rules.FirstOrDefault(r => r.Matches(data)) ?? rules[0];
            NotifyPropertyChanged(nameof(Rank));
        }

        protected override void UpdateData()
        {
            selectedRule.WriteTo(data);
            // An average rule keeps whatever rank the data already had.
            if (HasRank)
                data.Rank = rank;
        }

        protected override void FormatChanged()
        {
            PreviewImage = null;
        }

        internal override bool IsValid()
        {
            // Example: rank 150 passes for top or bottom items (1 to 1000) but fails for top or
            // bottom percent (1 to 100). Any rank passes for an average rule.
            return !HasRank || (rank >= 1 && rank <= (selectedRule.Percent ? 100 : 1000));
        }

        internal override bool Validate()
        {
            if (IsValid())
                return true;
            // Shows the rank error with the application name as title, then returns false.
            MSMessageBox.Show(LocalizersRegistry.Localize("CF_Err_Rank"), LocalizersRegistry.Localize("SheetsApplicationName"), MSMessageBoxButton.OK);
            return false;
        }
    }
}
