/*
 * View models for a custom sort dialog. CustomSortDialogViewModel builds one SortItem per row or
 * column of ExcelLib's active range, depending on the chosen direction, and keeps an
 * ObservableCollection of Item criteria, each pointing at one SortItem and one ascending or
 * descending OrderItem. Changing direction or the header flag rebuilds the SortItem list and hands
 * it to every criterion, whose SortItems setter keeps or drops its selection. The constructors
 * start from defaults, from stored sort options, or from a copy of another view model.
 * ValidateData rejects two criteria on the same row or column.
 */
using ExcelLibInterop;
using ExcelLibInterop.WpfPort;
using MSAppNS;
using OfficeSuite.Localization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class SortItem
    {
        private bool hasHeaders;
        private string text;
        private bool isByRows;
        /// <summary>
        /// Position within the active range starting at 0, as UpdateSortItems numbers them.
        /// </summary>
        internal int Index { get; set; }

        public SortItem(int index, bool isByRows, bool hasHeaders)
        {
            this.text = null;
            this.Index = index;
            this.isByRows = isByRows;
            this.hasHeaders = hasHeaders;
        }
        public string DisplayText
        {
            get
            {
                // The heading is fetched from ExcelLib once and cached; hasHeaders and isByRows
                // are fixed at construction, so a change to either needs new SortItem objects.
                if (text == null)
                {
                    text = ExcelLib.GetSortHeading(this.Index, this.hasHeaders, this.isByRows);
                }
                return text;
            }
        }
    }

    internal class OrderItem
    {
        internal OrderItem(string stringId, bool order)
        {
            this.DisplayText = LocalizersRegistry.Localize(stringId);
            // True pairs with the AtoZItem entry and false with ZtoAItem in the dialog's order
            // list.
            this.Order = order;
        }

        public string DisplayText { get; set; }

        internal bool Order { get; set; }
    }

    internal class Item : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                if (label != value)
                {
                    label = value;
                    NotifyPropertyChanged("Label");
                }
            }
        }

        public SortItem SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        public bool Order { get; set; }

        public List<SortItem> SortItems
        {
            get
            {
                return sortItems;
            }
            internal set
            {
                if (sortItems != value)
                {
                    sortItems = value;

                    // A null list also clears the selection. Otherwise a selected entry is
                    // replaced by the entry with the same Index in the new list, so the criterion
                    // keeps pointing at the same position. For example, a criterion on Index 2
                    // gets the new list's element 2; setting null first, as a reset does, leaves
                    // it with no selection.
                    if (sortItems == null)
                    {
                        SelectedItem = null;
                    }
                    else if (SelectedItem != null)
                    {
                        SelectedItem = SortItems[SelectedItem.Index];
                    }

                    NotifyPropertyChanged("SortItems");
                }
            }
        }

        public OrderItem SelectedOrderItem { get; set; }
        public List<OrderItem> OrderItems { get; internal set; }

        List<SortItem> sortItems;
        SortItem selectedItem;

        string label;

        protected void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    internal class CustomSortDialogViewModel : INotifyPropertyChanged
    {
        public List<OrderItem> orderItems;

        private bool hasHeaders;
        private bool isCaseSensitive;
        private List<SortItem> sortItems;
        private ObservableCollection<Item> items;
        private DelegateCommand addCommand;
        private DelegateCommand deleteCommand;
        private ObservableCollection<string> sortByValues;
        private string selectedSortFilter;
        private bool isHeadersEnabled = true;
        private bool isSortFilterEnabled = true;
        private Item selectedCriterionItem;

        internal CustomSortDialogViewModel()
        {
            // Index 0 is ascending and index 1 descending; other code picks entries by these
            // positions.
            this.orderItems = new List<OrderItem>()
            {
                new OrderItem("AtoZItem", true),
                new OrderItem("ZtoAItem", false)
            };

            this.sortByValues = new ObservableCollection<string>(){ LocalizersRegistry.Localize("CustomSortByColumns"),
                                                                    LocalizersRegistry.Localize("CustomSortByRows")};
            // Set through the field, so no notification and no rebuild happen before the explicit
            // UpdateSortItems call below, which reads ExcelLib's active range.
            this.selectedSortFilter = sortByValues[0];
            UpdateSortItems(false);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public List<SortItem> SortItems
        {
            get
            {
                return sortItems;
            }

            private set
            {
                if (sortItems != value)
                {
                    sortItems = value;
                    NotifyPropertyChanged("SortItems");
                }
            }
        }

        public ObservableCollection<Item> Items
        {
            get
            {
                return items;
            }
            private set
            {
                if (Items != value)
                {
                    Items = value;
                    NotifyPropertyChanged("Items");
                }
            }
        }

        public ObservableCollection<string> SortByValues
        {
            get { return sortByValues; }
        }

        public string SelectedSortFilter
        {
            get { return selectedSortFilter; }
            set
            {
                // Notifies and rebuilds even when the value is unchanged; FirstColumnHeader is
                // notified too because its text follows IsByRows. The rebuild passes true, so
                // every criterion loses its selection.
                selectedSortFilter = value;

                NotifyPropertyChanged("SelectedSortFilter");
                NotifyPropertyChanged("FirstColumnHeader");

                UpdateSortItems(true);
            }
        }

        public bool IsByRows()
        {
            // Compares against a freshly localized rows label; any other value, including null,
            // counts as columns.
            if (string.Equals(this.SelectedSortFilter, LocalizersRegistry.Localize("CustomSortByRows")))
            {
                return true;
            }
            return false;
        }

        public void SetByRows(bool val)
        {
            if (val == true)
            {
                SelectedSortFilter = sortByValues[1];
            }
            else
            {
                SelectedSortFilter = sortByValues[0];
            }
        }

        public bool IsSortFilterEnabled
        {
            get { return isSortFilterEnabled; }
            set
            {
                if (value != isSortFilterEnabled)
                {
                    isSortFilterEnabled = value;
                    NotifyPropertyChanged("IsSortFilterEnabled");
                }
            }
        }

        public bool IsHeadersEnabled
        {
            get { return isHeadersEnabled; }
            set
            {
                if (value != isHeadersEnabled)
                {
                    isHeadersEnabled = value;
                    NotifyPropertyChanged("IsHeadersEnabled");
                }
            }
        }

        public bool HasHeaders
        {
            get
            {
                return hasHeaders;
            }
            set
            {
                // Headings change with the header flag, so the list is rebuilt; false keeps each
                // criterion on the same position in the new list.
                if (value != hasHeaders)
                {
                    hasHeaders = value;
                    UpdateSortItems(false);
                    NotifyPropertyChanged("HasHeaders");
                }
            }
        }

        public string FirstColumnHeader
        {
            get
            {
                return LocalizersRegistry.Localize(IsByRows() ? "RowLabel" : "ColumnLabel");
            }
        }

        public bool IsCaseSensitive
        {
            get
            {
                return isCaseSensitive;
            }
            set
            {
                if (value != isCaseSensitive)
                {
                    isCaseSensitive = value;
                    NotifyPropertyChanged("IsCaseSensitive");
                }
            }
        }

        public DelegateCommand AddCriterion
        {
            get
            {
                // Allows at most three criteria; when items is null the lifted comparison is false
                // and the command is disabled.
                return addCommand ?? (addCommand = new DelegateCommand(arg =>
                {
                    AddNewSortItem();
                }, arg => items?.Count < 3));
            }
        }

        public DelegateCommand DeleteCriterion
        {
            get
            {
                // Enabled while at least one criterion exists, and disabled when items is null.
                return deleteCommand ?? (deleteCommand = new DelegateCommand(arg =>
                {
                    DeleteSelectedSortItem();
                }, arg => items?.Count > 0));
            }
        }

        public bool ValidateData()
        {
            bool consistent = true;

            // With one or no criterion there is nothing to compare. Criteria without a chosen row
            // or column are skipped, and the first repeated Index shows a message naming it and
            // stops the check. For example, picks of indexes 1, 3 and 1 fail on the third.
            if (items.Count > 1)
            {
                HashSet<int> sortByValues = new HashSet<int>();
                foreach (Item item in items)
                {
                    if (item.SelectedItem != null)
                    {
                        if (sortByValues.Contains(item.SelectedItem.Index))
                        {
                            consistent = false;

                            string message = string.Format(LocalizersRegistry.Localize("DuplicatedSortItem"), item.SelectedItem.DisplayText);

                            MSMessageBox.Show(message, LocalizersRegistry.Localize("Sheets"));
                            break;
                        }
                        else
                        {
                            sortByValues.Add(item.SelectedItem.Index);
                        }
                    }
                }
            }
            return consistent;
        }

        public Item SelectedCriterionItem
        {
            get
            {
                return selectedCriterionItem;
            }
            set
            {
                if (value != selectedCriterionItem)
                {
                    selectedCriterionItem = value;
                    NotifyPropertyChanged("SelectedCriterionItem");
                }
            }
        }

        int GetSelectedItemIndex()
        {
            return Items.IndexOf(SelectedCriterionItem);
        }

        void DeleteSelectedSortItem()
        {
            int index = GetSelectedItemIndex();

            // With no selected criterion the first one is removed.
            if (index < 0)
            {
                index = 0;
            }

            // Removing the first criterion passes its label to the next one, so the new top
            // criterion keeps the first-level label.
            if (index == 0 && items.Count > 1)
            {
                items[index + 1].Label = items[index].Label;
            }

            int newIndex = index;
            items.RemoveAt(index);

            // Selection moves to the criterion now at the removed position, or to the previous one
            // when the last was removed; with three criteria, removing index 2 selects index 1.
            // When the list becomes empty the selection is not updated.
            if (newIndex == items.Count)
            {
                newIndex--;
            }

            if (newIndex > -1)
            {
                SelectedCriterionItem = items[newIndex];
            }
        }

        void AddNewSortItem()
        {
            int currentIndex = GetSelectedItemIndex();

            Item newItem = new Item()
            {
                Label = LocalizersRegistry.Localize(Items.Count < 1
                        ? "SortByLabel" : "ThenByLabel"),
                Order = true,
                SelectedItem = null,
                SortItems = sortItems,
                OrderItems = orderItems,
                SelectedOrderItem = orderItems[0]
            };

            // Without a selection the new criterion is appended and selected; otherwise it goes
            // right after the selected one and the selection stays.
            if (currentIndex == -1)
            {
                Items.Add(newItem);
                SelectedCriterionItem = newItem;
            }
            else
            {
                items.Insert(currentIndex + 1, newItem);
            }
        }

        protected void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        void UpdateSortItems(bool resetSelectedItems)
        {
            SortItems = null;

            List<SortItem> sortItems = new List<SortItem>();
            // One entry per row of the active range when sorting by rows, otherwise one per
            // column.
            int range = IsByRows() ? ExcelLib.ActiveRange.RowsCount : ExcelLib.ActiveRange.ColumnsCount;
            
            for (int i = 0; i < range; ++i)
            {
                sortItems.Add(new SortItem(i, IsByRows(), hasHeaders));
            }

            SortItems = sortItems;

            // The default pick is the active cell's column offset from the range's top-left
            // column, falling back to 0 when outside the list; for a range starting at column 4
            // with the active cell in column 6 it is 2.
            int itemIndex = ExcelLib.ActiveRange.ActiveCell.Col - ExcelLib.ActiveRange.TopLeft.Col;

            if (itemIndex < 0 || itemIndex >= SortItems.Count)
            {
                itemIndex = 0;
            }

            // Only the first build creates the collection, with one sort-by criterion on that
            // default pick.
            if (items == null)
            {
                items = new ObservableCollection<Item>();
                items.Add(new Item()
                {
                    Label = LocalizersRegistry.Localize("SortByLabel"),
                    Order = true,
                    SortItems = sortItems,
                    SelectedItem = SortItems[itemIndex],
                    OrderItems = orderItems,
                    SelectedOrderItem = orderItems[0]
                });
            }
            else
            {
                foreach (Item item in items)
                {
                    if (resetSelectedItems)
                    {
                        // A reset sets null first, which clears each criterion's selection before
                        // the new list is handed over.
                        item.SortItems = null;
                    }

                    item.SortItems = SortItems;
                }

                if (items.Count == 1)
                {
                    // A single criterion is always moved to the first entry of the new list,
                    // whatever its previous pick.
                    items[0].SelectedItem = items[0].SortItems[0];
                }
            }
        }

        public CustomSortDialogViewModel(SortStoreOptionsNET lastOptions)
            : this()
        {
            // SetByRows always rebuilds the sort list and HasHeaders rebuilds it on a change,
            // before the stored criteria are mapped onto it.
            SetByRows(lastOptions.IsRow);
            HasHeaders = lastOptions.HasHeaders;
            IsCaseSensitive = lastOptions.CaseSensitive;

            ObservableCollection<Item> newItems = new ObservableCollection<Item>();

            int counter = 0;
            // The selection's top-left row or column is subtracted from each stored Index to get a
            // position in sortItems; with the selection starting at column 3, a criterion with
            // Index 5 selects sortItems[2].
            int offset;
            if (lastOptions.IsRow)
            {
                offset = lastOptions.Selection.TopLeft.Row;
            }
            else
            {
                offset = lastOptions.Selection.TopLeft.Col;
            }

            foreach (SortCriteria item in lastOptions.criteria)
            {
                // Only criteria with an Index above 0 are restored; each one's ascending flag sets
                // both Order and the matching order entry.
                if (item.Index > 0)
                {
                    // add the column/row header
                    newItems.Add(new Item()
                    {
                        Label = (counter == 0
                                ? LocalizersRegistry.Localize("SortByLabel") : LocalizersRegistry.Localize("ThenByLabel")),
                        Order = item.IsAscending,
                        SortItems = sortItems,
                        SelectedItem = sortItems[item.Index - offset],
                        OrderItems = orderItems,
                        SelectedOrderItem = orderItems[item.IsAscending ? 0 : 1]
                    });

                    counter++;
                }
            }

            // The restored list replaces the default criterion only when at least one criterion
            // was restored.
            if (counter > 0)
            {
                this.items = newItems;
            }

        }

        internal CustomSortDialogViewModel(CustomSortDialogViewModel other)
        {
            // This constructor does not chain to the default one, so every field is set here;
            // orderItems and sortByValues are shared with the source, not copied.
            this.hasHeaders = other.hasHeaders;
            this.isCaseSensitive = other.isCaseSensitive;
            this.orderItems = other.orderItems;
            this.sortByValues = other.sortByValues;
            this.selectedSortFilter = other.selectedSortFilter;

            // New SortItem objects are built for the copy; selectedSortFilter is assigned above
            // first because IsByRows reads it.
            this.sortItems = new List<SortItem>();

            foreach (var sortItem in other.sortItems)
            {
                this.sortItems.Add(new SortItem(sortItem.Index, IsByRows(), hasHeaders));
            }

            this.items = new ObservableCollection<Item>();

            foreach (Item otherItem in other.items)
            {
                // Criteria are matched by position: the index of the source's selected entry picks
                // the copy's entry at the same index, and criteria with no pick are dropped. An
                // order entry not found in the source falls back to ascending.
                int otherSelectedIndex = other.SortItems.IndexOf(otherItem.SelectedItem);

                if (otherSelectedIndex > -1)
                {
                    int otherOrderIndex = System.Math.Max(0, other.orderItems.IndexOf(otherItem.SelectedOrderItem));
                    SortItem sortItem = SortItems[otherSelectedIndex];

                    this.items.Add(new Item()
                    {
                        Label = otherItem.Label,
                        Order = otherItem.Order,
                        SelectedItem = sortItem,
                        SortItems = sortItems,
                        OrderItems = orderItems,
                        SelectedOrderItem = orderItems[otherOrderIndex]
                    });
                }
            }

            // If no criterion survived, items is set to null so UpdateSortItems takes its
            // first-build branch and creates the default criterion.
            if (this.items.Count == 0)
            {
                this.items = null;
                UpdateSortItems(true);
            }
        }
    }
}
