/*
 * Offers preset color-scale rules for a conditional format. CommonInit builds one category,
 * "ColorScales", which holds twelve rule items whose Data is a color-scale operator value; each
 * item localizes its label and loads its icons from application resources on first use. The dialog
 * model either starts a new rule (color-scale type, Rank 0, first preset) or wraps existing
 * ConditionalFormatData and selects the preset whose Data equals its Rank. Choosing a category
 * resets the rule to that category's first preset, choosing a rule clears the preview, and
 * UpdateData writes the chosen preset's Data into Rank.
 */
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MSWindowsMedia = System.Windows.Media;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class ColorScaleCategoryItem
    {
        internal ColorScaleCategoryItem(string textId, List<ColorScaleRuleItem> rules)
        {
            DisplayText = LocalizersRegistry.Localize(textId);
            Rules = rules;
        }

        public string DisplayText { get; private set; }

        public List<ColorScaleRuleItem> Rules { get; private set; }
    }

    internal class ColorScaleRuleItem
    {
        string? smallIconId, largeIconId;
        MSWindowsMedia.ImageSource? smallIcon, largeIcon;
        internal ColorScaleRuleItem(int data, string textId, string smallIconId, string largeIconId)
        {
            Data = data;
            DisplayText = LocalizersRegistry.Localize(textId);
            this.smallIconId = smallIconId;
            this.largeIconId = largeIconId;
        }

        /// <summary>
        /// An EFormatCriteriaOperator value cast to int; UpdateData stores it as the rule's Rank.
        /// </summary>
        internal int Data { get; set; }

        public string DisplayText { get; set; }

        /// <summary>
        /// Loaded on first read and cached in the field. If the lookup yields null, it is tried
        /// again on the next read.
        /// </summary>
        public MSWindowsMedia.ImageSource? SmallIcon 
        { 
            get 
            {
                if (smallIcon == null)
                    smallIcon = System.Windows.Application.Current.Resources.Image(smallIconId);

                return smallIcon;
            }
        }

        public MSWindowsMedia.ImageSource? LargeIcon
        {
            get
            {
                if (largeIcon == null)
                    largeIcon = System.Windows.Application.Current.Resources.Image(largeIconId);

                return largeIcon;
            }
        }
    }

    internal class ColorScalesDialogViewModel : BaseConditionalFormatDialogViewModel
    {
        private List<ColorScaleCategoryItem> categories;
        private ColorScaleCategoryItem category;
        private ColorScaleRuleItem rule;

        /// <summary>
        /// CommonInit must run first, because the category and the default rule are read from the
        /// list it builds. UpdateData replaces the Rank of 0 with the chosen preset's Data whenever
        /// a preset is selected.
        /// </summary>
        internal ColorScalesDialogViewModel() : base()
        {
            CommonInit();

            data.RuleType = (int)EFormatCriteriaType.xlColorScaleRule;
            data.Rank = 0;
            category = categories[0];
            DataItem = category.Rules[0];
        }

        /// <summary>
        /// No base arguments are passed. The given data replaces the data field after CommonInit,
        /// and its RuleType is left as it is until UpdateData runs.
        /// </summary>
        internal ColorScalesDialogViewModel(ConditionalFormatData data)
        {
            CommonInit();

            this.data = data;

            // The lookup below uses SingleOrDefault, which throws if more than one preset has Data
            // equal to Rank.
            category = categories[0];
            // If Rank matches no preset, DataItem is null and UpdateData keeps the stored Rank.
            DataItem = category.Rules.SingleOrDefault(p => p.Data == (int)data.Rank);
        }

        internal void SetupCommandBindings(CommandBindingCollection commandBindings)
        {
        }

        /// <summary>
        /// Builds a new categories list on each call, so every view model instance gets its own
        /// items.
        /// </summary>
        private void CommonInit()
        {
            this.categories = new List<ColorScaleCategoryItem>();

            var colorScalesList = new List<ColorScaleRuleItem>
            {
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorGreenYellowRed, "GreenYellowRed", "GreenYellowRedSmall", "GreenYellowRed"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorBlueWhiteRed, "BlueWhiteRed", "BlueWhiteRedSmall", "BlueWhiteRed"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorGreenWhite, "GreenWhite", "GreenWhiteSmall", "GreenWhite"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorRedYellowGreen, "RedYellowGreen", "RedYellowGreenSmall", "RedYellowGreen"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorRedWhiteBlue, "RedWhiteBlue", "RedWhiteBlueSmall", "RedWhiteBlue"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorWhiteGreen, "WhiteGreen", "WhiteGreenSmall", "WhiteGreen"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorGreenWhiteRed, "GreenWhiteRed", "GreenWhiteRedSmall", "GreenWhiteRed"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorWhiteRed, "WhiteRed", "WhiteRedSmall", "WhiteRed"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl2ColorGreenYellow, "GreenYellow", "GreenYellowSmall", "GreenYellow"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorRedWhiteGreen, "RedWhiteGreen", "RedWhiteGreenSmall", "RedWhiteGreen"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl2ColorRedWhite, "RedWhite", "RedWhiteSmall", "RedWhite"),
                new ColorScaleRuleItem((int)EFormatCriteriaOperator.xl3ColorYellowGreen, "YellowGreen", "YellowGreenSmall", "YellowGreen")
            };

            var colorScale = new ColorScaleCategoryItem("ColorScales", colorScalesList);
            this.categories.Add(colorScale);
        }

        /// <summary>
        /// With no preset chosen, the stored Rank is kept.
        /// </summary>
        protected override void UpdateData()
        {
            data.RuleType = (int)EFormatCriteriaType.xlColorScaleRule;
            if (rule != null)
            {
                data.Rank = rule.Data;
            }
        }

        /// <summary>
        /// Clears PreviewImage when the format changes, as DataItem does when the rule changes.
        /// </summary>
        protected override void FormatChanged()
        {
            PreviewImage = null;
        }

        public List<ColorScaleCategoryItem> Categories
        {
            get { return categories; }
        }

        public ColorScaleCategoryItem Category
        {
            get { return category; }
            set
            {
                // A null category sets DataItem to null through the null-conditional operator; a
                // category with an empty Rules list would throw on Rules[0].
                if (value != category)
                {
                    category = value;
                    DataItem = category?.Rules[0];

                    NotifyPropertyChanged(nameof(Category));
                    // DataItems is derived from Category, so its change is raised by hand here.
                    NotifyPropertyChanged(nameof(DataItems));
                }
            }
        }

        public List<ColorScaleRuleItem>? DataItems
        {
            get { return Category?.Rules; }
        }

        public ColorScaleRuleItem? DataItem
        {
            get { return rule; }
            set
            {
                // Because PreviewImage is cleared here, every rule change invalidates the preview,
                // including the reset that the Category setter performs.
                if (value != rule)
                {
                    rule = value;

                    NotifyPropertyChanged(nameof(DataItem));
                    PreviewImage = null;
                }
            }
        }
    }
}
