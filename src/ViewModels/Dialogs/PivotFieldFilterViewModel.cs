/*
 * Drives the checklist filter for a pivot field. It loads the field's items from ExcelLib, puts a
 * select-all entry at the front, and shows the list through a collection view whose ValuesFilter
 * matches items against the search text. The checked, unchecked and total counts cover only the
 * items that pass the search; they are rebuilt each time the view refreshes and adjusted as single
 * items are toggled. UpdateAllValuesItem reads these counts to set the select-all entry's
 * three-way state and to enable or disable OK. Applying sends every item's state back to ExcelLib;
 * clearing asks ExcelLib to remove the field's filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using MSAppNS;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class PivotFieldFilterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The cell the dialog was opened from; the first load of filter data is based on it.
        /// </summary>
        private ExcelLibInterop.CellAddress cell;
        /// <summary>
        /// The filter data currently loaded from ExcelLib. It supplies the table, filter and field
        /// ids used when applying or clearing, and it is replaced when another field is selected.
        /// </summary>
        private ExcelLibInterop.PivotFieldFilterData _data;
        private bool isFilterOkEnabled;
        /// <summary>
        /// The select-all entry, which is always the first item of FilteredMultiChoiceEntries.
        /// </summary>
        private SelectAllPivotFieldFilter allValues;
        private String filterText;
        /// <summary>
        /// These three counts cover only the items that pass the current search text, and they are
        /// refilled by ValuesFilter.
        /// </summary>
        private int checkedItemsCount;
        private int uncheckedItemsCount;
        private int totalItemsCount;
        private ICommand applyFilter = null;
        private ICommand clearFilter = null;
        private List<PivotFieldFilter> entries;


        List<Spreadsheet.ViewModels.SideBars.PivotTables.AxisField> _availableFields;
        private Spreadsheet.ViewModels.SideBars.PivotTables.AxisField _selectedField;
        /// <summary>
        /// True when any item was unchecked at load time, meaning a checklist filter is already in
        /// effect.
        /// </summary>
        private bool _hasMultiChoiceFilter;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Offers a choice among the row fields when the filtered field is in rows, and among the
        /// column fields otherwise.
        /// </summary>
        public PivotFieldFilterViewModel(ExcelLibInterop.CellAddress cell)
        {
            this.cell = cell;
            _data = ExcelLibInterop.ExcelLib.GetPivotFilterData(cell);

            if (ViewModelsFactory.PivotTableSideBarViewModel.PivotFields.RowsViewModel.HasField(_data.FieldId))
            {
                AvailableFields = ViewModelsFactory.PivotTableSideBarViewModel.PivotFields.RowsViewModel.FieldsWithoutValuesField;
            }
            else
            {
                AvailableFields = ViewModelsFactory.PivotTableSideBarViewModel.PivotFields.ColumnsViewModel.FieldsWithoutValuesField;
            }

            // Fields are matched by comparing their Index string with the FieldId as text; when no
            // field matches, the selected field is null. The backing field is set directly so that
            // the SelectedField setter does not reload the data.
            _selectedField = AvailableFields.Find(c => c.Index == _data.FieldId.ToString());

            allValues = new SelectAllPivotFieldFilter(this, true);
            List<PivotFieldFilter> tmp = new List<PivotFieldFilter>();
            tmp.Add(allValues);
            checkedItemsCount = 0;
            uncheckedItemsCount = 0;
            totalItemsCount = 0;
            foreach (var item in _data.FilterData)
            {
                tmp.Add(new PivotFieldFilter(this, item.IsChecked, item.Title));
                if (item.IsChecked)
                {
                    checkedItemsCount++;
                }
                else
                {
                    uncheckedItemsCount++;
                }
            }
            // The counts from this loop are used only to decide whether a filter is already in
            // effect; they are cleared again right after.
            _hasMultiChoiceFilter = uncheckedItemsCount > 0;
            FilteredMultiChoiceEntries = tmp;

            FilteredEntries = CollectionViewSource.GetDefaultView(FilteredMultiChoiceEntries);
            // The counts are zeroed before the filter is attached, because attaching it makes the
            // view re-evaluate each item through ValuesFilter, which counts the visible items
            // again from zero.
            checkedItemsCount = 0;
            uncheckedItemsCount = 0;
            totalItemsCount = 0;
            FilteredEntries.Filter = ValuesFilter;
            UpdateAllValuesItem();
        }

        public List<PivotFieldFilter> FilteredMultiChoiceEntries
        {
            get => entries;
            internal set
            {
                if (value != entries)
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
                    // The counts restart at zero, so the Refresh below can recount only the items
                    // that match the new text, after which the select-all entry is updated.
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

        public ICommand ClearPivotFieldFilterCommand
        {
            get
            {
                if (clearFilter == null)
                    clearFilter = new DelegateCommand(
                        delegate (Object arg)
                        {
                            DoClearFilter();
                        });
                return clearFilter;
            }
        }

        public List<Spreadsheet.ViewModels.SideBars.PivotTables.AxisField> AvailableFields
        {
            get { return _availableFields; }
            private set
            {
                if (value != _availableFields)
                {
                    _availableFields = value;
                    RaisePropertyChanged(nameof(AvailableFields));
                    RaisePropertyChanged(nameof(HasMultipleFields));
                }
            }
        }

        public Spreadsheet.ViewModels.SideBars.PivotTables.AxisField SelectedField
        {
            get { return _selectedField; }
            set
            {
                if (value != _selectedField)
                {
                    _selectedField = value;
                    UpdateOnSelectedFieldChange();
                    RaisePropertyChanged(nameof(SelectedField));
                }
            }
        }

        /// <summary>
        /// Reloads the checklist for the newly chosen field in the same table, and rebuilds the
        /// entries, the view and the counts the same way the constructor does. It then re-announces
        /// the filter flags that come from the new data.
        /// </summary>
        private void UpdateOnSelectedFieldChange()
        {
            // The field's Index is a string, so it is parsed to the integer id that ExcelLib
            // expects.
            _data = ExcelLibInterop.ExcelLib.GetPivotFilterData(_data.TableId, int.Parse(_selectedField.Index));


            allValues = new SelectAllPivotFieldFilter(this, true);
            List<PivotFieldFilter> tmp = new List<PivotFieldFilter>();
            tmp.Add(allValues);

            checkedItemsCount = 0;
            uncheckedItemsCount = 0;
            totalItemsCount = _data.FilterData.Count;
            foreach (var item in _data.FilterData)
            {
                tmp.Add(new PivotFieldFilter(this, item.IsChecked, item.Title));
                if (item.IsChecked)
                {
                    checkedItemsCount++;
                }
                else
                {
                    uncheckedItemsCount++;
                }
            }

            _hasMultiChoiceFilter = uncheckedItemsCount > 0;
            FilteredMultiChoiceEntries = tmp;

            FilteredEntries = CollectionViewSource.GetDefaultView(FilteredMultiChoiceEntries);
            checkedItemsCount = 0;
            uncheckedItemsCount = 0;
            totalItemsCount = 0;
            FilteredEntries.Filter = ValuesFilter;

            RaisePropertyChanged(nameof(HasValuesFilter));
            RaisePropertyChanged(nameof(HasLabelsFilter));
            RaisePropertyChanged(nameof(CanClearFilter));

            UpdateAllValuesItem();
        }

        /// <summary>
        /// A null field list gives false, because the lifted comparison of null with 1 is false.
        /// </summary>
        public bool HasMultipleFields => _availableFields?.Count > 1;

        public bool HasValuesFilter => _data.HasValueFilter;

        public bool HasLabelsFilter => _data.HasLabelFilter;

        /// <summary>
        /// Clearing is offered when the field has a value filter, a label filter, or at least one
        /// item that was unchecked at load.
        /// </summary>
        public bool CanClearFilter => HasValuesFilter || HasLabelsFilter || _hasMultiChoiceFilter;

        void RaisePropertyChanged(String v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }

        /// <summary>
        /// Sets the select-all entry's label and state from the visible counts. With 3 visible
        /// items, 2 checked and 1 unchecked, it shows the mixed (null) state and keeps OK enabled.
        /// When no item is visible, both counts equal 0, so OK is disabled.
        /// </summary>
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

            // When every visible item is unchecked, OK is disabled, so a filter that hides every
            // item cannot be applied.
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

        /// <summary>
        /// Called when an entry's check state changes. For an ordinary item it moves one count from
        /// the old state to the new one and updates the select-all entry. For the select-all entry
        /// it pushes its new state to every visible item.
        /// </summary>
        internal void SetCheckState(PivotFieldFilter which, bool? oldValue, bool? newValue)
        {
            if (which != allValues)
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
                if (newValue.HasValue)
                {
                    // Only the items that pass the search text are changed; items hidden by the
                    // search keep their state.
                    foreach (var item in FilteredEntries)
                    {
                        (item as PivotFieldFilter).IsChecked = newValue;
                    }
                    // Once the visible items have been set, the counts are written directly from
                    // the visible total, matching the state that was just applied.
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
        /// The view's filter callback. The select-all entry always passes and is never counted. Any
        /// other item passes when the search text is empty or appears in its DisplayText, ignoring
        /// case, so the text "an" matches both "Banana" and "ANT". Each item that passes is added
        /// to the counts.
        /// </summary>
        private bool ValuesFilter(object item)
        {
            bool resp = true;
            if (item is PivotFieldFilter filter)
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
            var data = new ExcelLibInterop.PivotFieldFilterData();
            data.TableId = _data.TableId;
            data.FilterId = _data.FilterId;
            data.FieldId = _data.FieldId;
            data.FilterData = new List<ExcelLibInterop.FilterItem>();
            // Every item is sent, including the ones hidden by the search text; only the
            // select-all entry is left out.
            foreach (var item in FilteredMultiChoiceEntries)
            {
                if (item != allValues)
                {
                    PivotFieldFilter fieldFilter = item;
                    var filterItem = new ExcelLibInterop.FilterItem
                    {
                        IsChecked = fieldFilter.IsChecked.Value,
                        Title = fieldFilter.DisplayText
                    };
                    data.FilterData.Add(filterItem);
                }
            }
            // After ExcelLib applies the new filter, the selection view model is told about the
            // change.
            ExcelLibInterop.ExcelLib.SetPivotFilterData(data, ViewModelsFactory.DocumentViewModel);
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }

        /// <summary>
        /// Removes the filter from the whole field through ExcelLib using the loaded table and
        /// field ids, then notifies the selection view model in the same way as applying.
        /// </summary>
        private void DoClearFilter()
        {
            ExcelLibInterop.ExcelLib.ClearPivotFieldFilter(_data.TableId, _data.FieldId, ViewModelsFactory.DocumentViewModel);
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }
    }
}
