/*
 * Backs a side bar that lists the formulas ExcelLib reports as erroneous, with commands to sort,
 * edit, delete one or delete all. The list lives in _wrongFormulas and is shown through its
 * default collection view, which applySortCriteria sorts in place. PopulateWrongForumlas rebuilds
 * the list from ExcelLib and keeps the selection by formula id. After each executed command the
 * list is rebuilt, and once no errors remain DeleteAll leaves formula fix mode, closes the side
 * bar and removes the formula-errors banderol.
 */
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using MSAppNS.Banderols.UI;
using MSAppNS.Utils.AttachedBehaviors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using MSAppNS;
using MSAppNS.Banderols.UI.FormulaErrorsBanderol;

namespace Spreadsheet.ViewModels.SideBars
{
	public class FuncErrSideBarViewModel : INotifyPropertyChanged
    {
        #region Constructor Members
        public FuncErrSideBarViewModel()
        {
            DeleteAllCommand = new DelegateCommand(DeleteAll);
            DeleteCommand = new DelegateCommand(Delete);
            EditCommand = new DelegateCommand(Edit);
            SortyByTypeCommand = new DelegateCommand(SortByType);
            SortyByRangeCommand = new DelegateCommand(SortByRange);

            _wrongFormulas = new ObservableCollection<ImportedFormulaErrorInfo>();
            // The list is filled at once, and the CommandDidExecute subscription keeps it in step
            // with later edits.
            PopulateWrongForumlas();
            GlobalControlEvents.CommandDidExecute += GlobalControlEvents_CommandDidExecute;
		}
        #endregion
        #region public members
        public CollectionView WrongFormulas
        {
            // Returns the default view of _wrongFormulas, the same view that applySortCriteria
            // sorts, so the bound list shows the current order and current position.
            get { return (CollectionView)CollectionViewSource.GetDefaultView(_wrongFormulas); }
            private set
            {
                // Only a different source collection replaces the list. If the view's source is
                // not an ObservableCollection of ImportedFormulaErrorInfo, the as cast leaves the
                // field null.
                if ((object)_wrongFormulas != value.SourceCollection)
                {
                    _wrongFormulas = value.SourceCollection as ObservableCollection<ImportedFormulaErrorInfo>;
                    RaisePropertyChanged("WrongFormulas");
                }
            }
        }
        public ImportedFormulaErrorInfo SelectedFormula
        {
            get
            {
                return _selectedFormula;
            }
            set
            {
                if (_selectedFormula != value)
                {
                    _selectedFormula = value;
                    RaisePropertyChanged("SelectedFormula");
                }
            }
        }
        /// <summary>
        /// null means unsorted, true ascending and false descending. The setter also re-announces
        /// IsSortedByTypeState, which is derived from this value.
        /// </summary>
        public bool? IsSortedByType
        {
            get
            {
                return _isSortedByType;
            }
            set
            {
                if (_isSortedByType != value)
                {
                    _isSortedByType = value;
                    RaisePropertyChanged("IsSortedByType");
                    RaisePropertyChanged("IsSortedByTypeState");
                }
            }
        }
        public SortState IsSortedByTypeState
        {
            get
            {
                return BoolToSortState(IsSortedByType);
            }
        }
        public bool? IsSortedByRange
        {
            get
            {
                return _isSortedByRange;
            }
            set
            {
                if (_isSortedByRange != value)
                {
                    _isSortedByRange = value;
                    RaisePropertyChanged("IsSortedByRange");
                    RaisePropertyChanged("IsSortedByRangeState");
                }
            }
        }
        public SortState IsSortedByRangeState
        {
            get
            {
                return BoolToSortState(IsSortedByRange);
            }
        }

