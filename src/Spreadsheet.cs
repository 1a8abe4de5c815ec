/*
 * Hosts the spreadsheet grid in a WPF user control and ties it to the view models, the spreadsheet
 * library and a set of global events. The constructor builds the view models, subscribes to the
 * events through Initialize and binds the commands. Shutdown later removes those subscriptions and
 * closes side bars. Reset runs Shutdown, closes the workbook and then Initialize again, and it
 * fires whenever a document starts loading. Comment popups, the zoom and go-to dialogs, the Format
 * Cells dialog and the rules that enable commands are all handled here. ExcelSelection reports the
 * current selection's bounding boxes and address from a BaseView.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ExcelApp;
using ExcelLibInterop;
using MSAppNS;
using MSAppNS.MSConnect;
using MSAppNS.ViewModels;
using OfficeSuite;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using Spreadsheet.ViewModels;
using Spreadsheet.Views;

namespace Spreadsheet
{
    public partial class ExcelControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Created lazily by SetupCommandBindings, so that method binds commands through it only
        /// once.
        /// </summary>
        CommandsDispatcher _commandsDispatcher = null;

        // Popups        
        private CommentEditor comment_editor = null;

        /// <summary>
        /// Set and cleared by the global BrowseForArgStarted and BrowseForArgFinished events; while
        /// it is true, IsReady and every command guarded by CommonCanExectute report false.
        /// </summary>
        private bool inBrowseForArgs;

        public ExcelViewModel viewModel;

        #endregion //Fields

        /// <summary>
        /// Returns null when content is not a Window, so callers get null back rather than a
        /// dialog.
        /// </summary>
        private System.Windows.Window CreateExcelDialog(string title, object content)
        {
            System.Windows.Window dialog = content as System.Windows.Window;
            if (dialog == null)
            {
                return null;
            }

            dialog.ResizeMode = System.Windows.ResizeMode.NoResize;
            dialog.Title = title;
            dialog.ShowInTaskbar = false;
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            //Set Owner
            System.Windows.DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (!(parent is System.Windows.Window))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            dialog.Owner = parent as System.Windows.Window;

            return dialog;
        }

        #region Constructors

        public ExcelControl()
        {
            InitializeComponent();

            // Create the view model(s) and initialize the view
            ViewModels.ViewModelsFactory.Initialize();

            viewModel = ViewModelsFactory.MainModel;
            viewModel.Initialize();

            this.DataContext = viewModel;
            Initialize();

            CommandsDispatcher dispatcher = new Spreadsheet.CommandsDispatcher();
            dispatcher.Control = this;
            dispatcher.View = this.view;

            dispatcher.SetupCommandBindings(CommandBindings);
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// False while a function-argument range is being picked.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return !inBrowseForArgs;
            }
        }

        public FormulaBar FormulaBarSection
        {
            get
            {
                return this.FormulaBar;
            }
        }

        #endregion // Properties

        #region Methods
        private void OnBrowseForArgStarted(object sender, EventArgs e)
        {
            inBrowseForArgs = true;
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            inBrowseForArgs = false;
        }

        /// <summary>
        /// Reacts only to IsPremium changes and pushes the current value into the library mode.
        /// </summary>
        private void ApplicationModePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPremium")
            {
                ExcelLib.SetMode(MSConnect.Instance.ApplicationMode.IsPremium);
            }
        }

        /// <summary>
        /// Builds a comment view model for the active cell, registers a new editor popup with the
        /// view and opens it at the active cell's bounding box; StaysOpen is set to false only
        /// after the popup has been opened and positioned.
        /// </summary>
        private void DoEditComment(string body, string author)
        {
            var vm = new CommentEditViewModel(author, body, ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell);

            comment_editor = new CommentEditor();
            this.view.SetCommentEditor(this.comment_editor);

            this.comment_editor.Command = vm.ApplyCommand;
            this.comment_editor.CommentContent = vm.CommentContent;
            this.comment_editor.IsOpen = true;
            this.view.RepositionComment(this.comment_editor, this.view,
                ViewModelsFactory.SelectionViewModel.ActiveCellBoundingBox);

            this.comment_editor.StaysOpen = false;
        }

        internal void OnEditComment(object sender, ExecutedRoutedEventArgs e)
        {
            string body, author;

            // Both out values are filled by the library call before the editor is opened with
            // them.
            ExcelLib.GetComment(out body, out author);
            DoEditComment(body, author);
        }

        /// <summary>
        /// Shared guard for commands: blocked while arguments are being browsed or the document is
        /// in a long operation.
        /// </summary>
        private bool CommonCanExectute()
        {
            return !inBrowseForArgs && !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
        }

        /// <summary>
        /// Editing and inserting rule each other out through HasActiveCellComment, so
        /// CanInsertOrEditComment is true when whichever applies to the active cell is allowed.
        /// </summary>
        internal bool CanEditComment()
        {
            return CommonCanExectute() &&
                   ViewModelsFactory.SelectionViewModel.HasActiveCellComment &&
                   ExcelLib.CanSetComment();
        }

        internal void CanEditComment(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanEditComment();
        }

        internal void CanInsertOrEditComment(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanEditComment() || CanInsertComment();
        }

        internal bool CanInsertComment()
        {
            return CommonCanExectute() &&
                   !ViewModelsFactory.SelectionViewModel.HasActiveCellComment &&
                   ExcelLib.CanSetComment();
        }

        internal void CanInsertComment(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanInsertComment();
        }

        internal void OnInsertOrEditComment(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModelsFactory.SelectionViewModel.HasActiveCellComment)
            {
                this.OnEditComment(sender, e);
            }
            else
            {
                this.OnInsertComment(sender, e);
            }
        }

        /// <summary>
        /// A new comment starts with an empty body and an author prefix such as "Name:"; if there
        /// is no main window view model or document, the author is empty.
        /// </summary>
        internal void OnInsertComment(object sender, ExecutedRoutedEventArgs e)
        {
            string author = "";

            var appWindowVM = MSApplication.Current.MainWindow.DataContext as OfficeWindowViewModel;
            if (appWindowVM != null && appWindowVM.Document != null)
            {
                author = appWindowVM.Document.CurrentAuthor + ":";
            }
            DoEditComment("", author);
        }

        /// <summary>
        /// Applies the popup's pending text before closing it, so moving the selection commits the
        /// edit; clearing the field makes later selection changes do nothing.
        /// </summary>
        private void OnSelectionBeginsToChange(object arg1, SelectionWillChangeEventArgs arg2)
        {
            if (this.comment_editor != null)
            {
                comment_editor.ApplyChanges();
                comment_editor.IsOpen = false;
                comment_editor = null;
            }
        }

        internal void ShowZoomUI(object sender, ExecutedRoutedEventArgs e)
        {
            ZoomDialog dlg = new ZoomDialog();
            dlg.Zoom = ViewModelsFactory.ZoomViewModel.Zoom;

            string title = LocalizersRegistry.Localize("ZoomDialogTitle");
            // ShowDialog gives null, false or true; only true runs the Zoom command, with the zoom
            // value passed as a string.
            bool? result = CreateExcelDialog(title, dlg).ShowDialog();

            if (result.HasValue)
            {
                if (result.Value)
                {
                    ExcelCommands.Zoom.Execute((dlg.Zoom).ToString(), this);
                }
            }
        }

        internal void ShowGotoUI(object sender, ExecutedRoutedEventArgs e)
        {
            GotoDialog dlg = new GotoDialog();

            string title = LocalizersRegistry.Localize("GotoCellTitle");
            CreateExcelDialog(title, dlg).ShowDialog();
        }

        /// <summary>
        /// Detaches the outgoing model's load handler and runs Reset against it before the new
        /// model is assigned and hooked up.
        /// </summary>
        public void SetViewModel(ExcelViewModel model)
        {
            viewModel.DocumentLoadBegins -= OnDocumentLoadBegins;
            Reset();
            viewModel = model;
            viewModel.DocumentLoadBegins += OnDocumentLoadBegins;
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Read from ExcelViewControl on each access rather than stored.
        /// </summary>
        public global::Spreadsheet.Views.ExcelView view
        {
            get
            {
                return ExcelViewControl.ExcelView;
            }
        }

        public void Initialize()
        {
            // Removing before adding keeps exactly one handler from this control on the view model
            // even though Reset calls Initialize again.
            viewModel.DocumentLoadBegins -= OnDocumentLoadBegins;
            viewModel.DocumentLoadBegins += OnDocumentLoadBegins;

            // Every handler added here is removed in Shutdown, so each Initialize must be matched
            // by a Shutdown before the next Initialize, as Reset does.
            GlobalControlEvents.SelectionBeginsToChange += OnSelectionBeginsToChange;
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted += OnBrowseForArgStarted;
            GlobalControlEvents.ActiveSheetRtlChanged += GlobalControlEvents_ActiveSheetRtlChanged;
            GlobalControlEvents.DocumentLoaded += GlobalControlEvents_DocumentLoaded;
            GlobalControlEvents.CloseFunctions += GlobalControlEvents_CloseFunctions;
            GlobalControlEvents.FinishedCellEditing += OnFinishedCellEditing;

            view.InitializeExcelView(viewModel.excelLibInterface);

            MSConnect.Instance.ApplicationMode.PropertyChanged += ApplicationModePropertyChanged;
            // Sets the mode now, since the PropertyChanged handler only fires on later changes.
            ExcelLib.SetMode(MSConnect.Instance.ApplicationMode.IsPremium);
        }

        public void Shutdown()
        {
            GlobalControlEvents.SelectionBeginsToChange -= OnSelectionBeginsToChange;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted -= OnBrowseForArgStarted;
            GlobalControlEvents.ActiveSheetRtlChanged -= GlobalControlEvents_ActiveSheetRtlChanged;
            GlobalControlEvents.DocumentLoaded -= GlobalControlEvents_DocumentLoaded;
            GlobalControlEvents.CloseFunctions -= GlobalControlEvents_CloseFunctions;
            GlobalControlEvents.FinishedCellEditing -= OnFinishedCellEditing;

            // The view and view model are shut down only when a library interface exists.
            if (viewModel.excelLibInterface != null)
            {
                view.Shutdown(viewModel.excelLibInterface);
                viewModel.Shutdown();
            }

            SideBarsService.DoCloseSideBar("FormatChartSideBar");
            SideBarsService.DoCloseSideBar("FormatShapeSideBar");
            SideBarsService.DoCloseSideBar("FormatShapeSideBar");
            SideBarsService.DoCloseSideBar("LiveLogSideBar");
            SideBarsService.DoCloseSideBar("DevFileStatsSideBar");
            SideBarsService.DoCloseSideBar("FormulaDeps");
            SideBarsService.DoCloseSideBar("PivotTableSidebarControl");
            SideBarsService.DoCloseSideBar("UndoSidebarControl");
            SideBarsService.DoCloseSideBar("FuncErrSideBar");
        }

        /// <summary>
        /// Order matters: handlers and side bars are released, the workbook is closed without
        /// saving options, and only then are the view model and the subscriptions set up afresh.
        /// </summary>
        public void Reset()
        {
            Shutdown();
            ExcelLib.Close(false, null);
            viewModel.Initialize();
            Initialize();
        }
        #endregion //Methods
        /// <summary>
        /// Each new document load starts from a fully reset control.
        /// </summary>
        void OnDocumentLoadBegins(object sender, EventArgs args)
        {
            Reset();
        }
        #region Command Handlers

        /// <summary>
        /// After the formula bar edit is cancelled, keyboard focus goes back to the grid.
        /// </summary>
        private void CancelTextChanges_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FormulaBoxViewModel.CancelEditing();
            view.TakeInputFocus();
        }

        private void OnFinishedCellEditing(object sender, BooleanEventArgs args)
        {
            view.TakeInputFocus();
        }

        private void CancelTextChanges_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ApplyTextChanges_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FormulaBoxViewModel.ApplyEditing();
            view.TakeInputFocus();
        }

        private void ApplyTextChanges_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void MoveActiveCell_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be a boxed SelectionMoveDirection; any other value makes
            // the cast throw.
            SelectionMoveDirection direction = (SelectionMoveDirection)e.Parameter;
            this.view.MoveActiveCell(direction);
        }

        private void MoveActiveCell_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #region FormatCellsDialog command handling

        private void FormatCellsDialog_Executed(object sender,
            ExecutedRoutedEventArgs e)
        {
            FormatCellsDialog dlg = null;

            int helpId = 0;
            // A numeric parameter selects the help id, for example "5" gives FormatCellsDialog(5);
            // a null or non-numeric parameter uses the default constructor.
            if (e.Parameter != null && int.TryParse(e.Parameter.ToString(), out helpId))
            {
                dlg = new FormatCellsDialog(helpId);
            }
            else
            {
                dlg = new FormatCellsDialog();
            }

            DialogService.ShowDialog(dlg, sender);
        }

        private void FormatCellsDialog_CanExecute(object sender,
            CanExecuteRoutedEventArgs e)
        {
            // Marking the event handled stops the query from routing further once this control has
            // decided.
            e.CanExecute = this.CommonCanExectute() && ExcelLib.CanApplyCellFormat();
            e.Handled = true;
        }

        #endregion // FormatCellsDialog command handling    

        #endregion //Command Handlers
        #region Event Handlers

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender != this) ExcelViewControl.Focus();
        }

        /// <summary>
        /// If focus lands on the control itself and not inside it, keyboard focus is pushed down to
        /// the grid.
        /// </summary>
        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!IsKeyboardFocusWithin) Keyboard.Focus(ExcelViewControl);
        }

        private void GlobalControlEvents_ActiveSheetRtlChanged(object sender, EventArgs e)
        {
            // Mouse capture is released before switching to right-to-left layout.
            if (ExcelLib.IsActiveSheetRtl)
            {
                Mouse.Capture(null);
                FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                FlowDirection = ExcelLib.IsActiveSheetRtl ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
            }
        }

        private void GlobalControlEvents_DocumentLoaded(object sender, EventArgs e)
        {
            FlowDirection = ExcelLib.IsActiveSheetRtl ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
            // Focus is deferred to ApplicationIdle so it runs after the dispatcher's pending
            // higher-priority work for the newly loaded document.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
            {
                ExcelViewControl.Focus();
            }));
        }

        private void GlobalControlEvents_CloseFunctions(object sender, EventArgs e)
        {
            // Any exception from closing the popups is discarded, so the event handler never
            // throws.
            try
            {
                FormulaBarSection.CloseAllPopups();
            }
            catch
            {
            }
        }

        /// <summary>
        /// FB30742 Ctrl+Y is used as alternative if RepeatLast is not possible.
        /// That requires handling the Ctrl+Y preview command.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+Y does not match; when
            // RepeatRedo cannot run, the key is left unhandled and keeps routing.
            if (e.Key == Key.Y &&
                e.KeyboardDevice.Modifiers == ModifierKeys.Control &&
                ExcelCommands.RepeatRedo.CanExecute(null, null))
            {
                ExcelCommands.RepeatRedo.Execute(null, null);
                e.Handled = true;
            }
        }

        public void OnMouseHWheel(MouseWheelEventArgs e)
        {
            if (view?.IsMouseOver == true)
            {
                // The step is whole notches plus one in the scroll direction: a Delta of 120 gives
                // 1 + 1 = 2, -240 gives -2 - 1 = -3, and 60 gives 0 + 1 = 1, so small deltas still
                // move.
                view.ChangeHorizontalOffset(e.Delta / 120 + Math.Sign(e.Delta));
            }
        }

        public void SetupCommandBindings(CommandBindingCollection cb)
        {
            // Only the first call binds anything; later calls are ignored even if they pass a
            // different collection.
            if (_commandsDispatcher == null)
            {
                _commandsDispatcher = new Spreadsheet.CommandsDispatcher();
                _commandsDispatcher.Control = this;
                _commandsDispatcher.View = this.view;
                _commandsDispatcher.SetupCommandBindings(cb);
            }
        }

        #endregion //Event Handlers
    }

    /// <summary>
    /// Every member except the constructor and SetBaseView reads from the view, so SetBaseView must
    /// be called first.
    /// </summary>
    public class ExcelSelection
    {
        internal void SetBaseView(BaseView tv)
        {
            view = tv;
        }
        BaseView view;

        public ExcelSelection()
        {
            view = null;
        }
        public System.Windows.Rect Rect
        {
            get
            {
                // Takes the first bounding box, so an empty selection list makes the indexer
                // throw.
                return view.SelectionBoundingBoxes[0];
            }
        }
        public List<System.Windows.Rect> Rects
        {
            get
            {
                return view.SelectionBoundingBoxes;
            }
        }
        public string Address
        {
            get
            {
                // A fresh TableSelection is filled by the view and turned into the address text
                // through its ToString.
                TableSelection s = new TableSelection();
                view.getSelection(ref s);
                return s.ToString();
            }
        }
    }
}
