/*
 * Keeps the state of the formula bar and the in-place cell editor of a spreadsheet view. That
 * state covers the text and its formatted runs, whether editing is open, modified or browsing for
 * a reference, and the function-name suggestion list. Initialize subscribes to
 * GlobalControlEvents, so selection changes, formula text changes and edit requests reload the
 * text from ExcelLib or open the editor; Shutdown removes the same handlers. Routed-command
 * handlers start an edit, insert functions, commit through ApplyEditing or roll back through
 * CancelEditing, and both of those paths close the editor and raise the finished-editing event.
 * Property changes reach bound views through PropertyChanged, and the expanded state is written to
 * the suite settings.
 */
using ExcelLibInterop;
using MSAppNS.Settings;
using OfficeSuite.Localization;
using Spreadsheet;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Spreadsheet.Views.FormulaBoxImpl;
using SelectionChangedEventArgs = Spreadsheet.EventSources.SelectionChangedEventArgs;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Two permission checks gate most setters: IsEditingAllowed for opening and changing text, and
    /// IsFinishEditingAllowed for closing. When a check fails, the setter keeps the old value and
    /// raises no notification.
    /// </summary>
    public class FormulaBoxViewModel : IFormulaBoxViewModel, IBaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Text handed to the cell by the last commit, taken before FixFormulaString runs.
        /// OnBadFormula reopens the editor with it and then resets it to null.
        /// </summary>
        private string _formulaToApply;
        /// <summary>
        /// Set only by OnBrowseForArgStarted when the sender is null, and cleared when browsing
        /// finishes. While it is true, both permission checks return false, so the box cannot be
        /// opened, edited or closed.
        /// </summary>
        private bool _isReadOnly;
        /// <summary>
        /// True while a reference is being picked for a formula argument. Selection changes then
        /// leave the text alone, and commit or cancel first ask ExcelLib to return to the initial
        /// sheet.
        /// </summary>
        private bool _isInBrowse = false;
        private bool _inPlaceEditVisible;
        private TextWithFormat _textWithFormat;
        private CollectionViewSource _filteredFunctionNames;
        private bool _boxIsBeingEdited;
        private bool _isModified;
        private CellAddress _editedCell;
        private bool _isExpanded;
        /// <summary>
        /// Null unless an edit request supplied a mode. OnRequestCellEditing stores it, and
        /// EditMode exposes it read-only.
        /// </summary>
        private bool? _editMode;

        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            set
            {
                if (value != _isModified)
                {
                    _isModified = value;
                    OnPropertyChanged("IsModified");
                }
            }
        }

        public bool AllowKeyboardSelection { get; set; }

        /// <summary>
        /// Computed on each read without caching, so the selection, object-selection and
        /// long-operation handlers raise CanInsertFunction explicitly to make bindings read it
        /// again.
        /// </summary>
        public bool CanInsertFunction => ExcelLib.CanEditCell();

        public FunctionsViewModel FunctionsViewModel => ViewModelsFactory.DocumentViewModel.FunctionsViewModel;

        /// <summary>
        /// Setting null, as CancelEditing does, clears the current target, while LastEditedCell
        /// keeps the most recent non-null address.
        /// </summary>
        public CellAddress EditedCell
        {
            get
            {
                return _editedCell;
            }
            set
            {
                _editedCell = value;
                if (value != null)
                {
                    LastEditedCell = value;
                }
            }
        }

        public CellAddress LastEditedCell { get; set; }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                    // Saving happens only on a real change, so assigning the same value again does
                    // not touch the settings store.
                    UpdateSettingsIsExpanded(_isExpanded);
                }
            }
        }

        public bool? EditMode => _editMode;

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Backs FormulaText. SetFormulaText and OnSelectionChanged write it directly, which
        /// bypasses the IsEditingAllowed check in the setter.
        /// </summary>
        private string _text = string.Empty;
        string _functionFilterPrefix = string.Empty;
        private bool _allowAutoColoring = true;

        /// <summary>
        /// The visibility toggle below only takes effect if the permission checks pass at that
        /// moment; if they fail, the field stays false and no notification is raised.
        /// </summary>
        public FormulaBoxViewModel()
        {
            InPlaceEditVisible = true; // trick for updating the visual layout
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() => InPlaceEditVisible = false)); // ask to close it at system idle time

            // The field starts as false, so when the stored value is true, going through the
            // setter saves it back immediately.
            IsExpanded = OfficeSuiteConfiguration.Module.ReadOnly.SheetsApp.IsFormulaBoxExpanded;
        }

        /// <summary>
        /// DoCancelEditing switches this off and on again around its text reset.
        /// </summary>
        public bool AllowAutoColoring
        {
            get
            {
                return _allowAutoColoring;
            }
            set
            {
                if (value != _allowAutoColoring)
                {
                    _allowAutoColoring = value;
                    OnPropertyChanged("AllowAutoColoring");
                }
            }
        }

        /// <summary>
        /// A change also raises ContentAlignment and TextAlignment, so views recompute alignment
        /// from the active cell's format. When editing is not allowed, the assignment is dropped
        /// without notification.
        /// </summary>
        public string FormulaText
        {
            get
            {
                return _text;
            }
            set
            {
                if (value != _text && IsEditingAllowed)
                {
                    _text = value;
                    OnPropertyChanged("FormulaText");
                    OnPropertyChanged("ContentAlignment");
                    OnPropertyChanged("TextAlignment");
                }
            }
        }

        /// <summary>
        /// Formatted counterpart of FormulaText. ApplyEditing reads its runs, and only its runs, to
        /// build what is written into the cell.
        /// </summary>
        public TextWithFormat TextWithFormat
        {
            get
            {
                return _textWithFormat;
            }
            set
            {
                if (IsEditingAllowed)
                    DoSetTextWithFormat(value);
            }
        }

        /// <summary>
        /// Unguarded setter, used where the formatted text must follow the active cell even when
        /// editing is blocked, as OnSelectionChanged does.
        /// </summary>
        private void DoSetTextWithFormat(TextWithFormat val)
        {
            if (val != _textWithFormat)
            {
                _textWithFormat = val;
                OnPropertyChanged("TextWithFormat");
                OnPropertyChanged("ContentAlignment");
                OnPropertyChanged("TextAlignment");
            }
        }

        /// <summary>
        /// Maps the selection's horizontal alignment to a text alignment: center and right map
        /// directly and anything else maps to Left. For example, hAlignRight gives Right. A missing
        /// value becomes the enum's zero value through GetValueOrDefault and then goes through the
        /// same switch.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get
            {
                var alignment = ViewModelsFactory.AlignmentFormatViewModel.Horizontal.GetValueOrDefault();
                var xAlignValue = TextAlignment.Left;
                switch (alignment)
                {
                    case EAlignHor.hAlignCenter:
                        xAlignValue = TextAlignment.Center;
                        break;

                    case EAlignHor.hAlignRight:
                        xAlignValue = TextAlignment.Right;
                        break;

                    default:
                        xAlignValue = TextAlignment.Left;
                        break;
                }

                return xAlignValue;
            }
        }

        /// <summary>
        /// Same mapping as TextAlignment but for placing the content element. Every setter here
        /// raises both properties together.
        /// </summary>
        public HorizontalAlignment ContentAlignment
        {
            get
            {
                var alignment = ViewModelsFactory.AlignmentFormatViewModel.Horizontal.GetValueOrDefault();
                var xAlignValue = HorizontalAlignment.Left;
                switch (alignment)
                {
                    case EAlignHor.hAlignCenter:
                        xAlignValue = HorizontalAlignment.Center;
                        break;

                    case EAlignHor.hAlignRight:
                        xAlignValue = HorizontalAlignment.Right;
                        break;

                    default:
                        xAlignValue = HorizontalAlignment.Left;
                        break;
                }

                return xAlignValue;
            }
        }
        /// <summary>
        /// Always reports left-to-right. The assigned value is discarded, and assigning only makes
        /// bindings read the two alignment properties again.
        /// </summary>
        public FlowDirection FlowDirection
        {
            get
            {
                return FlowDirection.LeftToRight;
            }
            set
            {
                OnPropertyChanged("ContentAlignment");
                OnPropertyChanged("TextAlignment");
            }
        }
        /// <summary>
        /// Showing needs IsEditingAllowed and hiding needs IsFinishEditingAllowed; a refused change
        /// keeps the old state. Each accepted change also asks the selection view model to refresh
        /// its finger-selection visibility.
        /// </summary>
        public bool InPlaceEditVisible
        {
            get
            {
                return _inPlaceEditVisible;
            }
            internal set
            {
                if (value != _inPlaceEditVisible)
                {
                    if ((value && IsEditingAllowed) || (!value && IsFinishEditingAllowed))
                    {
                        _inPlaceEditVisible = value;
                        OnPropertyChanged("InPlaceEditVisible");

                        ViewModelsFactory.SelectionViewModel?.UpdateSelectionByFingerVisibility();
                    }
                }
            }
        }

        /// <summary>
        /// Each change runs the filter again over the suggestion list. Reading
        /// FilteredFunctionNames here first builds the list if it does not exist yet.
        /// </summary>
        public string FunctionFilterPrefix
        {
            get
            {
                return _functionFilterPrefix;
            }
            set
            {
                if (_functionFilterPrefix != value)
                {
                    _functionFilterPrefix = value;
                    OnPropertyChanged("FunctionFilterPrefix");
                    this.FilteredFunctionNames.View.Refresh();
                }
            }
        }

        /// <summary>
        /// Built lazily on first read. The setter does not store the value passed: any different
        /// value, including the null sent by GlobalControlEvents_DefinedNamesChanged, rebuilds the
        /// list from ExcelLib and notifies. Before the first build the field is null, so assigning
        /// null does nothing and the list is built on the next read.
        /// </summary>
        public CollectionViewSource FilteredFunctionNames
        {
            get
            {
                if (_filteredFunctionNames == null)
                {
                    _filteredFunctionNames = EnsureFilteredFunctionNames();
                }
                return _filteredFunctionNames;
            }
            set
            {
                if (_filteredFunctionNames != value)
                {
                    _filteredFunctionNames = EnsureFilteredFunctionNames();
                    OnPropertyChanged("FilteredFunctionNames");
                }
            }
        }

        /// <summary>
        /// True only while CancelEditing runs, so other code can read it during the events
        /// CancelEditing raises.
        /// </summary>
        public bool CancelingEdit { get; set; }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
        }

        internal bool IsInBrowse
        {
            get { return _isInBrowse; }
            private set { _isInBrowse = value; }
        }

        /// <summary>
        /// Enabled only when general editing is allowed and ExcelLib also allows inserting a
        /// function. The second check is skipped once the first fails.
        /// </summary>
        internal void CanDoInsertFunction(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanInsertFunction();
            }
        }

        /// <summary>
        /// Same rule as CanDoInsertFunction, applied to the AutoSum command.
        /// </summary>
        internal void CanInsertAutoSumFunction(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanInsertFunction();
            }
        }

        /// <summary>
        /// Both SelectionChanged and SelectionDidChange are routed to OnSelectionChanged. Each call
        /// adds one more subscription to the static events, so it must be paired with one Shutdown.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionChanged += OnSelectionChanged;
            GlobalControlEvents.SelectionDidChange += OnSelectionChanged;
            GlobalControlEvents.FormulaTextChanged += OnFormulaTextChanged;
            GlobalControlEvents.RequestCellEditing += OnRequestCellEditing;
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted += OnBrowseForArgStarted;
            GlobalControlEvents.BadFormula += OnBadFormula;
            GlobalControlEvents.DefinedNamesChanged += GlobalControlEvents_DefinedNamesChanged;
            GlobalControlEvents.ObjectSelected += GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.LongOperationEnded += GlobalControlEvents_LongOperationEnded;
        }

        /// <summary>
        /// Removes the same ten handlers that Initialize added.
        /// </summary>
        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.RequestCellEditing -= OnRequestCellEditing;
            GlobalControlEvents.SelectionDidChange -= OnSelectionChanged;
            GlobalControlEvents.SelectionChanged -= OnSelectionChanged;
            GlobalControlEvents.FormulaTextChanged -= OnFormulaTextChanged;

            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted -= OnBrowseForArgStarted;
            GlobalControlEvents.BadFormula -= OnBadFormula;

            GlobalControlEvents.DefinedNamesChanged -= GlobalControlEvents_DefinedNamesChanged;
            GlobalControlEvents.ObjectSelected -= GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.LongOperationEnded -= GlobalControlEvents_LongOperationEnded;
        }

        /// <summary>
        /// Restores the box to the cell's stored content and formatting. Hiding the editor depends
        /// on IsFinishEditingAllowed. The text setters that follow still require IsEditingAllowed,
        /// so when editing is blocked the old text stays, while the modified flag and the edit
        /// state are cleared anyway.
        /// </summary>
        private void DoCancelEditing()
        {
            InPlaceEditVisible = false; 

            // setting formula text will trigger the autocoloring so we need to deactivate it and activate it at the end of the method
            AllowAutoColoring = false;
            FormulaText = ExcelLib.FormulaText;
            TextWithFormat = TextWithFormat.Create(FormulaText, ExcelLib.GetActiveCellTextFormatting());
            IsModified = false;
            BoxIsBeingEdited = false;

            // Raised with false so listeners know the edit ended without writing to the cell.
            GlobalControlEvents.OnFinishedCellEditing(this, new BooleanEventArgs(false));
            AllowAutoColoring = true;
        }

        /// <summary>
        /// When finishing is not allowed, only CancelingEdit is toggled; the editor stays open and
        /// EditedCell stays set.
        /// </summary>
        public void CancelEditing()
        {
            CancelingEdit = true;

            if (IsFinishEditingAllowed)
            {
                if (_isInBrowse)
                {
                    // Returns whether the workbook had to switch back to the sheet where browsing
                    // began. It is called before DoCancelEditing, and its result decides whether
                    // the sheet view is refreshed afterwards.
                    bool hasToUpdateSheetsFirst = ExcelLib.ChangeToInitialSheetWhileInSelectRefMode();

                    DoCancelEditing();
                    // Browse mode stays true during DoCancelEditing and is cleared only after it.
                    _isInBrowse = false;

                    if (hasToUpdateSheetsFirst)
                    {
                        // The sheet tabs are updated now. The active-sheet notification is queued
                        // at normal priority, so it runs after the current call returns.
                        ViewModelsFactory.SheetsViewModel.UpdateSelectedSheet();

                        Application.Current.Dispatcher.BeginInvoke(
                            DispatcherPriority.Normal,
                            new Action(() => GlobalControlEvents.OnActiveSheetChanged(this, EventArgs.Empty)));
                    }
                }
                else
                {
                    DoCancelEditing();
                }

                EditedCell = null;
            }

            CancelingEdit = false;
        }

        /// <summary>
        /// With modified false, the text comes from the cell: the field is written directly, which
        /// skips the guard and the change comparison, so all three notifications are raised. With
        /// modified true, it goes through the FormulaText setter and is dropped when editing is not
        /// allowed. IsModified is changed by neither path.
        /// </summary>
        internal void SetFormulaText(string txt, bool modified)
        {
            if (!modified)
            {
                _text = txt;
                // The formatted text still goes through the guarded setter, so when editing is
                // blocked only the plain text is refreshed.
                TextWithFormat = TextWithFormat.Create(_text, ExcelLib.GetActiveCellTextFormatting());

                OnPropertyChanged("FormulaText");
                OnPropertyChanged("ContentAlignment");
                OnPropertyChanged("TextAlignment");
            }
            else
            {
                FormulaText = txt;
            }
        }

        private void BuildTextWithFormat()
        {
        }

        /// <summary>
        /// Default commit: writes the edited text and runs to the cell in EditedCell through
        /// ExcelLib.SetCellText.
        /// </summary>
        public void ApplyEditing()
        {
            ApplyEditing((adr, txt, fmt) => { ExcelLib.SetCellText(adr, txt, fmt); return true; });
        }

        /// <summary>
        /// Commits the edit through the supplied writer. The pre-finish event, leaving browse mode
        /// and quitting select-reference mode happen even when finishing is not allowed. Only a
        /// modified edit is written; an unmodified one still closes the box and raises the finish
        /// events. The writer's boolean result is not read.
        /// </summary>
        public void ApplyEditing(Func<CellAddress, string, List<FontRun>, bool> func)
        {
            bool hasToUpdateSheetsFirst = false;

            GlobalControlEvents.OnPreFinishedCellEditing(this, new BooleanEventArgs(true));

            if (_isInBrowse)
            {
                hasToUpdateSheetsFirst = ExcelLib.ChangeToInitialSheetWhileInSelectRefMode();

                _isInBrowse = false;
            }

            ExcelLib.QuitSelectRefMode();

            if (IsFinishEditingAllowed)
            {
                if (IsModified)
                {
                    IsModified = false;

                    string txt = _text;

                    if (!String.IsNullOrEmpty(txt))
                    {
                        txt = txt.Replace("\b", ""); // remove backspace characters
                    }

                    // Excel 2010 compatibility. For formulas add the formatting region.
                    string strippedText = String.Empty;
                    // Each non-empty run adds one FontRun whose Pos is its start offset in the
                    // joined text. For runs "ab", "" and "cd", the joined text is "abcd" and the
                    // positions are 0 and 2; the empty run adds nothing.
                    List<FontRun> formattingToApply = new List<FontRun>();
                    foreach (Spreadsheet.Views.FormattedTextRun run in TextWithFormat.Runs)
                    {
                        if (!String.IsNullOrEmpty(run.Text))
                        {
                            var res = new FontRun
                            {
                                Font = run.Format,
                                Pos = strippedText.Length
                            };
                            formattingToApply.Add(res);

                            strippedText += run.Text;
                        }
                    }

                    string fixedString = strippedText;

                    // Text starting with =, {, - or + is treated as a formula.
                    if (IsFuncPrefix(strippedText))
                    {
                        // For formulas ignore the formatting:
                        formattingToApply.Clear();

                        // Do not apply the "fix formula" in case of an formula into a text cell.
                        if (ViewModelsFactory.NumberFormatRibbonViewModel?.NumberFormat?.Type != EFormatTypes.fmtText)
                        {
                            // FixFormulaString receives the joined text. The unfixed version is
                            // kept in _formulaToApply so a rejected formula can be reopened as
                            // typed.
                            fixedString = ExcelLib.FixFormulaString(strippedText);
                        }
                    }

                    _formulaToApply = strippedText;
                    // EditedCell is passed as it is; the range writer used by DoSetRangeText does
                    // not use it.
                    func(EditedCell, fixedString, formattingToApply);
                }

                BoxIsBeingEdited = false;
                // Finishing also raises BrowseForArgFinished. This class's own handler for that
                // event clears the read-only and browse flags.
                GlobalControlEvents.OnFinishedCellEditing(this, new BooleanEventArgs(true));
                GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);

                // Hide In-Place editing.
                InPlaceEditVisible = false;
            }

            // Runs even when finishing was refused, because the sheet switch above has already
            // happened.
            if (hasToUpdateSheetsFirst)
            {
                ViewModelsFactory.SheetsViewModel.UpdateSelectedSheet();

                Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new Action(() => GlobalControlEvents.OnActiveSheetChanged(this, EventArgs.Empty)));
            }
        }

        #region INotifyPropertyChanged Members

        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(
                  this, new PropertyChangedEventArgs(name));
        }

        #endregion

        /// <summary>
        /// EditedCell and the edit mode are taken from the request only when editing is allowed.
        /// BoxIsBeingEdited is set in either case, and its first change resets the undo history and
        /// enables undo.
        /// </summary>
        private void OnRequestCellEditing(object sender, RequestCellEditingEventArgs e)
        {
            if (IsEditingAllowed)
            {
                EditedCell = e.Cell;
                _editMode = e.EditMode;

                // Show In-Place editing.
                InPlaceEditVisible = true;
            }

            // Show the formula box into proper state
            BoxIsBeingEdited = true;
        }

        /// <summary>
        /// Both setters are guarded, so while editing is blocked the box keeps its previous text.
        /// </summary>
        private void OnFormulaTextChanged(object sender, EventArgs e)
        {
            FormulaText = ExcelLib.FormulaText;
            TextWithFormat = TextWithFormat.Create(FormulaText, ExcelLib.GetActiveCellTextFormatting());
        }

        /// <summary>
        /// While browsing for a reference, the text being typed is left untouched. Otherwise _text
        /// is written directly to bypass the guard, the formatted text is built from it through the
        /// unguarded DoSetTextWithFormat, and the modified flag is cleared. The notifications are
        /// then raised here by hand. An event with Changed false does nothing.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Changed && !_isInBrowse)
            {
                _text = ExcelLib.FormulaText;
                DoSetTextWithFormat(TextWithFormat.Create(FormulaText, ExcelLib.GetActiveCellTextFormatting()));

                IsModified = false;

                OnPropertyChanged("FormulaText");
                OnPropertyChanged("ContentAlignment");
                OnPropertyChanged("TextAlignment");
                OnPropertyChanged("CanInsertFunction");

                // Hide In-Place editing.
                InPlaceEditVisible = false;
            }
        }

        /// <summary>
        /// Commit is available when finishing is allowed and either the editor is shown or a
        /// reference is being browsed. CanCancelChanges uses the same rule.
        /// </summary>
        internal void CanCommitChanges(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsFinishEditingAllowed && (_isInBrowse || _inPlaceEditVisible);
        }

        internal void CanCancelChanges(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsFinishEditingAllowed && (_isInBrowse || _inPlaceEditVisible);
        }

        /// <summary>
        /// First offers the request to listeners. If none marks it handled, opens an edit on the
        /// active cell in edit mode, empties the text and raises the request again with the same,
        /// still unhandled, args object.
        /// </summary>
        internal void DoInsertFunction(object sender, ExecutedRoutedEventArgs e)
        {
            var eventArgs = new RequestInsertFunctionEventArgs() { Name = e.Parameter as string, Handled = false };
            GlobalControlEvents.OnRequestInsertFunction(this, eventArgs);

            if (!eventArgs.Handled)
            {
                // We need button to exist in order to be able to open Flyout... formula box is not editable if it is part of Ribbon !
                GlobalControlEvents.OnRequestCellEditing(this, new RequestCellEditingEventArgs(ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell, true, null));
                // Cleared through the guarded setter, so if editing is not allowed the old text
                // stays.
                FormulaText = string.Empty;

                GlobalControlEvents.OnRequestInsertFunction(this, eventArgs);
            }
        }

        /// <summary>
        /// If the AutoSum request is not handled, the retry is queued at application-idle priority,
        /// so it runs after pending dispatcher work. It then opens the editor on the active cell
        /// and raises the request again with the same args.
        /// </summary>
        internal void DoInsertAutoSumFunction(object sender, ExecutedRoutedEventArgs e)
        {
            var args = new RequestInsertFunctionEventArgs() { Name = e.Parameter as string, Handled = false };
            GlobalControlEvents.OnRequestInsertAutoSumFunction(this, args);

            if (!args.Handled)
            {
                // the first and second call do different things for autosum
                // the first call puts the autosum formula into the cell
                // the second call opens the autosum flyout
                // It is a problem because OnRequestInsertAutoSumFunction does not include the open flyout function if autosum already exists in the cell
                // So we need to force this call to include both calls
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(delegate
                {
                    GlobalControlEvents.OnRequestCellEditing(this, new RequestCellEditingEventArgs(ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell, true, null));
                    GlobalControlEvents.OnRequestInsertAutoSumFunction(this, args);
                }));
            }
        }

        /// <summary>
        /// Only the exact string "true" sets edit mode. Any other parameter, including a boxed
        /// boolean true, leaves it null.
        /// </summary>
        internal void DoEditCell(object sender, ExecutedRoutedEventArgs e)
        {
            bool? editMode = null;
            if (e.Parameter is string && (string)e.Parameter == "true")
            {
                editMode = true;
            }
            GlobalControlEvents.OnRequestCellEditing(this, new RequestCellEditingEventArgs(ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell, editMode, null));
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsEditingAllowed;
        }

        /// <summary>
        /// Commits the edit to the whole selected range instead of one cell; the address argument
        /// is not passed on.
        /// </summary>
        internal void DoSetRangeText(object sender, ExecutedRoutedEventArgs e)
        {
            ApplyEditing((adr, txt, fmt) => { ExcelLib.SetRangeText(txt, fmt); return true; });
        }

        /// <summary>
        /// The edit is committed before moving, even when the commit was refused. A direction of up
        /// runs the Shift+Enter move, and any other direction runs the Enter move; each receives
        /// the parameter. A non-null parameter that is not a SelectionMoveDirection throws at the
        /// cast.
        /// </summary>
        internal void DoApplyTextChangesAndMoveActiveCellOnEnter(object sender, ExecutedRoutedEventArgs e)
        {
            ApplyEditing();

            if (e != null)
            {
                if (e.Parameter != null)
                {
                    var direction = (SelectionMoveDirection)e.Parameter;
                    if (direction == SelectionMoveDirection.up)
                    {
                        ExcelApp.ExcelCommands.MoveCellOnShiftEnterKey.Execute(e.Parameter, null);
                    }
                    else
                    {
                        ExcelApp.ExcelCommands.MoveCellOnEnterKey.Execute(e.Parameter, null);
                    }
                }
            }
        }

        /// <summary>
        /// Commits, then moves the active cell by the command parameter. A null args object or
        /// parameter means commit only.
        /// </summary>
        internal void DoApplyTextChangesAndMoveActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            ApplyEditing();

            if (e != null)
            {
                if (e.Parameter != null)
                {
                    ExcelApp.ExcelCommands.MoveActiveCell.Execute(e.Parameter, null);
                }
            }
        }

        internal void DoCommitEditing(object sender, ExecutedRoutedEventArgs e)
        {
            ApplyEditing();
        }

        internal void DoCancelChanges(object sender, ExecutedRoutedEventArgs e)
        {
            CancelEditing();
        }

        /// <summary>
        /// Editing needs the main model not busy, no long document operation, no read-only browse
        /// state, and ExcelLib permission for the active cell.
        /// </summary>
        internal bool IsEditingAllowed => !ViewModelsFactory.MainModel.Busy && !ViewModelsFactory.DocumentViewModel.IsInLongOperation
                        && !_isReadOnly && ExcelLib.CanEditCell();

        /// <summary>
        /// Looser than IsEditingAllowed: long operations and cell permission are not checked, so an
        /// open edit can still be closed when the cell could not now be edited.
        /// </summary>
        private bool IsFinishEditingAllowed
        {
            get
            {
                return !ViewModelsFactory.MainModel.Busy && !_isReadOnly;
            }
        }

        /// <summary>
        /// A null sender means read-only. Both flags are derived from the sender, so exactly one of
        /// them is true afterwards.
        /// </summary>
        private void OnBrowseForArgStarted(object sender, EventArgs e)
        {
            _isReadOnly = (sender == null);
            _isInBrowse = sender != null;
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            _isReadOnly = false;
            _isInBrowse = false;
        }

        /// <summary>
        /// Reopens the rejected formula for correction. The active cell becomes EditedCell, and an
        /// edit request carries the text saved by ApplyEditing. IsModified is set so the next
        /// commit writes the text again. _formulaToApply is null if no commit happened since the
        /// last bad formula.
        /// </summary>
        private void OnBadFormula(object sender, EventArgs args)
        {
            EditedCell = ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell;
            GlobalControlEvents.OnRequestCellEditing(this, new RequestCellEditingEventArgs(EditedCell, true, _formulaToApply));
            _formulaToApply = null;
            IsModified = true;
        }

        /// <summary>
        /// For example, "=SUM(A1)" and "-5" both count, while null or "" do not. A leading space
        /// also makes the text count as not a formula.
        /// </summary>
        private bool IsFuncPrefix(string text)
        {
            return !String.IsNullOrEmpty(text)
                && (text[0] == '=' || text[0] == '{' || text[0] == '-' || text[0] == '+');
        }

        /// <summary>
        /// Builds the suggestion source, assigns it to the field and also returns it. When the
        /// active cell can be edited, it lists every function and defined name from ExcelLib.
        /// Otherwise it uses the shared AllFunctions list.
        /// </summary>
        private CollectionViewSource EnsureFilteredFunctionNames()
        {
            if (ExcelLib.CanEditCell())
            {
                // we have a formula because we can edit it. therefore we should use the full formula suggestion list, which contains more functions
                List<FunctionUIData> fnsAndNames = new List<FunctionUIData>();

                var realNamesAndSuggestions = ExcelLib.GetNamesAndFunctionsSuggestions("");
                // One NameData instance is reused for every lookup, with its Name overwritten
                // before each call.
                NameData namdata = new NameData();

                foreach (KeyValuePair<string, bool> suggestion in realNamesAndSuggestions)
                {
                    FunctionUIData fun = new FunctionUIData();

                    // A false value marks a function: its name is upper-cased and its description
                    // is the localized prefix text followed by that name. True marks a defined
                    // name, which keeps its case and takes the comment from ExcelLib.GetName, or
                    // empty text.
                    if (!suggestion.Value)
                    {
                        fun.Name = suggestion.Key.ToUpper();
                        fun.Description = LocalizersRegistry.Localize("Excel_func_") + fun.Name;
                    }
                    else
                    {
                        // this is a defined name (table style or name)
                        fun.Name = suggestion.Key;
                        namdata.Name = fun.Name;
                        if (ExcelLib.GetName(namdata)) // getName is slow indeed
                        {
                            fun.Description = namdata.Comment;
                        }
                        else
                        {
                            fun.Description = string.Empty; // if there is no description, leave it empty
                        }
                        fun.IsDefinedName = true;
                    }

                    fnsAndNames.Add(fun);
                }

                _filteredFunctionNames = new CollectionViewSource();
                _filteredFunctionNames.Source = fnsAndNames;
            }
            else
            {
                // we are not editing a formula. we can start a formula. therefore, we need the ribbon suggestion box (because the full list is too long)

                _filteredFunctionNames = new CollectionViewSource();
                _filteredFunctionNames.Source = ViewModelsFactory.DocumentViewModel.FunctionsViewModel.AllFunctions;
            }

            // The filter is attached once to each source built. Matching is a case-insensitive
            // prefix test on the name: with prefix "su", SUM is accepted and ABS is not, and an
            // empty prefix accepts every item.
            _filteredFunctionNames.Filter += delegate (object s, FilterEventArgs e)
            {
                FunctionUIData fn = (e.Item as FunctionUIData);
                string prefix = FunctionFilterPrefix.ToUpper();
                e.Accepted = fn.Name.StartsWith(prefix, true, CultureInfo.CurrentCulture);
            };

            return _filteredFunctionNames;
        }

        /// <summary>
        /// Passing null to the setter forces a rebuild once a list exists, which picks up the
        /// changed names.
        /// </summary>
        private void GlobalControlEvents_DefinedNamesChanged(object sender, EventArgs e)
        {
            FilteredFunctionNames = null;
        }

        /// <summary>
        /// A failure to save is logged and swallowed, so the toggle still takes effect in the view.
        /// </summary>
        private void UpdateSettingsIsExpanded(bool isExpanded)
        {
            try
            {
                OfficeSuiteConfiguration.Module.Open((moduleSettings) =>
                {
                    moduleSettings.SheetsApp.IsFormulaBoxExpanded = isExpanded;
                });
            }
            catch (Exception ex)
            {
                MobiSystems.Logging.Log.WriteRelease("ISheetsSettings", $"Failed saving to Sheets json settings: {ex}");
            }
        }

        internal void ToggleExpand()
        {
            IsExpanded = !IsExpanded;
        }
        /// <summary>
        /// Every change of editing state clears the undo history and turns undo on only while
        /// editing, so undo steps never carry over from one edit to the next. Requerying makes
        /// command buttons re-evaluate their enabled state.
        /// </summary>
        public bool BoxIsBeingEdited
        {
            get { return _boxIsBeingEdited; }
            set
            {
                if (value != _boxIsBeingEdited)
                {
                    _boxIsBeingEdited = value;

                    FormulaBoxUndoManager.ResetUndo();
                    FormulaBoxUndoManager.EnableUndo(value);

                    OnPropertyChanged("BoxIsBeingEdited");
                    // this is to force command states verification and to update buttons
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Selecting an object can change whether a cell is editable, so bindings are asked to read
        /// CanInsertFunction again.
        /// </summary>
        private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            OnPropertyChanged("CanInsertFunction");
        }

        /// <summary>
        /// Deferred to application-idle priority, so bindings read CanInsertFunction again only
        /// after pending dispatcher work.
        /// </summary>
        private void GlobalControlEvents_LongOperationEnded(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate
            {
                OnPropertyChanged("CanInsertFunction");
            });
        }

        /// <summary>
        /// Command form of ToggleExpand. CanToggleExpand always allows it.
        /// </summary>
        internal void ToggleExpand(object sender, ExecutedRoutedEventArgs e)
        {
            IsExpanded = !IsExpanded;
        }

        internal void CanToggleExpand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

    }

    /// <summary>
    /// Groups function entries under a category name. The constructor creates an empty list, which
    /// callers can fill but not replace.
    /// </summary>
    public class FunctionCategoryUIData
    {
        public FunctionCategoryUIData()
        {
            Functions = new List<FunctionUIData>();
        }

        public string Name { get; internal set; }
        public List<FunctionUIData> Functions { get; private set; }
    }
}
