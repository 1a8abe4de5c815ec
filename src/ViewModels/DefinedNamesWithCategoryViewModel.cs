using ExcelLibInterop;
using OfficeSuite.Localization;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// This class contains the defined names with categories
    /// </summary>
    public class DefinedNamesWithCategoryViewModel
    {
        /// <summary>
        /// Both headings are looked up once, when the object is created, and serve as the group
        /// keys.
        /// </summary>
        private string categoryTable = LocalizersRegistry.Localize("DropDownSectionTableDefinedNames");
        private string categoryNotTable = LocalizersRegistry.Localize("DropDownSectionDefinedNames");
        /// <summary>
        /// Default constructor
        /// </summary>
        public DefinedNamesWithCategoryViewModel()
        {
        }
        /// <summary>
        /// Constructor by defined names list
        /// </summary>
        /// <param name="data">The list of defined names, each having a name and type</param>
        public DefinedNamesWithCategoryViewModel(List<NameData> data)
        {
            int groupingCount = 0;
            // On null input, Items and View stay null rather than becoming empty.
            if (data == null)
            {
                return;
            }

            Items = new ObservableCollection<DefinedNameItem>();
            string category = string.Empty;
            foreach (NameData item in data)
            {
                if (item.IsTableName)
                {
                    groupingCount |= 1;
                    category = categoryTable;
                }
                else
                {
                    groupingCount |= 2;
                    category = categoryNotTable;
                }

                Items.Add(new DefinedNameItem {Name = item.Name, Category = category });
            }

            // The default view is shared by every binding to Items. A group description added here
            // therefore also applies to any other control bound to the same collection.
            View = CollectionViewSource.GetDefaultView(Items) as ListCollectionView;
            // Bit 1 marks a table name and bit 2 any other name, so 3 means both kinds occurred.
            // Grouping under headings is added only then; with a single kind the list stays flat.
            if (groupingCount == 3)
            {
                View.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            }
        }

        /// <summary>
        /// The collection of defined names
        /// </summary>
        public ObservableCollection<DefinedNameItem> Items { get; }

        /// <summary>
        /// ListCollectionView collection for defined names to be bound to Combobox
        /// </summary>
        public ListCollectionView View { get; set; }
    }
}
