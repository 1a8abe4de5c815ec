/*
 * Backs a two-tab find and replace dialog. Bound properties write straight into one
 * FindReplaceCommandOptions object, which is handed to the library's Find, Replace or ReplaceAll
 * calls. The history, scope and look-in lists are static: the first instance creates them and
 * every later instance shares them, so history survives between dialog openings. The selected tab
 * decides which look-in list is shown, with search offering formulas and values and replace
 * offering only formulas.
 */
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;

using ExcelLibInterop;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class FindAndReplaceDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every instance; entries are only appended here, never removed.
        /// </summary>
        private static ObservableCollection<string> _mruSearchTexts;
        private static ObservableCollection<string> _mruReplaceTexts;
        private static ObservableCollection<string> _lookInItems;
        private static ObservableCollection<string> _searchWithin;
        private static ObservableCollection<string> _lookInItemsForReplace;
        private static ObservableCollection<string> _lookInItemsForSearch;

        private ICommand _cmdFind;
        private ICommand _cmdReplace;
        private MSAppNS.DelegateCommand _cmdReplaceAll;

        //State variables
        private FindReplaceCommandOptions _lastUsedOptions;
        /// <summary>
        /// One options object, changed by every bound property and passed to every library call.
        /// </summary>
        private FindReplaceCommandOptions _options = new FindReplaceCommandOptions();
        private int _selectTabIndex;

        #region Constructor

        internal FindAndReplaceDialogViewModel()
        {
            // A null check on one field guards creation of all the static lists, so they are built
            // only once.
            if (_mruSearchTexts == null)
            {
                _mruSearchTexts = new ObservableCollection<string>();
                _mruReplaceTexts = new ObservableCollection<string>();
                _lookInItems = null;
                _lookInItemsForSearch = new ObservableCollection<string>();
                _lookInItemsForSearch.Add(LocalizersRegistry.Localize("Formulas"));
                _lookInItemsForSearch.Add(LocalizersRegistry.Localize("Values"));
                _lookInItemsForReplace = new ObservableCollection<string>();
                _lookInItemsForReplace.Add(LocalizersRegistry.Localize("Formulas"));
                _searchWithin = new ObservableCollection<string>();
                _searchWithin.Add(LocalizersRegistry.Localize("SearchWithinCurSheet"));
                _searchWithin.Add(LocalizersRegistry.Localize("SearchWithinCurWorkbook"));
            }

            _options.Scope = SearchScope.SearchInSheet;
            _options.StartSheet = ExcelLib.ActiveSheet;
            // _selectTabIndex is still 0 here, so the search list is chosen; the tab-index
            // constructor recomputes it.
            _lookInItems = _selectTabIndex == 0 ? _lookInItemsForSearch : _lookInItemsForReplace;


        }

        /// <summary>
        /// Any index other than 1 is treated as 0.
        /// </summary>
        internal FindAndReplaceDialogViewModel(int tabIndex) : this()
        {
            if (tabIndex == 1)
            {
                _selectTabIndex = 1;
            }
            else
            {
                _selectTabIndex = 0;
            }
            _lookInItems = _selectTabIndex == 0 ? _lookInItemsForSearch : _lookInItemsForReplace;
        }



        #endregion

        #region Bindings

        public int SelectTabIndex
        {
            get { return _selectTabIndex; }
            set
            {
                if (value != _selectTabIndex)
                {
                    _selectTabIndex = value;
                    // Switching to replace also resets LookIn to 0, the replace list's only entry;
                    // values other than 0 and 1 change the index but leave the list as it was.
                    switch (_selectTabIndex)
                    {
                        case 0:
                            LookInItems = _lookInItemsForSearch;
                            break;
                        case 1:
                            LookInItems = _lookInItemsForReplace;
                            LookIn = 0;
                            break;
                    }
                    RaisePropertyChanged(nameof(SelectTabIndex));
                }
            }
        }

        public int Scope
        {
            get { return (int)_options.Scope; }
            set
            {
                if (value != (int)_options.Scope)
                {
                    _options.Scope = (SearchScope)value;
                    RaisePropertyChanged(nameof(Scope));
                }
            }
        }

        public ObservableCollection<string> SearchWithin
        {
            get { return _searchWithin; }
        }

        public string SearchText
        {
            get { return _options.SearchText; }
            set
            {
                if (value != _options.SearchText)
                {
                    _options.SearchText = value;
                    // Re-evaluates command availability, since CanFind and CanReplace depend on
                    // the search text.
                    CommandManager.InvalidateRequerySuggested();
                    RaisePropertyChanged(nameof(SearchText));
                }
            }
        }

        public string ReplaceText
        {
            get { return _options.ReplaceText; }
            set
            {
                if (value != _options.ReplaceText)
                {
                    _options.ReplaceText = value;
                    CommandManager.InvalidateRequerySuggested();
                    RaisePropertyChanged(nameof(ReplaceText));
                }
            }
        }

        public bool MatchCase
        {
            get { return _options.IsCaseSensitive; }
            set
            {
                if (value != _options.IsCaseSensitive)
                {
                    _options.IsCaseSensitive = value;
                    RaisePropertyChanged(nameof(MatchCase));
                }
            }
        }

        public bool MatchEntireCell
        {
            get { return _options.IsEntireCells; }
            set
            {
                if (value != _options.IsEntireCells)
                {
                    _options.IsEntireCells = value;
                    RaisePropertyChanged(nameof(MatchEntireCell));
                }
            }
        }

        public int LookIn
        {
            get { return _options.LookIn; }
            set
            {
                if (value != _options.LookIn)
                {
                    _options.LookIn = value;
                    RaisePropertyChanged(nameof(LookIn));
                }
            }
        }

        public ObservableCollection<string> MruSearchTexts
        {
            get { return _mruSearchTexts; }
        }

        public ObservableCollection<string> MruReplaceTexts
        {
            get { return _mruReplaceTexts; }
        }

        public ObservableCollection<string> LookInItems
        {
            get { return _lookInItems; }
            set
            {
                if (value != _lookInItems)
                {
                    _lookInItems = value;
                    RaisePropertyChanged(nameof(LookInItems));
                }
            }
        }

        public ICommand FindCommand
        {
            get
            {
                // Find and Replace are enabled only when the search text is non-empty and the
                // library allows the operation.
                return _cmdFind ?? (_cmdFind = new MSAppNS.DelegateCommand(arg => { Find(arg); },
                    arg => { return CanFind(arg); }));
            }
        }

        public ICommand ReplaceCommand
        {
            get
            {
                return _cmdReplace ?? (_cmdReplace = new MSAppNS.DelegateCommand(arg => { Replace(arg); },
                    arg => { return CanReplace(arg); }));
            }
        }

        public ICommand ReplaceAllCommand
        {
            get
            {
                // Shares CanReplace with the Replace command.
                return _cmdReplaceAll ??
                       (_cmdReplaceAll = new MSAppNS.DelegateCommand(arg => { ReplaceAll(arg); },
                           arg => { return CanReplace(arg); }));
            }
        }


        #endregion

        #region Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }


        /// <summary>
        /// Needs only search text; an empty replace text is allowed.
        /// </summary>
        private bool CanReplace(object arg)
        {
            return !string.IsNullOrEmpty(_options.SearchText) && ExcelLib.CanReplace();
        }

        private void ReplaceAll(object arg)
        {
            // History is extended before the library call, and each distinct text is added once.
            if (!_mruSearchTexts.Contains(_options.SearchText))
            {
                _mruSearchTexts.Add(_options.SearchText);
            }

            if (!_mruReplaceTexts.Contains(_options.ReplaceText))
            {
                _mruReplaceTexts.Add(_options.ReplaceText);
            }

            ExcelLib.ReplaceAll(_options);
        }

        private void Replace(object arg)
        {
            if (!_mruSearchTexts.Contains(_options.SearchText))
            {
                _mruSearchTexts.Add(_options.SearchText);
                RaisePropertyChanged(nameof(MruSearchTexts));
            }

            if (!_mruReplaceTexts.Contains(_options.ReplaceText))
            {
                _mruReplaceTexts.Add(_options.ReplaceText);
                RaisePropertyChanged(nameof(MruReplaceTexts));
            }

            _options.IsForward = true; //replace always "finds" the first match.
            ExcelLib.Replace(_options);
        }

        private bool CanFind(object arg)
        {
            return !string.IsNullOrEmpty(_options.SearchText) && ExcelLib.CanFind();
        }

        /// <summary>
        /// The command parameter must be the string "True" or "False", in any letter case; anything
        /// else, including a non-string, makes bool.Parse throw.
        /// </summary>
        private void Find(object arg)
        {
            if (!_mruSearchTexts.Contains(_options.SearchText))
            {
                _mruSearchTexts.Add(_options.SearchText);
                RaisePropertyChanged(nameof(MruSearchTexts));
            }
            // arg will be either true (FindNext) or false (FindPrevious)
            _options.IsForward = bool.Parse(arg as string);
            // The start cell is read from the active cell on every call, so moving the cursor
            // between searches moves the starting point.
            CellAddress addr = ExcelLib.CurrentSelection.Range.ActiveCell;

            _options.StartCol = addr.Col;
            _options.StartRow = addr.Row;
            _options.StartSheet = ExcelLib.ActiveSheet;

            // A snapshot is stored only when none exists yet or the current options differ from
            // the stored one.
            if (_lastUsedOptions == null || !_lastUsedOptions.Equals(_options))
            {
                _lastUsedOptions = _options.Clone();
            }

            ExcelLib.Find(_options);
        }
        #endregion
    }
}
