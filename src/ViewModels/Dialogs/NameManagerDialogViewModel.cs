/*
 * Lists every defined name and table name that ExcelLib reports, lets the user filter and sort
 * them, and adds, edits, deletes or re-points names. UpdateNames rebuilds an ObservableCollection
 * of NameUIData from ExcelLib.GetAllNames and attaches NamesFilter to its default collection view;
 * the filter and sort commands change flags or sort descriptions on that view and refresh it. The
 * range text being edited lives in SelectedRange, apart from the selected row's stored Range, and
 * the two differ while an edit is pending. Every path that changes the selection or reloads the
 * list first calls CommitChangesIfNeeded, so a pending edit is either saved through
 * ExcelLib.ModifyName or dropped by the reload.
 */
using ExcelLibInterop;
using MSAppNS;
using MSAppNS.Utils.AttachedBehaviors;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Dialogs
{
    class NameManagerDialogViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The list is loaded at construction, so Names already holds a filtered view before the
        /// dialog binds to it.
        /// </summary>
        internal NameManagerDialogViewModel()
        {
            UpdateNames();
        }

        ICommand newNameCommand = null;
        public ICommand NewNameCommand
        {
            get
            {
                if (newNameCommand == null)
                {
                    newNameCommand = new DelegateCommand(p =>
                    {
                        NewName();
                    }, p =>
                    {
                        // Whether a new name may be added is decided entirely by ExcelLib; this
                        // view model adds no condition of its own.
                        return ExcelLib.CanAddName();
                    }
           );
                }
                return newNameCommand;
            }
        }

        ICommand editNameCommand = null;
        public ICommand EditNameCommand
        {
            get
            {
                if (editNameCommand == null)
                {
                    // The parameter is the list of selected rows; CanEditName requires exactly one
                    // of them.
                    editNameCommand = new DelegateCommand(p =>
                    {
                        EditName(p);
                    }, p =>
                    {
                        return CanEditName(p);
                    }
           );
                }
                return editNameCommand;
            }
        }


        ICommand deleteNameCommand = null;
        public ICommand DeleteNameCommand
        {
            get
            {
                if (deleteNameCommand == null)
                {
                    deleteNameCommand = new DelegateCommand(p =>
                    {
                        DeleteName(p);
                    }, p =>
                    {
                        return CanDeleteName(p);
                    }
           );
                }
                return deleteNameCommand;
            }
        }


        ICommand cancelChangesCommand = null;
        public ICommand CancelChangesCommand
        {
            get
            {
                if (cancelChangesCommand == null)
                {
                    cancelChangesCommand = new DelegateCommand(p =>
                    {
                        // Cancelling puts the stored range back into the edit text, which also
                        // turns off this command and CommitChangesCommand.
                        SelectedRange = SelectedName.Range;
                    }, p =>
                    {
                        // Enabled only while a name is selected and its edited range text differs
                        // from the stored one, which is the same test CommitChangesCommand uses.
                        return SelectedName != null && SelectedRange != SelectedName.Range;
                    }
                   );
                }
                return cancelChangesCommand;
            }
        }

        /// <summary>
        /// Sends the edited range to ExcelLib together with the selected name's unchanged name,
        /// scope and comment, and returns whether the change was accepted; callers such as
        /// CommitChangesIfNeeded and the SelectedName setter stop when it returns false.
        /// </summary>
        private bool DoCommitChanges()
        {
            NameData data = new NameData();
            data.Range = SelectedRange;
            data.Name = SelectedName.Name;
            data.SheetIndex = SelectedName.SheetIndex;
            data.Comment = SelectedName.Comment;
            // ModifyName receives the old NameData to identify the entry and the new data to
            // apply.
            if (ExcelLib.ModifyName(SelectedName.InternalData, data))
            {
                // On success the UI row and its InternalData both take the new range, so the
                // pending-edit test becomes false again and later edits start from the saved
                // value.
                SelectedName.Range = SelectedRange;
                SelectedName.InternalData.Range = SelectedRange;
                RaisePropertyChanged("Names");
                return true;
            }

            // On failure the edited text stays in SelectedRange, so the user can correct it and
            // commit again.
            MSMessageBox.Show(LocalizersRegistry.Localize("ErrFormula_NotAFormulaString"), LocalizersRegistry.Localize("SheetsApplicationName"), MSMessageBoxButton.OK);
            return false;
        }

        ICommand commitChangesCommand = null;
        public ICommand CommitChangesCommand
        {
            get
            {
                if (commitChangesCommand == null)
                {
                    commitChangesCommand = new DelegateCommand(p =>
                    {
                        DoCommitChanges();
                    }, p =>
                    {
                        // The same test also serves CommitChangesIfNeeded to detect an unsaved
                        // range edit.
                        return SelectedName != null && SelectedRange != SelectedName.Range;
                    }
                   );
                }
                return commitChangesCommand;
            }
        }
        #region Filter
        /// <summary>
        /// The workbook and sheet commands each toggle their own flag and clear the other, so at
        /// most one scope filter is active.
        /// </summary>
        ICommand filterByWorkboooksCommand = null;
        public ICommand FilterByWorkboooksCommand
        {
            get
            {
                if (filterByWorkboooksCommand == null)
                {
                    filterByWorkboooksCommand = new DelegateCommand(p =>
                    {
                        FilterByWorkbook();
                    }
                   );
                }
                return filterByWorkboooksCommand;
            }
        }

        ICommand filterBySheetsCommand = null;
        public ICommand FilterBySheetsCommand
        {
            get
            {
                if (filterBySheetsCommand == null)
                {
                    filterBySheetsCommand = new DelegateCommand(p =>
                    {
                        FilterBySheets();
                    }
                   );
                }
                return filterBySheetsCommand;
            }
        }

        DelegateCommand filterByErrorsCommand;
        public ICommand FilterByErrorsCommand
        {
            get
            {
                if (filterByErrorsCommand == null)
                {
                    filterByErrorsCommand = new DelegateCommand(p =>
                    {
                        FilterByErrors();
                    }
                   );
                }
                return filterByErrorsCommand;
            }
        }

        DelegateCommand filterByNonErrorsCommand;
        public ICommand FilterByNonErrorsCommand
        {
            get
            {
                if (filterByNonErrorsCommand == null)
                {
                    filterByNonErrorsCommand = new DelegateCommand(p =>
                    {
                        FilterByNonErrors();
                    }
                   );
                }
                return filterByNonErrorsCommand;
            }
        }

        DelegateCommand clearFiltersCommand;
        public ICommand ClearFiltersCommand
        {
            get
            {
                if (clearFiltersCommand == null)
                {
                    clearFiltersCommand = new DelegateCommand(p =>
                    {
                        ClearFilters();
                    }
                   );
                }
                return clearFiltersCommand;
            }
        }

        DelegateCommand filterByTableNames;
        public ICommand FilterByTableNames
        {
            get
            {
                if (filterByTableNames == null)
                {
                    filterByTableNames = new DelegateCommand(p =>
                    {
                        // The table and defined-name filters exclude each other: turning one on or
                        // off always clears the other flag first.
                        IsFilteredByDefinedNames = false;
                        IsFilteredByTableNames = !IsFilteredByTableNames;
                        // Refresh re-runs NamesFilter over every row so that the new flags take
                        // effect.
                        CollectionViewSource.GetDefaultView(names).Refresh();
                    });
                }
                return filterByTableNames;
            }
        }

        DelegateCommand filterByDefinedNames;
        public ICommand FilterByDefinedNames
        {
            get
            {
                if (filterByDefinedNames == null)
                {
                    filterByDefinedNames = new DelegateCommand(p =>
                    {
                        IsFilteredByTableNames = false;
                        IsFilteredByDefinedNames = !IsFilteredByDefinedNames;
                        CollectionViewSource.GetDefaultView(names).Refresh();
                    });
                }
                return filterByDefinedNames;
            }
        }

        #endregion

        ICommand sortByNameCommand = null;
        public ICommand SortByNameCommand
        {
            get
            {
                if (sortByNameCommand == null)
                {
                    sortByNameCommand = new DelegateCommand(p =>
                    {
                        SortByName();
                    }
                   );
                }
                return sortByNameCommand;
            }
        }

        ICommand sortByRangeCommand = null;
        public ICommand SortByRangeCommand
        {
            get
            {
                if (sortByRangeCommand == null)
                {
                    sortByRangeCommand = new DelegateCommand(p =>
                    {
                        SortByReference();
                    }
                   );
                }
                return sortByRangeCommand;
            }
        }

        ICommand sortByCommentCommand = null;
        public ICommand SortByCommentCommand
        {
            get
            {
                if (sortByCommentCommand == null)
                {
                    sortByCommentCommand = new DelegateCommand(p =>
                    {
                        SortByComment();
                    }
                   );
                }
                return sortByCommentCommand;
            }
        }

        ICommand sortByScopeCommand = null;
        public ICommand SortByScopeCommand
        {
            get
            {
                if (sortByScopeCommand == null)
                {
                    sortByScopeCommand = new DelegateCommand(p =>
                    {
                        SortByScope();
                    }
                   );
                }
                return sortByScopeCommand;
            }
        }

        public ICollectionView Names
        {
            get
            {
                // Returns the default view of the current collection, which is the same view
                // object that carries NamesFilter and the sort descriptions.
                return CollectionViewSource.GetDefaultView(names);
            }
            private set
            {
                if (names != value)
                {
                    // Anything other than an ObservableCollection<NameUIData> is stored as null
                    // here.
                    names = value as ObservableCollection<NameUIData>;
                    RaisePropertyChanged("Names");
                }
            }
        }

        /// <summary>
        /// Replaced by a new collection on every reload, and that new collection also gets a new
        /// default view.
        /// </summary>
        ObservableCollection<NameUIData> names = null;
        /// <summary>
        /// Raw entries from ExcelLib; each UI row keeps a reference to its source entry in
        /// InternalData.
        /// </summary>
        List<NameData> internal_names = null;

        private NameUIData selectedName;
        public NameUIData SelectedName
        {
            get
            {
                return selectedName;
            }
            set
            {
                if (value != selectedName)
                {
                    // If the user agrees to save a pending edit and ModifyName rejects it, the
                    // selection stays on the old name.
                    if (!CommitChangesIfNeeded())
                    {
                        return;
                    }
                    selectedName = value;
                    // The edit text is reset to the newly selected name's range, or to an empty
                    // string when nothing is selected, which drops any edit the user declined to
                    // save.
                    SelectedRange = selectedName != null ? SelectedName.Range : string.Empty;
                    RaisePropertyChanged("SelectedName");
                    // Reference editing depends on the selection, so its state is announced
                    // together with it.
                    RaisePropertyChanged("IsReffernceModeEnabled");
                }
            }
        }
        /// <summary>
        /// Set by CanEditName when exactly one row is selected, and read by UpdateNames to decide
        /// whether to restore the selection after a reload.
        /// </summary>
        bool hasSelectedName = false;
        public bool HasSelectedName
        {
            get
            {
                return hasSelectedName;
            }
            private set
            {
                if (value != HasSelectedName)
                {
                    hasSelectedName = value;
                    RaisePropertyChanged("HasSelectedName");
                }
            }
        }

        /// <summary>
        /// True while the range text in the edit box differs from the selected name's stored range.
        /// </summary>
        public bool IsNameModified { get { return selectedRange != SelectedName.Range; } }

        string selectedRange;
        public string SelectedRange
        {
            get { return selectedRange; }
            set
            {
                if (selectedRange != value)
                {
                    selectedRange = value;
                    RaisePropertyChanged("SelectedRange");
                    // IsNameModified derives from SelectedRange, so it is announced together with
                    // it.
                    RaisePropertyChanged("IsNameModified");
                }
            }
        }


        /// <summary>
        /// The workbook-scope filter keeps names whose SheetIndex is -1; the sheet-scope filter
        /// below keeps names with a SheetIndex of 0 or more.
        /// </summary>
        bool isFilteredByWorkbook = false;
        public bool IsFilteredByWorkbook
        {
            get { return isFilteredByWorkbook; }
            private set
            {
                if (isFilteredByWorkbook != value)
                {
                    isFilteredByWorkbook = value;
                    RaisePropertyChanged("IsFilteredByWorkbook");
                }
            }
        }

        bool isFilteredBySheets = false;
        public bool IsFilteredBySheets
        {
            get { return isFilteredBySheets; }
            private set
            {
                if (isFilteredBySheets != value)
                {
                    isFilteredBySheets = value;
                    RaisePropertyChanged("IsFilteredBySheets");
                }
            }
        }


        /// <summary>
        /// The errors and non-errors flags exclude each other through FilterByErrors and
        /// FilterByNonErrors, and both are read by DoesPassErrorFilter.
        /// </summary>
        bool isFilteredByErrors = false;
        public bool IsFilteredByErrors
        {
            get { return isFilteredByErrors; }
            private set
            {
                if (isFilteredByErrors != value)
                {
                    isFilteredByErrors = value;
                    RaisePropertyChanged("IsFilteredByErrors");
                }
            }
        }


        bool isFilteredByNonErrors = false;
        public bool IsFilteredByNonErrors
        {
            get { return isFilteredByNonErrors; }
            private set
            {
                if (isFilteredByNonErrors != value)
                {
                    isFilteredByNonErrors = value;
                    RaisePropertyChanged("IsFilteredByNonErrors");
                }
            }
        }


        /// <summary>
        /// For each sort column, null means unsorted, true means the ascending sort that the next
        /// press will reverse, and false means descending.
        /// </summary>
        bool? sortedByName = null;
        public bool? IsSortedByName
        {
            get { return sortedByName; }
            set
            {
                if (sortedByName != value)
                {
                    sortedByName = value;
                    RaisePropertyChanged("IsSortedByName");
                    RaisePropertyChanged("IsSortedByNameState");
                }
            }
        }
        /// <summary>
        /// Maps a three-state sort flag to the column header state: null gives None, true gives
        /// Sorted, and false gives Descending.
        /// </summary>
        private SortState BoolToSortState(bool? value)
        {
            return value.HasValue ? (value.Value ? SortState.Sorted : SortState.Descending) : SortState.None;
        }
        public SortState IsSortedByNameState
        {
            get { return BoolToSortState(IsSortedByName); }
        }



        bool? sortedByReference = null;
        public bool? IsSortedByRange
        {
            get { return sortedByReference; }
            set
            {
                if (sortedByReference != value)
                {
                    sortedByReference = value;
                    RaisePropertyChanged("IsSortedByRange");
                    RaisePropertyChanged("IsSortedByRangeState");
                }
            }
        }

        public SortState IsSortedByRangeState
        {
            get { return BoolToSortState(IsSortedByRange); }
        }

        bool? sortedByScope = null;
        public bool? IsSortedByScope
        {
            get { return sortedByScope; }
            set
            {
                if (sortedByScope != value)
                {
                    sortedByScope = value;
                    RaisePropertyChanged("IsSortedByScope");
                    RaisePropertyChanged("IsSortedByScopeState");
                }
            }
        }

        public SortState IsSortedByScopeState
        {
            get { return BoolToSortState(IsSortedByScope); }
        }


        bool? sortedByComment = null;
        public bool? IsSortedByComment
        {
            get { return sortedByComment; }
            set
            {
                if (sortedByComment != value)
                {
                    sortedByComment = value;
                    RaisePropertyChanged("IsSortedByComment");
                    RaisePropertyChanged("IsSortedByCommentState");
                }
            }
        }

        public SortState IsSortedByCommentState
        {
            get { return BoolToSortState(IsSortedByComment); }
        }

        DelegateCommand refreshData;
        public ICommand RefreshData
        {
            get
            {
                if (refreshData == null)
                {
                    refreshData = new DelegateCommand(p =>
                    {
                        // Reloads from ExcelLib and keeps the current selection when a name with
                        // the same Name and SheetIndex still exists.
                        UpdateNames();
                    }
                   );
                }
                return refreshData;
            }
        }

        /// <summary>
        /// Unlike the other filter flags this setter is public; FilterByTableNames and
        /// FilterByDefinedNames keep it exclusive with IsFilteredByDefinedNames.
        /// </summary>
        bool isFilteredByTableNames = false;
        public bool IsFilteredByTableNames
        {
            get { return isFilteredByTableNames; }
            set
            {
                if (value != isFilteredByTableNames)
                {
                    isFilteredByTableNames = value;
                    RaisePropertyChanged("IsFilteredByTableNames");
                }
            }
        }

        bool isFilteredByDefinedNames = false;
        public bool IsFilteredByDefinedNames
        {
            get { return isFilteredByDefinedNames; }
            set
            {
                if (value != isFilteredByDefinedNames)
                {
                    isFilteredByDefinedNames = value;
                    RaisePropertyChanged("IsFilteredByDefinedNames");
                }
            }
        }

        /// <summary>
        /// True only when a name is selected and it is not a table.
        /// </summary>
        public bool IsReffernceModeEnabled { get { return selectedName != null && !selectedName.IsTable; } }

        /// <summary>
        /// Returns false only when the user chose to save and ModifyName rejected the range; it
        /// returns true when nothing is pending, when the user declines, or when the save succeeds.
        /// </summary>
        public bool CommitChangesIfNeeded()
        {
            // The Yes/No prompt appears only while an edit is pending, because CanExecute checks
            // for a selected name whose range text has changed.
            if (CommitChangesCommand.CanExecute(null) && MSMessageBoxResult.Yes == MSMessageBox.Show(LocalizersRegistry.Localize("SaveChangesInNameReference"), LocalizersRegistry.Localize("Sheets"), MSMessageBoxButton.YesNo))
            {
                return DoCommitChanges();
            }

            return true;
        }

        private void NewName()
        {
            // Checked first because the reload after the dialog resets SelectedRange and would
            // lose any unsaved edit.
            if (!CommitChangesIfNeeded())
            {
                return;
            }

            NameDialogViewModel vm = new NameDialogViewModel();
            NameDialog dialog = new NameDialog();
            dialog.DataContext = vm;
            DialogService.ShowDialog(dialog, this);

            // The list is rebuilt after the dialog returns so that a name it added shows up.
            UpdateNames();
        }

        /// <summary>
        /// Deletion needs a non-empty list made up only of NameUIData rows that are not tables; for
        /// example, two defined names give true, while any table row, or an empty list, gives
        /// false.
        /// </summary>
        private bool CanDeleteName(object param)
        {
            if (param is IList list)
            {
                foreach (object elem in list)
                {
                    NameUIData model = elem as NameUIData;
                    if (model == null || model.IsTable)
                    {
                        return false;
                    }
                }
                return list.Count > 0;
            }
            return false;
        }

        private void DeleteName(object param)
        {

            // A pending range edit is resolved before the rows are collected, because the reload
            // below would discard it.
            if (!CommitChangesIfNeeded())
            {
                return;
            }

            List<NameData> del_list = new List<NameData>();
            IList list = param as IList;
            foreach (var obj in list)
            {
                del_list.Add((obj as NameUIData).InternalData);
            }

            ExcelLib.DeleteNames(del_list);
            // Other listeners learn that the defined names changed before this dialog rebuilds its
            // own list.
            GlobalControlEvents.OnDefinedNamesChanged(this, EventArgs.Empty);

            UpdateNames();
        }

        /// <summary>
        /// Besides answering CanExecute, this records whether exactly one row is selected in
        /// HasSelectedName, which is how the selection state reaches UpdateNames.
        /// </summary>
        private bool CanEditName(object param)
        {
            IList list = param as IList;
            HasSelectedName = list != null && list.Count == 1;
            return list != null && list.Count == 1;
        }

        private void EditName(object param)
        {
            if (!CommitChangesIfNeeded())
            {
                return;
            }
            // The dialog edits a copy built from the selected row's source NameData; changes
            // appear only through the reload that follows.
            NameDialogViewModel vm = new NameDialogViewModel(SelectedName.InternalData);
            NameDialog dialog = new NameDialog();
            dialog.DataContext = vm;
            DialogService.ShowDialog(dialog, this);

            UpdateNames();
        }
        /// <summary>
        /// Writes the backing field directly, so the SelectedName setter does not run, no commit
        /// prompt appears, and no notification is raised here; UpdateNames raises SelectedName
        /// afterwards.
        /// </summary>
        void ClearSelection()
        {
            HasSelectedName = false;
            selectedName = null;
        }

        /// <summary>
        /// Creates a new UI row for each ExcelLib entry. For a table name, "=" is added to the
        /// front of the range, so a range of A1:B2 is shown as =A1:B2; other names keep their range
        /// unchanged.
        /// </summary>
        private void BuildObservableCollection()
        {
            internal_names = ExcelLib.GetAllNames();

            ObservableCollection<NameUIData> result = new ObservableCollection<NameUIData>();
            for (int i = 0; i < internal_names.Count; ++i)
            {
                NameData internal_name = internal_names[i];
                NameUIData new_name = new NameUIData()
                {
                    Name = internal_name.Name,
                    Comment = internal_name.Comment,
                    Range = internal_name.IsTableName ? ("=" + internal_name.Range) : internal_name.Range,
                    SheetIndex = internal_name.SheetIndex,
                    InternalData = internal_name
                };

                result.Add(new_name);
            }

            // The field is replaced without a notification; UpdateNames raises Names once the
            // selection has been restored.
            names = result;
        }

        /// <summary>
        /// Reloads all names and tries to reselect the previously selected name. The new rows are
        /// new objects, so the match is made by Name and SheetIndex rather than by reference.
        /// </summary>
        private void UpdateNames()
        {
            NameUIData oldName = null;
            // A selection is carried over only when CanEditName last saw exactly one selected row.
            if (HasSelectedName)
            {
                oldName = SelectedName;
            }

            // The new collection has its own default view, so NamesFilter has to be attached again
            // after every rebuild.
            BuildObservableCollection();
            ((ICollectionView)(CollectionViewSource.GetDefaultView(names))).Filter = NamesFilter;
            // Clearing the edit text first ensures that the reselected name, or the lack of one,
            // sets a fresh value.
            SelectedRange = null;

            if (oldName != null)
            {
                bool found = false;
                foreach (NameUIData name in names)
                {
                    // A name is identified by its text together with its scope, because the same
                    // name can exist once for the workbook and again for a sheet.
                    if (name.Name == oldName.Name && name.SheetIndex == oldName.SheetIndex)
                    {
                        // The backing field is set directly so that no commit prompt appears
                        // during a reload.
                        selectedName = name;
                        SelectedRange = name.Range;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    ClearSelection();
                }
            }
            else
            {
                ClearSelection();
            }

            // Both notifications are raised in every case, whether the old name was found again or
            // the selection was cleared.
            RaisePropertyChanged("Names");
            RaisePropertyChanged("SelectedName");
        }

        /// <summary>
        /// The row filter for the names view. It applies the table or defined-name filter first,
        /// then the scope filter, then the error filter. For example, a sheet-scoped name whose
        /// range is =#REF! passes when filtering by sheets and errors, but fails when filtering by
        /// workbook.
        /// </summary>
        bool NamesFilter(object obj)
        {
            NameUIData name = obj as NameUIData;
            if (name == null)
            {
                return false;
            }

            if (isFilteredByDefinedNames && name.IsTable)
            {
                return false;
            }

            if (isFilteredByTableNames && !name.IsTable)
            {
                return false;
            }

            // SheetIndex -1 marks workbook scope; any index of 0 or more marks a sheet-scoped
            // name.
            if (isFilteredByWorkbook)
            {
                return name.SheetIndex == -1 && DoesPassErrorFilter(name);
            }

            else if (isFilteredBySheets)
            {
                return name.SheetIndex > -1 && DoesPassErrorFilter(name);
            }

            return DoesPassErrorFilter(name);
        }

        /// <summary>
        /// Only a range that equals the exact text =#REF! counts as an error; with neither error
        /// flag set, every row passes.
        /// </summary>
        bool DoesPassErrorFilter(NameUIData name)
        {
            if (isFilteredByErrors)
            {
                return name.Range == "=" + "#REF!";
            }
            else if (isFilteredByNonErrors)
            {
                return name.Range != "=" + "#REF!";
            }

            return true;
        }

        /// <summary>
        /// Toggles the workbook-scope filter, turns off the sheet-scope filter, and refreshes the
        /// view.
        /// </summary>
        private void FilterByWorkbook()
        {
            IsFilteredByWorkbook = !IsFilteredByWorkbook;
            IsFilteredBySheets = false;
            CollectionViewSource.GetDefaultView(names).Refresh();
        }

        private void FilterBySheets()
        {
            IsFilteredByWorkbook = false;
            IsFilteredBySheets = !IsFilteredBySheets;
            CollectionViewSource.GetDefaultView(names).Refresh();
        }

        private void FilterByErrors()
        {
            IsFilteredByErrors = !IsFilteredByErrors;
            IsFilteredByNonErrors = false;
            CollectionViewSource.GetDefaultView(names).Refresh();
        }

        private void FilterByNonErrors()
        {
            IsFilteredByErrors = false;
            IsFilteredByNonErrors = !IsFilteredByNonErrors;
            CollectionViewSource.GetDefaultView(names).Refresh();
        }

        /// <summary>
        /// Resets all six filter flags in one step and refreshes the view; the sort state is left
        /// unchanged.
        /// </summary>
        private void ClearFilters()
        {
            IsFilteredByWorkbook = false;
            IsFilteredBySheets = false;
            IsFilteredByErrors = false;
            IsFilteredByNonErrors = false;
            IsFilteredByDefinedNames = false;
            IsFilteredByTableNames = false;
            CollectionViewSource.GetDefaultView(names).Refresh();
        }

        /// <summary>
        /// Resets every sort flag, so that only the column being pressed shows a sort state
        /// afterwards.
        /// </summary>
        private void ClearSorts()
        {
            IsSortedByName = null;
            IsSortedByRange = null;
            IsSortedByScope = null;
            IsSortedByComment = null;
        }
        /// <summary>
        /// The flag cycles null, true, false, null, and applySortCriteria reads it before it is
        /// advanced.
        /// </summary>
        private void SortByName()
        {
            applySortCriteria(IsSortedByName, "Name");

            var oldState = IsSortedByName;
            // ClearSorts also resets this column's flag, which is why its previous value was saved
            // in oldState just before.
            ClearSorts();
            if (!oldState.HasValue)
            {
                IsSortedByName = true;
            }
            else if (oldState.Value)
            {
                IsSortedByName = false;
            }
            else
            {
                IsSortedByName = null;
            }
        }
        private void SortByReference()
        {
            applySortCriteria(IsSortedByRange, "Range");

            var oldState = IsSortedByRange;
            ClearSorts();
            if (!oldState.HasValue)
            {
                IsSortedByRange = true;
            }
            else if (oldState.Value)
            {
                IsSortedByRange = false;

            }
            else
            {
                IsSortedByRange = null;
            }
        }

        private void SortByScope()
        {
            // Sorting is done on SheetIndex, so an ascending sort puts workbook-scoped names
            // (index -1) ahead of sheet-scoped ones.
            applySortCriteria(IsSortedByScope, "SheetIndex");

            var oldState = IsSortedByScope;
            ClearSorts();
            if (!oldState.HasValue)
            {
                IsSortedByScope = true;
            }
            else if (oldState.Value)
            {
                IsSortedByScope = false;

            }
            else
            {
                IsSortedByScope = null;
            }
        }

        private void SortByComment()
        {
            applySortCriteria(IsSortedByComment, "Comment");

            var oldState = IsSortedByComment;
            ClearSorts();
            if (!oldState.HasValue)
            {
                IsSortedByComment = true;
            }
            else if (oldState.Value)
            {
                IsSortedByComment = false;

            }
            else
            {
                IsSortedByComment = null;
            }
        }

        /// <summary>
        /// Replaces any earlier sort with the one that follows the given flag, which is read before
        /// the press advances it: null adds an ascending sort on the property, true a descending
        /// one, and false leaves the view with no sort description. For example,
        /// applySortCriteria(true, "Comment") sorts rows by Comment descending.
        /// </summary>
        private void applySortCriteria(bool? sortDirection, string propertyName)
        {
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(names);

            SortDescriptionCollection sorts = view.SortDescriptions;
            sorts.Clear();
            if (!sortDirection.HasValue)
            {
                sorts.Add(new SortDescription() { Direction = ListSortDirection.Ascending, PropertyName = propertyName });
                view.Refresh();
                return;
            }

            if (sortDirection.Value)
            {
                sorts.Add(new SortDescription() { Direction = ListSortDirection.Descending, PropertyName = propertyName });
                view.Refresh();
                return;
            }
            // With the sort descriptions cleared, the refreshed view shows rows in the order
            // GetAllNames returned them.
            view.Refresh();
        }
    }
}
