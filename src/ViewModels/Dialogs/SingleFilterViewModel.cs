/*
 * Backs the filter drop-down for one column of a filtered range. The constructor reads the
 * column's current filter and its distinct values from ExcelLib. It then builds a check list whose
 * first entry is a tri-state "select all", followed by an optional blanks entry, date entries
 * (partly checked ones expanded into a tree) and plain values. A collection view hides entries
 * that do not match the search text, and its filter callback also counts the checked and unchecked
 * visible entries that drive the "all" entry and the OK button. The Is... properties classify the
 * existing filter, and each Apply method sends a fresh FilterUIData carrying the original Id and
 * FilterIndex to ExcelLib.SetFilter, then tells the selection view model that filtering changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ExcelLibInterop;
using System.ComponentModel;
using System.Windows.Data;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class SingleFilterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Kept so ReconstructOldFilter can rebuild the dialog for the same cell.
        /// </summary>
        private CellAddress _cell;
        /// <summary>
        /// The filter set on the column when the dialog opened; SetCalcOperator may change its
        /// Type.
        /// </summary>
        private readonly FilterUIData _originalData;
        /// <summary>
        /// The column's distinct values with their numeric forms, dates and per-kind counts; source
        /// of the check list and of value lookups.
        /// </summary>
        private readonly FilterUIData _mcFilter;
        
        private  List<MultiChoiceData> _mcEntries;
        /// <summary>
        /// Read by InitOperators only on the first access to Operators, and by ConvertToString and
        /// SetCalcOperator on every call.
        /// </summary>
        public bool UseDate { get; set; } = false;
        private string _value1;
        private string _value2;
        private bool _isOr;
        private List<OperatorData> _operators;

        private OperatorData _operator1;
        private OperatorData _operator2;
        /// <summary>
        /// Null when the column offers no blanks entry.
        /// </summary>
        private MultiChoiceData _blankValues;

        /// <summary>
        /// Always the first entry of MultiChoiceEntries.
        /// </summary>
        private SelectAllChoicesData _allValues;
        /// <summary>
        /// Counts cover the entries the search currently shows, excluding the "all" entry.
        /// ValuesFilter rebuilds them on each refresh and SetCheckState adjusts them; indeterminate
        /// entries count toward the total only.
        /// </summary>
        private int _checkedItemsCount;
        private int _uncheckedItemsCount;
        private int _totalItemsCount;

        ICommand _applyMultiChoiceFilter;
        ICommand _clearFilter;
        ICommand _sortFilterAscending;
        ICommand _sortFilterDescending;

        private string _filterText;
        private bool _isFilterOkEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        internal SingleFilterViewModel(CellAddress cell, bool oldFilterDataConstruct)
        {
            _cell = cell;
            // Fetched first because the blanks state and the checked values come from it.
            _originalData = ExcelLib.FilterForCell(cell);
            // The flag picks which ExcelLib builder supplies the value list; ReconstructOldFilter
            // passes true.
            if (oldFilterDataConstruct)
                _mcFilter = ExcelLib.BuildMultiChoiceFilter(cell);
            else
                _mcFilter = ExcelLib.BuildMultiChoiceFilterNew(cell);

            var mcEntries = new List<MultiChoiceData>();

            _allValues = new SelectAllChoicesData(this, true);
            mcEntries.Add(_allValues);

            _totalItemsCount = 0;
            // A blanks entry is offered only when the value list has blanks; its check state comes
            // from the current filter.
            if (_mcFilter.MultiChoiceData.ShowBlanks)
            {
                _blankValues = new MultiChoiceData(this, _originalData.MultiChoiceData.ShowBlanks, LocalizersRegistry.Localize("BlankValues"));
                mcEntries.Add(_blankValues);
            }

            // Stays null unless the current filter is a multi-choice one; null means every value
            // starts checked.
            HashSet<string> checkedValues = null;
            if(_originalData.Type == FilterType.MultiChoice)
            {
                checkedValues = new HashSet<string>();
                foreach(var cv in _originalData.MultiChoiceData.Data)
                {
                    checkedValues.Add(cv);
                }
            }

            for (int i = 0; i < _mcFilter.MultiChoiceData.Dates.Count; i++)
            {
                var date = _mcFilter.MultiChoiceData.Dates[i];
                var checkState = _mcFilter.MultiChoiceData.DatesCheckState[i];
                // Parsed to int to give the entry its numeric value; a date string that is not an
                // integer makes int.Parse throw here.
                mcEntries.Add(new MultiChoiceData(this, checkState, date, true, int.Parse(date)));
                // Partly checked dates get their children built now, so the tree shows which
                // sub-parts are selected.
                if (!checkState.HasValue)
                {
                    ConstructCheckTree(mcEntries.Last(), mcEntries.Last().DisplayText, 0);
                }
            }

            for (int i = 0; i < _mcFilter.MultiChoiceData.Data.Count; i++)
            {
                var data = _mcFilter.MultiChoiceData.Data[i];
                var val = _mcFilter.MultiChoiceData.Values[i];

                // Example: with an existing multi-choice filter on "a" only, value "a" starts
                // checked and "b" unchecked; with any other filter type both start checked.
                bool isDataChecked = checkedValues != null && checkedValues.Contains(data) || checkedValues == null;
                
                mcEntries.Add(new MultiChoiceData(this, isDataChecked, data, false, val));
            }
            
            MultiChoiceEntries = mcEntries;

            FilteredMultiChoiceEntries = CollectionViewSource.GetDefaultView(this.MultiChoiceEntries);
            // Assigning Filter makes the view evaluate every entry through ValuesFilter, which is
            // what fills the item counters, so UpdateAllValuesItem has to come after this line.
            FilteredMultiChoiceEntries.Filter = ValuesFilter;

            UpdateAllValuesItem();
            // These flags depend only on _mcFilter; they are raised so bound views pick up the
            // initial values.
            RaisePropertyChanged("IsTextFiltersPreferred");
            RaisePropertyChanged("IsNumberFiltersPreferred");
            RaisePropertyChanged("IsDateFiltersPreferred");
        }


        /// <summary>
        /// Builds the children of a partly checked date node from ExcelLib, one level at a time.
        /// Each child that can expand and is itself indeterminate is filled recursively, with the
        /// path key extended by "|" and the child's value; for example, path "A" and child value 7
        /// give "A|7" for the next level. Children get null where top-level entries pass this view
        /// model, and the expanded node as their parent.
        /// </summary>
        void ConstructCheckTree(MultiChoiceData itemToExpand, string currentDate, int level) {
            var node = ExcelLib.expandMultiChoiceFilter(0, level, currentDate);
            for(int i = 0; i < node.Values.Count; i++)
            {
                var md = new MultiChoiceData(null, node.CheckState[i], node.StrValues[i], node.IsExpandable[i], node.Values[i], level + 1, itemToExpand);
                if (md.HasChild)
                {
                    if (!md.IsChecked.HasValue)
                        ConstructCheckTree(md, currentDate + "|" + md.Value.ToString(), level + 1);
                }
                
                itemToExpand.Children.Add(md);
            }
        }        

        /// <summary>
        /// Builds a second view model for the same cell with the first value-list builder, leaving
        /// this one unchanged.
        /// </summary>
        public SingleFilterViewModel ReconstructOldFilter()
        {
            return new SingleFilterViewModel(_cell, true);
        }

        /// <summary>
        /// For any counts exactly one of the three preference flags is true: texts win ties with
        /// numbers or dates, numbers win ties with dates, and dates need a strict majority.
        /// Example: 2 texts, 2 numbers and 5 dates select dates; 3, 3 and 0 select text.
        /// </summary>
        public bool IsTextFiltersPreferred
        {
            get
            {
                return _mcFilter.MultiChoiceData.NumOfTexts >= _mcFilter.MultiChoiceData.NumOfNumbers
                    && _mcFilter.MultiChoiceData.NumOfTexts >= _mcFilter.MultiChoiceData.NumOfDates;
            }
        }

        public bool IsNumberFiltersPreferred
        {
            get
            {
                return _mcFilter.MultiChoiceData.NumOfTexts < _mcFilter.MultiChoiceData.NumOfNumbers
                    && _mcFilter.MultiChoiceData.NumOfDates <= _mcFilter.MultiChoiceData.NumOfNumbers;
            }
        }

        public bool IsDateFiltersPreferred
        {
            get
            {
                return _mcFilter.MultiChoiceData.NumOfTexts < _mcFilter.MultiChoiceData.NumOfDates
                    && _mcFilter.MultiChoiceData.NumOfNumbers < _mcFilter.MultiChoiceData.NumOfDates;
            }
        }



        /// <summary>
        /// True when the current filter matches any option offered in the date filter menu.
        /// </summary>
        public bool HasDateFilters
        {
            get
            {
                return IsDateEqualFilter || IsDateBeforeFilter || IsDateAfterFilter ||
                    IsDateBetweenFilter || IsDateTomorrow || IsDateToday || IsDateYesterday ||
                    IsDateNextWeek || IsDateThisWeek || IsDateLastWeek ||
                    IsDateNextMonth || IsDateThisMonth || IsDateLastMonth ||
                    IsDateNextQuarter || IsDateThisQuarter || IsDateLastQuarter ||
                    IsDateNextYear || IsDateThisYear || IsDateLastYear ||
                    IsDateYearToDate || IsDateAllDatesInPeriodFilter || IsDateCustomFilter;
            }
        }

        /// <summary>
        /// Date wording over the comparison checks: equal, before, after and between reuse
        /// IsEqualFilter, IsLessFilter, IsGreaterFilter and IsBetweenFilter.
        /// </summary>
        public bool IsDateEqualFilter
        {
            get { return IsEqualFilter; }
        }

        public bool IsDateBeforeFilter
        {
            get { return IsLessFilter; }
        }

        public bool IsDateAfterFilter
        {
            get { return IsGreaterFilter; }
        }

        public bool IsDateBetweenFilter
        {
            get { return IsBetweenFilter; }
        }

        /// <summary>
        /// True only when the current filter is a predefined date filter of exactly the given kind;
        /// every period property below goes through this check.
        /// </summary>
        internal bool CheckPredefinedDateFilter(PredefinedDateFilterType filter)
        {
            return _originalData != null && _originalData.Type == FilterType.PredefinedDate
                            && _originalData.PredefinedDateData.PredefinedDateFilter == filter;
        }
        public bool IsDateTomorrow
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Tomorrow);
            }
        }

        public bool IsDateToday
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Today);
            }
        }
        public bool IsDateYesterday
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Yesterday);
            }
        }
        public bool IsDateNextWeek
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.NextWeek);
            }
        }
        public bool IsDateThisWeek
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.ThisWeek);
            }
        }
        public bool IsDateLastWeek
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.LastWeek);
            }
        }
        public bool IsDateNextMonth
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.NextMonth);
            }
        }
        public bool IsDateThisMonth
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.ThisMonth);
            }
        }
        public bool IsDateLastMonth
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.LastMonth);
            }
        }
        public bool IsDateNextQuarter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.NextQuarter);
            }
        }
        public bool IsDateThisQuarter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.ThisQuarter);
            }
        }
        public bool IsDateLastQuarter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.LastQuarter);
            }
        }
        public bool IsDateNextYear
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.NextYear);
            }
        }
        public bool IsDateThisYear
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.ThisYear);
            }
        }
        public bool IsDateLastYear
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.LastYear);
            }
        }
        public bool IsDateYearToDate
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.YearToDate);
            }
        }

        /// <summary>
        /// True when the predefined filter is any single quarter or month.
        /// </summary>
        public bool IsDateAllDatesInPeriodFilter
        {
            get
            {
                return IsDateQ1Filter || IsDateQ2Filter || IsDateQ3Filter || IsDateQ4Filter ||
                    IsDateJanFilter || IsDateFebFilter || IsDateMarFilter || IsDateAprFilter || IsDateMayFilter || IsDateJunFilter ||
                    IsDateJulFilter || IsDateAugFilter || IsDateSepFilter || IsDateOctFilter || IsDateNovFilter || IsDateDecFilter;
            }
        }

        public bool IsDateQ1Filter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Q1);
            }
        }
        public bool IsDateQ2Filter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Q2);
            }
        }
        public bool IsDateQ3Filter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Q3);
            }
        }
        public bool IsDateQ4Filter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Q4);
            }
        }
        public bool IsDateJanFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Jan);
            }
        }
        public bool IsDateFebFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Feb);
            }
        }
        public bool IsDateMarFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Mar);
            }
        }
        public bool IsDateAprFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Apr);
            }
        }
        public bool IsDateMayFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.May);
            }
        }

        public bool IsDateJunFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Jun);
            }
        }


        public bool IsDateJulFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Jul);
            }
        }
        public bool IsDateAugFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Aug);
            }
        }
        public bool IsDateSepFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Sep);
            }
        }
        public bool IsDateOctFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Oct);
            }
        }
        public bool IsDateNovFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Nov);
            }
        }
        public bool IsDateDecFilter
        {
            get
            {
                return CheckPredefinedDateFilter(PredefinedDateFilterType.Dec);
            }
        }

        public string FilterText
        {
            get
            {
                return _filterText;
            }
            set
            {
                if (value != _filterText)
                {
                    _filterText = value;
                    RaisePropertyChanged("FilterText");
                    // Counters are zeroed before Refresh because ValuesFilter adds to them for
                    // each shown entry; without this the counts would accumulate across searches.
                    _checkedItemsCount = 0;
                    _uncheckedItemsCount = 0;
                    _totalItemsCount = 0;
                    this.FilteredMultiChoiceEntries.Refresh();
                    // Runs after the refresh, so the "all" entry and the OK button reflect only
                    // the entries now shown.
                    UpdateAllValuesItem();
                }
            }
        }

        /// <summary>
        /// Filter callback of the collection view. Besides deciding visibility, it counts the shown
        /// entries by check state, and those counts accumulate, so each refresh needs the counters
        /// zeroed first.
        /// </summary>
        bool ValuesFilter(object item)
        {
            var show = true;
            var data = item as MultiChoiceData;
            // The "all" entry is always shown and never counted.
            if (data == MultiChoiceEntries[0])
                return true;

            // Case-insensitive substring match done by lower-casing both sides; an empty search
            // shows everything. Example: search "ab" shows "Cab" but not "Ba".
            show = string.IsNullOrEmpty(_filterText) || data.DisplayText.ToLower().Contains(_filterText.ToLower());
            if (show)
            {
                _totalItemsCount++;
                // An indeterminate date node adds to the total but to neither count, so the "all"
                // entry cannot be fully checked while such a node is shown.
                if (data.IsChecked.HasValue)
                {
                    if (data.IsChecked.Value)
                        _checkedItemsCount++;
                    else
                        _uncheckedItemsCount++;
                }
            }
            return show;
        }

        /// <summary>
        /// View over MultiChoiceEntries with ValuesFilter applied; the apply and select-all logic
        /// iterate this view, so hidden entries are left out of both.
        /// </summary>
        public ICollectionView FilteredMultiChoiceEntries { get; set; }

        public List<MultiChoiceData> MultiChoiceEntries
        {
            get
            {
                return _mcEntries;
            }

            internal set
            {
                if (value != _mcEntries)
                {
                    _mcEntries = value;
                    RaisePropertyChanged("MultiChoiceEntries");
                }
            }
        }

        public string ColumnName
        {
            get
            {
                return _originalData.ColumnName;
            }
        }

        /// <summary>
        /// Display strings of the column's distinct values, in the order of _mcFilter's value list.
        /// </summary>
        public List<string> Values
        {
            get
            {
                return _mcFilter.MultiChoiceData.Data;
            }
        }

        public string Value1
        {
            get
            {
                return _value1;
            }
            set
            {
                if (value != _value1)
                {
                    _value1 = value;
                    RaisePropertyChanged("Value1");
                    // A new value can change whether the comparison filter may be applied, so that
                    // flag is re-announced.
                    RaisePropertyChanged("CanApplyCompFilterChanges");
                }
            }
        }


        public string Value2
        {
            get
            {
                return _value2;
            }
            set
            {
                if (value != _value2)
                {
                    _value2 = value;
                    RaisePropertyChanged("Value2");
                    RaisePropertyChanged("CanApplyCompFilterChanges");
                }
            }
        }

        /// <summary>
        /// IsAnd and IsOr share the single _isOr field; each setter raises both names, so the two
        /// radio buttons stay opposite.
        /// </summary>
        public bool IsAnd
        {
            get
            {
                return !_isOr;
            }
            set
            {
                // A change is needed exactly when the requested IsAnd equals the stored IsOr.
                // Example: with _isOr true, setting IsAnd to true stores false.
                if (value == _isOr)
                {
                    _isOr = !value;
                    RaisePropertyChanged("IsAnd");
                    RaisePropertyChanged("IsOr");
                }
            }
        }

        public bool IsOr
        {
            get
            {
                return _isOr;
            }
            set
            {
                if (value != _isOr)
                {
                    _isOr = value;
                    RaisePropertyChanged("IsAnd");
                    RaisePropertyChanged("IsOr");
                }
            }
        }

        public List<OperatorData> Operators
        {
            get
            {
                // Built on first access and cached, so UseDate must be set before the list is
                // first read.
                return _operators ?? (_operators = InitOperators());
            }
        }

        List<OperatorData> InitOperators()
        {
            // Each label key is paired with the operator code written into filters, and the third
            // argument marks the negated text operators 101, 103 and 105. The entry with code 0 is
            // the empty choice.
            var list = new List<OperatorData>()
                {
                    new OperatorData() { OperatorType = 0 ,  DisplayText = ""},
                    new OperatorData(1, "OT_Equal", false),
                    new OperatorData(4, "OT_NotEqual", false)
                };
            // Both branches use the same codes; only the labels switch to date wording.
            if (UseDate)
            {
                list.Add(new OperatorData(6, "OT_After", false));
                list.Add(new OperatorData(5, "OT_AfterOrEqual", false));
                list.Add(new OperatorData(2, "OT_Before", false));
                list.Add(new OperatorData(3, "OT_BeforeOrEqual", false));
            }
            else
            {
                list.Add(new OperatorData(6, "OT_GreaterThan", false));
                list.Add(new OperatorData(5, "OT_GreaterThanOrEqual", false));
                list.Add(new OperatorData(2, "OT_LessThan", false));
                list.Add(new OperatorData(3, "OT_LessThanOrEqual", false));
            }

            list.Add(new OperatorData(100, "OT_BeginsWith", false));
            list.Add(new OperatorData(101, "OT_DoesntBeginWith", true));
            list.Add(new OperatorData(102, "OT_EndsWith", false));
            list.Add(new OperatorData(103, "OT_DoesntEndWith", true));
            list.Add(new OperatorData(104, "OT_Contains", false));
            list.Add(new OperatorData(105, "OT_DoesntContain", true));

            return list;
        }

        public OperatorData Operator1
        {
            get
            {
                return _operator1;
            }
            set
            {
                if (value != _operator1)
                {
                    _operator1 = value;
                    RaisePropertyChanged("Operator1");
                    RaisePropertyChanged("CanApplyCompFilterChanges");
                }
            }
        }

        public OperatorData Operator2
        {
            get
            {
                return _operator2;
            }
            set
            {
                if (value != _operator2)
                {
                    _operator2 = value;
                    RaisePropertyChanged("Operator2");
                    RaisePropertyChanged("CanApplyCompFilterChanges");
                }
            }
        }

        /// <summary>
        /// Commands are created on first access; ClearFilter is enabled only while a filter is set.
        /// </summary>
        public ICommand ClearFilter => _clearFilter ?? (_clearFilter = new MSAppNS.DelegateCommand(arg => DoClearFilter(), arg => CanClearFilter()));
        public ICommand SortFilterAscending => _sortFilterAscending ?? (_sortFilterAscending = new MSAppNS.DelegateCommand(arg => DoSortFilterAscending()));
        public ICommand SortFilterDescending => _sortFilterDescending ?? (_sortFilterDescending = new MSAppNS.DelegateCommand(arg => DoSortFilterDescending()));
        public ICommand ApplyMultiChoiceFilter => _applyMultiChoiceFilter ?? (_applyMultiChoiceFilter = new MSAppNS.DelegateCommand((arg) => this.DoApplyMultiChoiceFilter()));
        

        #region Filter 

        /// <summary>
        /// True when the current filter matches any option of the text filter menu, including the
        /// catch-all custom one.
        /// </summary>
        public bool HasTextFilters
        {
            get
            {
                return IsEqualFilter || IsNotEqualFilter || IsBeginsWithFilter ||
                    IsEndsWithFilter || IsContainsFilter || IsDoesntContainFilter || IsCustomTextFilter;
            }
        } 

        /// <summary>
        /// True when the current filter matches any option of the number filter menu, including the
        /// custom one.
        /// </summary>
        public bool HasNumberFilters
        {
            get
            {
                return IsEqualFilter || IsNotEqualFilter || IsGreaterFilter || IsGreaterEqualFilter || IsLessFilter || IsLessEqualFilter || IsBetweenFilter
                    || IsTopFilter || IsAboveAverageFilter || IsBelowAverageFilter || IsCustomFilter;
            }
        }

        /// <summary>
        /// A comparison filter counts as "equals" only with a single Equal operator; a text filter
        /// counts only with code 1 and no second operator.
        /// </summary>
        public bool IsEqualFilter {
            get
            {
                if(_originalData.Type == FilterType.Comparison)
                    return _originalData != null && _originalData.ComparisonData.Operator1 == ComparisonOperatorType.Equal && 
                    _originalData.ComparisonData.Operator2 == ComparisonOperatorType.None;
                else
                    return _originalData.Type == FilterType.CTXT && _originalData != null && _originalData.TextData.Operator1 == 1 &&
                    _originalData.TextData.Operator2 == 0;
            }
        }

        public bool IsNotEqualFilter
        {
            get {
                // Same shape as IsEqualFilter with NotEqual, and code 4 for text filters.
                if(_originalData.Type == FilterType.Comparison)
                    return _originalData != null && _originalData.ComparisonData.Operator1 == ComparisonOperatorType.NotEqual &&
                    _originalData.ComparisonData.Operator2 == ComparisonOperatorType.None;
                else
                    return _originalData.Type == FilterType.CTXT && _originalData != null && _originalData.TextData.Operator1 == 4 &&
                                            _originalData.TextData.Operator2 == 0;
            }
        }

        public bool IsGreaterFilter
        {
            get
            {
                return _originalData != null && _originalData.Type == FilterType.Comparison && _originalData.ComparisonData.Operator1 == ComparisonOperatorType.GreaterThan &&
                                            _originalData.ComparisonData.Operator2 == ComparisonOperatorType.None;
            }
        }

        public bool IsGreaterEqualFilter
        {
            get
            {
                // Matches a single GreaterOrEqual operator with no second operator.
                return !IsBetweenFilter && _originalData != null && _originalData.Type == FilterType.Comparison && _originalData.ComparisonData.Operator1 == ComparisonOperatorType.GreaterOrEqual &&
                                            _originalData.ComparisonData.Operator2 == ComparisonOperatorType.None;
            }
        }

        public bool IsLessFilter
        {
            get
            {
                return _originalData != null && _originalData.Type == FilterType.Comparison && _originalData.ComparisonData.Operator1 == ComparisonOperatorType.LessThan &&
                                            _originalData.ComparisonData.Operator2 == ComparisonOperatorType.None;
            }
        }

        public bool IsLessEqualFilter
        {
            get
            {
                return _originalData != null && _originalData.Type == FilterType.Comparison && _originalData.ComparisonData.Operator1 == ComparisonOperatorType.LessOrEqual &&
                                            _originalData.ComparisonData.Operator2 == ComparisonOperatorType.None;
            }
        }

        public bool IsBetweenFilter
        {
            get
            {
                // Between means GreaterOrEqual followed by LessOrEqual, joined with And; an Or
                // join or other operators count as custom instead.
                return _originalData != null && _originalData.Type == FilterType.Comparison && _originalData.ComparisonData.Operator1 == ComparisonOperatorType.GreaterOrEqual &&
                                            _originalData.ComparisonData.Operator2 == ComparisonOperatorType.LessOrEqual && _originalData.ComparisonData.IsAnd;
            }
        }

        public bool IsBeginsWithFilter
        {
            get
            {
                // Text codes here, as paired in InitOperators: 100 begins with, 102 ends with, 104
                // contains, 105 doesn't contain; each requires no second operator.
                return _originalData != null && _originalData.Type == FilterType.CTXT && _originalData.TextData.Operator1 == 100 &&
                    _originalData.TextData.Operator2 == 0;
            }
        }

        public bool IsEndsWithFilter
        {
            get
            {
                return _originalData != null && _originalData.Type == FilterType.CTXT && _originalData.TextData.Operator1 == 102 &&
                    _originalData.TextData.Operator2 == 0;
            }
        }

        public bool IsContainsFilter
        {
            get
            {
                return _originalData != null && _originalData.Type == FilterType.CTXT && _originalData.TextData.Operator1 == 104 &&
                    _originalData.TextData.Operator2 == 0;
            }
        }

        public bool IsDoesntContainFilter
        {
            get
            {
                return _originalData != null && _originalData.Type == FilterType.CTXT && _originalData.TextData.Operator1 == 105 &&
                    _originalData.TextData.Operator2 == 0;
            }
        }

        /// <summary>
        /// Is text filter, but not "equal", "not equal", begins with", "ends with", "contains", "doesn't contain"
        /// </summary>
        public bool IsCustomTextFilter
        {
            get
            {
                // Example: a text filter with code 100 and no second operator is not custom, while
                // one with code 2, or any text filter with a second operator, is. Any comparison,
                // top, average or predefined date filter also counts as custom for the text menu.
                return _originalData != null && _originalData.Type != FilterType.None && _originalData.Type != FilterType.MultiChoice &&
                    (_originalData.Type != FilterType.CTXT || _originalData.TextData.Operator2 != 0 ||
                    (_originalData.TextData.Operator1 < 100 && _originalData.TextData.Operator1 != 1 && _originalData.TextData.Operator1 != 4));
            }
        }

        public bool IsCustomFilter
        {
            get
            {
                // Every text-type filter counts as custom in the number menu. A comparison is
                // custom unless it is the between pair, and only when it has a second operator, or
                // a single operator numerically below Equal, or one above GreaterThan and below
                // 100, by the enum's numeric values; other filter types give false.
                if (_originalData != null)
                {
                    if (_originalData.Type == FilterType.CTXT)
                        return true;
                    if (_originalData.Type == FilterType.Comparison)
                    {
                        return !(_originalData.ComparisonData.Operator1 == ComparisonOperatorType.GreaterOrEqual &&
                            _originalData.ComparisonData.Operator2 == ComparisonOperatorType.LessOrEqual && _originalData.ComparisonData.IsAnd) &&
                            (_originalData.ComparisonData.Operator2 != ComparisonOperatorType.None || _originalData.ComparisonData.Operator1 < ComparisonOperatorType.Equal ||
                            (_originalData.ComparisonData.Operator1 > ComparisonOperatorType.GreaterThan && (int)_originalData.ComparisonData.Operator1 < 100));
                    }
                }
                return false;
            }
        }

        public bool IsDateCustomFilter
        {
            get
            {
                if (_originalData != null)
                {
                    if (_originalData.Type == FilterType.CTXT)
                        return true;
                    if (_originalData.Type == FilterType.Comparison)
                    {
                        // Like IsCustomFilter, except that a single operator is custom only when
                        // it is below 100 and is not Equal, LessThan or GreaterThan, the three
                        // that have their own date entries.
                        return !(_originalData.ComparisonData.Operator1 == ComparisonOperatorType.GreaterOrEqual &&
                            _originalData.ComparisonData.Operator2 == ComparisonOperatorType.LessOrEqual && _originalData.ComparisonData.IsAnd) &&
                            (_originalData.ComparisonData.Operator2 != ComparisonOperatorType.None || ((int)_originalData.ComparisonData.Operator1 < 100 
                            && _originalData.ComparisonData.Operator1 != ComparisonOperatorType.Equal && _originalData.ComparisonData.Operator1 != ComparisonOperatorType.LessThan && 
                            _originalData.ComparisonData.Operator1 != ComparisonOperatorType.GreaterThan));
                    }
                }
                return false;
            }
        }

        public bool IsTopFilter
        {
            get
            {
                // Any top filter counts, whatever its settings.
                return _originalData != null && _originalData.Type == FilterType.Top;
            }
        }

        public bool IsAboveAverageFilter
        {
            get
            {
                return _originalData != null && _originalData.Type == FilterType.Average && _originalData.AverageData.IsAbove;
            }
        }

        public bool IsBelowAverageFilter
        {
            get
            {
                // Average filters are split by the IsAbove flag alone.
                return _originalData != null && _originalData.Type == FilterType.Average && !_originalData.AverageData.IsAbove;
            }
        }

        #endregion


        internal FilterUIData OriginalData
        {
            get { return _originalData; }
        }

        public bool IsMCFilter
        {
            get
            {
                return _originalData != null && _originalData.Type == FilterType.MultiChoice;
            }
        }

        /// <summary>
        /// Bound to the OK button and set by UpdateAllValuesItem.
        /// </summary>
        public bool IsFilterOkEnabled
        {
            get { return _isFilterOkEnabled; }
            set
            {
                if (value != _isFilterOkEnabled)
                {
                    _isFilterOkEnabled = value;
                    RaisePropertyChanged("IsFilterOkEnabled");
                }
            }
        }


        internal void ClearDateFilter()
        {
             // Removes the column's filter by its index and id; the ClearFilter command makes the
             // same call.
             ExcelLib.ClearFilter(_originalData.FilterIndex, _originalData.Id);
        }

        internal void ApplyDateFilter(PredefinedDateFilterType filter)
        {
            // A new FilterUIData carrying only the column's identity and the chosen period
            // replaces whatever filter was set.
            FilterUIData fuiData = new FilterUIData() { Id = _originalData.Id, FilterIndex = _originalData.FilterIndex, Type = FilterType.PredefinedDate, PredefinedDateData = new PredefinedDateData() };
            fuiData.PredefinedDateData.PredefinedDateFilter = filter;
            ExcelLib.SetFilter(_originalData.FilterIndex, fuiData);

            //update the UI
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }

        #region helper methods


        /// <summary>
        /// Formats a stored comparison value for an edit box: empty when no operator is chosen, a
        /// date string when UseDate is set and the value exceeds 1, and otherwise the number in the
        /// current culture's default format.
        /// </summary>
        internal string ConvertToString(OperatorData op, double value)
        {
            if (op == null || op.OperatorType == 0)
                return "";

            if (UseDate && value > 1)
                return NumberFormat.FormatNumber(value, NumberFormat.Date(""));

            return value.ToString();

        }
        #endregion


        /// <summary>
        /// Accepts a candidate only when it lies closer than the best distance so far and its
        /// display string is non-empty and not a plain number, then narrows epsilon to that
        /// distance. Example: with epsilon 1, value 10.2 and candidate 10 match and epsilon becomes
        /// about 0.2, so a later candidate at 10.5 is rejected.
        /// </summary>
        private bool CheckValue(double value, double listValue, ref double epsilon, string listString)
        {
            double aux;
            if (Math.Abs(value - listValue) < epsilon && !string.IsNullOrEmpty(listString) && !double.TryParse(listString, out aux))
            {
                epsilon = Math.Abs(value - listValue);
                return true;
            }
            return false;
        }

        // sets the comparison operator and updates the UI
        internal void SetCalcOperator(Operators calcOperator, Filter10Type calcOperator2 = 0)
        {
            int oper = (int)calcOperator, oper2 = (int)calcOperator2;
            // Explicit codes from the caller take priority and mark the original data as a
            // comparison; otherwise the operators are restored from the existing text or
            // comparison filter. SingleOrDefault yields null when no operator has the code.
            if (oper != 0 || oper2 != 0)
            {
                _originalData.Type = FilterType.Comparison;
                Operator1 = this.Operators.SingleOrDefault(p => p.OperatorType == oper);
                Operator2 = this.Operators.SingleOrDefault(p => p.OperatorType == oper2);
            }
            else if (_originalData.Type == FilterType.CTXT)
            {
                this.IsAnd = _originalData.TextData.IsAnd;
                Operator1 = this.Operators.SingleOrDefault(p => p.OperatorType == _originalData.TextData.Operator1);
                Operator2 = this.Operators.SingleOrDefault(p => p.OperatorType == _originalData.TextData.Operator2);
            }
            else if(_originalData.Type == FilterType.Comparison) 
            {
                this.IsAnd = _originalData.ComparisonData.IsAnd;
                Operator1 = this.Operators.SingleOrDefault(p => p.OperatorType == (int)_originalData.ComparisonData.Operator1);
                Operator2 = this.Operators.SingleOrDefault(p => p.OperatorType == (int)_originalData.ComparisonData.Operator2);
            }

            if (UseDate)
            {
                // In date mode, finds the display string whose numeric value is nearest to each
                // stored comparison value, so the edit boxes show the column's own date text.
                List<double> values = _mcFilter.MultiChoiceData.Values;
                List<string> dates = _mcFilter.MultiChoiceData.Data;
                if (values != null && dates != null)
                {
                    double epsilon1 = 1;
                    double epsilon2 = 1;

                    // Walks the indexes from the last down to 0; dates is indexed in step with
                    // values.
                    for (int i = values.Count; i-- > 0;)
                    {
                        if (!string.IsNullOrEmpty(dates[i]))
                        {
                            if (CheckValue(_originalData.ComparisonData.Value1, values[i], ref epsilon1, dates[i]))
                            {
                                Value1 = dates[i];
                            }
                            if (CheckValue(_originalData.ComparisonData.Value2, values[i], ref epsilon2, dates[i]))
                            {
                                Value2 = dates[i];
                            }
                        }

                        // Both distances at zero mean exact matches for both values, so the search
                        // can stop.
                        if (epsilon1 == 0 && epsilon2 == 0)
                            break;

                    }
                }
            }

            // With no operator the box is cleared; a value that is still empty falls back first to
            // the text filter's string, then to the formatted comparison value.
            if (Operator1 == null || Operator1.OperatorType == 0)
                Value1 = "";
            else if (string.IsNullOrEmpty(Value1))
            {
                Value1 = _originalData.TextData?.Value1;
                if (string.IsNullOrEmpty(Value1))
                    Value1 = ConvertToString(Operator1, _originalData.ComparisonData.Value1);
            }
            if (Operator2 == null || Operator2.OperatorType == 0)
                Value2 = "";
            else if (string.IsNullOrEmpty(Value2))
            {
                Value2 = _originalData.TextData?.Value2;
                if (string.IsNullOrEmpty(Value2))
                    Value2 = ConvertToString(Operator2, _originalData.ComparisonData.Value2);
            }
        }       

        private void DoClearFilter()
        {
            ExcelLib.ClearFilter(_originalData.FilterIndex, _originalData.Id);
        }

        private bool CanClearFilter()
        {
            // Clearing is enabled only when some filter is set.
            return _originalData != null && _originalData.Type != FilterType.None;
        }

        private void DoSortFilterAscending()
        {
            ExcelLib.SortFilter(_originalData.FilterIndex, _originalData.Id, true);
        }

        private void DoSortFilterDescending()
        {
            ExcelLib.SortFilter(_originalData.FilterIndex, _originalData.Id, false);
        }

        /// <summary>
        /// Builds a multi-choice filter from the entries the search currently shows. With no search
        /// text, ShowAll and ShowBlanks start true and any unchecked entry turns ShowAll off. With
        /// search text both start false, so only the shown checked values pass, plus blanks if the
        /// blanks entry is shown and checked.
        /// </summary>
        private void DoApplyMultiChoiceFilter()
        {
            FilterUIData fuiData = new FilterUIData() { Type = FilterType.MultiChoice, Id = _originalData.Id, FilterIndex = _originalData.FilterIndex };
            
            var showBlanks = string.IsNullOrEmpty(_filterText);
            var showAll = string.IsNullOrEmpty(_filterText);
            foreach (var item in FilteredMultiChoiceEntries)
            {
                if (item == _allValues)
                    continue;

                //first item is the "All values item" and the second item is the "Blank values" item
                if (item == _blankValues)
                {
                    // An indeterminate blanks entry counts as checked.
                    showBlanks = _blankValues == null || _blankValues.IsChecked.GetValueOrDefault(true);
                    continue;
                }

                var data = item as MultiChoiceData;
                // For date nodes, a checked node adds its display text as a whole, an unchecked
                // one clears ShowAll, and a partly checked one contributes its checked descendants
                // through ExtractSelectedDates.
                if (data.HasChild)
                {
                    if (data.IsChecked.HasValue)
                    {
                        if (data.IsChecked.Value)
                            fuiData.MultiChoiceData.Dates.Add(data.DisplayText);
                        else
                        {
                            showAll = false;
                            continue;
                        }
                    }
                    else
                    {
                        foreach (var d in data.Children)
                        {
                            // The path starts at the node's numeric value, and any child subtree
                            // that is not fully checked clears ShowAll.
                            if (!ExtractSelectedDates(fuiData.MultiChoiceData.Dates, data.Value.ToString(), d))
                                showAll = false;
                        }
                    }
                }
                else
                {
                    if (data.IsChecked.HasValue && data.IsChecked.Value)
                    {
                        fuiData.MultiChoiceData.Data.Add(data.DisplayText);
                        continue;
                    }

                    //we found one of the entries unselected, so the "All" option will not stay checked
                    showAll = false;
                }
            }

            fuiData.MultiChoiceData.ShowAll = showAll;
            fuiData.MultiChoiceData.ShowBlanks = showBlanks;

            ExcelLib.SetFilter(_originalData.FilterIndex, fuiData);

            //update the UI
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }

        /// <summary>
        /// Collects the path keys of checked nodes below a partly checked date, joined with "|". A
        /// fully checked node adds one key for its whole subtree without descending, and the result
        /// is true only when every node below is checked. Example: parent "P" with checked child 3
        /// adds "P|3".
        /// </summary>
        private bool ExtractSelectedDates(List<string> chosenDates, string parentDate, MultiChoiceData node)
        {
            if (!node.IsChecked.HasValue)
            {
                bool selectAll = true;
                foreach (var item in node.Children)
                {
                    if (!ExtractSelectedDates(chosenDates, parentDate + "|" + node.Value.ToString(), item))
                        selectAll = false;
                }
                return selectAll;
            }
            else if (node.IsChecked.Value)
            {
                var time = parentDate + "|" + node.Value.ToString();
                chosenDates.Add(time);
                return true;
            }

            return false;
        }

        private void RaisePropertyChanged(string v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }

        /// <summary>
        /// Sets the label of the "all" entry by whether a search is active, then its state from the
        /// counters. Example: 4 shown entries all unchecked clear it and disable OK, 4 checked
        /// check it, and 2 of each make it indeterminate. With nothing shown both counts equal the
        /// total of 0, so OK is disabled.
        /// </summary>
        private void UpdateAllValuesItem()
        {
            if (string.IsNullOrEmpty(_filterText))
                _allValues.DisplayText = LocalizersRegistry.Localize("SelectAllValue");
            else
                _allValues.DisplayText = LocalizersRegistry.Localize("SelectAllSelectedValues");


            if (_uncheckedItemsCount == _totalItemsCount)
            {
                IsFilterOkEnabled = false;
                _allValues.SetChecked(false);
            }
            else if (_checkedItemsCount == _totalItemsCount)
            {
                IsFilterOkEnabled = true;
                _allValues.SetChecked(true);
            }
            else
            {
                IsFilterOkEnabled = true;
                _allValues.SetChecked(null);
            }
        }

        /// <summary>
        /// Receives one entry's state change. For an ordinary entry, the old state's count goes
        /// down and the new state's count goes up, with null counted in neither, and then the "all"
        /// entry is refreshed. For the "all" entry, true or false is copied to every shown entry
        /// and the counters are set to match; null does nothing.
        /// </summary>
        internal void SetCheckState(MultiChoiceData which, bool? oldValue, bool? newValue)
        {
            // if it's a value and not "All" then update
            if (which != _allValues)
            {
                //first update the count of all values. If we are adding a new value on the filter mask
                //remove it from unchecked values if it's present there. If we are removing, then remove from 
                //checked items if it is stil stored there.
                if (oldValue.HasValue)
                {
                    if (oldValue.Value)
                        _checkedItemsCount--;
                    else
                        _uncheckedItemsCount--;
                }

                if (newValue.HasValue)
                {
                    if (newValue.Value)
                        _checkedItemsCount++;
                    else
                        _uncheckedItemsCount++;
                }

                //now do the update to the "All values item"
                UpdateAllValuesItem();
            }
            else
            {
                if (newValue.HasValue)
                {
                    // The loop includes the "all" entry itself, since the view always shows it.
                    foreach (var item in FilteredMultiChoiceEntries)
                        (item as MultiChoiceData).IsChecked = newValue;

                    if (newValue.Value)
                    {
                        // The counters are overwritten after the loop, so they end up consistent
                        // whatever the per-entry updates reported along the way.
                        _checkedItemsCount = _totalItemsCount;
                        _uncheckedItemsCount = 0;
                    }
                    else
                    {
                        _checkedItemsCount = 0;
                        _uncheckedItemsCount = _totalItemsCount;
                    }
                }
            }
        }


        private bool IsTextOperator(OperatorData oper)
        {
            // && binds tighter than ||, so this matches code 1, code 4, or any code from 100 to
            // 199.
            return oper.OperatorType == 1 || oper.OperatorType == 4 || oper.OperatorType >= 100 && oper.OperatorType < 200;
        }

        // return DateTime Value or Time Value
        private bool ParseValue(string value, out double dblValue)
        {
            // Tries a plain number, then a date, then a time; it returns false only when all three
            // fail, leaving dblValue as NaN.
            if (!double.TryParse(value, out dblValue))
            {
                dblValue = ExcelLibInterop.NumberFormat.DateValue(value);
                if (Double.IsNaN(dblValue))
                {
                    dblValue = ExcelLibInterop.NumberFormat.TimeValue(value);
                    return !Double.IsNaN(dblValue);
                }
            }
        
            return true;
        }

        // obtain internal representation of the parameter
        private bool ParameterValue(OperatorData oper, string value, out double dblValue)
        {
            // Checks whether a typed value can be used with the operator and gives its numeric
            // form; with no operator it is always valid and gives 0.
            dblValue = 0;
            if (oper == null || oper.OperatorType == 0)
                return true;

            // A value that exactly matches a list entry takes that entry's stored number.
            var index = _mcFilter.MultiChoiceData.Data.IndexOf(value);
            if (index == -1)
            {
                // Text operators accept any string; a number is extracted only when one can be
                // parsed.
                if (IsTextOperator(oper))
                {
                    ParseValue(value, out dblValue);
                    return true;
                }
                else if (oper.OperatorType >= 2 && oper.OperatorType < 100)
                    return ParseValue(value, out dblValue);
            }
            else
            {
                dblValue = _mcFilter.MultiChoiceData.Values[index];
                // For non-text operators, a value whose stored number is NaN is rejected; NaN is
                // then replaced with 0.
                var retVal = IsTextOperator(oper) || !Double.IsNaN(dblValue);
                if (Double.IsNaN(dblValue))
                    dblValue = 0;
                return retVal;
            }
            // Codes outside both ranges are accepted with 0.
            return true;
        }

        /// <summary>
        /// Applying is enabled when a first operator is chosen and both values fit their operators;
        /// an empty second operator always passes.
        /// </summary>
        public bool CanApplyCompFilterChanges
        {
            get
            { 
                double value;
                return _operator1 != null && _operator1.OperatorType != 0 &&
                ParameterValue(_operator1, _value1, out value) && ParameterValue(_operator2, _value2, out value);
            }
        }

        internal void ApplyCompFilterChanges(bool is_text = false)
        {
            // Nothing is written when no first operator is chosen.
            if (Operator1 == null) return;

            // The replacement filter starts with only the column's identity.
            FilterUIData fuiData = new FilterUIData() { Id = _originalData.Id, FilterIndex = _originalData.FilterIndex };

            if (!is_text)
            {
                fuiData.Type = FilterType.Comparison;
                
                fuiData.ComparisonData.IsAnd = IsAnd;

                double val;
                // Falls back to plain parsing when the value does not fit the operator.
                if (!ParameterValue(_operator1, _value1, out val))
                    ParseValue(_value1, out val);

                // The operator code is cast straight to ComparisonOperatorType, so the codes in
                // InitOperators must match that enum.
                fuiData.ComparisonData.Operator1 = (ComparisonOperatorType)Operator1.OperatorType;
                fuiData.ComparisonData.Value1 = val;

                if (Operator2 == null)
                    fuiData.ComparisonData.Operator2 = ComparisonOperatorType.None;
                else
                {
                    if (!ParameterValue(_operator2, _value2, out val))
                        ParseValue(_value2, out val);

                    fuiData.ComparisonData.Operator2 = (ComparisonOperatorType)Operator2.OperatorType;
                    fuiData.ComparisonData.Value2 = val;
                }
            }
            else
            {
                // Text filters keep the raw strings and a negation flag per operator instead of
                // numbers.
                fuiData.Type = FilterType.CTXT;
                fuiData.TextData.IsAnd = IsAnd;

                fuiData.TextData.Operator1 = Operator1.OperatorType;
                fuiData.TextData.Value1 = Value1;
                fuiData.TextData.Negative1 = this.IsOperatorNegative(Operator1);
                if (Operator2 == null)
                    fuiData.TextData.Operator2 = 0;
                else
                {
                    fuiData.TextData.Operator2 = Operator2.OperatorType;
                    fuiData.TextData.Value2 = Value2;
                    fuiData.TextData.Negative2 = this.IsOperatorNegative(Operator2);
                }
            }
            
            ExcelLib.SetFilter(_originalData.FilterIndex, fuiData);
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }

        private bool IsOperatorNegative(OperatorData oper)
        {
            // Example: 4 and 105 are negative and 104 is not, matching the flags given in
            // InitOperators.
            return oper.OperatorType == 4 || (oper.OperatorType > 100 && oper.OperatorType < 200 && ((oper.OperatorType % 2) == 1));
        }

        /// <summary>
        /// Replaces the column's filter with a below-average one and then refreshes the UI through
        /// the selection view model.
        /// </summary>
        internal void ApplyBelowAverageFilter()
        {
            FilterUIData fuiData = new FilterUIData() { Id = _originalData.Id, FilterIndex = _originalData.FilterIndex, Type = FilterType.Average };
            fuiData.AverageData.IsAbove = false;

            ExcelLib.SetFilter(_originalData.FilterIndex, fuiData);

            //update the UI
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }

        /// <summary>
        /// Same as the below-average filter, with IsAbove set to true.
        /// </summary>
        internal void ApplyAboveAverageFilter()
        {
            FilterUIData fuiData = new FilterUIData() { Id = _originalData.Id, FilterIndex = _originalData.FilterIndex, Type = FilterType.Average };
            fuiData.AverageData.IsAbove = true;

            ExcelLib.SetFilter(_originalData.FilterIndex, fuiData);

            //update the UI
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }
    }
}
