/*
 * Hosts the in-place editor for a spreadsheet cell: a WPF rich text box that edits either
 * formatted text or a formula, with colored references, a function-name list and argument tips.
 * The current edit strategy lives in _editingBehavior, a FormulaEditingBehavior or a
 * RichTextEditingBehavior that is swapped whenever IsEditingFormula flips; the text and selection
 * handlers hand every change to it. Each edit is captured as a pair of SelectionTracker snapshots
 * (text before, inside and after the selection) and broadcast through GlobalControlEvents, so
 * other formula boxes replay the same edit. Keyboard focus drives the session: gaining it starts
 * editing and subscribes to reference events, and losing it applies or cancels the changes, unless
 * focus moved to an allowed ribbon control. The static fields (_inBrowse, _initialSheet,
 * _last_focused, _editMode and the arrow-key dictionaries) are shared by every box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using MobiSystems.AppResources;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using CommonServiceLocator;
using Spreadsheet.Views.FormulaBoxImpl;
using ExcelLibInterop;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Base for the formula boxes. Derived classes may override CheckOnGotKeyboardFocus,
    /// UpdateOnSheetChange, UpdatePosition and TryToUpdateText to change how focus, sheet switches,
    /// layout and incoming text are handled.
    /// </summary>
    public class FormulaBoxBase: RichTextBoxWithTap
    {
        /// <summary>
        /// FormulaEditingBehavior.OnSelectionChanged writes the name or function prefix found
        /// before the caret here. Its change callback is empty, so the value only matters to
        /// whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty FormulaPrefixProperty =
            DependencyProperty.Register("FormulaPrefix", typeof(string), typeof(FormulaBoxBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnFormulaPrefixChanged));

        /// <summary>
        /// Every new value goes through OnTextWithFormatChanged into TryToUpdateText, which
        /// rebuilds the document from the value.
        /// </summary>
        public static readonly DependencyProperty TextWithFormatProperty =
            DependencyProperty.Register("TextWithFormat", typeof(TextWithFormat), typeof(FormulaBoxBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnTextWithFormatChanged));

        /// <summary>
        /// UpdateRichControlText(string) copies this onto the paragraph it builds and onto the text
        /// range it fills.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
                    DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(FormulaBoxBase),
                    new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnTextDecorationsChanged));

        /// <summary>
        /// Because of AffectsMeasure, a change re-runs layout. The change callback itself does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
                    DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(FormulaBoxBase),
                    new FrameworkPropertyMetadata(TextWrapping.NoWrap, FrameworkPropertyMetadataOptions.AffectsMeasure, OnTextWrappingChanged));

        /// <summary>
        /// InitInputBindings turns this on when the reference-selection key bindings are active,
        /// which happens only while EditMode is false, and turns it off otherwise.
        /// </summary>
        public static readonly DependencyProperty AllowKeyboardSelectionProperty =
            DependencyProperty.Register("AllowKeyboardSelection", typeof(bool), typeof(FormulaBoxBase),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// DoRecolor does nothing unless this is true, so neither formula reference colors nor the
        /// color reset are applied without it.
        /// </summary>
        public static readonly DependencyProperty AllowAutoColoringProperty =
            DependencyProperty.Register("AllowAutoColoring", typeof(bool), typeof(FormulaBoxBase),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Set by ApplyUpdate and SetFontForText once the text has changed during editing. Commit
        /// paths read it to choose between ApplyTextChanges and CancelTextChanges, and they clear
        /// it afterwards.
        /// </summary>
        public static readonly DependencyProperty IsModifiedProperty =
            DependencyProperty.Register("IsModified", typeof(bool), typeof(FormulaBoxBase),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The change callback enables or disables undo recording for this box, so undo is only
        /// recorded while editing.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register("IsEditing", typeof(bool), typeof(FormulaBoxBase),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, IsEditingPropertyChanged));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)this.GetValue(TextWrappingProperty); }
            set
            {
                this.SetValue(TextWrappingProperty, value);
            }
        }

        /// <summary>
        /// True while this box is browsing for a reference argument. It is set and cleared only by
        /// BrowseForArgStarted and BrowseForArgFinished events that this box sent.
        /// ActiveSheetChanged is acted on only while it is set.
        /// </summary>
        protected static bool _inBrowse = false;
        /// <summary>
        /// Name of the sheet that was selected when editing started. It is passed to every
        /// EnterSelectRefMode call, compared on focus to decide whether the in-place editor is
        /// shown, and cleared when editing fully ends.
        /// </summary>
        protected static string _initialSheet = String.Empty;
        /// <summary>
        /// The box that last gained keyboard focus. LastFormulaBoxShouldTakeFocus gives focus back
        /// only to this box.
        /// </summary>
        protected static object _last_focused = null;

        protected bool _ignore_protection = false;
        /// <summary>
        /// The two popups each have a pair of flags. A popup is open only when the box is focused,
        /// its "IsBlocked" flag is false and its "ShouldBeVisible" flag is true; the
        /// Update...Visibility methods recompute this.
        /// </summary>
        private bool _functionsPopupIsBlocked = false;
        private bool _functionsPopupShouldBeVisible = false;
        private bool _functionsArgPopupShouldBeVisible = false;
        private bool _functionsArgPopupIsBlocked = false;
        protected FunctionArgsPopup functionArgsPopup = null;
        protected System.Windows.Controls.Primitives.Popup functionsPopup = null;
        /// <summary>
        /// _inReferenceReplace and _inReferenceChange are set while reference text from a grid
        /// event is being written into the box. While they are set, the focus, selection and text
        /// handlers do not quit or re-enter select-reference mode in the middle of that write.
        /// </summary>
        private bool _inReferenceReplace = false;
        /// <summary>
        /// Held while the document is rebuilt or recolored. It makes
        /// FormulaEditingBehavior.OnTextChanged return early, disables AutoComplete and makes
        /// ClearColors a no-op.
        /// </summary>
        private bool _lockpUdateTextProperty = false;
        private bool _inReferenceChange = false;
        /// <summary>
        /// Set on the first keyboard focus and cleared when editing ends or a context menu opens.
        /// It gates popups, recoloring, select-reference handling and change broadcasts.
        /// </summary>
        protected bool _focused = false;
        /// <summary>
        /// Set while a dialog or message box opened from this box holds focus, so AllowFocusLoss
        /// lets the box lose focus without ending the edit.
        /// </summary>
        protected bool _tempLostFocus = false;
        /// <summary>
        /// True between the start of an IME composition and its text input. While it is set, the
        /// selection and text handlers ignore changes and undo stays off.
        /// </summary>
        private bool _imeBlockUpdates = false;
        /// <summary>
        /// Plain-text caret offset saved after each formula-mode selection change.
        /// OnReferencePicked uses it as the insertion point when nothing is selected and the event
        /// gives no position.
        /// </summary>
        private int _selStart = 0;

        /// <summary>
        /// Shared by all boxes. null means not editing (Ready status), true means Edit mode (arrows
        /// move the caret) and false means Enter mode (arrows pick cells).
        /// </summary>
        private static bool? _editMode;
        /// <summary>
        /// The setter acts only when the value actually changes. It then updates the status bar
        /// text and swaps the key bindings; for example, going from null to false shows the Enter
        /// status and activates the reference-selection bindings.
        /// </summary>
        protected bool? EditMode
        {
            get { return _editMode; }
            set
            {
                if (value != _editMode)
                {
                    if (value == null)
                    {
                        ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
                    }
                    else
                    {
                        ViewModelsFactory.DocumentViewModel.StatusText = (bool)value ? LocalizersRegistry.Localize("EditStatusText") : LocalizersRegistry.Localize("EnterStatusText");
                    }
                    _editMode = value;
                    setRefernceBindingsBasedOEditMode();
                }
            }
        }

        /// <summary>
        /// Only Enter mode (false) activates the reference-selection bindings. Both null and true
        /// restore the default bindings, so arrow keys move the caret.
        /// </summary>
        private void setRefernceBindingsBasedOEditMode()
        {
            if (EditMode == null)
            {
                DeActivateSelectReferenceBindings();
            }
            else if ((bool)EditMode)
            {
                DeActivateSelectReferenceBindings();
            }
            else
            {
                ActivateSelectReferenceBindings();
            }
        }


        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)this.GetValue(TextDecorationsProperty); }
            set
            {
                this.SetValue(TextDecorationsProperty, value);

            }
        }

        public bool AllowKeyboardSelection
        {
            get { return (bool)this.GetValue(AllowKeyboardSelectionProperty); }
            set { this.SetValue(AllowKeyboardSelectionProperty, value); }
        }
        public bool AllowAutoColoring
        {
            get { return (bool)this.GetValue(AllowAutoColoringProperty); }
            set { this.SetValue(AllowAutoColoringProperty, value); }
        }

        public bool IsModified
        {
            get { return (bool)this.GetValue(IsModifiedProperty); }
            set
            {
                this.SetValue(IsModifiedProperty, value);
            }
        }

        public bool IsEditing
        {
            get { return (bool)this.GetValue(IsEditingProperty); }
            set
            {
                this.SetValue(IsEditingProperty, value);
            }
        }

        public string FormulaPrefix
        {
            get { return (string)this.GetValue(FormulaPrefixProperty); }
            set
            {
                this.SetValue(FormulaPrefixProperty, value);
            }
        }

        public TextWithFormat TextWithFormat
        {
            get { return (TextWithFormat)this.GetValue(TextWithFormatProperty); }
            set { this.SetValue(TextWithFormatProperty, value); }
        }

        /// <summary>
        /// Reading or setting this goes straight to the WPF selection; setting it replaces the
        /// selected content with plain text.
        /// </summary>
        public string SelectedText
        {
            get
            {
                return Selection.Text;
            }
            set
            {
                Selection.Text = value;
            }
        }

        private bool _isEditingFormula;
        /// <summary>
        /// The setter replaces the editing behavior only when the value actually changes, so
        /// setting it repeatedly to the same value costs nothing.
        /// </summary>
        protected bool IsEditingFormula
        {
            get
            {
                return _isEditingFormula;
            }
            set
            {
                if (value != IsEditingFormula)
                {
                    _isEditingFormula = value;
                    UpdateEditingBehaviour();
                }
            }
        }

        /// <summary>
        /// Number of plain-text characters from the document start to the selection start, which is
        /// the unit that Select and MapStringPosToTextRange take. Returns 0 if no text could be
        /// read.
        /// </summary>
        public int SelectionStart
        {
            get
            {
                return TextFromStartToSelection(false)?.Length ?? 0;
            }
        }

        /// <summary>
        /// Both the getter and setter work in TextPointer symbol offsets from the selection start,
        /// not in the plain-text characters that SelectionStart uses.
        /// </summary>
        public int SelectionLength
        {
            get
            {
                return Selection.Start.GetOffsetToPosition(Selection.End);
            }
            set
            {
                Selection.Select(Selection.Start, Selection.Start.GetPositionAtOffset(value));
            }
        }

        /// <summary>
        /// While true, OnSelectionChanged skips the end clamp and calls UpdateOnUndoRedo, and
        /// OnTextChanged skips the behavior entirely, so replayed undo steps are not handled as new
        /// edits.
        /// </summary>
        public bool InUndo { get; set; }

        /// <summary>
        /// Preview handler that marks the command as handled so it never reaches the box's own
        /// bindings. Alignment and the built-in ToggleUnderline are always refused; bold and italic
        /// are refused only while a formula is being edited.
        /// </summary>
        private void CanExecuteCommands(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((e.Command == EditingCommands.AlignCenter) ||
                (e.Command == EditingCommands.AlignLeft) ||
                (e.Command == EditingCommands.AlignRight) ||
                (e.Command == EditingCommands.ToggleUnderline) ||
                (IsEditingFormula &&
                (e.Command == EditingCommands.ToggleBold ||
                e.Command == EditingCommands.ToggleItalic)))
            {
                e.CanExecute = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Holds the parse state between calls. Callers run SetFormulaString, read
        /// NameOrFunctionPrefix, CurrentEditingFunction or PositionOfCurrentEditingFunction, and
        /// then call CleanState.
        /// </summary>
        ExcelLibInterop.FormulaChecker formulaChecker = new ExcelLibInterop.FormulaChecker();

        /// <summary>
        /// Culture decimal separator, captured once at construction. The numeric-keypad Decimal key
        /// types it instead of a fixed '.'.
        /// </summary>
        private string _decimalPoint = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        public FormulaBoxBase()
        {
            // Boxes start in rich-text mode; StartEditing switches to formula mode when the cell
            // text starts with a formula prefix.
            _editingBehavior = new RichTextEditingBehavior(null) { Editor = this };

            // These global subscriptions are made once per instance. The ones that depend on focus
            // are added in OnGotKeyboardFocus and removed in DetachFromUI.
            GlobalControlEvents.FormulaBoxEditorUpdate += GlobalControlEvents_FormulaBoxEditorUpdate;
            GlobalControlEvents.FormulaBoxUndoRedo += GlobalControlEvents_FormulaBoxUndoRedo;
            GlobalControlEvents.FormulaBoxUndoRedoState += GlobalControlEvents_FormulaBoxUndoRedoState;

            _defaultBindings = InputBindings;
            // Builds the default binding set. Reference-selection bindings are added later, only
            // when EditMode becomes false.
            InitInputBindings(false);

            // The application Undo/Redo commands and the spreadsheet ones reach the same handlers,
            // and those handlers go through the shared undo manager.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, OnUndo, HasUndo));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.Undo, OnUndo, HasUndo));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, OnRedo, HasRedo));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.Redo, OnRedo, HasRedo));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.InsertLineBreak, OnInsertLineBreak));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, DoSelectAll));


            // Font commands never touch the document directly. Each one raises
            // OnFormulaBoxFontUpdate with the selection in plain-text offsets, and
            // CanChangeFontProps disables them while a formula is being edited.
            CommandBindings.Add(new CommandBinding(EditingCommands.ToggleBold, DoToggleBold, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(EditingCommands.ToggleItalic, DoToggleItalic, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.Underline, DoToggleUnderline, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.ToggleStrikethrough, DoToggleStrikethrough, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.DoubleUnderline, DoToggleDoubleUnderline, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.FontIncrease, DoFontIncrease, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.FontDecrease, DoFontDecrease, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.SetFontColor, DoSetFontColor, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.SetFontName, DoSetFontName, CanChangeFontProps));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.SetFontSize, DoSetFontSize, CanChangeFontProps));


            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.FormatButton, DoFormatButton, CanDoFormatButton));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.FormatCellsDialog, DoFormatDialog, CanDoFormatDialog));


            GlobalControlEvents.WindowIsClosing += GlobalControlEvents_WindowIsClosing;
            GlobalControlEvents.StartSaveFile += GlobalControlEvents_StartSaveFile;

            // IME composition start and end toggle _imeBlockUpdates and undo recording; see
            // OnPreviewTextInputStart and OnPreviewTextInput.
            TextCompositionManager.AddPreviewTextInputStartHandler(this, OnPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputHandler(this, OnPreviewTextInput);

            // A normal paste and a destination-formatting paste both insert plain text. Only
            // PasteKeepSourceFormatting tries the RTF path.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteText));

            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.PasteKeepSourceFormatting, OnPasteRtf));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.PasteUseDestinationFormatting, OnPasteText));

            GlobalControlEvents.LastFormulaBoxShouldTakeFocus += GlobalControlEvents_LastFormulaBoxShouldTakeFocus;
            GlobalControlEvents.FinishedCellEditing += GlobalControlEvents_FinishedCellEditing;

            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.CurrentDateFormulaBox, DoEnterCurrentDate));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.CurrentTimeFormulaBox, DoEnterCurrentTime));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.CopyValueFromCellAboveInActiveCell, DoCopyValueFromCellAboveInActiveCell));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.CopyFormulaFromCellAboveInActiveCell, DoCopyFormulaFromCellAboveInActiveCell));
            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.EditCell, DoSwitchEditingMode));

            CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.CycleFormulaRelAbsValues, DoCycleFormulaRelAbsValues, CanCycleFormulaRelAbsValues));
            CommandBindings.Add(new CommandBinding(EditingCommands.ToggleBold, DoEnterCurrentDate, CanCycleFormulaRelAbsValues));

            // The static key tables are built by the first box constructed and shared by all boxes
            // afterwards. Building them requires the application resource
            // "FormulaBoxRefSelectionKeyBindings" to exist as an InputBindingCollection.
            if (_arrowBindings == null || _commands == null)
            {
                _commands = new Dictionary<Key, RoutedCommand>();
                _commands.Add(Key.Left, ExcelApp.ExcelCommands.MoveSelectionLeft);
                _commands.Add(Key.Right, ExcelApp.ExcelCommands.MoveSelectionRight);
                _commands.Add(Key.Down, ExcelApp.ExcelCommands.MoveSelectionDown);
                _commands.Add(Key.Up, ExcelApp.ExcelCommands.MoveSelectionUp);

                _arrowBindings = constructInputDictionary();
            }

            // Registers CanExecuteCommands as a preview handler so it sees command queries before
            // any binding on this box does.
            CommandManager.AddPreviewCanExecuteHandler(this, CanExecuteCommands);

            AutoWordSelection = false;

            // The box is registered with undo off; IsEditingPropertyChanged turns undo on once
            // editing starts.
            FormulaBoxUndoManager.Register(this);
            FormulaBoxUndoManager.EnableUndo(false);
        }

        /// <summary>
        /// Selects from the first block's start to the last block's end, which leaves the
        /// document's trailing end outside the selection. The document must contain at least one
        /// block.
        /// </summary>
        private void DoSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            Selection.Select(Document.Blocks.FirstBlock.ContentStart, Document.Blocks.LastBlock.ContentEnd);
        }

        /// <summary>
        /// The format button and the format dialog are available only while editing plain or rich
        /// text, not a formula.
        /// </summary>
        private void CanDoFormatButton(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsEditingFormula;
        }

        private void DoFormatButton(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void CanDoFormatDialog(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsEditingFormula;
        }

        /// <summary>
        /// Returns the format of the inline that contains the range start, or null when the start
        /// lies directly in a paragraph or another non-inline element.
        /// </summary>
        protected ExcelLibInterop.Font GetFontAtPos(TextRange pos)
        {
            if (pos.Start.Parent is Inline inline)
                return GetRunFormat(inline, null);
            return null;
        }

        /// <summary>
        /// _tempLostFocus stays set while the dialog is open, so the focus move to the dialog does
        /// not end the edit. If a handler returned a font, a ChangeFont update is raised for the
        /// same plain-text range.
        /// </summary>
        private void DoFormatDialog(object sender, ExecutedRoutedEventArgs e)
        {
            _tempLostFocus = true;
            var args = new FormulaBoxRequestFontFormatDialogEventArgs();
            args.SelectionStart = _editingBehavior.SelectionStart();
            args.SelectionLength = _editingBehavior.SelectionLength();
            GlobalControlEvents.OnFormulaBoxRequestFontFormatDialog(this, args);
            if (args.Font != null)
            {
                var fargs = new FormulaBoxFontUpdateEventArgs(FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFont, args.SelectionStart, args.SelectionLength);
                fargs.FontValue = args.Font;
                GlobalControlEvents.OnFormulaBoxFontUpdate(this, fargs);
            }
            _tempLostFocus = false;
            e.Handled = true;
        }
        /// <summary>
        /// Shared by every toggle and size step: it raises a font update for the behavior's tracked
        /// selection and marks the command as handled.
        /// </summary>
        private void DoToggle(object sender, ExecutedRoutedEventArgs e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation oper)
        {
            var args = new FormulaBoxFontUpdateEventArgs(oper, _editingBehavior.SelectionStart(), _editingBehavior.SelectionLength());
            GlobalControlEvents.OnFormulaBoxFontUpdate(this, args);
            e.Handled = true;
        }

        private void CanChangeFontProps(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsEditingFormula;
        }


        private void DoToggleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleUnderline);
        }
        private void DoToggleStrikethrough(object sender, ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleStrikethrough);
        }
        private void DoToggleDoubleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleDoubleUnderline);
        }
        private void DoToggleBold(object sender, ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleBold);
        }
        private void DoToggleItalic(object sender, ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleItalic);
        }
        private void DoFontDecrease(object sender, ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.DecreaseFontSize);
        }

        /// <summary>
        /// The command parameter must be a boxed Color; any other parameter makes the unboxing cast
        /// throw.
        /// </summary>
        private void DoSetFontColor(object sender, ExecutedRoutedEventArgs e)
        {
            var args = new FormulaBoxFontUpdateEventArgs(FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontColor, _editingBehavior.SelectionStart(), _editingBehavior.SelectionLength());
            args.ColorValue = (System.Windows.Media.Color)e.Parameter;
            GlobalControlEvents.OnFormulaBoxFontUpdate(this, args);
            e.Handled = true;
        }

        /// <summary>
        /// Stores a pending font for the next text typed at the caret.
        /// RichTextEditingBehavior.OnTextChanged and ApplyUpdate consume it once.
        /// </summary>
        protected void SetFontForText(ExcelLibInterop.Font f)
        {
            _editingBehavior.FontForText = f;
            IsModified = true;
        }

        protected ExcelLibInterop.Font GetFontForText()
        {
            return _editingBehavior.FontForText;
        }

        /// <summary>
        /// A non-string parameter gives a null font name in the update.
        /// </summary>
        private void DoSetFontName(object sender, ExecutedRoutedEventArgs e)
        {
            var args = new FormulaBoxFontUpdateEventArgs(FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontFamily, _editingBehavior.SelectionStart(), _editingBehavior.SelectionLength());
            args.StringValue = e.Parameter as String;
            GlobalControlEvents.OnFormulaBoxFontUpdate(this, args);
            e.Handled = true;
        }
        /// <summary>
        /// The parameter's text is parsed with the current culture, so "12" becomes 12.0. A null
        /// parameter raises no update, but the command is still marked as handled.
        /// </summary>
        private void DoSetFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            var args = new FormulaBoxFontUpdateEventArgs(FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontSize, _editingBehavior.SelectionStart(), _editingBehavior.SelectionLength());
            if (e.Parameter != null)
            {
                args.DoubleValue = Double.Parse(e.Parameter.ToString());
                GlobalControlEvents.OnFormulaBoxFontUpdate(this, args);
            }
            e.Handled = true;
        }
        private void DoFontIncrease(object sender, ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.IncreaseFontSize);
        }

        /// <summary>
        /// Every box receives every broadcast. The behavior's handler ignores updates whose sender
        /// is this box.
        /// </summary>
        private void GlobalControlEvents_FormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs e)
        {
            _editingBehavior.OnFormulaBoxEditorUpdate(sender, e);
        }

        /// <summary>
        /// The new behavior is built from the old one so the selection snapshot carries over. The
        /// context menu is cleared so OnContextMenuOpening picks the menu for the new mode, and
        /// Activate makes the mode effective: formula mode enters select-reference mode when
        /// focused, rich mode leaves it.
        /// </summary>
        public void UpdateEditingBehaviour()
        {
            if (_isEditingFormula)
            {
                _editingBehavior = new FormulaEditingBehavior(_editingBehavior);
            }
            else
            {
                _editingBehavior = new RichTextEditingBehavior(_editingBehavior);
            }
            ContextPopupService.SetContextMenu(this, null);
            _editingBehavior.Editor = this;
            _editingBehavior.Activate();
        }

        /// <summary>
        /// Does nothing if an edit is already in progress. A leading '=', '{', '-' or '+' selects
        /// formula mode, which loads the library's editing form of the formula. EditMode defaults
        /// to Edit for a non-empty cell and Enter for an empty one, so in an empty cell the arrows
        /// pick references. The snapshot is reset before Activate(value) so the caret starts at the
        /// end of the text, and the undo session begins last.
        /// </summary>
        public void StartEditing(bool? a_editMode)
        {
            if (IsEditing)
                return;
            string value = TextWithFormat.Text;
            IsEditingFormula = IsFuncPrefix(value);
            if (IsEditingFormula)
            {
                value = ExcelLib.FormulaTextForEditing;
                SetControlText(value, false);
            }
            _editingBehavior.Reset();
            _initialSheet = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name;
            EditMode = a_editMode ?? !String.IsNullOrEmpty(value);
            _editingBehavior.Activate(value);
            IsEditing = true;
            GlobalControlEvents.OnFormulaBoxEditingStarted(this, new EventArgs());
            CommandManager.InvalidateRequerySuggested();
            FormulaBoxUndoManager.BeginUndoSession();
        }

        /// <summary>
        /// Accepts only Runs, LineBreaks and Spans that themselves contain only these, recursively.
        /// Any other inline, such as an embedded UI element, makes the content unsupported.
        /// </summary>
        private bool IsSupported(InlineCollection inlines)
        {
            foreach (var i in inlines)
            {
                if ((i is Run) || (i is LineBreak))
                {
                    continue;
                }

                if (i is Span s)
                {
                    if (IsSupported(s.Inlines))
                        continue;
                }
                return false;
            }
            return true;
        }


        /// <summary>
        /// Clears the selection, then inserts each run at a moving insertion point. The pieces of a
        /// run split on '\n' are separated by LineBreak elements ("first" is true from the second
        /// piece on). The caret ends after the inserted text, and BeginChange/DoEndChange group
        /// everything into one change.
        /// </summary>
        private void ReplaceSelection(TextWithFormat textWithFormat)
        {
            this.BeginChange();
            Selection.Text = "";

            TextPointer pos = Selection.End.GetInsertionPosition(LogicalDirection.Forward);
            foreach (var r in textWithFormat.Runs)
            {
                var rs = BreakOnLines(r);
                bool first = false;
                foreach (var s in rs)
                {
                    if (first)
                        pos = pos.GetInsertionPosition(LogicalDirection.Forward).InsertLineBreak();
                    var l_run = ConvertToRun(s, null, pos);
                    pos = l_run.ElementEnd.GetInsertionPosition(LogicalDirection.Forward);
                    first = true;
                }
            }
            Selection.Select(pos, pos);
            DoEndChange();
        }

        /// <summary>
        /// Splits the text on '\n', inserts each line into the run at the selection end, and puts a
        /// LineBreak element before every line except the first.
        /// </summary>
        private void ReplaceSelection(string text)
        {
            this.BeginChange();
            Selection.Text = "";
            TextPointer pos = Selection.End.GetInsertionPosition(LogicalDirection.Forward);

            var lines = text.Split('\n');
            bool first = false;
            foreach (var r in lines)
            {
                if (first)
                    Selection.End.InsertLineBreak();
                Selection.End.InsertTextInRun(r);
                first = true;
            }

            Selection.Select(pos, pos);
            DoEndChange();
        }

        /// <summary>
        /// The clipboard text is normalized before insertion: CRLF becomes LF and a tab becomes a
        /// space, so "a\tb\r\nc" is inserted as "a b\nc".
        /// </summary>
        protected void OnPasteText(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelClipboard.containsText(System.Windows.TextDataFormat.UnicodeText))
            {
                ReplaceSelection(ExcelClipboard.getText(System.Windows.TextDataFormat.UnicodeText).Replace("\r\n", "\n").Replace("\t", " "));
            }
        }

        /// <summary>
        /// The clipboard RTF is parsed into a scratch document, and the paste counts as supported
        /// only if every block is a Paragraph made of supported inlines. A parse exception, or any
        /// other content, falls back to a plain-text paste.
        /// </summary>
        protected void OnPasteRtf(object sender, ExecutedRoutedEventArgs e)
        {
            bool supported = false;
            if (ExcelClipboard.containsText(System.Windows.TextDataFormat.Rtf))
            {
                try
                {
                    System.Windows.Documents.FlowDocument doc = new System.Windows.Documents.FlowDocument();
                    string str = ExcelClipboard.getText(System.Windows.TextDataFormat.Rtf);
                    MemoryStream memoryStream = new MemoryStream(ASCIIEncoding.UTF8.GetBytes(str));
                    System.Windows.Documents.TextRange r2 = new System.Windows.Documents.TextRange(doc.ContentStart, doc.ContentEnd);
                    r2.Load(memoryStream, DataFormats.Rtf);
                    supported = true;
                    foreach (Block b in doc.Blocks)
                    {
                        if (b is Paragraph p)
                        {
                            if (IsSupported(p.Inlines))
                                continue;
                        }
                        supported = false;
                        break;
                    }
                }
                catch { }
            }
            if (supported)
            {
                // The rich paste itself is done by whoever handles OnFormulaBoxRequestPaste.
                // _focused is false while that runs, so a text change in this box returns from
                // RichTextEditingBehavior.OnTextChanged before auto-complete and the update
                // broadcast. Afterwards the selection that handlers wrote back into args is
                // applied.
                var tmp = _focused;
                _focused = false;
                var args = new FormulaBoxRequestPasteEventArgs() { SelectionStart = _editingBehavior.SelectionStart(), SelectionLength = _editingBehavior.SelectionLength() };
                GlobalControlEvents.OnFormulaBoxRequestPaste(this, args);
                _focused = tmp;
                _editingBehavior.Select(args.SelectionStart, args.SelectionLength);
            }
            else
            {
                OnPasteText(sender, e);
            }
        }

        /// <summary>
        /// Performs the rich paste for a request: it converts the clipboard RTF to TextWithFormat,
        /// selects the requested plain-text range, and replaces it while ImmediateUpdate is on so
        /// the change is broadcast at once. The resulting selection is written back into the args.
        /// </summary>
        protected void DoPasteRtf(FormulaBoxRequestPasteEventArgs e)
        {
            System.Windows.Documents.FlowDocument doc = new System.Windows.Documents.FlowDocument();
            string str = ExcelClipboard.getText(System.Windows.TextDataFormat.Rtf);
            MemoryStream memoryStream = new MemoryStream(ASCIIEncoding.UTF8.GetBytes(str));

            System.Windows.Documents.TextRange r2 = new System.Windows.Documents.TextRange(doc.ContentStart, doc.ContentEnd);
            r2.Load(memoryStream, DataFormats.Rtf);
            var textWithFormat = BuildRichTextFromDocument(doc);

            _editingBehavior.Select(e.SelectionStart, e.SelectionLength);
            _editingBehavior.ImmediateUpdate = true;
            ReplaceSelection(textWithFormat);
            _editingBehavior.ImmediateUpdate = false;

            e.SelectionStart = _editingBehavior.SelectionStart();
            e.SelectionLength = _editingBehavior.SelectionLength();
        }

        /// <summary>
        /// start and length are plain-text character offsets; the current behavior maps them onto
        /// the document.
        /// </summary>
        public void Select(int start, int length)
        {
            _editingBehavior.Select(start, length);
        }

        /// <summary>
        /// Saving a file commits or discards the pending edit first, through the same path that
        /// runs when the window closes.
        /// </summary>
        void GlobalControlEvents_StartSaveFile(object sender, EventArgs e)
        {
            checkForAndApplyChanges();
        }

        /// <summary>
        /// Acts only while the close is still allowed and this box is focused. Only an invalid
        /// formula prompts. OK discards the edit and lets the close continue; Cancel refuses the
        /// close and puts focus back in the box. _tempLostFocus keeps the message box from ending
        /// the edit.
        /// </summary>
        void GlobalControlEvents_CanCloseApplication(object sender, BooleanEventArgs e)
        {
            if (e.Value && _focused)
            {
                string txt = TextWithFormat.Text;
                if (IsEditingFormula && !formulaChecker.SetFormulaString(txt, 0))
                {
                    _tempLostFocus = true;
                    MSMessageBoxResult res = MSMessageBox.Show(
                        LocalizersRegistry.Localize("Label_FormulaErrorOnClose"),
                        LocalizersRegistry.Localize("SheetsApplicationName"),
                        MSMessageBoxButton.OKCancel);
                    _tempLostFocus = false;
                    e.Value = (res == MSMessageBoxResult.OK);
                    if (e.Value)
                        ExcelApp.ExcelCommands.CancelTextChanges.Execute(this as object, this);
                    else
                    {
                        Keyboard.Focus(this);
                        Focus();
                    }
                }
            }
        }

        void GlobalControlEvents_WindowIsClosing(Object sender, EventArgs e)
        {
            checkForAndApplyChanges();
        }

        /// <summary>
        /// Applies the change when the box was modified and ApplyTextChanges can run; otherwise it
        /// cancels. IsModified is false afterwards in every case.
        /// </summary>
        void checkForAndApplyChanges()
        {
            if (IsModified)
            {
                if (ExcelApp.ExcelCommands.ApplyTextChanges.CanExecute(this, this))
                {
                    ExcelApp.ExcelCommands.ApplyTextChanges.Execute(this, this);
                }
                else
                {
                    ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
                }
            }
            else
            {
                ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
            }
            IsModified = false;
        }

        /// <summary>
        /// Clicking in the box switches to Edit mode, so the arrow keys move the caret instead of
        /// picking cells.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            EditMode = true;
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// Only a Down key release is marked as handled. The base handler is not called for any
        /// key.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            Key k = e.Key;
            if (k == Key.Down)
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Ctrl+Backspace jumps the grid to the selected cell and stops all further key handling.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl)
                )
                {
                    e.Handled = true;
                    ExcelApp.ExcelCommands.GotoSelectedCell.Execute(null, null);
                    return;
                }
            }
            Key k = e.Key;
            // While the function list is open, Up and Down move through it and wrap at either end,
            // and Tab inserts the current entry through SelectedFunction.
            if (functionsPopup?.IsOpen == true)
            {
                switch (k)
                {
                    case Key.Down:
                        if (!ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToNext())
                        {
                            ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToFirst();
                        }
                        e.Handled = true;
                        break;
                    case Key.Up:
                        if (!ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToPrevious())
                        {
                            ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToLast();
                        }
                        e.Handled = true;
                        break;
                    case Key.Tab:
                        if (ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.CurrentItem != null)
                        {
                            SelectedFunction = (ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.CurrentItem as FunctionUIData).Name;
                        }
                        e.Handled = true;
                        break;
                }
            }
            else
            {
                switch (k)
                {
                    case Key.Decimal:
                        // The numeric-keypad Decimal key types the culture's separator, for
                        // example ',' under a culture that uses a decimal comma.
                        TextCompositionManager.StartComposition(
                                new TextComposition(InputManager.Current, this, _decimalPoint));
                        e.Handled = true;
                        break;
                    case Key.Up:
                        // GetLineStartPosition reports how many lines it actually moved. A count
                        // of 0 for -1 means the caret is on the first line, so Up moves it to the
                        // line start instead of leaving the box; Down at the last line likewise
                        // moves to the line end.
                        if (EditMode == true)
                        {
                            int rt;
                            CaretPosition.GetLineStartPosition(-1, out rt);
                            if (rt == 0)
                            {
                                EditingCommands.MoveToLineStart.Execute(null, this);
                                e.Handled = true;
                            }
                        }
                        break;
                    case Key.Down:
                        if (EditMode == true)
                        {
                            int rt;
                            CaretPosition.GetLineStartPosition(1, out rt);
                            if (rt == 0)
                            {
                                EditingCommands.MoveToLineEnd.Execute(null, this);
                                e.Handled = true;
                            }
                        }
                        break;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Called by derived classes for arrow keys outside Edit mode. It first runs the
        /// reference-selection binding for the key and modifiers, which moves or extends the picked
        /// reference.
        /// </summary>
        protected void previewArrows(KeyEventArgs e)
        {
            if (!e.Handled && EditMode != true)
            {
                RoutedCommand moveCommand = null;
                if (_commands.TryGetValue(e.Key, out moveCommand))
                {
                    e.Handled = true;

                    var movement_key = new KeyValuePair<Key, ModifierKeys>(e.Key, Keyboard.Modifiers);

                    InputBinding b = null;
                    if (_arrowBindings.TryGetValue(movement_key, out b))
                    {
                        if (b.Command.CanExecute(b.CommandParameter))
                        {
                            b.Command.Execute(b.CommandParameter);
                        }
                    }

                    // The follow-up is queued on the dispatcher, so it runs after the current key
                    // has been processed and HasActiveRef reflects what the binding did. When no
                    // reference is active, the edit is committed or cancelled and the cell cursor
                    // moves in the arrow's direction.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action)(() =>
                     {
                         if (!(ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).HasActiveRef)
                         {
                             if (IsModified)
                             {
                                 if (ExcelApp.ExcelCommands.ApplyTextChanges.CanExecute(this, this))
                                 {
                                     ExcelApp.ExcelCommands.ApplyTextChanges.Execute(this, this);
                                 }
                                 else
                                 {
                                     ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
                                 }
                             }
                             else
                             {
                                 ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
                             }
                             IsModified = false;
                             moveCommand.Execute("false", this);
                         }
                     }));
                }
            }
        }

        /// <summary>
        /// During an IME composition the event is ignored completely.
        /// </summary>
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_imeBlockUpdates)

                return;
            if (!InUndo)
            {
                // A selection that extends past the last paragraph into the document's trailing
                // end is pulled back to that paragraph's end. The method returns because that
                // reselect raises this event again.
                if (Document.Blocks.LastBlock != null)
                    if (Selection.End.CompareTo(Document.Blocks.LastBlock.ContentEnd) > 0)
                    {
                        Selection.Select(Selection.Start, Document.Blocks.LastBlock.ContentEnd);
                        return;
                    }
            }
            // After an undo or redo step the behavior also re-syncs select-reference mode and
            // colors.
            _editingBehavior.OnSelectionChanged(this, e);
            if (this.InUndo)
            {
                _editingBehavior.UpdateOnUndoRedo();
            }

        }

        /// <summary>
        /// Hook for derived classes; returning false makes OnGotKeyboardFocus ignore the focus
        /// entirely, so not even the base handler runs.
        /// </summary>
        protected virtual bool CheckOnGotKeyboardFocus()
        {
            return true; // only the derived class can know this
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {

            if (!CheckOnGotKeyboardFocus())
                return;
            // The first focus sets up the session: it becomes the last focused box, starts editing
            // in Edit mode if needed, records the edited cell, and subscribes to the reference and
            // close events that DetachFromUI later removes.
            if (!_focused)
            {
                _focused = true;
                _last_focused = this;
                _tempLostFocus = false;
                if (!IsEditing)
                {
                    StartEditing(true);
                    ViewModelsFactory.FormulaBoxViewModel.EditedCell = ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell;
                    ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited = true;
                }

                // The in-place editor is shown only when the same sheet is still selected as when
                // editing started.
                if (_initialSheet == ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name)
                    ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = true;

                ViewModelsFactory.SelectionViewModel.SelectionByFinger = false;

                GlobalControlEvents.RequestInsertFunction += GlobalControlEvents_RequestInsertFunction;
                GlobalControlEvents.RequestInsertAutoSumFunction += GlobalControlEvents_RequestInsertAutoSumFunction;
                GlobalControlEvents.SelectionBeginsToChange += OnSelectionBeginsToChange;
                GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked += OnReferencePicked;
                GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
                GlobalControlEvents.CanCloseApplication += GlobalControlEvents_CanCloseApplication;
                GlobalControlEvents.BrowseForArgStarted += GlobalControlEvents_BrowseForArgStarted;
                GlobalControlEvents.BrowseForArgFinished += GlobalControlEvents_BrowseForArgFinished;
            }

            // A formula enters select-reference mode with the caret at the end of the text, so its
            // references are tracked and colored. Undo is off around the recolor, so coloring is
            // not recorded as an edit.
            if (IsEditingFormula)
            {
                string txt = ControlText();
                EnterSelectRefMode(txt, _initialSheet, txt.Length, false, false, false, true);
                (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
                FormulaBoxUndoManager.EnableUndo(false);
                (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
                DoRecolor(_focused);
                FormulaBoxUndoManager.EnableUndo(true);
            }
            else
            {
                // In rich-text mode, select-reference mode is left unless a reference write is in
                // progress.
                if (!_inReferenceChange && !_inReferenceReplace)
                {
                    QuitSelectRefMode();
                }
            }

            base.OnGotKeyboardFocus(e);
            e.Handled = true;
        }

        /// <summary>
        /// Counterpart of the subscriptions made on first focus. It also hides and unblocks both
        /// popups.
        /// </summary>
        protected void DetachFromUI()
        {
            GlobalControlEvents.RequestInsertFunction -= GlobalControlEvents_RequestInsertFunction;
            GlobalControlEvents.RequestInsertAutoSumFunction -= GlobalControlEvents_RequestInsertAutoSumFunction;
            GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
            GlobalControlEvents.SelectionBeginsToChange -= OnSelectionBeginsToChange;
            GlobalControlEvents.CanCloseApplication -= GlobalControlEvents_CanCloseApplication;
            GlobalControlEvents.BrowseForArgStarted -= GlobalControlEvents_BrowseForArgStarted;
            GlobalControlEvents.BrowseForArgFinished -= GlobalControlEvents_BrowseForArgFinished;
            ShowFunctionsArgsPopup(false);
            BlockFunctionsArgsPopup(false);
            ShowFunctionsPopup(false);
            BlockFunctionsPopup(false);
        }

        /// <summary>
        /// a_resetEditMode is true only when editing really ends. When focus just passes to another
        /// formula box it is false, so the shared _initialSheet and EditMode survive the move.
        /// </summary>
        protected void UpdateOnEndEditing(bool a_resetEditMode)
        {
            _ignore_protection = false;
            _inBrowse = false;
            if (a_resetEditMode)
            {
                _initialSheet = string.Empty;
                EditMode = null;
            }
            _focused = false;
            _editingBehavior.UpdateOnEndEditing();
            DetachFromUI();

            // Only on a full end is the library asked to switch back to the sheet where editing
            // began. If it did switch, the sheet view model and listeners are told.
            var changedSheet = a_resetEditMode ? ExcelLibInterop.ExcelLib.ChangeToInitialSheetWhileInSelectRefMode() : false;

            if (!_inReferenceChange && !_inReferenceReplace)
            {
                QuitSelectRefMode();
            }

            if (changedSheet)
            {
                ViewModelsFactory.SheetsViewModel.UpdateSelectedSheet();
                GlobalControlEvents.OnActiveSheetChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }


        /// <summary>
        /// True when obj is a T and either no ribbon id was requested or the control's ribbon Id
        /// equals ribbon_id. For example, ControlOfType&lt;Fluent.Button&gt;(x, "Copy") matches
        /// only the Copy button.
        /// </summary>
        protected bool ControlOfType<T>(object obj, string ribbon_id) where T : DependencyObject
        {
            T raw_obj = obj as T;
            if (raw_obj != null)
            {
                if (String.IsNullOrEmpty(ribbon_id))
                    return true;
                else
                {
                    string id = (string)raw_obj.GetValue(MSAppNS.ResourceManagement.RibbonControl.IdProperty);
                    return (ribbon_id == id);

                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether focus may leave without ending the edit. That is the case during a
        /// dialog, when focus goes nowhere, or when it goes to one of the listed ribbon, palette,
        /// title-bar or context-menu controls that act on the box's text. For the font and color
        /// pickers the box also asks for focus back.
        /// </summary>
        private bool AllowFocusLoss(IInputElement newFocus)
        {
            if (_tempLostFocus || newFocus == null)
            {
                return true;
            }
            else if (newFocus is RadRibbonFontComboBox
                || newFocus is RadRibbonFontSizeComboBox
                || newFocus is MSRibbonComboBox
                || newFocus is MobiSystems.Wpf.Controls.MSColorPalettes)
            {
                GlobalControlEvents.OnReturnFocus(this, new EventArgs());
                return true;
            }
            if (newFocus is Fluent.Button newFocusButton)
            {
                if (newFocusButton.TemplatedParent is MobiSystems.Wpf.Controls.MSRibbonSplitButton pasteSplitButton &&
                   "Paste" == (string)pasteSplitButton.GetValue(MSAppNS.ResourceManagement.RibbonControl.IdProperty))
                {
                    return true;
                }
            }
            if (newFocus is System.Windows.Controls.Grid newFocusGrid)
            {
                if (newFocusGrid.TemplatedParent is Fluent.DropDownButton dropDownButton &&
                    "FormatButton" == (string)dropDownButton.GetValue(MSAppNS.ResourceManagement.RibbonControl.IdProperty))
                {
                    return true;
                }
                else
                if (newFocusGrid.TemplatedParent is MobiSystems.Wpf.Controls.MSRibbonSplitButton ShowPasteButton &&
                   "Paste" == (string)ShowPasteButton.GetValue(MSAppNS.ResourceManagement.RibbonControl.IdProperty))
                {
                    return true;
                }
            }
            if (newFocus is MobiSystems.Wpf.Controls.MSSplitButton newFocusSplitButton)
            {
                if (newFocusSplitButton.TemplatedParent is MSAppNS.ColorPickerMoreColors)
                {
                    return true;
                }
            }
            if (newFocus is Fluent.Button underlineFluentButton)
            {
                if (underlineFluentButton.TemplatedParent is MSAppNS.ResourceManagement.ControlWrappers.FluentDynamicSplitButton underlineFluentSplitButton &&
                    "Underline" == (string)underlineFluentSplitButton.GetValue(MSAppNS.ResourceManagement.RibbonControl.IdProperty))
                {
                    return true;
                }
            }
            if (newFocus is Fluent.ToggleButton newFocusToggleButton)
            {
                if (newFocusToggleButton.TemplatedParent is MobiSystems.Wpf.Controls.MSRibbonSplitButton ShowPasteToggleButton &&
                    "Paste" == (string)ShowPasteToggleButton.GetValue(MSAppNS.ResourceManagement.RibbonControl.IdProperty))
                {
                    return true;
                }

                if (newFocusToggleButton.TemplatedParent is MSAppNS.ResourceManagement.ControlWrappers.FluentDynamicSplitButton underlineToggleSplitButton &&
                     "Underline" == (string)underlineToggleSplitButton.GetValue(MSAppNS.ResourceManagement.RibbonControl.IdProperty))
                {
                    return true;
                }

                if (newFocusToggleButton.TemplatedParent is MSAppNS.MSRibbonComboBox newFocusMSRibbonComboBox && "comboFontSize" == newFocusMSRibbonComboBox.Name)
                {
                    return true;

                }
                if (newFocusToggleButton.TemplatedParent is MSAppNS.RadRibbonFontComboBox newFocusFontComboBox && newFocusFontComboBox.Name == "comboFontFamily")
                {
                    GlobalControlEvents.OnReturnFocus(this, new EventArgs());
                    return true;
                }
            }
            // Each id listed here identifies a single ribbon or title-bar control. Focus moving to
            // any of them keeps the edit open so that control's command can act on the box.
            if (ControlOfType<System.Windows.Controls.ContextMenu>(newFocus, null) ||
                ControlOfType<MSAppNS.TwoPartContextMenu>(newFocus, null) ||
                ControlOfType<MobiSystems.Wpf.Controls.TitleBarButton>(newFocus, "ReverseMaximizeButton") ||
                ControlOfType<MSAppNS.ResourceManagement.ControlWrappers.FluentImageDropDownButton>(newFocus, "InsertFunction") ||
                ControlOfType<Fluent.Button>(newFocus, "Cut") ||
                ControlOfType<MobiSystems.Wpf.Controls.TitleBarButton>(newFocus, "Undo") ||
                ControlOfType<MobiSystems.Wpf.Controls.TitleBarButton>(newFocus, "Redo") ||
                ControlOfType<Fluent.Button>(newFocus, "Copy") ||
                ControlOfType<Fluent.Button>(newFocus, "FontDecrease") ||
                ControlOfType<Fluent.Button>(newFocus, "FontIncrease") ||
                ControlOfType<Fluent.ToggleButton>(newFocus, "BoldButton") ||
                ControlOfType<Fluent.ToggleButton>(newFocus, "ItalicButton") ||
                ControlOfType<System.Windows.Controls.MenuItem>(newFocus, "Uderline") ||
                ControlOfType<System.Windows.Controls.MenuItem>(newFocus, "DoubleUnderline") ||
                ControlOfType<Fluent.ToggleButton>(newFocus, "DoubleUnderline") ||
                ControlOfType<Fluent.ToggleButton>(newFocus, "Underline") ||
                ControlOfType<Fluent.DropDownButton>(newFocus, "FormatButton") ||
                ControlOfType<System.Windows.Controls.MenuItem>(newFocus, "FormatCellsDialog") ||
                ControlOfType<Fluent.Button>(newFocus, "Undo") ||
                ControlOfType<Fluent.Button>(newFocus, "Redo") ||
                ControlOfType<Fluent.ToggleButton>(newFocus, "Paste"))
            {
                return true;

            }
            return false;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            IInputElement newFocus = e.NewFocus;

            var doBase = !_imeBlockUpdates;
            // If focus is lost mid-composition, undo is turned back on and the base handler runs
            // with ImmediateUpdate forced on, so text committed by the composition is broadcast at
            // once. doBase then keeps the base handler from running a second time.
            if (_imeBlockUpdates)
            {
                _imeBlockUpdates = false;
                FormulaBoxUndoManager.EnableUndo(this, true);
                bool pv = _editingBehavior.ImmediateUpdate;
                _editingBehavior.ImmediateUpdate = true;
                base.OnLostKeyboardFocus(e);
                _editingBehavior.ImmediateUpdate = pv;
            }
            if (AllowFocusLoss(e.NewFocus))
                return;

            // The cancel button ends editing without applying the change.
            if (ControlOfType<MSAppNS.ResourceManagement.ControlWrappers.ImageButton>(newFocus, "CancelEditing"))
            {
                UpdateOnEndEditing(true);
                if (doBase)
                    base.OnLostKeyboardFocus(e);
                return;
            }
            // Moving to a sheet tab keeps the edit open, so references can be picked on another
            // sheet.
            if (newFocus is ListBoxItem li_focus && li_focus.Content is SheetTabItem)
                return;

            // The change is committed or cancelled only when focus leaves the formula boxes
            // entirely. Passing between formula boxes keeps the pending change and the shared
            // state.
            if (!(newFocus is FormulaBoxBase))
            {
                if (IsModified)
                {
                    if (ExcelApp.ExcelCommands.ApplyTextChanges.CanExecute(null, this))
                    {
                        ExcelApp.ExcelCommands.ApplyTextChanges.Execute(null, this);
                    }
                    else
                    {
                        ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
                    }
                }
                else
                {
                    ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
                }
                IsModified = false;
            }
            UpdateOnEndEditing(newFocus as FormulaBoxBase == null);

            if (doBase)
                base.OnLostKeyboardFocus(e);
        }

        /// <summary>
        /// Before the grid selection changes, a modified edit is applied if possible. Unlike the
        /// other commit paths, nothing is cancelled when applying is not allowed.
        /// </summary>
        void OnSelectionBeginsToChange(object sender, SelectionWillChangeEventArgs e)
        {
            if (IsModified)
            {
                if (ExcelApp.ExcelCommands.ApplyTextChanges.CanExecute(this, this))
                {
                    ExcelApp.ExcelCommands.ApplyTextChanges.Execute(this, this);
                    IsModified = false;
                }
            }
        }

        /// <summary>
        /// Suggests a completion only when the feature is on, no rebuild is running, nothing is
        /// selected and the caret is at the end of the text. The library's suggestion for the
        /// edited cell is appended past the typed part and selected, so further typing replaces it.
        /// For example, typing "Ap" with the suggestion "Apple" gives sel 2 and sel_len 3, and
        /// "ple" is inserted and selected.
        /// </summary>
        public bool AutoComplete(string txt)
        {
            if (_lockpUdateTextProperty ||
                    !ExcelSharedSettings.AutoComplete.AutoComplete)
            {
                return false;
            }

            bool modified = false;
            int sel = -1;
            int sel_len = -1;
            if (ViewModelsFactory.FormulaBoxViewModel.CancelingEdit)
                _currentEditedCell = null;
            else if (SelectionLength == 0 &&
                    SelectionStart == txt.Length)
            {
                _currentEditedCell = ViewModelsFactory.FormulaBoxViewModel.EditedCell;
                if (_currentEditedCell != null)
                {
                    string autostr = ExcelLibInterop.ExcelLib.autoComplete(
                            txt, _currentEditedCell.Row,
                            _currentEditedCell.Col);

                    if (!string.IsNullOrEmpty(autostr) &&
                            SelectionStart < autostr.Length)
                    {
                        sel = SelectionStart;
                        sel_len = autostr.Length - sel;

                        var txt_before = txt;
                        txt += autostr.Substring(sel);
                        modified = txt != txt_before;

                        if (modified)
                        {
                            // The insertion is queued with Send priority, so it runs after the
                            // current text change has finished. The return value reports whether
                            // the text would change.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                            (Action)(() =>
                            {
                                Selection.Text = autostr.Substring(sel);
                                Select(sel, sel_len);

                            }));
                        }
                    }
                }
            }

            return modified;
        }


        /// <summary>
        /// Undo recording is paused while the behavior reacts, so its follow-up edits (recoloring,
        /// mirroring) do not become separate undo steps. The previous undo state is then restored.
        /// Replayed undo steps are not processed at all.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!InUndo)
            {
                bool olduse = FormulaBoxUndoManager.EnableUndo(this, false);
                _editingBehavior.OnTextChanged(this, e);
                FormulaBoxUndoManager.EnableUndo(this, olduse);
            }
        }

        /// <summary>
        /// Returns Rect.Empty when the offset cannot be mapped to the document.
        /// </summary>
        Rect GetRectFromCharacterIndex(int charIndex)
        {
            return MapStringPosToTextRange(charIndex)?.Start?.GetCharacterRect(LogicalDirection.Forward) ?? Rect.Empty;
        }

        void DeActivateSelectReferenceBindings()
        {
            InitInputBindings(false);
        }
        void ActivateSelectReferenceBindings()
        {
            InitInputBindings(true);
            if (Application.Current.Resources["FormulaBoxRefSelectionKeyBindings"] is InputBindingCollection collection)
                InputBindings.AddRange(collection);
        }

        /// <summary>
        /// Rebuilds the bindings from the defaults plus the "FormulaBoxKeyBindings" resource.
        /// AllowKeyboardSelection is updated, and references refreshed, only when the requested
        /// state differs from the current one.
        /// </summary>
        void InitInputBindings(bool allow)
        {
            InputBindings.Clear();
            if (_defaultBindings != null)
                InputBindings.AddRange(_defaultBindings);
            if (Application.Current.Resources["FormulaBoxKeyBindings"] is InputBindingCollection collection)
                InputBindings.AddRange(collection);
            if (AllowKeyboardSelection != allow)
            {
                AllowKeyboardSelection = allow;
                (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
            }
        }

        private static void OnFormulaPrefixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnTextWrappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnTextDecorationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }


        private static void IsEditingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FormulaBoxUndoManager.EnableUndo(d as FormulaBoxBase, (bool)e.NewValue);
        }

        /// <summary>
        /// Assumes d is a FormulaBoxBase and the new value is not null, because TryToUpdateText
        /// reads its Text.
        /// </summary>
        private static void OnTextWithFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as FormulaBoxBase;
            box.TryToUpdateText((TextWithFormat)e.NewValue);
        }

        static void OnTextSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the selection with a newline character inside the run rather than a LineBreak
        /// element, then moves the caret to the start of its line.
        /// </summary>
        void OnInsertLineBreak(object sender, ExecutedRoutedEventArgs e)
        {
            var textBeforeCaret = new TextRange(Document.ContentStart, CaretPosition).Text;
            var selectedRange = new TextRange(Selection.Start, Selection.End);
            string text = XamlWriter.Save(Document);
            Selection.Text = "";
            Selection.End.InsertTextInRun("\n");
            text = XamlWriter.Save(Document);
            Selection.Select(CaretPosition, CaretPosition);
            CaretPosition = CaretPosition.GetLineStartPosition(0);
        }

        /// <summary>
        /// The base version keeps only the plain text of the value. Derived classes override it to
        /// keep the formatting.
        /// </summary>
        internal virtual void TryToUpdateText(TextWithFormat text)
        {
            UpdateRichControlText(TextWithFormat.Create(text.Text));
        }

        /// <summary>
        /// Runs only with focus and AllowAutoColoring, and only when the first block is a
        /// Paragraph. The lock makes FormulaEditingBehavior.OnTextChanged ignore the formatting
        /// changes, and the previous lock value is restored, so nested calls keep an outer lock.
        /// </summary>
        protected void DoRecolor(bool hasFocus)
        {
            if (hasFocus && AllowAutoColoring)
            {
                if (!(Document.Blocks.FirstBlock is Paragraph para))
                    return;

                var lockUpdateText = _lockpUdateTextProperty;
                _lockpUdateTextProperty = true;
                this.BeginChange();
                // Colors start from black with all formatting removed. In formula mode each
                // reference's text range then gets that reference's color.
                para.Foreground = Brushes.Black;
                new TextRange(para.ContentStart, para.ContentEnd).ClearAllProperties();
                if (IsEditingFormula)
                {
                    try
                    {
                        (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
                        var refs = (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).AllReferences;
                        if (refs != null)
                        {
                            foreach (var r in refs)
                            {
                                var m = MapStringPosToTextRange(r.TextPos, r.TextLen);
                                if (m != null)
                                {
                                    m.ApplyPropertyValue(TextElement.ForegroundProperty, r.Color);
                                }
                                else
                                {
                                    // If any reference cannot be mapped, the exception is caught
                                    // below and the whole paragraph is cleared again, so either
                                    // every reference is colored or none is.
                                    throw new ArgumentOutOfRangeException();
                                }
                            }
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        new TextRange(para.ContentStart, para.ContentEnd).ClearAllProperties();
                    }

                }
                DoEndChange();
                _lockpUdateTextProperty = lockUpdateText;
            }
        }

        /// <summary>
        /// Removes all formatting from the first block, with undo paused. Nothing happens while a
        /// rebuild holds the lock or when there is no block.
        /// </summary>
        protected void ClearColors()
        {
            if (!_lockpUdateTextProperty)
            {
                if (Document?.Blocks?.FirstBlock != null)
                {
                    _lockpUdateTextProperty = true;
                    bool use = FormulaBoxUndoManager.EnableUndo(this, false);
                    var t = new TextRange(Document.Blocks.FirstBlock.ContentStart, Document.Blocks.FirstBlock.ContentEnd);
                    t.ClearAllProperties();
                    FormulaBoxUndoManager.EnableUndo(this, use);
                    _lockpUdateTextProperty = false;
                }
            }
        }

        /// <summary>
        /// The new document has no blocks, so anything that reads FirstBlock or LastBlock
        /// (SetControlText, DoSelectAll) must not run until text has been added.
        /// </summary>
        protected void ClearAll()
        {
            Document = new FlowDocument();
        }

        /// <summary>
        /// Builds a single paragraph using the control's own font, decorations and alignment
        /// (Stretch leaves the default alignment), then fills it with the text. The lock is held
        /// throughout so the behavior ignores the resulting change events, and the caret ends at
        /// the document end.
        /// </summary>
        protected void UpdateRichControlText(string text)
        {
            FlowDocument document = new FlowDocument();
            document.LineHeight = 1.0;
            Paragraph paragraph = new Paragraph();
            paragraph.FontWeight = (System.Windows.FontWeight)FontWeight;
            paragraph.FontSize = (double)FontSize;
            paragraph.FontStyle = (System.Windows.FontStyle)FontStyle;
            paragraph.TextDecorations = TextDecorations;
            paragraph.FontFamily = (System.Windows.Media.FontFamily)FontFamily;
            switch (HorizontalContentAlignment)
            {
                case HorizontalAlignment.Center:
                    paragraph.TextAlignment = TextAlignment.Center;
                    break;
                case HorizontalAlignment.Left:
                    paragraph.TextAlignment = TextAlignment.Left;
                    break;
                case HorizontalAlignment.Right:
                    paragraph.TextAlignment = TextAlignment.Right;
                    break;
            }

            document.Blocks.Add(paragraph);
            var tr = new TextRange(paragraph.ContentStart, paragraph.ContentEnd);
            tr.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations);
            _lockpUdateTextProperty = true;
            Document = document;
            tr.Text = String.IsNullOrEmpty(text) ? String.Empty : text;
            (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
            DoRecolor(_focused);
            Selection.Select(Document.ContentEnd, Document.ContentEnd);
            _lockpUdateTextProperty = false;

        }

        private bool HasTextDecorations(ExcelLibInterop.Font f)
        {
            if (f.Underline == true ||
                f.DoubleUnderline == true ||
                f.Strikethrough == true)
                return true;
            return false;
        }

        protected double Zoom
        {
            get
            {
                return ViewModelsFactory.ZoomViewModel.Zoom;
            }
        }

        /// <summary>
        /// A double underline is written as the Underline plus Baseline pair, which
        /// ProcessTextDecorations reads back as double. UnderlineKind wins when it is set; with
        /// eFontNone or no kind, the Underline and DoubleUnderline flags decide. Underline kinds
        /// not listed here add nothing.
        /// </summary>
        void ApplyTextDecorations(TextDecorationCollection textDecorations, ExcelLibInterop.Font f)
        {
            if (f.Underline == true || f.DoubleUnderline == true || f.UnderlineKind != EFontUnderline.eFontNone)
            {
                switch (f.UnderlineKind ?? EFontUnderline.eFontNone)
                {
                    case EFontUnderline.eUnderlineSingle:
                    case EFontUnderline.eMSUnderlineSingle:
                        textDecorations.Add(System.Windows.TextDecorations.Underline);
                        break;
                    case EFontUnderline.eUnderlineDouble:
                    case EFontUnderline.eMSUnderlineDouble:
                        textDecorations.Add(System.Windows.TextDecorations.Underline);
                        textDecorations.Add(System.Windows.TextDecorations.Baseline);
                        break;
                    case EFontUnderline.eFontNone:
                        {
                            if (f.Underline == true)
                            {
                                textDecorations.Add(System.Windows.TextDecorations.Underline);
                            }
                            if (f.DoubleUnderline == true)
                            {
                                textDecorations.Add(System.Windows.TextDecorations.Underline);
                                textDecorations.Add(System.Windows.TextDecorations.Baseline);
                            }
                            break;
                        }
                }
            }

            if (f.Strikethrough == true)
            {
                textDecorations.Add(System.Windows.TextDecorations.Strikethrough);
            }
        }

        /// <summary>
        /// Sizes are converted from points to device-independent pixels at the current zoom, with
        /// 11 pt when no size is given. For example, 11 pt at zoom 1.0 gives about 14.67, and at
        /// zoom 1.5 gives 22. Bold is set only when true and never reset to normal.
        /// </summary>
        void ApplyFontToParagraph(Paragraph para, ExcelLibInterop.Font f)
        {
            if (f.Bold == true)
                para.FontWeight = FontWeights.Bold;

            para.FontSize = Zoom * (f.Size ?? 11.0) * 96.0 / 72.0;

            if (f.Italic != null)
                para.FontStyle = (bool)f.Italic ? FontStyles.Italic : FontStyles.Normal;

            para.TextDecorations = TextDecorations;
            if (f.Name != null)
            {
                para.FontFamily = new System.Windows.Media.FontFamily(f.Name);

            }

            if (f.Color != null)
                para.Foreground = new SolidColorBrush((System.Windows.Media.Color)f.Color);
            if (HasTextDecorations(f))
            {
                TextDecorationCollection rtd = new TextDecorationCollection();
                ApplyTextDecorations(rtd, f);
                para.TextDecorations = rtd;
            }
        }

        /// <summary>
        /// Only attributes that are set are applied, but decorations are always applied, so an
        /// empty collection removes any existing ones. Superscript and subscript halve the size and
        /// need f.Size: a null Size there throws InvalidOperationException.
        /// </summary>
        protected void ApplyFontToTextRange(TextRange tr, ExcelLibInterop.Font f)
        {
            if (!String.IsNullOrEmpty(f.Name))
            {
                tr.ApplyPropertyValue(TextElement.FontFamilyProperty, new System.Windows.Media.FontFamily(f.Name));
            }
            if (f.Color != null)
                tr.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush((System.Windows.Media.Color)f.Color));
            if (f.Size != null)
                tr.ApplyPropertyValue(TextElement.FontSizeProperty, Zoom * ((double)f.Size) * 96.0 / 72.0);
            if (f.Bold != null)
                tr.ApplyPropertyValue(TextElement.FontWeightProperty, ((bool)f.Bold) ? FontWeights.Bold : FontWeights.Normal);
            if (f.Italic != null)
                tr.ApplyPropertyValue(TextElement.FontStyleProperty, ((bool)f.Italic) ? FontStyles.Italic : FontStyles.Normal);
            TextDecorationCollection rtd = new TextDecorationCollection();
            ApplyTextDecorations(rtd, f);
            tr.ApplyPropertyValue(Inline.TextDecorationsProperty, rtd);

            switch (f.VerticalAlign.GetValueOrDefault())
            {
                case EFontVertAlign.eVertAlignSuper:
                    tr.ApplyPropertyValue(Run.BaselineAlignmentProperty, BaselineAlignment.Superscript);
                    tr.ApplyPropertyValue(TextElement.FontSizeProperty, Zoom *
                        ((double)f.Size) / 2.0 * 96.0 / 72.0);
                    break;
                case EFontVertAlign.eVertAlignSub:
                    tr.ApplyPropertyValue(Run.BaselineAlignmentProperty, BaselineAlignment.Subscript);
                    tr.ApplyPropertyValue(TextElement.FontSizeProperty, Zoom *
                        ((double)f.Size) / 2.0 * 96.0 / 72.0);
                    break;
                case EFontVertAlign.eVertAlignBaseline:
                    tr.ApplyPropertyValue(Run.BaselineAlignmentProperty, BaselineAlignment.Baseline);
                    break;
            }
        }

        /// <summary>
        /// A null run becomes one empty run with a default font. Otherwise the text is split on
        /// '\n' and every piece shares the same Format, so "a\nb\n" gives "a", "b" and "".
        /// </summary>
        protected List<FormattedTextRun> BreakOnLines(FormattedTextRun r)
        {
            if (r == null)
            {
                r = new FormattedTextRun() { Text = String.Empty, Format = new ExcelLibInterop.Font() };
            }
            if (r.Text == null || r.Text.IndexOf('\n') == -1)
                return new List<FormattedTextRun>() { r };
            string[] words = r.Text.Split('\n');
            var l = new List<FormattedTextRun>();
            foreach (var s in words)
            {
                l.Add(new FormattedTextRun() { Text = s, Format = r.Format });
            }
            return l;
        }

        /// <summary>
        /// With a null insertPosition the Run is created unattached, and the caller adds it to a
        /// paragraph. Vertical alignment comes from the run, then the paragraph font, then defaults
        /// to baseline. Super- and subscript use half the size, for example 10 pt at zoom 1.0 gives
        /// about 6.67.
        /// </summary>
        protected Run ConvertToRun(FormattedTextRun r, ExcelLibInterop.Font paragraphFont, TextPointer insertPosition)
        {
            Run ret = new Run(r.Text, insertPosition);
            if (r.Format != null)
            {
                if (!String.IsNullOrEmpty(r.Format.Name))
                    ret.FontFamily = new System.Windows.Media.FontFamily(r.Format.Name);
                if (r.Format.Color != null) ret.Foreground = new SolidColorBrush((System.Windows.Media.Color)r.Format.Color);
                if (r.Format.Size != null) ret.FontSize = Zoom * ((double)r.Format.Size) * 96.0 / 72.0;
                if (r.Format.Bold == true) ret.FontWeight = FontWeights.Bold;
                if (r.Format.Italic != null) ret.FontStyle = (bool)r.Format.Italic ? FontStyles.Italic : FontStyles.Normal;
                if (HasTextDecorations(r.Format))
                {
                    TextDecorationCollection rtd = new TextDecorationCollection();
                    ApplyTextDecorations(rtd, r.Format);
                    ret.TextDecorations = rtd;
                }
            }

            switch (r.Format?.VerticalAlign ?? paragraphFont?.VerticalAlign ?? EFontVertAlign.eVertAlignBaseline)
            {
                case EFontVertAlign.eVertAlignSuper:
                    ret.BaselineAlignment = BaselineAlignment.Superscript;
                    ret.FontSize = Zoom *
                            (r.Format?.Size ?? paragraphFont?.Size ?? 11.0f) / 2.0 * 96.0 / 72.0;
                    break;
                case EFontVertAlign.eVertAlignSub:
                    ret.BaselineAlignment = BaselineAlignment.Subscript;
                    ret.FontSize = Zoom *
                           (r.Format?.Size ?? paragraphFont?.Size ?? 11.0f) / 2.0 * 96.0 / 72.0;
                    break;
                case EFontVertAlign.eVertAlignBaseline:
                    ret.BaselineAlignment = BaselineAlignment.Baseline;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Replaces the document with one paragraph. Its font comes from ParagraphFont, or in
        /// formula mode from the first run's format. The line height equals the font size, and run
        /// pieces split on '\n' are separated by LineBreak elements. Afterwards the behavior is
        /// told about the caret at the end, so its snapshot matches the new text. text.Runs must
        /// not be null.
        /// </summary>
        protected void UpdateRichControlText(TextWithFormat text)
        {
            this.BeginChange();
            Document.Blocks.Clear();
            Document.LineHeight = 1.0;
            Paragraph paragraph = new Paragraph();
            if (text.ParagraphFont != null)
            {
                ApplyFontToParagraph(paragraph, text.ParagraphFont);
            }
            else
                if (IsEditingFormula && text.Runs.Count > 0 && text.Runs[0].Format != null)
            {
                ApplyFontToParagraph(paragraph, text.Runs[0].Format);
            }
            switch (HorizontalContentAlignment)
            {
                case HorizontalAlignment.Center:
                    paragraph.TextAlignment = TextAlignment.Center;
                    break;
                case HorizontalAlignment.Left:
                    paragraph.TextAlignment = TextAlignment.Left;
                    break;
                case HorizontalAlignment.Right:
                    paragraph.TextAlignment = TextAlignment.Right;
                    break;
            }
            paragraph.LineHeight = paragraph.FontSize;
            Document.Blocks.Add(paragraph);

            foreach (var r in text.Runs)
            {
                var rs = BreakOnLines(r);
                bool first = false;
                foreach (var s in rs)
                {
                    if (first)
                        paragraph.Inlines.Add(new LineBreak());
                    paragraph.Inlines.Add(ConvertToRun(s, text.ParagraphFont, null));
                    first = true;
                }
            }

            Selection.Select(Document.Blocks.LastBlock.ContentEnd, Document.Blocks.LastBlock.ContentEnd);
            _editingBehavior.OnSelectionChanged(this, null);
            DoEndChange();
        }

        /// <summary>
        /// Decorations are compared by reference against the first element of the WPF predefined
        /// collections, and later matches overwrite earlier ones. ApplyTextDecorations adds
        /// Underline before Baseline, so that pair reads back as a double underline.
        /// </summary>
        protected void ProcessTextDecorations(TextDecorationCollection textDecorations, ExcelLibInterop.Font f)
        {
            foreach (var a in textDecorations)
            {
                if (a == System.Windows.TextDecorations.Strikethrough[0])
                {
                    f.Strikethrough = true;
                }

                if (a == System.Windows.TextDecorations.Baseline[0])
                {
                    f.UnderlineKind = EFontUnderline.eUnderlineDouble;
                    f.DoubleUnderline = true;
                    f.Underline = false;
                }
                else if (a == System.Windows.TextDecorations.Underline[0])
                {
                    f.UnderlineKind = EFontUnderline.eUnderlineSingle;
                    f.DoubleUnderline = false;
                    f.Underline = true;
                }
            }
        }

        /// <summary>
        /// Inverse of the point-to-pixel conversion: points = round(pixels * 72 / 96 / zoom), so
        /// 14.67 at zoom 1.0 gives 11. Superscript and subscript double the size back, so 6.67
        /// gives 10. Decorations from the parent span are read first and then the inline's own.
        /// Bold and Italic are always true or false, so formats read from similar runs compare
        /// equal.
        /// </summary>
        protected ExcelLibInterop.Font GetRunFormat(Inline inline, Inline parentInline)
        {

            ExcelLibInterop.Font f = new ExcelLibInterop.Font();
            f.Name = inline.FontFamily?.Source;
            f.Size = Math.Round(inline.FontSize * 72.0 / 96.0 / Zoom);
            f.Strikethrough = false;
            f.DoubleUnderline = false;
            f.Underline = false;
            f.UnderlineKind = ExcelLibInterop.EFontUnderline.eFontNone;
            if (parentInline != null)
                ProcessTextDecorations(parentInline.TextDecorations, f);
            ProcessTextDecorations(inline.TextDecorations, f);

            f.Bold = inline.FontWeight == FontWeights.Bold;

            if (inline.Foreground is SolidColorBrush br)
                f.Color = ((SolidColorBrush)br).Color;
            else
                f.Color = null;

            f.Italic = inline.FontStyle == FontStyles.Italic;
            if (inline.BaselineAlignment == BaselineAlignment.Superscript)
            {
                f.VerticalAlign = ExcelLibInterop.EFontVertAlign.eVertAlignSuper;
                f.Size = Math.Round(inline.FontSize * 2.0 * 72 / 96.0 / Zoom);
            }
            else if (inline.BaselineAlignment == BaselineAlignment.Subscript)
            {
                f.VerticalAlign = ExcelLibInterop.EFontVertAlign.eVertAlignSub;
                f.Size = Math.Round(inline.FontSize * 2.0 * 72 / 96.0 / Zoom);
            }
            else
            {
                f.VerticalAlign = ExcelLibInterop.EFontVertAlign.eVertAlignBaseline;
            }
            return f;
        }

        /// <summary>
        /// Adjacent Runs whose formats compare equal are merged into one FormattedTextRun, and tabs
        /// become spaces. A Span is walked recursively with itself as the parent, so only the
        /// nearest span's decorations are combined. A LineBreak appends "\n" to the previous run,
        /// or adds a run without a format. Other inline types are skipped.
        /// </summary>
        protected void ProcessInlines(InlineCollection inlines, TextWithFormat ret, Inline parentInline)
        {
            foreach (var i in inlines)
            {
                var r = i as Run;
                if (r != null)
                {
                    ExcelLibInterop.Font f = GetRunFormat(i, parentInline);
                    if (ret.Runs.Count > 0 && f.Equals(ret.Runs[ret.Runs.Count - 1].Format))
                        ret.Runs[ret.Runs.Count - 1].Text = ret.Runs[ret.Runs.Count - 1].Text + r.Text.Replace("\t", " ");
                    else
                        ret.Runs.Add(new FormattedTextRun() { Text = r.Text.Replace("\t", " "), Format = f });
                }
                else
                {
                    var span = i as Span;
                    if (span != null)
                    {
                        ProcessInlines(span.Inlines, ret, span);
                    }
                    else if (i is LineBreak)
                    {
                        if (ret.Runs.Count > 0)
                            ret.Runs[ret.Runs.Count - 1].Text = ret.Runs[ret.Runs.Count - 1].Text + "\n";
                        else
                            ret.Runs.Add(new FormattedTextRun { Text = "\n" });
                    }
                }
            }
        }

        protected TextWithFormat BuildRichTextFromControl()
        {
            return BuildRichTextFromDocument(Document);
        }

        /// <summary>
        /// Paragraphs are joined by appending "\n" to the last run before the next paragraph;
        /// blocks that are not paragraphs are skipped. The result always has at least one run,
        /// which is empty when the document has no text.
        /// </summary>
        protected TextWithFormat BuildRichTextFromDocument(FlowDocument doc)
        {
            TextWithFormat ret = new TextWithFormat();
            ret.Runs = new List<FormattedTextRun>();

            foreach (var b in doc.Blocks)
            {
                var para = b as Paragraph;
                if (para != null)
                {
                    if (ret.Runs.Count > 0)
                    {
                        ret.Runs[ret.Runs.Count - 1].Text = ret.Runs[ret.Runs.Count - 1].Text + "\n";
                    }
                    ProcessInlines(para.Inlines, ret, null);
                }
            }

            if (ret.Runs.Count == 0)
            {
                ret.Runs.Add(new FormattedTextRun { Text = String.Empty, Format = new ExcelLibInterop.Font() });
            }

            return ret;
        }

        /// <summary>
        /// With move_to_end_of_current_ref, the end is pushed to the end of the reference that
        /// contains the caret. The loop stops at the first reference ending after the caret, so
        /// references are expected in text order. For example, in "=A1+B2" with the caret at 2, A1
        /// (position 1, length 2) gives moveToEnd 1. If the offset runs past the document, the text
        /// is taken up to ContentEnd.
        /// </summary>
        private string TextFromStartToSelection(bool move_to_end_of_current_ref)
        {
            int moveToEnd = 0;
            if (move_to_end_of_current_ref && ViewModelsFactory.RefSelectionViewModel is RefSelectionViewModel rsvm)
            {
                rsvm.UpdateReferneces();
                var refs = rsvm.AllReferences;
                int pos = SelectionStart;
                foreach (var r in refs)
                {
                    if (r.TextPos <= pos && pos < r.TextPos + r.TextLen)
                    {
                        moveToEnd = r.TextPos + r.TextLen - pos;
                        break;
                    }
                    if (pos < r.TextPos + r.TextLen)
                        break;
                }
            }

            var end = Selection.Start.GetPositionAtOffset(moveToEnd);
            if (end == null)
            {
                end = Document.ContentEnd;
            }
            var f = new TextRange(Document.ContentStart, end).Text;
            return f;
        }

        /// <summary>
        /// Maps plain-text offsets onto the document by walking the inlines directly under each
        /// paragraph: a Run counts its text length and a LineBreak counts
        /// Environment.NewLine.Length. Inlines nested in Spans and paragraph boundaries are not
        /// counted.
        /// </summary>
        protected TextRange MapStringPosToTextRange(int start, int len = 0)
        {
            int pos = 0;

            TextPointer textpos_start = null;
            TextPointer textpos_end = null;

            foreach (Block b in Document.Blocks)
            {
                var p = b as Paragraph;
                if (p != null)
                {

                    foreach (Inline i in p.Inlines)
                    {
                        int l = 0;
                        var r = i as Run;
                        if (r != null)
                        {
                            l = r.Text?.Length ?? 0;
                        }
                        if (i is LineBreak)
                        {
                            l = Environment.NewLine.Length;
                        }
                        // An offset that falls exactly on a boundary is placed at the end of the
                        // earlier inline. For example, with runs "=SUM(" and "A1", start 5 and
                        // length 2 give a start pointer at the end of the first run and an end
                        // pointer at the end of the second, which covers "A1".
                        if (pos + l < start)
                        {
                            pos += l;
                            continue;
                        }

                        if (textpos_start == null)
                        {
                            textpos_start = i.ContentStart.GetPositionAtOffset(start - pos);
                        }

                        if (pos + l < start + len)
                        {
                            pos += l;
                        }
                        else if (textpos_end == null)
                        {
                            textpos_end = i.ContentStart.GetPositionAtOffset(len + start - pos);

                            if (textpos_start != null && textpos_end != null)
                                return new TextRange(textpos_start, textpos_end);
                            // null is returned only when an offset cannot be turned into a pointer
                            // inside the inline; callers such as DoRecolor rely on that.
                            return null;
                        }
                    }
                }
            }

            // A range that runs past the text ends at the last block's end. A start beyond all the
            // text gives an empty range at that end. A document without blocks gives the whole
            // document.
            if (Document.Blocks.LastBlock != null)
            {
                if (textpos_start != null)
                    return new TextRange(textpos_start, Document.Blocks.LastBlock.ContentEnd);
                return new TextRange(Document.Blocks.LastBlock.ContentEnd, Document.Blocks.LastBlock.ContentEnd);
            }
            return new TextRange(Document.ContentStart, Document.ContentEnd);
        }

        /// <summary>
        /// Any of the four first characters counts as a formula, so "-5" and "+A1" are edited in
        /// formula mode.
        /// </summary>
        private bool IsFuncPrefix(string text)
        {
            return !String.IsNullOrEmpty(text) && (text[0] == '=' || text[0] == '{' || text[0] == '-' || text[0] == '+');
        }

        #region Browsing_Related_Actions

        protected virtual void UpdateOnSheetChange()
        {

        }

        /// <summary>
        /// Acts only while this box is browsing for a reference. It lets the derived class react to
        /// the sheet switch and refreshes references if the box is focused.
        /// </summary>
        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs args)
        {
            if (_inBrowse)
            {
                UpdateOnSheetChange();
                _tempLostFocus = false;
                if (_focused)
                    (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
            }
        }

        void GlobalControlEvents_LastFormulaBoxShouldTakeFocus(object sender, EventArgs e)
        {
            if (this == _last_focused)
                Keyboard.Focus(this);
        }

        /// <summary>
        /// Every box handles this, whichever box sent it. The behavior is deactivated (formula mode
        /// also leaves select-reference mode) and the edit is fully ended.
        /// </summary>
        void GlobalControlEvents_FinishedCellEditing(object sender, BooleanEventArgs args)
        {
            _editingBehavior.Deactivate();
            UpdateOnEndEditing(true);
            _focused = false;
        }

        #endregion Browsing_Related_Actions

        #region EnterCurrentDate

        /// <summary>
        /// The current date and time are inserted at the selection in the culture's short format.
        /// </summary>
        void DoEnterCurrentDate(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            setTextInTheBox(DateTime.Now.ToShortDateString());
        }
        #endregion EnterCurrentDate

        #region EnterCurrentTime

#pragma warning disable RECS0165
        void DoEnterCurrentTime(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            setTextInTheBox(DateTime.Now.ToShortTimeString());
        }
        #endregion EnterCurrentTime

        #region CopyValueFromCellAboveInActiveCell

        void DoCopyValueFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            CellAddress current = ExcelLib.CurrentSelection.Range.ActiveCell;
            CellAddress above = current;
            if (--above.Row > 0)
            {
                setTextInTheBox(ExcelLib.GetCellTextDisplayValue(current));
            }
        }
        #endregion CopyValueFromCellAboveInActiveCell

        #region CopyFormulaFromCellAboveInActiveCell

        void DoCopyFormulaFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            CellAddress current = ExcelLib.CurrentSelection.Range.ActiveCell;
            CellAddress above = current;
            if (--above.Row > 0)
            {
                setTextInTheBox(ExcelLib.GetCellFormulaValue(current));
            }
        }
        #endregion CopyFormulaFromCellAboveInActiveCell

        /// <summary>
        /// Reads the behavior's snapshot, not the document. It is empty right after Reset until the
        /// next text or selection change rebuilds the snapshot.
        /// </summary>
        protected string ControlText()
        {
            return _editingBehavior.PlainText();
        }

        /// <summary>
        /// Resetting first leaves the behavior without a previous snapshot, so the next text change
        /// is broadcast with no old state, and other boxes replace their whole first block. The
        /// document must contain a block.
        /// </summary>
        protected void SetControlText(string text, bool recolor)
        {
            _editingBehavior.Reset();
            var blocks = Document.Blocks;
            var tr = new TextRange(blocks.FirstBlock.ContentStart, blocks.LastBlock.ContentEnd);
            tr.Text = text;
            if (recolor)
                DoRecolor(_focused);
        }

        /// <summary>
        /// Replaces the selection (null counts as empty) and places the caret after the inserted
        /// text, as one grouped change.
        /// </summary>
        void setTextInTheBox(string val)
        {
            this.BeginChange();
            Selection.Text = val ?? string.Empty;
            Selection.Select(Selection.End, Selection.End);
            DoEndChange();
        }

        /// <summary>
        /// Toggles between Edit and Enter mode. When not editing (null), it switches to Edit.
        /// </summary>
        void DoSwitchEditingMode(object sender, ExecutedRoutedEventArgs e)
        {
            if (EditMode == true)
                EditMode = false;
            else
                EditMode = true;
            e.Handled = true;
        }
        #region KeysProcessing

        /// <summary>
        /// Arrow key to the grid cell-move command. Shared by all boxes and built once.
        /// </summary>
        protected static Dictionary<Key, RoutedCommand> _commands;
        /// <summary>
        /// Reference-selection bindings for the arrow keys, keyed by key and modifiers, taken from
        /// the application resource. Shared by all boxes.
        /// </summary>
        protected static Dictionary<KeyValuePair<Key, ModifierKeys>, InputBinding> _arrowBindings;
        protected InputBindingCollection _defaultBindings;

        /// <summary>
        /// Keeps only key-gesture bindings on the four arrow keys. Two bindings with the same key
        /// and modifiers would make Add throw.
        /// </summary>
        Dictionary<KeyValuePair<Key, ModifierKeys>, InputBinding> constructInputDictionary()
        {
            Dictionary<KeyValuePair<Key, ModifierKeys>, InputBinding> d = new Dictionary<KeyValuePair<Key, ModifierKeys>, InputBinding>();
            foreach (InputBinding b in Application.Current.Resources["FormulaBoxRefSelectionKeyBindings"] as InputBindingCollection)
            {
                if (b.Gesture is KeyGesture key)
                {
                    Key k = key.Key;
                    if (k == Key.Left ||
                        k == Key.Right ||
                        k == Key.Up ||
                        k == Key.Down)
                    {
                        d.Add(new KeyValuePair<Key, ModifierKeys>(key.Key, key.Modifiers), b);
                    }
                }
            }
            return d;
        }

        /// <summary>
        /// Composed text has arrived, so updates and undo recording resume.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            _imeBlockUpdates = false;
            FormulaBoxUndoManager.EnableUndo(this, true);
        }


        /// <summary>
        /// While an IME composes, the text and selection handlers are blocked and undo is off, so
        /// half-composed text is neither processed nor recorded.
        /// </summary>
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            _imeBlockUpdates = true;
            FormulaBoxUndoManager.EnableUndo(this, false);
        }
        #endregion KeysProcessing

        #region ContextMenuProcessing

        /// <summary>
        /// Formula mode shows the default context menu. Rich-text mode shows the two-part menu with
        /// the formatting toolbar attached as its additional part.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (IsEditingFormula)
            {
                var cm = Application.Current.Resources["OfficeSuiteDefaultContextMenu"] as System.Windows.Controls.ContextMenu;
                ContextPopupService.SetContextMenu(this, cm);
            }
            else
            {
                TwoPartContextMenu cm = Application.Current.Resources["FormulaEditContextMenu"] as TwoPartContextMenu;
                var item = Application.Current.Resources["FormulaEditContextToolbar"] as System.Windows.FrameworkElement;
                if (cm != null && cm.AdditionalPart != item)
                {
                    cm.AdditionalPart = item;
                }
                ContextPopupService.SetContextMenu(this, cm);
            }
            // _focused is cleared before the popup shows, so the next keyboard focus runs the
            // first-focus setup in OnGotKeyboardFocus again.
            _focused = false;
            ContextPopupService.ShowPopup(this, new ContextPopupEventArgs(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y));
            e.Handled = true;
            base.OnContextMenuOpening(e);
        }
        #endregion ContextMenuProcessing

        #region Undo_Redo_Handling

        /// <summary>
        /// Hook called when the text direction changes, so a derived box can reposition itself.
        /// </summary>
        protected virtual void UpdatePosition()
        {
        }

        void HasUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FormulaBoxUndoManager.CanUndo(this);
            e.Handled = true;
        }

        /// <summary>
        /// The undo is not done here. A global event is raised, and every box replays it through
        /// DoFormulaBoxUndoRedo. In formula mode without focus, the colors are cleared afterwards
        /// with undo paused.
        /// </summary>
        void OnUndo(object sender, ExecutedRoutedEventArgs e)
        {
            if (FormulaBoxUndoManager.CanUndo(this))
            {
                GlobalControlEvents.OnFormulaBoxUndoRedo(this, new UndoRedoEventArgs() { IsUndo = true });
                if (_isEditingFormula && !_focused)
                {
                    var us = FormulaBoxUndoManager.EnableUndo(this, false);
                    ClearColors();
                    FormulaBoxUndoManager.EnableUndo(this, us);
                }
            }
        }

        void HasRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FormulaBoxUndoManager.CanRedo(this);
            e.Handled = true;
        }

        void OnRedo(object sender, ExecutedRoutedEventArgs e)
        {
            if (FormulaBoxUndoManager.CanRedo(this))
            {
                GlobalControlEvents.OnFormulaBoxUndoRedo(this, new UndoRedoEventArgs() { IsUndo = false });
            }
        }

        protected void DoFormulaBoxUndoRedo(bool isUndo)
        {
            if (isUndo)
            {
                FormulaBoxUndoManager.Undo(this);
            }
            else
            {
                FormulaBoxUndoManager.Redo(this);
            }
        }
        #endregion Undo_Redo_Handling

        protected void DoEndChange()
        {
            this.EndChange();
        }

#pragma warning restore RECS0165

        private void GlobalControlEvents_FormulaBoxUndoRedo(object sender, UndoRedoEventArgs e)
        {
            DoFormulaBoxUndoRedo(e.IsUndo);
        }

        /// <summary>
        /// Answers a global query about whether this box can currently undo or redo.
        /// </summary>
        private void GlobalControlEvents_FormulaBoxUndoRedoState(object sender, UndoRedoStateEventArgs e)
        {
            e.CanUndo = FormulaBoxUndoManager.CanUndo(this);
            e.CanRedo = FormulaBoxUndoManager.CanRedo(this);
        }

        /// <summary>
        /// The getter always returns an empty string. The setter replaces the name being typed
        /// before the caret with the chosen name.
        /// </summary>
        public string SelectedFunction
        {
            get
            {
                return string.Empty;
            }
            set
            {
                // The prefix start is the caret minus the prefix length. From there the text is
                // scanned over letters, digits, '.' and '_' up to a '('. For "=SU(A1)" with the
                // caret after "SU", the range is "SU(" (start 1, length 3). For "=SU+1" the scan
                // stops at '+' and the range is "SU" (length 2).
                string textFromStart = TextFromStartToSelection(false);
                formulaChecker.SetFormulaString(textFromStart, textFromStart.Length);
                int prefixLength = formulaChecker.NameOrFunctionPrefix.Length;
                string totalText = ControlText();
                int startOfPrefix = SelectionStart - prefixLength;
                formulaChecker.CleanState();
                int endOfFormula = startOfPrefix;
                bool isfunc = false;
                for (; endOfFormula < totalText.Length; endOfFormula++)
                {
                    if (totalText[endOfFormula] == '(')
                    {
                        isfunc = true;
                        break;
                    }
                    if (!char.IsLetterOrDigit(totalText[endOfFormula]) && totalText[endOfFormula] != '.' && totalText[endOfFormula] != '_')
                        break;
                }
                Select(startOfPrefix, endOfFormula - startOfPrefix + 1 - (isfunc == true ? 0 : 1));
                var currentItem = ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.CurrentItem as FunctionUIData;
                // A defined name is inserted without a parenthesis and closes the function list. A
                // function is inserted as "NAME(".
                if (currentItem != null && currentItem.IsDefinedName)
                {
                    SelectedText = value;
                    ShowFunctionsPopup(false);
                    UpdateFunctionsPopupVisibility();
                    if (functionsPopup != null)
                    {
                        functionsPopup.IsOpen = false;
                    }
                }
                else
                {
                    SelectedText = value + "(";
                }
                // Select-reference mode is refreshed with the new text, then the caret is placed
                // after the inserted name.
                string afterText = ControlText();
                EnterSelectRefMode(afterText, _initialSheet, afterText.Length, false, false, false, true);
                (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
                Select(startOfPrefix + Selection.Text.Length, 0);
            }
        }

        /// <summary>
        /// Starts from the plain address, uses the sheet-qualified address when a sheet name is
        /// given, and uses a defined name for the absolute full address whenever one exists.
        /// </summary>
        string RangeNameOrAddress(ExcelLibInterop.ExcelRange range, string sheetName)
        {
            string address = range.Address;
            if (!string.IsNullOrEmpty(sheetName))
            {
                address = range.FullAddress;
            }
            var name = ViewModelsFactory.DocumentViewModel.GetNameForAddress(range.AbsoluteFullAddress);
            if (!string.IsNullOrEmpty(name))
            {
                address = name;
            }
            return address;
        }

        void ShowFunctionsArgsPopup(bool v)
        {
            _functionsArgPopupShouldBeVisible = v;
            UpdateFunctionsArgsPopupVisibility();
        }

        /// <summary>
        /// Both popups are created on first need and anchored below the box. Their placement
        /// rectangle is later moved to the character where the typed name or the current function
        /// starts.
        /// </summary>
        void EnsureFunctionsArgsPopup()
        {
            if (functionArgsPopup == null)
            {
                functionArgsPopup = new FunctionArgsPopup();
                functionArgsPopup.PlacementTarget = this;
                functionArgsPopup.Placement = PlacementMode.Bottom;
            }
        }

        void EnsureFunctionsPopup()
        {
            if (functionsPopup == null)
            {
                functionsPopup = new FunctionsPopup();
                functionsPopup.PlacementTarget = this;
                functionsPopup.Placement = PlacementMode.Bottom;
                functionsPopup.VerticalOffset = 0;
                functionsPopup.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// Opens the function list only when the box is focused, not blocked and asked to show it;
        /// the list is placed at the start of the typed prefix.
        /// </summary>
        void UpdateFunctionsPopupVisibility()
        {
            bool isOpen = false;
            if (_focused && !_functionsPopupIsBlocked && _functionsPopupShouldBeVisible)
            {
                EnsureFunctionsPopup();
                isOpen = true;
                Rect rect = GetRectFromCharacterIndex(SelectionStart - formulaChecker.NameOrFunctionPrefix.Length);
                functionsPopup.PlacementRectangle = rect;
            }
            if (functionsPopup != null)
            {
                functionsPopup.IsOpen = isOpen;
            }
        }

        void ShowFunctionsPopup(bool v)
        {
            _functionsPopupShouldBeVisible = v;
            UpdateFunctionsPopupVisibility();
        }

        protected void BlockFunctionsArgsPopup(bool block)
        {
            _functionsArgPopupIsBlocked = block;
            UpdateFunctionsArgsPopupVisibility();
        }

        /// <summary>
        /// The argument tip is placed at the start of the function whose arguments are being typed,
        /// and once created it is set to stay open.
        /// </summary>
        void UpdateFunctionsArgsPopupVisibility()
        {
            bool isOpen = false;
            if (_focused && !_functionsArgPopupIsBlocked && _functionsArgPopupShouldBeVisible)
            {
                EnsureFunctionsArgsPopup();
                Rect rect = GetRectFromCharacterIndex(formulaChecker.PositionOfCurrentEditingFunction);
                functionArgsPopup.PlacementRectangle = rect;
                isOpen = true;
            }
            if (functionArgsPopup != null)
            {
                functionArgsPopup.IsOpen = isOpen;
                functionArgsPopup.StaysOpen = true;
            }
        }

        protected void BlockFunctionsPopup(bool block)
        {
            _functionsPopupIsBlocked = block;
            UpdateFunctionsPopupVisibility();
        }

        /// <summary>
        /// Clears the filtered function names, defaults to the box's text, enters select-reference
        /// mode at the given caret offset, then refreshes references and recolors.
        /// </summary>
        protected void EnterSelectRefMode(int selection_start, string txt = null)
        {
            (ViewModelsFactory.FormulaBoxViewModel as FormulaBoxViewModel).FilteredFunctionNames = null;

            if (String.IsNullOrEmpty(txt))
                txt = ControlText();
            EnterSelectRefMode(txt, _initialSheet, selection_start, false, false, false, true);
            (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
            DoRecolor(_focused);
        }

        /// <summary>
        /// The order matters: the library leaves the mode, the default key bindings return,
        /// references refresh, and the browse-finished event clears _inBrowse for this box.
        /// </summary>
        protected void QuitSelectRefMode()
        {
            ExcelLib.QuitSelectRefMode();
            DeActivateSelectReferenceBindings();
            (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
            GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// The browse-started event is raised whatever the library returns.
        /// </summary>
        protected bool EnterSelectRefMode(string text, string initial_sheet_name, int char_index, bool makeRefVisible, bool absolute, bool is3d, bool resolveNames)
        {

            bool b = ExcelLibInterop.ExcelLib.EnterSelectRefMode(text, initial_sheet_name, char_index, makeRefVisible, absolute, is3d, resolveNames);


            GlobalControlEvents.OnBrowseForArgStarted(this, EventArgs.Empty);

            return b;
        }

        /// <summary>
        /// Replaces the reference at args.pos and args.length with its new name, or with an address
        /// built from the range when no name is given. The caret ends after it, colors are
        /// refreshed, and the reference-selection bindings are active again. The flag keeps the
        /// behavior handlers out of select-reference mode during the write.
        /// </summary>
        private void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            FormulaBoxUndoManager.EnableUndo(false);
            _inReferenceChange = true;
            ControlText();
            string refname = args.newRefRange;
            if (String.IsNullOrEmpty(args.newRefRange))
            {
                refname = RangeNameOrAddress(new ExcelLibInterop.ExcelRange(args.sel), args.SheetName);
            }
            Select(args.pos, args.length);
            this.BeginChange();
            Selection.Text = refname;

            Select(args.pos + refname.Length, 0);
            (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
            DoRecolor(_focused);
            this.EndChange();
            _inReferenceChange = false;
            ActivateSelectReferenceBindings();
        }

        /// <summary>
        /// Writes a reference picked in the grid into the formula. The insertion range is the
        /// event's position when nothing is selected and a position is given; otherwise it is the
        /// saved caret position with the current selection length.
        /// </summary>
        void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            _inReferenceReplace = true;

            string totalText = ControlText();
            int selLength = Selection.Text.Length;
            int oldSelStart = _selStart;
            int selectionStart = (args.Pos > -1) && (selLength == 0) ? args.Pos : oldSelStart;
            int newSelStart = selectionStart;
            int selectionLength = (args.Length > -1) && (selLength == 0) ? args.Length : selLength;

            string newText = RangeNameOrAddress(new ExcelLibInterop.ExcelRange(args.sel), args.SheetName);
            int addedCharCount = newText.Length;

            // Replace mode removes the range and inserts the reference, adding '=' when the text
            // would otherwise start with the reference.
            if (!args.Add || selectionLength == 0)
            {
                selectionLength = System.Math.Min(selectionLength, totalText.Length - selectionStart);
                if (selectionLength >= 0)
                {
                    totalText = totalText.Remove(selectionStart, selectionLength);
                }
                if (totalText.Length == 0)
                {
                    newText = '=' + newText;
                    totalText += newText;
                    newSelStart = 1;
                }
                else
                {
                    if (selectionStart == 0)
                    {
                        newText = '=' + newText;
                        ++addedCharCount;
                    }
                    totalText = totalText.Insert(selectionStart, newText);
                    newSelStart += newText.Length;
                    addedCharCount = 0;
                }
            }
            else
            {
                // Add mode inserts after the range, joined by the culture's list separator. For
                // example, "=SUM(A1" with "A1" selected (start 5, length 2) and "B2" picked gives
                // ",B2" at 7, the text "=SUM(A1,B2" and the caret at 10.
                newSelStart += selectionLength;
                if (newSelStart == 0)
                {
                    newText = '=' + newText;
                    totalText += newText;
                }
                else
                {
                    newText = CultureInfo.CurrentCulture.TextInfo.ListSeparator + newText;
                }
                totalText = totalText.Insert(newSelStart, newText);
                selectionStart = newSelStart;
                selectionLength = 0;
                newSelStart += newText.Length;
                addedCharCount = 0;
            }


            // The library sees the final text first. The document edit is queued with Send
            // priority and rewrites the selected range, recolors, and places the caret.
            EnterSelectRefMode(totalText, _initialSheet, newSelStart, false, false, false, true);
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send,
            (Action)(() =>
             {
                 Select(selectionStart, selectionLength);
                 this.BeginChange();

                 Selection.Text = newText;

                 (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
                 DoRecolor(_focused);
                 Select(newSelStart, 0);
                 this.EndChange();
                 _inReferenceReplace = false;
             }));
        }

        /// <summary>
        /// A non-empty selection is replaced in place of the event's range. The caret then goes to
        /// the event position plus the new text's length, and the reference-selection bindings are
        /// activated.
        /// </summary>
        private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            _inReferenceReplace = true;
            ControlText();
            string rangeText = args.newRefRange;
            if (rangeText == string.Empty)
            {
                rangeText = RangeNameOrAddress(new ExcelLibInterop.ExcelRange(args.sel), args.SheetName);
            }
            bool ifRtlSpecialCase = (Selection.Text.Length > 0);
            int length = ifRtlSpecialCase ? Selection.Text.Length : args.length;
            int pos = ifRtlSpecialCase ? SelectionStart : args.pos;

            FormulaBoxUndoManager.EnableUndo(true);
            Select(pos, length);
            this.BeginChange();

            Selection.Text = rangeText;

            (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
            DoRecolor(_focused);
            Select(args.pos + rangeText.Length, 0);
            this.EndChange();
            _inReferenceReplace = false;
            ActivateSelectReferenceBindings();
        }

        /// <summary>
        /// Removing before adding leaves exactly one ActiveSheetChanged subscription per box,
        /// however often browsing starts. _inBrowse is set only for this box's own event.
        /// </summary>
        void GlobalControlEvents_BrowseForArgStarted(object sender, EventArgs e)
        {
            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
            if (sender == this)
                _inBrowse = true;
        }

        void GlobalControlEvents_BrowseForArgFinished(object sender, EventArgs e)
        {
            if (sender == this)
                _inBrowse = false;
        }

        /// <summary>
        /// Handled only by the focused box, and only if no other box took it first. A pick from the
        /// popup goes through SelectedFunction. Otherwise "NAME(" is inserted at the selection,
        /// with "=" in front when the box is empty, so SUM in an empty box gives "=SUM(".
        /// </summary>
        internal void GlobalControlEvents_RequestInsertFunction(object sender, RequestInsertFunctionEventArgs args)
        {
            if (!args.Handled && _focused)
            {
                if (args.SentByPopup)
                {
                    SelectedFunction = args.Name;
                }
                else
                {
                    string drawnExpr = string.Empty;
                    if (String.IsNullOrEmpty(ControlText()) || !_focused)
                    { //It's expected that you would like this to be a function
                        drawnExpr = "=";
                    }
                    drawnExpr += args.Name;
                    drawnExpr += "(";
                    if (_focused == true)
                    {
                        SelectedText = drawnExpr;
                        Select(SelectionStart + SelectedText.Length, 0);
                    }
                    else
                    {
                        SetControlText(drawnExpr, false);
                        Select(drawnExpr.Length, 0);
                    }
                }
                GlobalControlEvents.OnCloseFunctions(this, EventArgs.Empty);
                Keyboard.Focus(this);
                this.Focus();
                args.Handled = true;
            }
        }

        /// <summary>
        /// Replaces the whole text with the given expression and puts the caret one character
        /// before its end, so "=SUM()" leaves the caret between the parentheses.
        /// </summary>
        internal void GlobalControlEvents_RequestInsertAutoSumFunction(object sender, RequestInsertFunctionEventArgs args)
        {
            if (!args.Handled && _focused)
            {
                if (args.SentByPopup)
                {
                    SelectedFunction = args.Name;
                }
                else
                {
                    if (_focused == true)
                    {
                        SetControlText(args.Name, false);
                        Select(args.Name.Length - 1, 0);
                    }
                }
                Keyboard.Focus(this);
                this.Focus();
                args.Handled = true;
            }
        }

        /// <summary>
        /// Switching between relative and absolute references is allowed only when viewer mode is
        /// off.
        /// </summary>
        void CanCycleFormulaRelAbsValues(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModelsFactory.DocumentViewModel.IsViewerModeDisabled;
        }

        /// <summary>
        /// The library returns the new text and the start and end of the part to select. An empty
        /// text means nothing was changed.
        /// </summary>
        void DoCycleFormulaRelAbsValues(object sender, ExecutedRoutedEventArgs e)
        {
            var tpl = ExcelLib.CycleActiveFormulaAbsRelValues(SelectedText, SelectionStart);
            if (tpl.Item1 != string.Empty)
            {
                SetControlText(tpl.Item1, true);
                EnterSelectRefMode(tpl.Item1, _initialSheet, tpl.Item1.Length, false, false, false, true);
                Select(tpl.Item2, tpl.Item3 - tpl.Item2);
            }
        }

        protected bool _isModifies;

        /// <summary>
        /// Shared core of both behaviors: a SelectionTracker snapshot of the plain text split at
        /// the selection. It supplies the plain-text offsets and replays edits broadcast by other
        /// boxes.
        /// </summary>
        public abstract class CommonEditingBehavior : FormulaBoxEditingBehavior
        {
            protected SelectionTracker _selTrack;
            protected SelectionTracker _textCompositionTrack;

            /// <summary>
            /// Copies the snapshot from the previous behavior, so offsets survive a mode switch.
            /// </summary>
            public CommonEditingBehavior(FormulaBoxEditingBehavior other)
            {
                if (other is CommonEditingBehavior cCommon)
                {
                    _selTrack = cCommon._selTrack;
                }
            }

            /// <summary>
            /// The snapshot puts all of the text before the caret, that is, the caret at the end.
            /// </summary>
            public override void Activate(string text)
            {
                _selTrack = new SelectionTracker(text);
                Activate();
            }

            public override void Deactivate()
            {
                _selTrack = null;
            }

            public override string PlainText() => _selTrack?.Text() ?? string.Empty;

            /// <summary>
            /// Refreshes the snapshot from the editor, and drops any pending FontForText when the
            /// snapshot is replaced.
            /// </summary>
            public override void OnSelectionChanged(FormulaBoxBase sender, RoutedEventArgs e)
            {
                var newSelection = new SelectionTracker(sender);
                if (_selTrack == null || !_selTrack.Equals(newSelection))
                {
                    _selTrack = newSelection;
                    FontForText = null;
                }
            }

            public override void Reset()
            {
                _selTrack = null;
            }

            public override int SelectionStart()
            {
                return _selTrack?.TextBefore?.Length ?? 0;
            }

            public override int SelectionLength()
            {
                return _selTrack?.TextInside?.Length ?? 0;
            }

            public override void UpdateOnUndoRedo()
            {
            }

            /// <summary>
            /// Replays another box's edit. Without an old state, the first block's text is replaced
            /// completely. Otherwise the selected part is rewritten, a shortened tail is trimmed,
            /// and text before the selection is grown or cut at the boundary. For example, "=A"
            /// becoming "=A1" inserts "1" at offset 2, using the pending font if there is one.
            /// </summary>
            protected void ApplyUpdate(SelectionTracker oldState, SelectionTracker newState)
            {
                var me = Editor;
                me.BeginChange();
                if (oldState == null)
                {
                    var t = new TextRange(me.Document.Blocks.FirstBlock.ContentStart, me.Document.Blocks.FirstBlock.ContentEnd);
                    t.Text = newState.TextBefore + newState.TextInside + newState.TextAfter;
                }
                else
                {
                    if (!String.IsNullOrEmpty(oldState.TextInside) || !String.IsNullOrEmpty(newState.TextInside))
                    {
                        int start_at = oldState.TextBefore.Length;
                        var tr = me.MapStringPosToTextRange(start_at, oldState.TextInside.Length);
                        tr.Text = newState.TextInside;
                    }
                    if (oldState.TextAfter != newState.TextAfter && oldState.TextAfter.Length > newState.TextAfter.Length)
                    {
                        me.MapStringPosToTextRange((oldState.TextBefore + oldState.TextInside).Length, oldState.TextAfter.Length - newState.TextAfter.Length).Text = string.Empty;
                    }
                    if (oldState.TextBefore != newState.TextBefore)
                    {
                        if (oldState.TextBefore.Length < newState.TextBefore.Length)
                        {
                            var tr = me.MapStringPosToTextRange(oldState.TextBefore.Length, 0);
                            TextPointer pos = tr.End.GetInsertionPosition(tr.End.LogicalDirection);

                            if (FontForText == null)
                            {
                                pos.InsertTextInRun(newState.TextBefore.Substring(oldState.TextBefore.Length));
                            }
                            else
                            {
                                var font = FontForText;
                                var run = new Run(newState.TextBefore.Substring(oldState.TextBefore.Length), pos);
                                me.ApplyFontToTextRange(new TextRange(run.ContentStart, run.ContentEnd), font);
                                FontForText = null;
                            }
                        }
                        else
                        {
                            me.MapStringPosToTextRange(newState.TextBefore.Length, oldState.TextBefore.Length - newState.TextBefore.Length).Text = string.Empty;
                        }
                    }
                }
                me.DoEndChange();
                // The snapshot is copied from the new state, and the box counts as modified only
                // while editing.
                _selTrack = new SelectionTracker(newState);
                me.IsModified = me.IsEditing;
            }

            /// <summary>
            /// The box's own broadcasts are ignored. Immediate updates are replayed now; others are
            /// queued at DataBind priority.
            /// </summary>
            public override void OnFormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs e)
            {
                var me = Editor;
                if (sender != me)
                {
                    me.IsModified = me.IsEditing;
                    if (e.Immediate)
                    {
                        ApplyUpdate(e.oldState, e.newState);
                    }
                    else
                    {
                        me.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                        (Action)(() =>
                        {
                            ApplyUpdate(e.oldState, e.newState);
                        }));
                    }
                }
            }

            /// <summary>
            /// Empty text takes its direction from the keyboard language, and other text from its
            /// first character. The box, the document and the derived layout are updated only when
            /// the direction changes.
            /// </summary>
            protected void UpdateRTL(string editorText)
            {
                var curr_fd = Editor.FlowDirection;
                if (string.IsNullOrEmpty(editorText))
                {
                    //in this case we use the
                    //keyboard settings
                    curr_fd = InputLanguageManager.Current.CurrentInputLanguage.TextInfo.IsRightToLeft
                                ? FlowDirection.RightToLeft
                                : FlowDirection.LeftToRight;
                }
                else
                {
                    //in this case we use the first character
                    //RTL or LTR
                    curr_fd = ExcelUtils.startsWithRTL(editorText)
                                ? FlowDirection.RightToLeft
                                : FlowDirection.LeftToRight;
                }

                if (curr_fd != Editor.FlowDirection)
                {
                    Editor.FlowDirection = curr_fd;
                    Editor.Document.FlowDirection = curr_fd;
                    Editor.UpdatePosition();
                }
            }

            /// <summary>
            /// The snapshot taken when composition started and the current one are broadcast as a
            /// single deferred update.
            /// </summary>
            public override void OnTextCompositionFinished()
            {
                SelectionTracker oldState = _textCompositionTrack;
                SelectionTracker newState = new SelectionTracker(Editor);
                _textCompositionTrack = null;
                GlobalControlEvents.OnFormulaBoxEditorUpdate(Editor, new FormulaBoxEditorUpdateEventArgs()
                {
                    oldState = oldState,
                    newState = newState,
                    Immediate = false
                });
            }

            public override void OnTextCompositionStarted()
            {
                _textCompositionTrack = new SelectionTracker(Editor);
            }
        }

        public class FormulaEditingBehavior : CommonEditingBehavior
        {
            public FormulaEditingBehavior(FormulaBoxEditingBehavior other)
                : base(other)
            {
            }

            /// <summary>
            /// Requires a snapshot. When focused, select-reference mode is entered with the caret
            /// at the end of the snapshot text.
            /// </summary>
            public override void Activate()
            {
                if (Editor._focused)
                {
                    var format = _selTrack.Text();
                    Editor.EnterSelectRefMode(format.Length, format);
                }
            }

            public override void Deactivate()
            {
                base.Deactivate();

                Editor.QuitSelectRefMode();
            }

            /// <summary>
            /// Guard against reentry while OnTextChanged's own edits raise further change events.
            /// </summary>
            private bool _inTextChange = false;
            /// <summary>
            /// With focus, the caret position is passed to the library for reference selection,
            /// unless references are being written. The text up to the caret, extended to the end
            /// of the reference it is in, is then parsed to drive the function list and the
            /// argument tip.
            /// </summary>
            public override void OnSelectionChanged(FormulaBoxBase sender, RoutedEventArgs e)
            {
                base.OnSelectionChanged(sender, e);
                if (Editor._focused == true)
                {
                    if (Editor.IsEditingFormula && !Editor._inReferenceChange && !Editor._inReferenceReplace)
                    {
                        ExcelLib.SetSelectedRefPos(Editor.SelectionStart);
                        (ViewModelsFactory.RefSelectionViewModel as RefSelectionViewModel).UpdateReferneces();
                    }
                    else
                    {
                        if (!Editor._inReferenceChange && !Editor._inReferenceReplace)
                        {
                            Editor.QuitSelectRefMode();
                        }
                    }
                    string textFromStart = Editor.TextFromStartToSelection(true);
                    Editor.formulaChecker.SetFormulaString(textFromStart, textFromStart.Length);

                    // A name prefix opens the list from its first entry when the filtered view has
                    // any entries, and closes it when the view is empty.
                    if (!String.IsNullOrEmpty(Editor.formulaChecker.NameOrFunctionPrefix))
                    {
                        Editor.SetValue(FormulaPrefixProperty, Editor.formulaChecker.NameOrFunctionPrefix);
                        if (Editor.functionsPopup?.IsOpen != true)
                        {
                            ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToFirst();
                            if (Editor.functionsPopup != null)
                            {
                                Editor.functionsPopup.HorizontalOffset = 0;
                                Editor.functionsPopup.VerticalOffset = 0;
                            }
                            Editor.ShowFunctionsPopup(!ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.IsEmpty);
                            ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToFirst();
                            if (Editor.functionsPopup != null)
                            {
                                Editor.functionsPopup.StaysOpen = true;
                            }
                        }
                        else if (ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.IsEmpty)
                        {
                            Editor.ShowFunctionsPopup(false);
                        }
                    }
                    else
                    {
                        Editor.ShowFunctionsPopup(false);
                    }
                    // Inside a function call, the list gives way to the argument tip, which shows
                    // that function's description.
                    if (!String.IsNullOrEmpty(Editor.formulaChecker.CurrentEditingFunction))
                    {
                        if (Editor.functionArgsPopup?.IsOpen != true)
                        {
                            Editor.ShowFunctionsPopup(false);
                            Editor.ShowFunctionsArgsPopup(true);
                        }
                        if (Editor.functionArgsPopup != null)
                            Editor.functionArgsPopup.FunctionsDescriptor = ExcelLib.GetFunctionDescription(Editor.formulaChecker.CurrentEditingFunction);
                    }
                    else
                    {
                        Editor.ShowFunctionsArgsPopup(false);
                    }
                    Editor.formulaChecker.CleanState();
                }

                // Without focus the selection handles are hidden. Handle positions and the saved
                // caret offset are refreshed in every case.
                if (!Editor._focused)
                {
                    Editor.SelectionHandlesVisible = false;
                }
                Editor.UpdateSelectionPositions();
                Editor._selStart = Editor.SelectionStart;
            }

            public override void OnTextChanged(FormulaBoxBase sender, TextChangedEventArgs e)
            {
                // IME composition, reentry and locked rebuilds are ignored. The old snapshot is
                // copied before the new one is taken, so the broadcast carries both.
                if (Editor._imeBlockUpdates || _inTextChange || Editor._lockpUdateTextProperty)
                    return;
                _inTextChange = true;
                Editor.BeginChange();

                var oldSelTrack = _selTrack == null ? null : new SelectionTracker(_selTrack);
                _selTrack = new SelectionTracker(Editor);
                var newFormat = _selTrack.Text();

                var oldFormula = Editor.IsEditingFormula;

                UpdateFormulaEditing(newFormat, oldFormula, Editor.IsFuncPrefix(newFormat));
                UpdateRTL(newFormat);

                if (Editor._focused)
                {
                    GlobalControlEvents.OnFormulaBoxEditorUpdate(Editor, new FormulaBoxEditorUpdateEventArgs()
                    {
                        oldState = oldSelTrack,
                        newState = _selTrack,
                        Immediate = true
                    });
                }
                Editor.DoEndChange();
                _inTextChange = false;
                // This runs last because setting IsEditingFormula can replace this behavior
                // object, so the current change finishes first.
                Editor.IsEditingFormula = Editor.IsFuncPrefix(newFormat);
            }

            /// <summary>
            /// With focus, select-reference mode is re-entered at the restored caret. The recolor
            /// runs with undo paused.
            /// </summary>
            public override void UpdateOnUndoRedo()
            {
                if (Editor._focused)
                    Editor.EnterSelectRefMode(Editor.ControlText(), _initialSheet,
                                        Editor.SelectionStart, false, false,
                                        false, true);
                FormulaBoxUndoManager.EnableUndo(false);
                Editor.DoRecolor(Editor._focused);
                FormulaBoxUndoManager.EnableUndo(true);
            }

            /// <summary>
            /// Does nothing without focus or while references are being written. A one-character
            /// formula (just the prefix) uses the short EnterSelectRefMode overload; a longer one
            /// re-parses and recolors; leaving formula text quits select-reference mode.
            /// </summary>
            private void UpdateFormulaEditing(string editorText, bool oldIsFormula, bool newIsFormula)
            {
                if (Editor._focused &&
                        !Editor._inReferenceReplace &&
                        !Editor._inReferenceChange)
                {
                    if (newIsFormula)
                    {
                        if (!Editor._lockpUdateTextProperty)
                        {
                            if (editorText.Length == 1)
                            {
                                Editor.EnterSelectRefMode(Editor.SelectionStart);
                            }
                            else
                            {
                                Editor.EnterSelectRefMode(editorText, _initialSheet,
                                                    Editor.SelectionStart, false, false,
                                                    false, true);

                                Editor.DoRecolor(true);
                            }
                        }
                    }
                    else
                    {
                        if (!Editor._inReferenceChange && !Editor._inReferenceReplace)
                        {
                            Editor.QuitSelectRefMode();
                            if (!Editor._lockpUdateTextProperty)
                                Editor.DoRecolor(true);
                        }
                    }
                }
            }

            public override void UpdateOnEndEditing()
            {
                Editor.ClearColors();
            }

            /// <summary>
            /// A range that cannot be mapped leaves the selection unchanged.
            /// </summary>
            public override void Select(int start, int length)
            {
                var tr = Editor.MapStringPosToTextRange(start, length);
                if (tr != null)
                    Editor.Selection.Select(tr.Start, tr.End);
            }
        }

        class RichTextEditingBehavior : CommonEditingBehavior
        {
            public RichTextEditingBehavior(FormulaBoxEditingBehavior other)
                : base(other)
            {
            }

            /// <summary>
            /// With focus, the selection is broadcast in plain-text offsets; the sender is this
            /// behavior, not the box.
            /// </summary>
            public override void OnSelectionChanged(FormulaBoxBase sender, RoutedEventArgs e)
            {
                base.OnSelectionChanged(sender, e);
                if (sender._focused)
                {
                    GlobalControlEvents.OnFormulaBoxSelectionChanged(this, new FormulaBoxSelectionChangedEventArgs(
                        _selTrack.TextBefore.Length,
                        _selTrack.TextInside.Length));
                }
            }

            public override void OnTextChanged(FormulaBoxBase sender, TextChangedEventArgs e)
            {
                if (Editor._imeBlockUpdates)
                    return;
                var oldSelTrack = _selTrack == null ? null : new SelectionTracker(_selTrack);
                _selTrack = new SelectionTracker(Editor);
                var newString = _selTrack.Text();

                // Detecting a formula prefix here can replace the box's behavior with a
                // FormulaEditingBehavior; this call still finishes the current change.
                Editor.IsEditingFormula = Editor.IsFuncPrefix(newString);
                UpdateRTL(newString);


                if (!Editor._focused)
                {
                    return;
                }

                // When the selection was empty and the caret moved forward, a pending font is
                // applied once to the typed text; for example, typing "ab" at offset 3 formats
                // offsets 3 to 5.
                if (FontForText != null && oldSelTrack != null && String.IsNullOrEmpty(oldSelTrack.TextInside) && oldSelTrack.TextBefore.Length < _selTrack.TextBefore.Length)
                {
                    TextRange r = Editor.MapStringPosToTextRange(oldSelTrack.TextBefore.Length, _selTrack.TextBefore.Length - oldSelTrack.TextBefore.Length);
                    var f = FontForText;
                    FontForText = null;
                    Editor.ApplyFontToTextRange(r, f);
                }

                // Auto-completion is attempted only when text was added before the caret.
                if (oldSelTrack != null &&
                        _selTrack.TextBefore.Length > oldSelTrack.TextBefore.Length)
                {
                    Editor.AutoComplete(newString);
                }

                GlobalControlEvents.OnFormulaBoxEditorUpdate(Editor, new FormulaBoxEditorUpdateEventArgs()
                {
                    oldState = oldSelTrack,
                    newState = _selTrack,
                    Immediate = ImmediateUpdate
                });
            }

            /// <summary>
            /// Rich-text editing never uses select-reference mode.
            /// </summary>
            public override void Activate()
            {
                Editor.QuitSelectRefMode();
            }

            public override void Deactivate()
            {
            }

            public override void UpdateOnEndEditing()
            {
            }

            public override void Select(int start, int length)
            {
                var tr = Editor.MapStringPosToTextRange(start, length);
                if (tr != null)
                    Editor.Selection.Select(tr.Start, tr.End);
            }
        }

        /// <summary>
        /// Plain text split at the selection. TextAfter stops at the last paragraph's end, so the
        /// document's trailing end is not counted, and Text() rebuilds the full plain text.
        /// </summary>
        public class SelectionTracker
        {
            public string TextBefore;
            public string TextInside;
            public string TextAfter;

            public SelectionTracker(RichTextBox rtb)
            {
                TextBefore = new TextRange(rtb.Document.ContentStart, rtb.Selection.Start).Text;
                TextInside = rtb.Selection.Text;

                if (rtb.Document.Blocks.LastBlock != null)
                {
                    TextAfter = new TextRange(rtb.Selection.End, rtb.Document.Blocks.LastBlock.ContentEnd).Text;
                }
                else
                    TextAfter = String.Empty;
            }

            /// <summary>
            /// Puts the caret after all of the text.
            /// </summary>
            public SelectionTracker(string text)
            {
                TextBefore = text;
                TextInside = string.Empty;
                TextAfter = string.Empty;
            }

            public SelectionTracker(SelectionTracker rtb)
            {
                TextBefore = rtb.TextBefore;
                TextInside = rtb.TextInside;
                TextAfter = rtb.TextAfter;
            }

            public string Text()
            {
                return TextBefore + TextInside + TextAfter;
            }
        }

        /// <summary>
        /// Contract shared by both behaviors. FontForText is a pending font for the next inserted
        /// text, Editor is the box set by the box itself, and ImmediateUpdate decides whether a
        /// broadcast is replayed at once.
        /// </summary>
        public abstract class FormulaBoxEditingBehavior
        {
            public ExcelLibInterop.Font FontForText = null;
            public FormulaBoxBase Editor;
            public bool ImmediateUpdate;

            public abstract void OnSelectionChanged(FormulaBoxBase sender, RoutedEventArgs e);

            public abstract void OnTextChanged(FormulaBoxBase sender, TextChangedEventArgs e);

            public abstract void OnFormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs e);

            public abstract void Activate(string text);

            public abstract void Activate();

            public abstract void Deactivate();

            public abstract void Reset();

            public abstract void UpdateOnEndEditing();

            public abstract void Select(int start, int length);

            public abstract int SelectionStart();

            public abstract int SelectionLength();

            public abstract string PlainText();

            public abstract void UpdateOnUndoRedo();

            public abstract void OnTextCompositionStarted();

            public abstract void OnTextCompositionFinished();
        }

        /// <summary>
        /// Cell whose contents feed auto-completion suggestions; it is cleared when an edit is
        /// being cancelled.
        /// </summary>
        CellAddress _currentEditedCell = null;

        /// <summary>
        /// Current strategy; UpdateEditingBehaviour replaces it whenever formula mode flips.
        /// </summary>
        FormulaBoxEditingBehavior _editingBehavior;

        /// <summary>
        /// The bottom-left corner of the first and of the last selected character, where the touch
        /// handles sit; null while the text is not laid out.
        /// </summary>
        internal System.Windows.Point? SelectionStartPosition => EdgePosition(Selection.Start);

        internal System.Windows.Point? SelectionEndPosition => EdgePosition(Selection.End);

        /// <summary>
        /// Uses the rectangle of the character after the position; an empty rectangle means the
        /// text has no layout yet.
        /// </summary>
        static System.Windows.Point? EdgePosition(TextPointer position)
        {
            Rect rect = position.GetCharacterRect(LogicalDirection.Forward);
            return rect.IsEmpty ? null : rect.BottomLeft;
        }

        /// <summary>
        /// Moves the dragged end of the selection by the handle's move; the other end stays.
        /// </summary>
        internal void MoveSelection(Vector direction, bool isStartEdge, bool completed)
        {
            System.Windows.Point? edge = isStartEdge ? SelectionStartPosition : SelectionEndPosition;
            // The hit test uses the old edge moved by the drag and one unit up, so it lands inside
            // the line rather than on its bottom edge; for example, edge (40,20) dragged by (10,0)
            // tests (50,19). snapToText gives the nearest position.
            TextPointer moved = edge.HasValue ? GetPositionFromPoint(edge.Value + direction + new Vector(0, -1), true) : null;
            if (moved != null)
            {
                if (isStartEdge)
                    Selection.Select(moved, Selection.End);
                else
                    Selection.Select(Selection.Start, moved);
            }

            // Handle positions are refreshed only when the drag completes.
            if (completed)
                UpdateSelectionPositions();
        }
    }
}