        public ICommand SortyByTypeCommand { get; set; }
        public ICommand SortyByRangeCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand DeleteAllCommand { get;  set; }
        #endregion
        #region INotifyPropertyChanged interface implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
        #region private Methods
        private SortState BoolToSortState(bool? value)
        {
            if (!value.HasValue)
                return SortState.Unsorted;
            if (!value.Value)
                return SortState.Descending;
            return SortState.Ascending;
        }
        /// <summary>
        /// Cycles a sort column through null, true, false and back to null. Three clicks starting
        /// from unsorted give ascending, then descending, then unsorted.
        /// </summary>
        bool? Next(bool? val)
        {
            if (val == null) return true;
            if (val == true) return false;
            return null;
        }
        private void SortByType(object obj)
        {
            // Sorting by type clears the range sort, so at most one column is ever sorted.
            // ErrorType is the property the view orders by.
            IsSortedByType = Next(_isSortedByType);
            IsSortedByRange = null;

            applySortCriteria(IsSortedByType, "ErrorType");
        }
        private void SortByRange(object obj)
        {
            // Mirrors SortByType: the type sort is cleared and the view orders by Location.
            IsSortedByType = null;
            IsSortedByRange = Next(_isSortedByRange);
            
            applySortCriteria(IsSortedByRange, "Location");
        }
        private void GlobalControlEvents_CommandDidExecute(object sender, IntEventArgs args)
        {
	        // Rebuilds the list after any command whose id is not 9. Separately, when no errors
	        // remain the list is emptied, and DeleteAll(null) closes the side bar without asking.
	        if (args.Value != 9)
            {
                PopulateWrongForumlas();
            }
            if(ExcelLib.FormulaErrorsCount(-1) == 0)
            {
                _wrongFormulas.Clear();
                DeleteAll(null);
            }
        }
        private void PopulateWrongForumlas()
        {
            // Keeps the id of the selected formula so the selection survives the rebuild; with
            // nothing selected it holds UInt32.MaxValue.
            ulong selectedFormulaId = UInt32.MaxValue;

            if(_wrongFormulas.Count > 0 && _selectedFormula != null)
            {
                selectedFormulaId = _selectedFormula.FormulaId;
            }

            // The field is cleared directly, so bindings receive only the single notification at
            // the end.
            _selectedFormula = null;
            _wrongFormulas.Clear();
            
            if (ExcelLib.FormulaErrorsCount(-1) > 0)
            {
                var error_ids = ExcelLib.GetFormulaErrors(-1);
                foreach (ulong id in error_ids) 
                { 
                    var ifm = ExcelLib.GetWrongFormulaInfo(id);
                    // Entries with empty formula text are skipped, so they are never listed or
                    // reselected.
                    if (!String.IsNullOrEmpty(ifm.Formula))
                    {
                        _wrongFormulas.Add(ifm);
                        if(ifm.FormulaId == selectedFormulaId)
                        {
                            _selectedFormula = ifm;
                        }
                    }
                }
            }
            RaisePropertyChanged("SelectedFormula");
        }
        private void DeleteAll(object obj)
        {
            // Internal callers pass null and skip the question. A non-null parameter first asks
            // Yes/No and stops on any answer but Yes.
            if (obj != null)
            {
                if ((MSMessageBox.Show(OfficeSuite.Localization.LocalizersRegistry.Localize("ReplaceWrongFormulasMessage"), OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName"), MSMessageBoxButton.YesNo, MSMessageBoxImage.Warning)) != MSMessageBoxResult.Yes)
                {
                    return;
                }
            }
            if (_wrongFormulas.Count > 0)
            {
                ExcelLib.DeleteWrongFormula(0);
                _wrongFormulas.Clear();
            }
            // The steps from here run even when the list was already empty. Fix mode ends, the
            // side bar closes, the banderol is removed if the main window is an MSWindow, and the
            // document is flagged as modified.
            ExcelLib.InFormulaFixMode(false);
            SideBarsService.DoCloseSideBar("FuncErrSideBar");
            MSWindow currentWindow = System.Windows.Application.Current.MainWindow as MSWindow;
            currentWindow?.ViewModel.BanderolsViewModel?.RemoveBanderol<FormulaErrorsBanderolViewModel>();
            Spreadsheet.EventSources.GlobalControlEvents.OnDocumentModified(this, new DocumentModifiedEventArgs());
		}
        private void Delete(object obj)
        {
            // The entry is removed only after ExcelLib confirms the deletion. Its view position is
            // read before removal and reused after the rebuild, so the next entry takes its place.
            // Deleting position 2 of 5 selects the former position 3. Deleting the last of 5 moves
            // to position 4 of 4, which is past the end and leaves no selection. Removing the only
            // entry goes to DeleteAll without a prompt.
            if (_selectedFormula != null && ExcelLib.DeleteWrongFormula(_selectedFormula.FormulaId) == true)
            {
                int selectedIndex = WrongFormulas.IndexOf(_selectedFormula);
                _wrongFormulas.Remove(_selectedFormula);
                if (_wrongFormulas.Count > 0)
                {
                    PopulateWrongForumlas();
                    WrongFormulas.MoveCurrentToPosition(selectedIndex);
                    this.SelectedFormula = WrongFormulas.CurrentItem as ImportedFormulaErrorInfo;
                }
                else
                {
                    DeleteAll(null);
                }
            }
        }
        private void Edit(object obj)
        {
            // Nothing happens unless ExcelLib.SelectWrongFormula succeeds for the selected id. The
            // action then depends on the error type, and other types are ignored.
            if (_selectedFormula != null && ExcelLib.SelectWrongFormula(_selectedFormula.FormulaId) == true)
            {
                EWrongFormulaType errorType = _selectedFormula.ErrorType;
                int ruleIndex;
                EditConditionalRuleDialog dlg;
                Spreadsheet.ViewModels.Dialogs.EditConditionalRuleDialogViewModel viewModel;

                switch (errorType)
                {
                    case EWrongFormulaType.WFT_FORMULA:
                        // Formula errors are fixed in place, and the EditCell command runs only
                        // when it reports that it can execute.
                        if (ExcelApp.ExcelCommands.EditCell.CanExecute(null, null) == true)
                        {
                            ExcelApp.ExcelCommands.EditCell.Execute(null, null);
                        }
                        break;
                    case EWrongFormulaType.WFT_CFRULE:
                        ruleIndex = ExcelLib.GetCFruleIndex(_selectedFormula.FormulaId);
                        // A negative rule index opens nothing.
                        if (ruleIndex >= 0)
                        {
                            UIntPtr cfIndex = new UIntPtr(Convert.ToUInt32(ruleIndex));
                            Spreadsheet.ViewModels.Dialogs.CondtionalFormatRule conditionalFormatRuleViewModel = new Spreadsheet.ViewModels.Dialogs.CondtionalFormatRule(cfIndex);
                            dlg = new EditConditionalRuleDialog();
                            // The dialog edits the existing rule (is_new false), and its command
                            // bindings are attached before it is shown. The list is rebuilt
                            // afterwards to reflect the edit.
                            viewModel = new Spreadsheet.ViewModels.Dialogs.EditConditionalRuleDialogViewModel(ExcelLib.GetConditionalFormatData(cfIndex), is_new: false);
                            dlg.DataContext = viewModel;
                            viewModel.SetupCommandBindings(dlg.CommandBindings);
                            DialogService.ShowDialog(dlg);
                            PopulateWrongForumlas();
                        }
                        break;
                    case EWrongFormulaType.WFT_DATAVAL:
                        DataValidationUIOptions uiOptions = ExcelLib.GetDataValidation(_selectedFormula.FormulaId);
                        if (uiOptions != null)
                        {
                            DataValidationOptionsDialog dvDlg = new DataValidationOptionsDialog();
                            Spreadsheet.ViewModels.Dialogs.DataValidationOptionsDialogViewModel dlgViewModel = new Spreadsheet.ViewModels.Dialogs.DataValidationOptionsDialogViewModel(uiOptions);
                            // The dialog opens only when ContinueWithTheSelection returns true,
                            // but the list is rebuilt in either case.
                            if (dlgViewModel.ContinueWithTheSelection() == true)
                            {
                                dvDlg.DataContext = dlgViewModel;
                                DialogService.ShowDialog(dvDlg);
                            }
                            PopulateWrongForumlas();
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Replaces any previous sort with at most one description on propertyName. null leaves the
        /// view unsorted, false sorts descending and true ascending. Refresh reapplies the order to
        /// the items already shown.
        /// </summary>
        private void applySortCriteria(bool? sortDirection, string propertyName)
        {
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_wrongFormulas);

            SortDescriptionCollection sortDescriptions = view.SortDescriptions;
            sortDescriptions.Clear();

            if (sortDirection == null)
            {
                view.Refresh();
            }
            else if (sortDirection == false)
            {
                SortDescription reverseLocationSortDescription = new SortDescription { Direction = ListSortDirection.Descending, PropertyName = propertyName };
                sortDescriptions.Add(reverseLocationSortDescription);
                view.Refresh();
            }
            else
            {
                SortDescription reverseLocationSortDescription = new SortDescription { Direction = ListSortDirection.Ascending, PropertyName = propertyName };
                sortDescriptions.Add(reverseLocationSortDescription);
                view.Refresh();
            }
        }
        #endregion
        #region Private Members
        private ObservableCollection<ImportedFormulaErrorInfo> _wrongFormulas;
        private ImportedFormulaErrorInfo _selectedFormula;
		private bool? _isSortedByType;
        private bool? _isSortedByRange;
        #endregion

    }
}
