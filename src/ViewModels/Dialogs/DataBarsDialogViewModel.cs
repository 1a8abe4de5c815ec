/*
 * View model for the data bar dialog, built on the conditional-format base class. Its single
 * category holds six colour choices whose Data values 0 to 5 go into the rule's Rank when
 * UpdateData runs, together with RuleType 13. Picking a category selects its first colour, and
 * picking a colour clears the cached preview so the base class renders it again.
 */
using System.Collections.Generic;
using System.Linq;
using ExcelLibInterop;
using MSAppNS;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class DataBarCategoryItem
    {
        internal DataBarCategoryItem(string textId, List<DataBarRuleItem> rules)
        {
            this.DisplayText = LocalizersRegistry.Localize(textId);
            Rules = rules;
        }

        public string DisplayText { get; private set; }
        public List<DataBarRuleItem> Rules { get; private set; }
    }

    internal class DataBarRuleItem
    {
        /// <summary>
        /// Resource keys; the images are looked up in the application's resources on first read and
        /// cached.
        /// </summary>
        string smallIconId;
        string largeIconId;
        ImageSource smallIcon;
        ImageSource largeIcon;

        internal DataBarRuleItem(int data, string textId, string smallIconId, string largeIconId)
        {
            this.Data = data;
            this.DisplayText = LocalizersRegistry.Localize(textId);
            this.smallIconId = smallIconId;
            this.largeIconId = largeIconId;
        }

        /// <summary>
        /// Copied into ConditionalFormatData.Rank while this colour is the selected one.
        /// </summary>
        internal int Data { get; set; }
        public string DisplayText { get; set; }
        public ImageSource SmallIcon
        {
            get
            {
                if (smallIcon == null)
                {
                    smallIcon = Application.Current.Resources.Image(smallIconId);
                }
                return smallIcon;
            }
        }

        public ImageSource LargeIcon
        {
            get
            {
                if (largeIcon == null)
                {
                    largeIcon = Application.Current.Resources.Image(largeIconId);
                }
                return largeIcon;
            }
        }
    }

    internal class DataBarsDialogViewModel : BaseConditionalFormatDialogViewModel
    {
        List<DataBarCategoryItem> categories;
        DataBarCategoryItem category;
        DataBarRuleItem rule;

        internal DataBarsDialogViewModel()
        {
            // CommonInit must run before the category and colour are chosen, since both index into
            // categories.
            CommonInit();

            // A new rule starts as RuleType 13 with Rank 0, matching the first colour chosen
            // below.
            data.RuleType = 13;
            data.Rank = 0;

            category = categories[0];
            DataItem = category.Rules[0];
        }

        internal DataBarsDialogViewModel(ConditionalFormatData data)
        {
            CommonInit();

            // The passed object itself becomes data, replacing the empty one from the base class,
            // so later UpdateData calls write into the caller's object.
            this.data = data;

            category = categories[0];
            // Finds the colour whose Data equals the stored Rank; DataItem is null if no colour
            // matches, and UpdateData then keeps the stored Rank.
            DataItem = category.Rules.SingleOrDefault(p => p.Data == data.Rank);
        }

        internal void SetupCommandBindings(CommandBindingCollection commandBindings)
        {
        }

        void CommonInit()
        {
            categories = new List<DataBarCategoryItem>();

            // Data values follow list order from 0 to 5, so a Rank and its position in this list
            // agree.
            List<DataBarRuleItem> dataBarRules = new List<DataBarRuleItem>()
            {
                    new DataBarRuleItem(0, "BlueDataBar", "BlueDataBarSmall", "BlueDataBar"),
                    new DataBarRuleItem(1, "GreenDataBar", "GreenDataBarSmall", "GreenDataBar"),
                    new DataBarRuleItem(2, "RedDataBar", "RedDataBarSmall", "RedDataBar"),
                    new DataBarRuleItem(3, "OrangeDataBar", "OrangeDataBarSmall", "OrangeDataBar"),
                    new DataBarRuleItem(4, "LightBlueDataBar", "LightBlueDataBarSmall", "LightBlueDataBar"),
                    new DataBarRuleItem(5, "PurpleDataBar", "PurpleDataBarSmall", "PurpleDataBar")
            };

            DataBarCategoryItem dataBarCategory = new DataBarCategoryItem("DataBars", dataBarRules);
            
            categories.Add(dataBarCategory);
        }

        protected override void UpdateData()
        {
            data.RuleType = 13;
            // Without a selected colour the existing Rank is kept.
            if (rule != null)
            {
                data.Rank = rule.Data;
            }
        }

        protected override void FormatChanged()
        {
            // not applicable
        }

        public List<DataBarCategoryItem> Categories
        {
            get
            {
                return categories;
            }
        }

        public DataBarCategoryItem Category
        {
            get
            {
                return category;
            }
            set
            {
                if (value != category)
                {
                    category = value;
                    // A null category leaves no colour selected; DataItems is notified because it
                    // is read from Category.
                    DataItem = category?.Rules[0];

                    NotifyPropertyChanged("Category");
                    NotifyPropertyChanged("DataItems");
                }
            }
        }

        public List<DataBarRuleItem> DataItems
        {
            get
            {
                return Category?.Rules;
            }
        }

        public DataBarRuleItem DataItem
        {
            get
            {
                return rule;
            }
            set
            {
                if (value != rule)
                {
                    rule = value;
                    NotifyPropertyChanged("DataItem");
                    // Setting the preview to null also notifies, so a bound preview asks for a new
                    // render that uses the new Rank.
                    PreviewImage = null;
                }
            }
        }
    }
}
