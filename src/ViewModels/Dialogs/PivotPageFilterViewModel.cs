/*
 * Backs a pivot page-filter drop-down: a list of checkable values headed by a select-all entry, a
 * text box that narrows the visible values, and a command that sends the checked state back to the
 * pivot table. The constructor loads the values for a cell from ExcelLib and wraps each in a
 * PivotPageFilter that points back to this view model. When an entry's check changes it calls
 * SetCheckState, which keeps running counts of checked and unchecked visible values.
 * UpdateAllValuesItem turns those counts into the select-all state and whether OK is enabled, and
 * ValuesFilter rebuilds the counts each time the view is refreshed.
 */
using MSAppNS;
using OfficeSuite.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class PivotPageFilter : INotifyPropertyChanged
    {
        /// <summary>
        /// A weak reference, so an entry does not keep the view model alive; once the target is
        /// gone, check changes are only stored on the entry.
        /// </summary>
        protected WeakReference<PivotPageFilterViewModel> vm;
        protected bool? isChecked;
        private string displayText;

        internal PivotPageFilter(PivotPageFilterViewModel vm, bool? isChecked, string stringid)
        {
            this.vm = new WeakReference<PivotPageFilterViewModel>(vm);
            this.isChecked = isChecked;
            DisplayText = stringid;
        }

        public string DisplayText 
        {
            get
            {
                return displayText;
            }
            set
            {
                if (value != displayText)
                {
                    displayText = value;
                    // AutomationId mirrors DisplayText, so a change to the text is announced under
                    // both names.
                    RaisePropertyChanged("DisplayText");
                    RaisePropertyChanged("AutomationId");
                }
            }
        }

        public string AutomationId
        {
            get
            {
                return DisplayText;
            }
        }

        public virtual bool? IsChecked
        {
            get
            {
                return isChecked;
            }

            set
            {
                if (value != isChecked)
                {
                    var oldValue = isChecked;
                    // The new value is stored before SetCheckState runs, and the old one is passed
                    // along so the view model can move this entry from one count to the other.
                    isChecked = value;
                    PivotPageFilterViewModel target;
                    if (vm.TryGetTarget(out target) && target != null)
                    {
                        target.SetCheckState(this, oldValue, value);
                    }
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Entries are leaves: they report no children.
        /// </summary>
        public List<MultiChoiceData> Children => null;

        public bool HasChild => false;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(String v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }
    }

    internal class SelectAllPivotPageFilter : PivotPageFilter
    {
        internal SelectAllPivotPageFilter(PivotPageFilterViewModel vm, bool? isChecked) :
            base(vm, isChecked, LocalizersRegistry.Localize("SelectAllValue"))
        {
        }

        /// <summary>
        /// Sets the select-all check from the view model's counts rather than through IsChecked,
        /// raises IsChecked for the bound check box, and then reports to SetCheckState.
        /// </summary>
        internal void SetChecked(bool? value)
        {
            if (isChecked != value)
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
                PivotPageFilterViewModel target;
                bool? tmp = isChecked;
                if (vm.TryGetTarget(out target) && target != null)
                {
                    target.SetCheckState(this, tmp, value);
                }
            }
        }
    }

    public class PivotPageFilterViewModel : INotifyPropertyChanged
    {
        private ExcelLibInterop.CellAddress cell;
        private ExcelLibInterop.PivotPageFilterData _data;
        private bool isFilterOkEnabled;
        private SelectAllPivotPageFilter allValues;
        private String filterText;
        private int checkedItemsCount;
        private int uncheckedItemsCount;
        /// <summary>
        /// Counts over visible value entries only, select-all excluded; an entry whose IsChecked is
        /// null is in the total but in neither of the other two counts.
        /// </summary>
        private int totalItemsCount;
        private ICommand applyFilter = null;
        private List<PivotPageFilter> entries;

        public event PropertyChangedEventHandler PropertyChanged;

        public PivotPageFilterViewModel(ExcelLibInterop.CellAddress cell)
        {
            this.cell = cell;
            // Fetches the current title and check pairs for the page field at this cell; its
            // TableId and FilterId are reused when the filter is written back.
            _data = ExcelLibInterop.ExcelLib.PivotPageFilterItems(cell);

            // Select-all is always the first entry; ValuesFilter relies on index 0 to let it
            // through without counting it.
            allValues = new SelectAllPivotPageFilter(this, true);
            List<PivotPageFilter> tmp = new List<PivotPageFilter>();
            tmp.Add(allValues);
            foreach (var item in _data.FilterData)
            {
                tmp.Add(new PivotPageFilter(this, item.IsChecked, item.Title));
            }
            FilteredMultiChoiceEntries = tmp;

            FilteredEntries = CollectionViewSource.GetDefaultView(FilteredMultiChoiceEntries);
            // Assigning Filter makes the view re-evaluate its items, so ValuesFilter has filled
            // the counters before UpdateAllValuesItem reads them.
            FilteredEntries.Filter = ValuesFilter;
            UpdateAllValuesItem();
        }

        public List<PivotPageFilter> FilteredMultiChoiceEntries
        {
            get => entries;
            internal set
            {
                if(value != entries)
                {
                    entries = value;
                    RaisePropertyChanged("FilteredMultiChoiceEntries");
                }
            }
        }

        public ICollectionView FilteredEntries { get; private set; }

        public string FilterText
        {
            get
            {
                return filterText;
            }

            set
            {
                if (value != filterText)
                {
                    filterText = value;
                    RaisePropertyChanged("FilterText");
                    // The counters are zeroed before Refresh because ValuesFilter adds to them for
                    // every entry it lets through; without the reset, each refresh would count the
                    // same entries again.
                    checkedItemsCount = 0;
                    uncheckedItemsCount = 0;
                    totalItemsCount = 0;

                    FilteredEntries.Refresh();
                    UpdateAllValuesItem();
                }
            }
        }

        public bool IsFilterOkEnabled
        {
            get
            {
                return isFilterOkEnabled;
            }

            set
            {
                if (value != isFilterOkEnabled)
                {
                    isFilterOkEnabled = value;
                    RaisePropertyChanged("IsFilterOkEnabled");
                }
            }
        }

        public ICommand ApplyMultiChoiceFilter
        {
            get
            {

                if (applyFilter == null)
                    applyFilter = new DelegateCommand(
                        delegate (Object arg)
                        {
                            DoApplyFilter();
                        });

                return applyFilter;
            }
        }

        void RaisePropertyChanged(String v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }

        private void UpdateAllValuesItem()
        {
            if (string.IsNullOrEmpty(filterText))
            {
                allValues.DisplayText = LocalizersRegistry.Localize("SelectAllValue");
            }
            else
            {
                allValues.DisplayText = LocalizersRegistry.Localize("SelectAllSelectedValues");
            }

            // Example: 5 visible values with 2 checked and 3 unchecked reach the last branch,
            // giving an indeterminate select-all and an enabled OK. When no value matches the
            // filter text, all three counts are 0, so the first branch disables OK.
            if (uncheckedItemsCount == totalItemsCount)
            {
                IsFilterOkEnabled = false;
                allValues.SetChecked(false);
            }
            else if (checkedItemsCount == totalItemsCount)
            {
                IsFilterOkEnabled = true;
                allValues.SetChecked(true);
            }
            else
            {
                IsFilterOkEnabled = true;
                allValues.SetChecked(null);
            }
        }

        internal void SetCheckState(PivotPageFilter which, bool? oldValue, bool? newValue)
        {
            // A single value changed: it moves between the counts, so true to false turns checked
            // 3 into 2 and unchecked 1 into 2, then select-all is recomputed.
            if(which != allValues)
            {
                //Remove old value.
                if (oldValue.HasValue)
                {
                    if (oldValue.Value)
                    {
                        checkedItemsCount--;
                    }
                    else
                    {
                        uncheckedItemsCount--;
                    }
                }

                // Add the new one.
                if (newValue.HasValue)
                {
                    if (newValue.Value)
                    {
                        checkedItemsCount++;
                    }
                    else
                    {
                        uncheckedItemsCount++;
                    }
                }

                UpdateAllValuesItem();
            }
            else
            {
                // Select-all was set, so the value goes to every visible entry only; entries
                // hidden by the filter text keep their state. Each entry's own setter also reports
                // back here, and afterwards the counts are set outright to all checked or all
                // unchecked. A null value changes no entries.
                if (newValue.HasValue)
                {
                    foreach (var item in FilteredEntries)
                    {
                        (item as PivotPageFilter).IsChecked = newValue;
                    }
                    if (newValue.Value)
                    {
                        checkedItemsCount = totalItemsCount;
                        uncheckedItemsCount = 0;
                    }
                    else
                    {
                        checkedItemsCount = 0;
                        uncheckedItemsCount = totalItemsCount;
                    }
                }
            }
        }

        /// <summary>
        /// Predicate of the view: an entry passes when the filter text is empty or is a
        /// case-insensitive substring of its DisplayText, and each passing value entry is counted.
        /// Select-all always passes and is never counted.
        /// </summary>
        private bool ValuesFilter(object item)
        {
            bool resp = true;
            if (item is PivotPageFilter filter)
            {
                if (filter != FilteredMultiChoiceEntries[0])
                {
                    resp = String.IsNullOrEmpty(filterText) || filter.DisplayText.ToLower().Contains(filterText.ToLower());
                    if (resp)
                    {
                        totalItemsCount++;
                        if (filter.IsChecked.HasValue)
                        {
                            if (filter.IsChecked.Value)
                            {
                                checkedItemsCount++;
                            }
                            else
                            {
                                uncheckedItemsCount++;
                            }
                        }
                    }
                }
            }

            return resp;
        }

        private void DoApplyFilter()
        {
            var data = new ExcelLibInterop.PivotPageFilterData();
            data.TableId = _data.TableId;
            data.FilterId = _data.FilterId;
            data.FilterData = new List<ExcelLibInterop.FilterItem>();
            // Every value entry is sent, including ones hidden by the filter text, so their state
            // is kept; select-all is skipped because it is no pivot item.
            foreach (var item in FilteredMultiChoiceEntries)
            {
                if (item != allValues)
                {
                    PivotPageFilter fieldFilter = item;
                    var filterItem = new ExcelLibInterop.FilterItem
                    {
                        IsChecked = fieldFilter.IsChecked.Value,
                        Title = fieldFilter.DisplayText
                    };
                    data.FilterData.Add(filterItem);
                }
            }
            // Writes the filter to the pivot table, then tells the selection view model that a
            // filter changed.
            ExcelLibInterop.ExcelLib.SetPivotPageFilter(data, ViewModelsFactory.DocumentViewModel);
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }
    }
}
