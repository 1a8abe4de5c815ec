/*
 * Acts as the WPF view model for an open spreadsheet document: it exposes sheet state from the
 * static ExcelLib facade as bindable properties and supplies the Can/Do handlers for ribbon and
 * menu commands. Initialize subscribes to many GlobalControlEvents and the application-mode event,
 * and Shutdown removes the same handlers, so the two must stay paired. Library callbacks come back
 * through the AsyncTaskCallback and ProgressBar interfaces, which update IsInLongOperation,
 * OperationProgress and StatusText, mostly by queuing work on the UI dispatcher. Most command
 * gates combine CommonCanExecute, which blocks while browsing for arguments, during a long
 * operation or while the formula box is being edited, with a matching ExcelLib check. Document
 * load and external-file events add banderols for formula errors and external links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DocumentLibrary;
using ExcelLibInterop;
using Microsoft.Win32;
using MSAppNS;
using MSAppNS.AppMode;
using MSAppNS.FileDialogs;
using MSAppNS.LockedFeatures;
using MSAppNS.MSConnect;
using MSAppNS.Utils;
using OfficeSuite;
using OfficeSuite.Localization;
using OnlineImageSearch;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.LibAsyncs;
using Spreadsheet.Services;
using Spreadsheet.Settings;
using Spreadsheet.ViewModels.Chart;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.ViewModels.SideBars;

namespace Spreadsheet.ViewModels
{
    public class DocumentViewModel : IBaseViewModel, INotifyPropertyChanged, AsyncTaskCallback, ProgressBar
    {
        /// <summary>
        /// Fill option currently chosen through the testFill* radio properties; IsFillType compares
        /// against it and SetFillType replaces it.
        /// </summary>
        FillOptions _test_fill_opt;
        /// <summary>
        /// Source of DefinedNamesView. BuildNamesCollection replaces it with a new instance built
        /// from the active sheet's names, so bindings must be refreshed through the
        /// DefinedNamesView notification.
        /// </summary>
        DefinedNamesWithCategoryViewModel defNamesAsView = new DefinedNamesWithCategoryViewModel();
        bool _showUpdateExternalLinksWarning = true;
        public DocumentViewModel()
        {
        }
        private bool inBrowseForArgs = false;
        private string statusText;
        private double operationProgress = 0.0;
        private double operationMaxProgress = 0.0;
        private bool isInLongOperation = false;
        /// <summary>
        /// Set by DoCancelOperation and returned negated from the callback and progress methods, so
        /// the running library task sees false once the user cancels; ProgressBar.End clears it for
        /// the next operation.
        /// </summary>
        private bool _is_canceled = false;
        private bool isCircleInvalidDataOn = false;
        /// <summary>
        /// Owning view model, set in Initialize and cleared in Shutdown; CommandIsCancelable treats
        /// a null parent as not cancelable.
        /// </summary>
        ExcelViewModel parent;
        private string operationDescription;
        /// <summary>
        /// Raw name records for the active sheet from the last BuildNamesCollection call.
        /// </summary>
        private List<NameData> internal_names;
        private ObservableCollection<string> names;
        /// <summary>
        /// Maps a name's range text, exactly as the library returned it and often with a leading
        /// '=', to the first name seen for that range; null until BuildNamesCollection first runs.
        /// </summary>
        private Dictionary<string, string> address_to_name_map;
        /// <summary>
        /// Page setup of the active sheet, reloaded by UpdateAllProperties; replaced by a default
        /// instance when the library returns null.
        /// </summary>
        private PageSetupUIOptions page_setup;
        /// <summary>
        /// Set from AppConfiguration.ShowTestButtons in Initialize; when false the clipboard-type
        /// test controls are hidden and setClipboardCopy does nothing.
        /// </summary>
        private bool showClipboardType;
        private System.Windows.FlowDirection flowDirection = System.Windows.FlowDirection.LeftToRight;
        /// <summary>
        /// Supported image MIME types, fetched from the library on the first online-picture command
        /// and reused by later ones.
        /// </summary>
        private string[] imgFormats;
        /// <summary>
        /// Backing flag for viewer-only mode; note that IsViewerModeDisabled returns its negation.
        /// </summary>
        bool isViewerModeOnly;
        private bool _isInFiniteProgress;
        private FunctionsViewModel _functionsViewModel = null;
        private bool _showUpdateExternalLinksBanderol;
        private OfficeSuite.Settings.IApplicationSettingsRepository _applicationSettingsRepository;
        private IDisposable applicationSettingsChangedSubscription;

        /// <summary>
        /// Null until UpdateAllProperties has run once; after that it is never null because a
        /// default PageSetupUIOptions is substituted.
        /// </summary>
        public PageSetupUIOptions ActivePageSetupOptions => this.page_setup;

        public SelectionViewModel Selection => ViewModelsFactory.SelectionViewModel;

        public CellStylesViewModel CellStyles => ViewModelsFactory.CellStylesViewModel;

        public SheetsViewModel SheetsViewModel => ViewModelsFactory.SheetsViewModel;

        public ChartTypesViewModel ChartTypesViewModel => ViewModelsFactory.ChartTypesViewModel;

        public ChartDataOptionsViewModel ChartDataOptionsViewModel => ViewModelsFactory.ChartDataOptionsViewModel;

        public SideBars.ChartFormatViewModel ChartFormatViewModel => ViewModelsFactory.ChartFormatViewModel;

        public UndoRedoViewModel UndoRedoViewModel => ViewModelsFactory.UndoRedoViewModel;

        public FormulaBoxViewModel FormulaBoxViewModel => ViewModelsFactory.FormulaBoxViewModel;

        public GraphicsViewModel GraphicsViewModel => ViewModelsFactory.GraphicsViewModel;

        public PageSetupPropertiesViewModel PageSetupPropertiesViewModel => ViewModelsFactory.PageSetupPropertiesViewModel;

        public FunctionsViewModel FunctionsViewModel
        {
            get
            {
                // Created on first access and kept for the lifetime of this view model, unlike the
                // other sub view models, which come from ViewModelsFactory on every read.
                return _functionsViewModel ?? (_functionsViewModel = new FunctionsViewModel());
            }
        }

        public ZoomViewModel ZoomViewModel => ViewModelsFactory.ZoomViewModel;

        public int LastLibError { get; private set; } = 0;

        /// <summary>
        /// Rechecked by bindings only when CanInsertChart is notified, which the formula-box,
        /// cell-editing, selection and async-end handlers below do explicitly.
        /// </summary>
        public bool CanInsertChart =>
            !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited &&
            CommonCanExecute() &&
            ExcelLib.CanInsertChart();

        public int TabRatio
        {
            get
            {
                return ExcelLib.TabRatio;
            }
            set
            {
                // Compares against the library's current value, so assigning the ratio that is
                // already in effect neither writes nor notifies.
                if (TabRatio != value)
                {
                    ExcelLib.TabRatio = value;
                    OnPropertyChanged("TabRatio");
                }
            }
        }

        public ObservableCollection<string> DefinedNames
        {
            get { return names; }
        }

        public ListCollectionView DefinedNamesView
        {
            get { return defNamesAsView.View; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void WillCloseDocument()
        {
            GlobalControlEvents.OnWindowIsClosing(this, EventArgs.Empty);
            // Stops the external-links watcher so no ExternalFilesChanged notifications arrive
            // while the window closes.
            _externalLinksWatcher.stopWatching();
        }

        public bool HasActiveSheetProtection { get { return ExcelLib.IsActiveSheetProtected(); } }

        public string StatusText
        {
            get
            {
                return statusText;
            }
            set
            {
                if (statusText != value)
                {
                    statusText = value;
                    OnPropertyChanged("StatusText");
                }
            }
        }

        public string OperationDescription
        {
            get
            {
                return operationDescription;
            }
            set
            {
                if (operationDescription != value)
                {
                    operationDescription = value;
                    OnPropertyChanged("OperationDescription");
                }
            }
        }

        public bool CanInsertFunction { get { return ExcelLib.CanEditCell(); } }
        public bool IsEditingAllowed { get { return ExcelLib.CanEditCell(); } }

        public double OperationProgress
        {
            get
            {
                return operationProgress;
            }
            set
            {
                if (operationProgress != value)
                {
                    operationProgress = value;
                    // The notification is queued to the UI dispatcher at DataBind priority instead
                    // of raised on the calling thread, because ProgressBar.Progress and the
                    // progress event handlers set this value during library operations.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, (Action)(() => { OnPropertyChanged("OperationProgress"); }));
                }
            }
        }

        public bool IsCircleInvalidDataOn
        {
            get
            {
                return this.isCircleInvalidDataOn;
            }
            set
            {
                if (this.isCircleInvalidDataOn != value)
                {
                    this.isCircleInvalidDataOn = value;
                    OnPropertyChanged("IsCircleInvalidDataOn");
                }
            }
        }

        public bool IsInLongOperation
        {
            get
            {
                return isInLongOperation;
            }
            set
            {
                if (isInLongOperation != value)
                {
                    isInLongOperation = value;
                    // Several dependent properties read IsInLongOperation, so they are notified
                    // together; CanModifyDocument and CommandIsCancelable would otherwise keep
                    // stale values in bound controls.
                    OnPropertyChanged("IsInLongOperation");
                    OnPropertyChanged("CanModifyDocument");
                    OnPropertyChanged("CommandIsCancelable");
                    OnPropertyChanged("IsEditingAllowed");
                    if (!isInLongOperation)
                    {
                        // Only the transition to false raises the ended event; entering a long
                        // operation raises nothing global.
                        GlobalControlEvents.OnLongOperationEnded(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The setter ignores its value and only raises a notification so bindings reread
        /// ExcelLib.IsFrozen; the actual toggle happens in DoToggleFreeze. The next two properties
        /// follow the same pattern.
        /// </summary>
        public bool IsFrozen { get { return ExcelLib.IsFrozen; } set { OnPropertyChanged("IsFrozen"); } }

        public bool AreGridlinesVisible { get { return ExcelLib.AreGridlinesVisible; } set { OnPropertyChanged("AreGridlinesVisible"); } }

        public bool AreHeadingsVisible { get { return ExcelLib.AreHeadingsVisible; } set { OnPropertyChanged("AreHeadingsVisible"); } }

        private System.Windows.Size _lastHeadingSize;
        /// <summary>
        /// Write-only; notifies LeftConstraint only when the width changed and TopConstraint only
        /// when the height changed. For example, going from 40x20 to 50x20 raises just
        /// LeftConstraint.
        /// </summary>
        private System.Windows.Size LastHeadingSize
        {
            set
            {
                var widthChanged = value.Width != _lastHeadingSize.Width;
                var heightChanged = value.Height != _lastHeadingSize.Height;
                _lastHeadingSize = value;
                if (widthChanged)
                {
                    OnPropertyChanged("LeftConstraint");
                }
                if (heightChanged)
                {
                    OnPropertyChanged("TopConstraint");
                }
            }
        }

        public double TopConstraint
        {
            get
            {
                var h = (System.Windows.Size)ExcelLib.GetHeadingsSize();
                // Reading one constraint records the current heading size, which may raise a
                // change notification for the other constraint from inside this getter.
                LastHeadingSize = h;
                return h.Height;
            }
        }

        public double LeftConstraint
        {
            get
            {
                var h = (System.Windows.Size)ExcelLib.GetHeadingsSize();
                LastHeadingSize = h;
                return h.Width;
            }
        }

        private void OnTopLeftPositionChanged(object sender)
        {
            var h = (System.Windows.Size)ExcelLib.GetHeadingsSize();
            // Refreshes the stored heading size so that any change in width or height reaches the
            // constraint bindings.
            LastHeadingSize = h;
        }

        public System.Windows.FlowDirection FlowDirection
        {
            get
            {
                return flowDirection;
            }
            private set
            {
                flowDirection = value;
                OnPropertyChanged("FlowDirection");
            }
        }

        public bool IsActiveSheetRTL
        {
            get
            {
                return ExcelLib.IsActiveSheetRtl;
            }
        }

        public bool CanModifyDocument
        {
            get
            {
                // Viewer-only mode is included here but not in CommonCanExecute, so commands gated
                // only by CommonCanExecute stay enabled in viewer mode.
                return !IsInLongOperation && !isViewerModeOnly && !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited;
            }
        }

        public bool IsViewerModeDisabled
        {
            get { return !isViewerModeOnly; }
            // The assigned value is stored directly in isViewerModeOnly, so callers pass true to
            // enter viewer mode and the getter then returns false. The library, both properties
            // and the sheet and modified listeners are updated only when the stored flag actually
            // changes.
            private set
            {
                if (value != isViewerModeOnly)
                {
                    isViewerModeOnly = value;
                    ExcelLib.SetViewerModeOnly(isViewerModeOnly);
                    OnPropertyChanged("IsViewerModeDisabled");
                    OnPropertyChanged("CanModifyDocument");
                    GlobalControlEvents.OnActiveSheetChanged(this, EventArgs.Empty);
                    GlobalControlEvents.OnDocumentModified(this, new DocumentModifiedEventArgs());
                }
            }
        }

        public void AsyncOperationFinished()
        {
            IsInLongOperation = false;
        }
        public void Initialize(ExcelViewModel parent)
        {
            this.parent = parent;
            // Every subscription here has a matching removal in Shutdown; delegate removal matches
            // on target and method, so a newly constructed delegate removes the earlier one.
            GlobalControlEvents.TopLeftPositionChanged += new TopLeftPositionChangedHandler(OnTopLeftPositionChanged);
            GlobalControlEvents.ProgressShow += new ProgressShowEventHandler(OnProgressShow);
            GlobalControlEvents.ProgressHide += new ProgressHideEventHandler(OnProgressHide);
            GlobalControlEvents.ProgressIncrement += new ProgressIncrementEventHandler(OnProgressIncrement);
            GlobalControlEvents.ProgressFill += new ProgressFillEventHandler(OnProgressFill);
            GlobalControlEvents.DocumentLoaded += new DocumentLoadedEventHandler(OnDocumentLoaded);
            GlobalControlEvents.ActiveSheetChanged += new DocumentLoadedEventHandler(OnActiveSheetChanged);
            GlobalControlEvents.UpdateButtons += new UpdateButtonsEventHandler(OnUpdateButtons);
            GlobalControlEvents.ZoomChanged += new ZoomChangedEventHandler(OnZoomChanged);
            GlobalControlEvents.BrowseForArgFinished += new BrowseForArgFinishedEventHandler(OnBrowseForArgFinished);
            GlobalControlEvents.BrowseForArgStarted += new BrowseForArgStartedEventHandler(OnBrowseForArgStarted);
            GlobalControlEvents.DefinedNamesChanged += new DefinedNamesChangedEventHandler(OnDefinedNamesChanged);
            GlobalControlEvents.SelectionDidChange += new SelectionChangedEventHandler(OnSelectionDidChange);
            GlobalControlEvents.OutlineGroupButtonPressed += new OutlineGroupButtonPressed(OnOutlineGroupButtonPressed);
            GlobalControlEvents.PivotExpandButtonPressed += new PivotExpandButtonPressed(OnPivotExpandButtonPressed);
            GlobalControlEvents.OutlineHeaderSelected += new OutlineHeaderSelected(OnOutlineHeaderSelected);
            GlobalControlEvents.ActiveSheetRtlChanged += GlobalControlEvents_ActiveSheetRtlChanged;
            GlobalControlEvents.StructuredTableChanged += GlobalControlEvents_StructuredTableChanged;
            GlobalControlEvents.ObjectSelected += GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.RequestCellEditing += GlobalControlEvents_RequestCellEditing;
            GlobalControlEvents.FormulaBoxEditingStarted += GlobalControlEvents_FormulaBoxEditingStarted;
            GlobalControlEvents.FinishedCellEditing += GlobalControlEvents_FinishedCellEditing;
            GlobalControlEvents.ExternalFilesChanged += OnExternalFilesChanged;
            MSAppNS.MSConnect.MSConnect.Instance.ApplicationMode.ModeChanged += new EventHandler<MSAppNS.AppMode.ApplicationModeChangedEventArgs>(ApplicationMode_ModeChanged);

            _applicationSettingsRepository = CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Settings.IApplicationSettingsRepository>();

            showClipboardType = AppConfiguration.ShowTestButtons;
            if (showClipboardType)
            {
                // Settings callbacks are posted to the synchronization context captured here, so
                // Initialize is expected to run on the UI thread.
                this.applicationSettingsChangedSubscription = _applicationSettingsRepository.SubscribeForNotifications<IApplicationSettings>(this.OnApplicationSettingsChanged, SynchronizationContext.Current);
                // A null list of changed properties makes OnApplicationSettingsChanged apply the
                // stored clipboard copy type right away.
                OnApplicationSettingsChanged(null);
            }

            // Raised once so bindings pick up SheetsViewModel after initialization.
            OnPropertyChanged("SheetsViewModel");
        }

        private void GlobalControlEvents_StructuredTableChanged(object sender, IntEventArgs args)
        {
            // Table changes can add or rename table names, so the defined-names collection is
            // rebuilt.
            BuildNamesCollection();
        }

        private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            OnPropertyChanged("IsEditingAllowed");
            OnPropertyChanged("CanInsertChart");
        }

        private void ApplicationMode_ModeChanged(object sender, EventArgs e)
        {
            // The mode event is handled synchronously on the UI dispatcher because it updates
            // bound properties and requeries commands.
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsViewerModeDisabled = MSConnect.Instance.ApplicationMode.IsViewMode;
                CommandManager.InvalidateRequerySuggested();
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void OnZoomChanged(object sender, EventArgs e)
        {
            // Zoom changes the on-screen size of the row and column headings, so both constraints
            // are re-read.
            OnPropertyChanged("TopConstraint");
            OnPropertyChanged("LeftConstraint");
        }

        public void Shutdown(ExcelViewModel parent)
        {
            // Clearing parent makes CommandIsCancelable return false from now on.
            this.parent = null;
            GlobalControlEvents.TopLeftPositionChanged -= new TopLeftPositionChangedHandler(OnTopLeftPositionChanged);
            GlobalControlEvents.ProgressShow -= new ProgressShowEventHandler(OnProgressShow);
            GlobalControlEvents.ProgressHide -= new ProgressHideEventHandler(OnProgressHide);
            GlobalControlEvents.ProgressIncrement -= new ProgressIncrementEventHandler(OnProgressIncrement);
            GlobalControlEvents.ProgressFill -= new ProgressFillEventHandler(OnProgressFill);
            GlobalControlEvents.ActiveSheetChanged -= new DocumentLoadedEventHandler(OnActiveSheetChanged);
            GlobalControlEvents.DocumentLoaded -= new DocumentLoadedEventHandler(OnDocumentLoaded);
            GlobalControlEvents.UpdateButtons -= new UpdateButtonsEventHandler(OnUpdateButtons);
            GlobalControlEvents.ZoomChanged -= new ZoomChangedEventHandler(OnZoomChanged);
            GlobalControlEvents.BrowseForArgFinished -= new BrowseForArgFinishedEventHandler(OnBrowseForArgFinished);
            GlobalControlEvents.BrowseForArgStarted -= new BrowseForArgStartedEventHandler(OnBrowseForArgStarted);
            GlobalControlEvents.SelectionDidChange -= new SelectionChangedEventHandler(OnSelectionDidChange);
            GlobalControlEvents.DefinedNamesChanged -= new DefinedNamesChangedEventHandler(OnDefinedNamesChanged);
            GlobalControlEvents.OutlineGroupButtonPressed -= new OutlineGroupButtonPressed(OnOutlineGroupButtonPressed);
            GlobalControlEvents.PivotExpandButtonPressed -= new PivotExpandButtonPressed(OnPivotExpandButtonPressed);
            GlobalControlEvents.OutlineHeaderSelected -= new OutlineHeaderSelected(OnOutlineHeaderSelected);
            GlobalControlEvents.ActiveSheetRtlChanged -= GlobalControlEvents_ActiveSheetRtlChanged;
            GlobalControlEvents.StructuredTableChanged -= GlobalControlEvents_StructuredTableChanged;
            GlobalControlEvents.ObjectSelected -= GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.ExternalFilesChanged -= OnExternalFilesChanged;
            GlobalControlEvents.RequestCellEditing -= GlobalControlEvents_RequestCellEditing;
            GlobalControlEvents.FormulaBoxEditingStarted -= GlobalControlEvents_FormulaBoxEditingStarted;
            GlobalControlEvents.FinishedCellEditing -= GlobalControlEvents_FinishedCellEditing;
            MSAppNS.MSConnect.MSConnect.Instance.ApplicationMode.ModeChanged -= new EventHandler<MSAppNS.AppMode.ApplicationModeChangedEventArgs>(ApplicationMode_ModeChanged);
            // Null when test buttons were off in Initialize, because no settings subscription was
            // made then.
            this.applicationSettingsChangedSubscription?.Dispose();
        }

        internal void EnterArrayFormula(object sender, ExecutedRoutedEventArgs e)
        {
            // Submits the formula text currently held by the library as an array formula.
            ExcelLib.EnterArrayFormula(ExcelLib.FormulaText);
        }
        internal void CanDeveloprRestore(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void DeveloperRestore(object sender, ExecutedRoutedEventArgs e)
        {
            var diag = new Microsoft.Win32.OpenFileDialog();
            if (diag.ShowDialog() == true)
            {
                // Only the folder of the chosen file is used; recovery is given an empty string as
                // its first argument together with that folder.
                string corruptedFilesFolder = Path.GetDirectoryName(diag.FileName);

                ViewModelsFactory.MainModel.Recover(string.Empty, corruptedFilesFolder);
            }
        }

        internal void CanImportTextData(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.CanImportText();
        }

        internal void DoImportTextData(object sender, ExecutedRoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog diag = new Microsoft.Win32.OpenFileDialog();
            if (diag.ShowDialog() == true)
            {
                // A null result means the library could not recognize the file, and nothing else
                // happens.
                TextImportOptions options = ExcelLib.RecognizeFile(diag.FileName);
                if (options != null)
                {
                    // The import defaults to the active cell of the current sheet rather than a
                    // new sheet.
                    options.TableLocation = new ExcelRange(ExcelLib.ActiveRange.ActiveCell).FullAddress;
                    options.TableAsNewSheet = false;
                    ImportTextDataViewModel viewModel = new ImportTextDataViewModel(diag.FileName, options);
                    ImportTextDataDialog importDlg = new ImportTextDataDialog();
                    importDlg.DataContext = viewModel;
                    if (importDlg.ShowDialog() == true)
                    {
                        // With ImportWithOptions a second dialog asks for the destination;
                        // otherwise the import runs right away with this object as the async
                        // callback, so progress and completion come back through the
                        // AsyncTaskCallback members.
                        if (importDlg.ImportWithOptions)
                        {
                            Spreadsheet.ViewModels.Dialogs.ImportTextDataDestinationDialogViewMode model = new ViewModels.Dialogs.ImportTextDataDestinationDialogViewMode(diag.FileName, viewModel.Result);
                            ImportTextDataDestinationDialog destinationDlg = new ImportTextDataDestinationDialog();
                            destinationDlg.DataContext = model;

                            var result = DialogService.ShowDialog(destinationDlg, sender);
                        }
                        else
                        {
                            ExcelLib.DoImport(diag.FileName, viewModel.Result, this);
                        }
                    }
                }
            }
        }

        internal void InsertPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            // The library may widen the selection to a surrounding data region; the proposed
            // source range is filled in only when that succeeded and the range is not an entire
            // table.
            bool expanded = ExcelLib.ExpandSelectionForInsertPivotTable();
            InsertPivotTableDialogViewModel model = new InsertPivotTableDialogViewModel();
            var activeRange = ExcelLib.ActiveRange;
            if (expanded && !activeRange.IsEntireTable)
            {
                model.TableRange = activeRange.AbsoluteFullAddress;

                string name = GetNameForAddress(model.TableRange);
                name = GetNameForAddress(activeRange.AbsoluteFullAddress);
                // A table name mapped to the absolute full address is preferred; otherwise a table
                // name mapped to the sheet-less absolute address is tried; if neither exists the
                // plain address stays in the dialog.
                if (name != null && ExcelLib.IsTableName(name))
                {
                    model.TableRange = name;
                }
                else
                {
                    name = GetNameForAddress(activeRange.AbsoluteAddress);
                    if (name != null && ExcelLib.IsTableName(name))
                    {
                        model.TableRange = name;
                    }
                }
            }

            InsertPivotTableDialog dlg = new InsertPivotTableDialog();
            dlg.DataContext = model;
            var result = DialogService.ShowDialog(dlg, sender);
        }

        internal void CanInsertPivotTable(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanInsertPivotTable();
            }
        }

        public bool CommandIsCancelable
        {
            get
            {
                // Delegates to the parent; false before Initialize and after Shutdown.
                return parent?.CanCancelOperation ?? false;
            }
        }

        internal void CanUngroup(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanOutlineUngroup();
        }

        internal void CanGroup(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanOutlineGroup();
        }
        internal void CanUngroupClearOutlines(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanClearOutlines();
        }
        internal void CanOutlineHideDetails(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanOutlineHideDetails();
        }
        internal void CanOutlineShowDetails(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanOutlineShowDetails();
        }

        private void GlobalControlEvents_ActiveSheetRtlChanged(object sender, EventArgs e)
        {
            // Keeps FlowDirection in step with the active sheet, then notifies IsActiveSheetRTL so
            // bound controls reread it.
            if (ExcelLib.IsActiveSheetRtl)
                FlowDirection = System.Windows.FlowDirection.RightToLeft;
            else
                FlowDirection = System.Windows.FlowDirection.LeftToRight;
            OnPropertyChanged("IsActiveSheetRTL");
        }

        #region Search&Replace
        internal void CanReplace(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanReplace();
        }
        internal void CanFind(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanFind();
        }
        internal void CanUnProtectSheet(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanUnProtectSheet();
        }
        #endregion

        #region Protect Sheet
        internal void DoUnProtectSheet(object sender, ExecutedRoutedEventArgs e)
        {
            // Sheets without a password are unprotected directly with an empty string and no
            // prompt.
            if (ExcelLib.SheetProtectionOptions().HasPassword)
            {
                bool done = false;
                // The prompt repeats after each wrong password and ends only when unprotection
                // succeeds or the dialog is cancelled.
                while (!done)
                {
                    PasswordDialog diag = new PasswordDialog(string.Empty);
                    diag.PasswordLabel = LocalizersRegistry.Localize("EnterPasswordToUnprotectSheet");
                    if (diag.ShowDialog() == true)
                    {
                        done = ExcelLib.UnProtectSheet(diag.UserPassword);
                        if (!done)
                        {
                            MSMessageBox.Show(LocalizersRegistry.Localize("RemoveProtectionDialog_WrongPassword"), LocalizersRegistry.Localize("RemoveProtectionDialog_WrongPasswordTitle"),
                                MSMessageBoxButton.OK, MSMessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        done = true;
                    }
                }

                // Focus goes back to the grid and protection state is re-notified whether or not
                // the sheet was actually unprotected.
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
                OnPropertyChanged("HasActiveSheetProtection");
            }
            else
            {
                ExcelLib.UnProtectSheet(string.Empty);
                OnPropertyChanged("HasActiveSheetProtection");
            }
        }

        internal void CanProtectSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanProtectSheet();
        }

        internal void DoProtectSheet(object sender, ExecutedRoutedEventArgs e)
        {
            SheetProtectionDialog diag = new SheetProtectionDialog();
            SheetProtectionDialogViewModel viewModel = new SheetProtectionDialogViewModel(ExcelLib.SheetProtectionOptions());
            diag.DataContext = viewModel;
            bool? result = DialogService.ShowDialog(diag);
            if (result == true)
            {
                // The password is read from the dialog itself, not the view model, and copied into
                // the options before protecting.
                viewModel.Options.Password = diag.UserPassword;
                ExcelLib.ProtectSheet(viewModel.Options);
                OnPropertyChanged("HasActiveSheetProtection");
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
            }
        }

        #endregion

        internal void CanDoDVCircles(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanSetCircleInvalidData();
            }
        }

        internal void DoDVCircles(object sender, ExecutedRoutedEventArgs e)
        {
            LockedFeatureDialogResult result = MSApplication.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(
                "Validate Circle Data", null,
                MSAppNS.Utils.Analytics.TriggeredBySource.Ribbon);

            // When the locked-feature dialog was shown and the user chose not to continue, the
            // toggle is turned back off and the library is not called; otherwise the library gets
            // the current flag value.
            if (result.IsDisplayed && result.Continue == false)
            {
                this.IsCircleInvalidDataOn = false;
            }
            else
            {
                ExcelLib.SetCircleInvalidDataOn(this.isCircleInvalidDataOn);
            }
        }

        #region IBaseViewModel Members

        public bool CanClose()
        {
            // Closing is refused while browsing for formula arguments or during a long operation;
            // otherwise listeners of CanCloseApplication may veto by setting the shared args to
            // false.
            if (!inBrowseForArgs && !IsInLongOperation)
            {
                BooleanEventArgs args = new BooleanEventArgs(true);
                GlobalControlEvents.OnCanCloseApplication(this, args);
                return args.Value;
            }
            return false;
        }
        #endregion

        #region FreezePane
        internal void CanToggleFreeze(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanToggleFreeze();
        }
        internal void CanToggleHeadingsVisibility(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanToggleHeadingsVisiblity();
        }
        internal void CanToggleGridlinesVisibility(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanToggleGridlinesVisiblity();
        }
        #endregion

        internal void DoRecalculate(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.Recalculate(this);
        }
        internal void CanRecalculate(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanRecalculate();
        }

        internal void DoFind(object sender, ExecutedRoutedEventArgs e)
        {
            uint searchIndex = 0;
            // The parameter is parsed as an unsigned search index; a missing, empty or unparsable
            // parameter leaves it at 0. For example "3" calls FindAndSelect(3), while "" or "abc"
            // opens the dialog.
            if (!string.IsNullOrEmpty(e.Parameter as string))
            {
                uint.TryParse(e.Parameter as string, out searchIndex);
            }

            if (searchIndex == 0)
            {
                // Only one Find and Replace dialog is shown at a time; both Find and Replace reuse
                // the shared factory view model and only change the selected tab.
                if (!FindAndReplaceDialog.IsOpen)
                {
                    FindAndReplaceDialogViewModel viewModel = ViewModelsFactory.FindAndReplaceViewModel;
                    viewModel.SelectTabIndex = 0;
                    FindAndReplaceDialog dialog = new FindAndReplaceDialog();
                    dialog.DataContext = viewModel;
                    dialog.IsReplace = false;
                    dialog.Show();
                }
            }
            else
            {
                if (!ExcelLib.FindAndSelect(searchIndex))
                {
                    MSMessageBox.Show(LocalizersRegistry.Localize("infNoCellsFound"), LocalizersRegistry.Localize("SheetsApplicationName"),
                        MSMessageBoxButton.OK, MSMessageBoxImage.Warning, null);
                }
            }
        }

        internal void DoReplace(object sender, ExecutedRoutedEventArgs e)
        {
            if (!FindAndReplaceDialog.IsOpen)
            {
                FindAndReplaceDialogViewModel viewModel = ViewModelsFactory.FindAndReplaceViewModel;
                viewModel.SelectTabIndex = 1;
                FindAndReplaceDialog dialog = new FindAndReplaceDialog();
                dialog.DataContext = viewModel;
                dialog.IsReplace = true;
                dialog.Show();
            }
        }
        #region Insert Object
        internal void CanInsertPicture(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanInsertImage();
        }

        internal void CanInsertShape(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanInsertShape();
        }

        internal void IsInsertChartEnabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanInsertChart();
        }

        internal void CanSaveSelectedImage(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanSaveSelectedImage();
        }

        internal void CanSaveSelectedAsImage(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanSaveSelectedAsImage();
        }

        internal void CanChangePicture(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanReplaceSelectedImage();
        }

        internal void SaveAsPicture(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SaveFileDialog diag = new SaveFileDialog();
            diag.Title = LocalizersRegistry.Localize("SaveAsPicture");
            diag.Filter = LocalizersRegistry.Localize("PNGFilter") + "|" +
                LocalizersRegistry.Localize("BMPFilter") + "|" +
                LocalizersRegistry.Localize("JPEGFilter");
            // The dialog is parented to the window that holds the command source; this needs the
            // sender to be a FrameworkElement.
            var window = (sender as FrameworkElement).FindParent<Window>();
            if (diag.ShowDialog(window) == true)
            {
                // Rendered at the current screen DPI on both axes; a null image reports a failure
                // and skips saving.
                BitmapSource image = ExcelLib.SelectedDrawingImage(UIHelper.GetCurrentDPI(), UIHelper.GetCurrentDPI(), true);
                if (image == null)
                {
                    MSMessageBox.Show(LocalizersRegistry.Localize("FailedToGenerateImage"), LocalizersRegistry.Localize("Sheets"));
                    return;
                }
                image.SaveAsPicture(diag.FileName);
            }
        }

        internal void SaveOriginalPicture(object sender, ExecutedRoutedEventArgs e)
        {
            OriginalImageInfo origImageInfo = new OriginalImageInfo();
            if (ExcelLib.GetSelectedImageInfo(origImageInfo))
            {
                SaveFileDialog diag = new SaveFileDialog();
                diag.Title = LocalizersRegistry.Localize("SaveAsPicture");
                diag.Filter = null;
                // Maps the original extension, case-insensitively, to a localized filter; several
                // JPEG and bitmap spellings share one filter.
                switch (origImageInfo.FileExt.ToLower())
                {
                    case "jpeg":
                    case "jfif":
                    case "jpg":
                    case "jpe":
                        diag.Filter = LocalizersRegistry.Localize("JPEGFilter");
                        break;
                    case "emf":
                        diag.Filter = LocalizersRegistry.Localize("EMFFilter");
                        break;
                    case "wmf":
                        diag.Filter = LocalizersRegistry.Localize("WMFFilter");
                        break;
                    case "png":
                        diag.Filter = LocalizersRegistry.Localize("PNGFilter");
                        break;
                    case "rle":
                    case "bmp":
                    case "dib":
                        diag.Filter = LocalizersRegistry.Localize("BMPFilter");
                        break;
                    case "gif":
                        diag.Filter = LocalizersRegistry.Localize("GIFFilter");
                        break;
                }

                if (string.IsNullOrWhiteSpace(diag.Filter))
                {
                    // Extensions without a known filter get a generic one; for example "tiff"
                    // yields "Picture|*.tiff".
                    diag.Filter = "Picture|*." + origImageInfo.FileExt.ToLower();
                }

                var window = (sender as FrameworkElement).FindParent<Window>();
                if (diag.ShowDialog(window) == true)
                {
                    ExcelLib.SaveSelectedImage(diag.FileName);
                }
            }
        }

        internal void ChangePictureFile(object sender, ExecutedRoutedEventArgs e)
        {
            // The selector is built on the application's last-opened-picture store, which is
            // shared with DoInsertPicture.
            OpenFileSelector fileSelector =
                new OpenFileSelector(MSApplication.Current.LastOpenedPictureStore);
            string title = LocalizersRegistry.Localize("dtInsertPicture");
            string filter = LocalizersRegistry.Localize("AllPicturesFilterExcel") + "|" +
                LocalizersRegistry.Localize("JPEGFilter") + "|" +
                LocalizersRegistry.Localize("EMFFilter") + "|" +
                LocalizersRegistry.Localize("WMFFilter") + "|" +
                LocalizersRegistry.Localize("PNGFilter") + "|" +
                LocalizersRegistry.Localize("BMPFilter");

            string fileName;
            if (fileSelector.TryGetFileName(filter, title, out fileName))
            {
                // The null second argument means no MIME type is given for a local file, unlike
                // the online replacement, which passes one.
                ExcelLib.ReplaceSelectedImage(fileName, null);
            }
        }

        internal void ChangePictureOnline(object sender, ExecutedRoutedEventArgs e)
        {
            // --- open up online image search ---
            if (imgFormats == null)
            {
                imgFormats = ExcelLib.GetSupportedImageMimeTypes().ToArray();
            }

            DisposableList<ImageResult> res = OnlineGallery.ShowGallery(imgFormats, true);

            List<ImageInfo> info = new List<ImageInfo>();
            if (res != null)
            {
                // Only the first returned image replaces the selected picture; the loop breaks
                // after one pass.
                foreach (ImageResult r in res)
                {
                    ExcelLib.ReplaceSelectedImage(r.Path, r.MIME);
                    break;
                }
            }
        }

        internal void DoInsertPicture(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            OpenFileSelector fileSelector = new OpenFileSelector(MSApplication.Current.LastOpenedPictureStore);
            string title = LocalizersRegistry.Localize("dtInsertPicture");
            string filter = LocalizersRegistry.Localize("AllPicturesFilterExcel") + "|" +
                LocalizersRegistry.Localize("JPEGFilter") + "|" +
                LocalizersRegistry.Localize("EMFFilter") + "|" +
                LocalizersRegistry.Localize("WMFFilter") + "|" +
                LocalizersRegistry.Localize("PNGFilter") + "|" +
                LocalizersRegistry.Localize("BMPFilter");

            var window = (sender as FrameworkElement).FindParent<Window>();
            if (fileSelector.TryGetFileName(filter, title, out var fileName))
            {
                if (ExcelLib.InsertImage(fileName))
                {
                    // After a successful insert, object-selection listeners are notified so
                    // object-dependent state updates.
                    GlobalControlEvents.OnObjectSelected(sender, int.MaxValue);
                }
            }
        }

        internal void InsertShapeSelected(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is DocumentLibrary.ShapeType shapeType)
            {
                // Converts the UI shape type into the library shape type plus start and end
                // line-end types.
                var (type, endB, endE) = shapeType.ToLibraryShapeType();
                ViewModelsFactory.SelectionViewModel.InsertShapeSelected(type, endB, endE);
            }
        }

        internal void InsertTextBoxSelected(object sender, ExecutedRoutedEventArgs e)
        {
            // A text box is inserted as a shape with no line ends.
            ViewModelsFactory.SelectionViewModel.InsertShapeSelected(DocumentLibrary.ShapeType.TextBox, DocumentLibrary.LineEndType.None, DocumentLibrary.LineEndType.None);
        }

        internal void DoInsertDefaultChart(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.InsertChart(ExcelLibInterop.ChartType.ExDefaultChart, false, true);
        }
        #endregion
        #region Format Chart SideBar

        internal void ShowFormatChartSideBar()
        {
            SideBarsService.ShowSideBar("FormatChartSideBar", SideBarPosition.Right, this);
        }

        internal void DoShowFormatChartSideBar(object sender, ExecutedRoutedEventArgs e)
        {
            ShowFormatChartSideBar();
        }

        /// <summary>
        /// The chart sidebar requires the common gate, an activatable chart-data view model and no
        /// invalid chart selection; EditObject uses the same check.
        /// </summary>
        private bool canShowFormatChartSideBar()
        {
            return CommonCanExecute() &&
                ViewModelsFactory.ChartDataOptionsViewModel.CanActivate &&
                !ViewModelsFactory.GraphicsViewModel.IsInvalidChartSelected;
        }

        internal void CanShowFormatChartSideBar(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = canShowFormatChartSideBar();
        }


        #endregion
        #region Format Shape SideBar

        internal void DoShowFormatShapeSideBar(object sender, ExecutedRoutedEventArgs e)
        {
            SideBarsService.ShowSideBar("FormatShapeSideBar", SideBarPosition.Right, null);
        }

        internal bool CanShowFormatShapeSideBar()
        {
            return
                CommonCanExecute() &&
                ViewModelsFactory.SelectionViewModel.CanFormatShape();
        }

        internal void CanShowFormatShapeSideBar(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanShowFormatShapeSideBar();
        }
        #endregion

        #region Pivot Table SideBar
        bool trackEditPivotTableReprted;
        /// <summary>
        /// Show the PivotTable sidebar to edit the current PivotTable
        /// </summary>
        private void ShowPivotTableSideBar()
        {
            if (!this.trackEditPivotTableReprted)
            {
                this.trackEditPivotTableReprted = true;
            }
            SideBarsService.ShowSideBar("PivotTableSidebarControl", SideBarPosition.Right, null);
        }

        internal void DoShowPivotTableSidebar(object sender, ExecutedRoutedEventArgs e)
        {
            this.ShowPivotTableSideBar();
        }

        internal void CanShowPivotTableSidebar(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike most gates this also requires CanModifyDocument, so the sidebar is
            // unavailable in viewer-only mode.
            e.CanExecute = this.CommonCanExecute() && this.CanModifyDocument;
        }
        #endregion


        private void InsertChartInternal(ChartTypeDescription item, bool inNewSheet)
        {
            if (item != null)
            {
                // The chart recorder, if one is active, logs the insertion with the current range
                // before the multiple-selection check, so the log also receives rejected attempts.
                ChartFormatViewModel.Recorder?.InsertChart(item.ChartType, ExcelLib.ActiveRange.AbsoluteFullAddress);
                if (ViewModelsFactory.SelectionViewModel.HasMultipleSelection)
                {
                    MSMessageBox.Show(LocalizersRegistry.Localize("OperationNotPermittedOnMultipleSelection"), MSAppNS.MSApplication.ApplicationName);
                    return;
                }
                if (ExcelLib.InsertChart(item.ChartType, inNewSheet))
                {
                    // On success the format sidebar opens on its data tab; the opening is queued
                    // at SystemIdle so it runs after pending UI work for the new chart.
                    ViewModelsFactory.ChartDataOptionsViewModel.FormatPageIndex = 1; // Data tab
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                        (Action)(() => { ShowFormatChartSideBar(); }));
                }
                else
                {
                    // When insertion fails, listeners are told the selected chart type changed so
                    // they can reset their state.
                    GlobalControlEvents.OnSelectedChartTypeChanged(this, EventArgs.Empty);
                }
            }
        }

        internal void DoInsertChartInNewSheet(object sender, ExecutedRoutedEventArgs e)
        {
            InsertChartInternal(e.Parameter as ChartTypeDescription, true);
            e.Handled = true;
        }
        internal void DoInsertChart(object sender, ExecutedRoutedEventArgs e)
        {
            InsertChartInternal(e.Parameter as ChartTypeDescription, false);
            e.Handled = true;
        }

        internal string GetNameForAddress(string fullAddress)
        {
            if (address_to_name_map != null)
            {
                // Map keys keep the library's range text, which may start with '=', so the
                // prefixed form is tried first. For "Sheet1!$A$1" the lookup tries "=Sheet1!$A$1"
                // and then "Sheet1!$A$1"; null means no name or no map yet.
                if (address_to_name_map.ContainsKey("=" + fullAddress))
                {
                    return address_to_name_map["=" + fullAddress];
                }
                else if (address_to_name_map.ContainsKey(fullAddress))
                {
                    return address_to_name_map[fullAddress];
                }
            }
            return null;
        }

        internal void CanCancelOperation(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommandIsCancelable;
        }

        internal void DoCancelOperation(object sender, ExecutedRoutedEventArgs e)
        {
            // Marks the operation cancelled both locally, for the callback return values, and in
            // the library.
            _is_canceled = true;
            ExcelLib.SetOperationCancelled();
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute();
        }

        private bool CommonCanExecute()
        {
            // Shared gate for most commands in this view model; viewer-only mode is not part of
            // it.
            return !inBrowseForArgs && !IsInLongOperation && !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited;
        }

        internal void DoToggleHeadingsVisibility(object sender, ExecutedRoutedEventArgs e)
        {
            // Heading visibility changes the heading size, so both layout constraints are notified
            // along with the flag.
            ExcelLib.ToggleHeadingsVisiblity();
            OnPropertyChanged("AreHeadingsVisible");
            OnPropertyChanged("TopConstraint");
            OnPropertyChanged("LeftConstraint");
        }

        internal void DoToggleGridlinesVisibility(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ToggleGridlinesVisiblity();
            OnPropertyChanged("AreGridlinesVisible");
        }

        internal void DoToggleFreeze(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ToggleFreeze();
            OnPropertyChanged("IsFrozen");
        }

        private void OnActiveSheetChanged(object sender, EventArgs e)
        {
            // A sheet switch changes nearly every sheet-bound value, so all properties are
            // refreshed.
            UpdateAllProperties();
        }

        private void OnDocumentLoaded(object sender, EventArgs e)
        {
            // The library call is repeated after the setter because the setter calls
            // SetViewerModeOnly only when the flag changes, and a newly loaded document needs it
            // set either way.
            IsViewerModeDisabled = MSAppNS.MSConnect.MSConnect.Instance.ApplicationMode.IsViewMode;
            ExcelLib.SetViewerModeOnly(MSAppNS.MSConnect.MSConnect.Instance.ApplicationMode.IsViewMode);

            UpdateAllProperties();
            // Documents with formula errors switch the library into formula-fix mode and, when the
            // main window offers a banderols view model, show a banderol with replace and review
            // actions.
            if (ExcelLib.FormulaErrorsCount(-1) > 0)
            {
                ExcelLib.InFormulaFixMode(true);

                var banderolVM = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
                if (banderolVM is not null)
                {
                    var banderolFormulaErrors = new MSAppNS.Banderols.UI.FormulaErrorsBanderol.FormulaErrorsBanderolViewModel()
                    {
                        ReplaceWrongFormulasCommand = new DelegateCommand((obj) => this.ReplaceWrongFormulas(obj)),
                        ReviewWrongFormulasCommand = new DelegateCommand(ReviewWrongFormulas)
                    };

                    banderolVM.AddBanderol(banderolFormulaErrors);

                }
            }

            // When the document has refreshable external links, the flag that later lets
            // OnExternalFilesChanged re-show the banderol is set before the banderol view model is
            // looked up.
            if (ExcelLib.CanRefreshExternalLinks())
            {
                _showUpdateExternalLinksBanderol = true;
                var banderolVM = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
                if (banderolVM is null)
                    return;

                var banderolExternalLinks = new MSAppNS.Banderols.UI.ExternalLinksBanderol.ExternalLinksBanderolViewModel()
                {
                    Message = LocalizersRegistry.Localize("ExternalLinksDetectedLabel"),
                    UpdateExternalLinks = new DelegateCommand(UpdateExternalLinksAndCloseBanderol),
                    StopUpdatingExternalLinks = new DelegateCommand(StopUpdatingExternalLinksAndCloseBanderol)
                };

                banderolVM.AddBanderol(banderolExternalLinks);
            }
        }

        public void ReplaceWrongFormulas(object obj)
        {
            if (MSAppNS.MSMessageBox.Show(LocalizersRegistry.Localize("ReplaceWrongFormulasMessage"),
                LocalizersRegistry.Localize("SheetsApplicationName"),
                MSMessageBoxButton.YesNo, MSMessageBoxImage.Question) == MSMessageBoxResult.Yes)
            {
                // After the user confirms, wrong formulas are removed, the banderol is dropped,
                // formula-fix mode ends and the document is marked modified, in that order.
                ExcelLib.DeleteWrongFormula(0);

                var banderolVM = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
                if (banderolVM is not null)
                    banderolVM.RemoveBanderol<MSAppNS.Banderols.UI.FormulaErrorsBanderol.FormulaErrorsBanderolViewModel>();


                ExcelLib.InFormulaFixMode(false);

                GlobalControlEvents.OnDocumentModified(this, new DocumentModifiedEventArgs());
            }
        }

        private void ReviewWrongFormulas(object obj)
        {
            if (obj is MSAppNS.Banderols.UI.FormulaErrorsBanderol.FormulaErrorsBanderolViewModel banderolViewModel)
            {
                // Hides the banderol buttons while review happens in the function-errors sidebar.
                banderolViewModel.IsButtonsVisible = false;
                SideBarsService.ShowSideBar("FuncErrSideBar", SideBarPosition.Right, new ViewModels.SideBars.FuncErrSideBarViewModel());
            }

        }

        void UpdateExternalLinksAndCloseBanderol(object sender)
        {
            // Passes null as the routed event args; DoDataRefreshExternalLinks does not read them.
            DoDataRefreshExternalLinks(sender, null);
        }

        void StopUpdatingExternalLinksAndCloseBanderol(object sender)
        {
            var banderolVM = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
            banderolVM.RemoveBanderol<MSAppNS.Banderols.UI.ExternalLinksBanderol.ExternalLinksBanderolViewModel>();

            // Clearing the flag and stopping the watcher keeps OnExternalFilesChanged from showing
            // the banderol again for this document.
            _showUpdateExternalLinksBanderol = false;
            _externalLinksWatcher.stopWatching();
        }

        private void UpdateAllProperties()
        {
            OnPropertyChanged("AreGridlinesVisible");
            OnPropertyChanged("AreHeadingsVisible");
            OnPropertyChanged("IsFrozen");
            OnPropertyChanged("TopConstraint");
            OnPropertyChanged("LeftConstraint");
            OnPropertyChanged("HasActiveSheetProtection");
            OnPropertyChanged("TabRatio");
            OnPropertyChanged("IsEditingAllowed");
            OnPropertyChanged("IsActiveSheetRTL");
            OnPropertyChanged("CanInsertFunction");
            OnPropertyChanged("IsSheetLayoutView");
            OnPropertyChanged("IsNormalView");
            OnPropertyChanged("CanSetSheetViewMode");
            OnPropertyChanged("CanInsertChart");

            OnPropertyChanged("SelectionViewModel");
            OnPropertyChanged("CellStylesViewModel");
            OnPropertyChanged("SheetsViewModel");
            OnPropertyChanged("ChartTypesViewModel");
            OnPropertyChanged("ChartDataOptionsViewModel");
            OnPropertyChanged("ChartFormatViewModel");
            OnPropertyChanged("UndoRedoViewModel");
            OnPropertyChanged("FormulaBoxViewModel");
            OnPropertyChanged("GraphicsViewModel");
            
            // Names are rebuilt here as well, because each sheet has its own set.
            BuildNamesCollection();

            // Page setup is reloaded, the circle flag and flow direction are synced from the
            // library, and the page setup is then pushed to its property view model, which
            // therefore always receives a non-null object.
            page_setup = ExcelLib.GetActivePageSetup();
            if (page_setup == null)
            {
                page_setup = new PageSetupUIOptions();
            }
            IsCircleInvalidDataOn = ExcelLib.IsCircleInvalidDataOn();

            FlowDirection = GetFlowDirection(ExcelLib.IsActiveSheetRtl);

            PageSetupPropertiesViewModel.SetOptions(page_setup);
        }

        private System.Windows.FlowDirection GetFlowDirection(bool isActiveSheetRtl)
        {
            return (isActiveSheetRtl) ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
        }

        private void OnProgressFill(object sender, ProgressEventArgs args)
        {
            OperationProgress = 100.0;
        }

        private void OnProgressIncrement(object sender, ProgressEventArgs args)
        {
            // Each increment is scaled to percent against the maximum given by OnProgressShow; for
            // example, with a maximum of 50 an increment of 5 adds 100*5/50 = 10. A maximum of 0
            // is replaced by 1 to avoid dividing by zero.
            OperationProgress = OperationProgress  + 100.0*args.progressIncrement/((operationMaxProgress > 0.0) ? operationMaxProgress : 1.0);
        }

        private void OnProgressHide(object sender, ProgressEventArgs args)
        {
            IsInLongOperation = false;
            // Commands are requeried at once so command gates reopen after the progress UI hides.
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnProgressShow(object sender, ProgressEventArgs args)
        {
            IsInLongOperation = true;
            // The show event carries the expected total in its progressIncrement field, which sets
            // the scale for later increments.
            operationMaxProgress = args.progressIncrement;
            OperationProgress =  0.0;
        }

        private void OnUpdateButtons(object sender, EventArgs e)
        {
            UpdateAllProperties();
        }

        private void OnBrowseForArgStarted(object sender, EventArgs e)
        {
            // While set, CommonCanExecute and CanClose block commands and closing.
            inBrowseForArgs = true;
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            inBrowseForArgs = false;
            // CanInsertChart reads CommonCanExecute, so it is re-notified once the browse ends.
            OnPropertyChanged("CanInsertChart");
        }

        // Defined Names
        private void BuildNamesCollection()
        {
            // Builds three views from one library query: the flat name list, the address-to-name
            // map and the categorized view.
            internal_names = ExcelLib.GetNamesForActiveSheet();
            ObservableCollection<string> newNames = new ObservableCollection<string>();
            var newaddress_to_name_map = new Dictionary<string, string>();

            var prev = new ExcelRange();
            for (int i = 0; i < internal_names.Count; ++i)
            {
                var data = internal_names[i];

                // Only the first name seen for a range goes into the map; later duplicates are
                // still added to the name list.
                if (!newaddress_to_name_map.ContainsKey(data.Range))
                {
                    string addressForCheck = data.Range;
                    // The address is checked without its leading '=', but the map key keeps the
                    // original text, which is why GetNameForAddress tries both forms.
                    if (addressForCheck?.StartsWith("=") == true)
                        addressForCheck = addressForCheck.Substring(1);

                    if (prev.IsValidAddress(addressForCheck))
                    {
                        prev = new ExcelRange((internal_names[i]).Range);

                        newaddress_to_name_map.Add(data.Range, data.Name);
                    }
                }
                newNames.Add(data.Name);
            }
            // The new collections are assigned only after they are fully built, and both bindings
            // are then re-notified because the instances changed.
            defNamesAsView = new DefinedNamesWithCategoryViewModel(internal_names);
            address_to_name_map = newaddress_to_name_map;
            names = newNames;
            OnPropertyChanged("DefinedNames");
            OnPropertyChanged("DefinedNamesView");
        }

        private void OnDefinedNamesChanged(object sender, EventArgs e)
        {
            BuildNamesCollection();
        }

        internal void CanGotoName(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanGotoCell();
            }
        }

        internal bool CanGotoName()
        {
            return CommonCanExecute() && ExcelLib.CanGotoCell();
        }

        internal void DoGotoName(object sender, ExecutedRoutedEventArgs e)
        {
            string param = e.Parameter as string;
            // Only parameters starting with "#do#" are acted on; the prefix is stripped, so
            // "#do#Total" targets "Total".
            if (!string.IsNullOrEmpty(param) && param.StartsWith("#do#"))
            {
                string goTo = param.Substring(4);
                // A text that is not an existing name is first tried as a new name for the active
                // range, with sheet index -1; if the library refuses, it falls through to a plain
                // Goto.
                if (!names.Contains(goTo))
                {
                    NameData data = new NameData();
                    data.Range = "=" + ViewModelsFactory.SelectionViewModel.ActiveRange.AbsoluteFullAddress;
                    data.SheetIndex = -1;
                    data.Name = goTo;
                    if (ExcelLib.CanAddName() && ExcelLib.IsValidName(data))
                    {
                        ExcelLib.AddName(data);
                        GlobalControlEvents.OnDefinedNamesChanged(this, EventArgs.Empty);
                        GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
                        return;
                    }
                }
                ExcelLib.Goto(goTo);
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
            }
        }
        internal void CanInsertTable(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanInsertTable();
            }
        }

        internal void InsertTable(object sender, ExecutedRoutedEventArgs e)
        {
            InsertTableDialogViewModel model = new InsertTableDialogViewModel();
            model.TableRange = ExcelLib.ActiveRange.AbsoluteAddress;
            InsertTableDialog dlg = new InsertTableDialog();
            dlg.DataContext = model;
            var result = DialogService.ShowDialog(dlg, sender);
        }

        internal void FormatTable(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FormatTableSideBarViewModel.IsEnabled = true;
            SideBarsService.ShowSideBar("FormatTableSideBar", SideBarPosition.Right, null);
            // A selection-changed event is raised after the sidebar opens so its contents sync
            // with the current selection.
            GlobalControlEvents.OnSelectionDidChanged(this, new SelectionChangedEventArgs(true, false));
        }

        private void OnSelectionDidChange(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("IsEditingAllowed");
        }

        private void GlobalControlEvents_FormulaBoxEditingStarted(object sender, EventArgs e)
        {
            OnPropertyChanged("CanInsertChart");
        }

        private void GlobalControlEvents_FinishedCellEditing(object sender, EventArgs e)
        {
            OnPropertyChanged("CanInsertChart");
            OnPropertyChanged("CanModifyDocument");
        }
        private void GlobalControlEvents_RequestCellEditing(object sender, RequestCellEditingEventArgs e)
        {
            // Queued at ApplicationIdle, so CanInsertChart is re-notified only after pending
            // higher-priority dispatcher work has run.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() => {
                this.OnPropertyChanged("CanInsertChart");

            }));

        }

        internal void EditObject(object sender, ExecutedRoutedEventArgs e)
        {
            // The chart sidebar wins when both a chart and a shape sidebar could apply.
            if (canShowFormatChartSideBar())
            {
                ShowFormatChartSideBar();
            }
            else if (this.CanShowFormatShapeSideBar())
            {
                this.DoShowFormatShapeSideBar(sender, e);
            }
        }
        private void OnOutlineHeaderSelected(object sender, OutlineSelectionEventArgs e)
        {
            ExcelLib.OutlineHeaderTapped(e.IsForRows, e.Index);
        }

        private void OnOutlineGroupButtonPressed(object sender, OutlineSelectionEventArgs e)
        {
            ExcelLib.OutlineButtonTapped(e.IsForRows, e.Index);
        }

        private void OnPivotExpandButtonPressed(object sender, EventArgs e)
        {
            ExcelLib.TogglePivotExpansion(this);
        }

        internal void DataGroup(object sender, ExecutedRoutedEventArgs e)
        {
            // When the library already knows whether to group rows or columns it acts directly;
            // otherwise a dialog asks and the choice is passed on. DataUngroup below does the same
            // for ungrouping.
            if (ExcelLib.IsOutlineDirectionDetermined())
            {
                ExcelLib.ModifyOutlineGroup(true);
            }
            else
            {
                GroupDialog dlg = new GroupDialog();
                GroupDialogViewModel model = new GroupDialogViewModel(true);
                dlg.DataContext = model;
                if (dlg.ShowDialog() == true)
                {
                    ExcelLib.ModifyOutlineGroup(model.IsRow, true);
                }
            }
        }
        internal void DataUngroup(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelLib.IsOutlineDirectionDetermined())
            {
                ExcelLib.ModifyOutlineGroup(false);
            }
            else
            {
                GroupDialog dlg = new GroupDialog();
                GroupDialogViewModel model = new GroupDialogViewModel(false);
                dlg.DataContext = model;
                if (dlg.ShowDialog() == true)
                {
                    ExcelLib.ModifyOutlineGroup(model.IsRow, false);
                }
            }
        }
        internal void DataShowDetail(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.OutlineShowHideDetail(true);
        }
        internal void DataHideDetail(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.OutlineShowHideDetail(false);
        }

        public Visibility ShowCopyType
        {
            get
            {
                if (!showClipboardType)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        void setClipboardCopy(ClipboardCopyType type, bool set)
        {
            // Does nothing unless test buttons were enabled at Initialize.
            if (!showClipboardType)
                return;
            ExcelLib.setActiveCopy(type, set);
            // When the any-type copy is active it takes precedence, and that is the type persisted
            // to settings.
            if (ExcelLib.isActiveCopy(ClipboardCopyType.anyType))
                type = ClipboardCopyType.anyType;

            if (ExcelLib.isActiveCopy(type))
            {
                var settings = _applicationSettingsRepository.Read<IApplicationSettings>();
                string copyType = null;
                // Persists the chosen type as the string that OnApplicationSettingsChanged reads
                // back; an inactive type writes nothing.
                switch (type)
                {
                    case ClipboardCopyType.anyType: copyType = "any"; break;
                    case ClipboardCopyType.clipText: copyType = "TEXT"; break;
                    case ClipboardCopyType.clipDocx: copyType = "DOCX"; break;
                    case ClipboardCopyType.clipRTF: copyType = "RTF"; break;
                    case ClipboardCopyType.clipHTML: copyType = "HTML"; break;
                    case ClipboardCopyType.clipShapes: copyType = "INTERNAL_SHAPE"; break;
                }
                if (copyType != null)
                {
                    settings.ShowClipboardCopyType = copyType;
                    _applicationSettingsRepository.Write(settings);
                }
            }
            // All five copy flags are re-notified because setting one type in the library may
            // change the others.
            OnPropertyChanged("CopyTEXT");
            OnPropertyChanged("CopyDOCX");
            OnPropertyChanged("CopyRTF");
            OnPropertyChanged("CopyHTML");
            OnPropertyChanged("CopyShapes");
        }
        internal FillOptions fillOptions
        {
            get
            {
                return _test_fill_opt;
            }
        }
        /// <summary>
        /// The testFill* properties behave as a radio group: each getter compares against the
        /// single stored option.
        /// </summary>
        bool IsFillType(FillOptions opt)
        {
            return opt == _test_fill_opt;
        }
        void SetFillType(FillOptions opt)
        {
            // Any assignment selects the option whatever value is bound, and all five properties
            // are notified so only one reads true.
            _test_fill_opt = opt;
            OnPropertyChanged("testFillSeries");
            OnPropertyChanged("testFillNoFormatting");
            OnPropertyChanged("testFillFormattingOnly");
            OnPropertyChanged("testFillCopyCells");
            OnPropertyChanged("testFillCopyNoFormatting");
        }
        public bool testFillSeries
        {
            get
            {
                return IsFillType(FillOptions.fillSeries);
            }
            set
            {
                SetFillType(FillOptions.fillSeries);
            }
        }
        public bool testFillNoFormatting
        {
            get
            {
                return IsFillType(FillOptions.fillNoFormats);
            }
            set
            {
                SetFillType(FillOptions.fillNoFormats);
            }
        }
        public bool testFillFormattingOnly
        {
            get
            {
                return IsFillType(FillOptions.fillFormats);
            }
            set
            {
                SetFillType(FillOptions.fillFormats);
            }
        }
        public bool testFillCopyCells
        {
            get
            {
                return IsFillType(FillOptions.fillCopyCells);
            }
            set
            {
                SetFillType(FillOptions.fillCopyCells);
            }
        }
        public bool testFillCopyNoFormatting
        {
            get
            {
                return IsFillType(FillOptions.fillCopyNoFormats);
            }
            set
            {
                SetFillType(FillOptions.fillCopyNoFormats);
            }
        }
        public bool CopyTEXT
        {
            get
            {
                return ExcelLib.isActiveCopy(ClipboardCopyType.clipText);
            }
            set
            {
                setClipboardCopy(ClipboardCopyType.clipText, value);
            }
        }
        public bool CopyDOCX
        {
            get
            {
                return ExcelLib.isActiveCopy(ClipboardCopyType.clipDocx);
            }
            set
            {
                setClipboardCopy(ClipboardCopyType.clipDocx, value);
            }
        }

        public bool CopyRTF
        {
            get
            {
                return ExcelLib.isActiveCopy(ClipboardCopyType.clipRTF);
            }
            set
            {
                setClipboardCopy(ClipboardCopyType.clipRTF, value);
            }
        }
        public bool CopyHTML
        {
            get
            {
                return ExcelLib.isActiveCopy(ClipboardCopyType.clipHTML);
            }
            set
            {
                setClipboardCopy(ClipboardCopyType.clipHTML, value);
            }
        }
        public bool CopyShapes
        {
            get
            {
                return ExcelLib.isActiveCopy(ClipboardCopyType.clipShapes);
            }
            set
            {
                setClipboardCopy(ClipboardCopyType.clipShapes, value);
            }
        }

        public bool IsInFiniteProgress
        {
            get
            {
                return _isInFiniteProgress;
            }
            set
            {
                if (value != _isInFiniteProgress)
                {
                    _isInFiniteProgress = value;
                    OnPropertyChanged("IsInFiniteProgress");
                }
            }
        }

        private void OnApplicationSettingsChanged(IEnumerable<string> propertiesChanged)
        {
            // A null list, as passed once from Initialize, or a change to ShowClipboardCopyType
            // reapplies the stored copy type in the library.
            if (propertiesChanged == null || propertiesChanged.Any(p => p == nameof(IApplicationSettings.ShowClipboardCopyType)))
            {
                if (!showClipboardType)
                    return;

                var settings = _applicationSettingsRepository.Read<IApplicationSettings>();
                string copyType = settings.ShowClipboardCopyType;
                if (copyType != null)
                {
                    // Unrecognized strings change nothing in the library, but the copy flags are
                    // still re-notified.
                    switch (copyType)
                    {
                        case "any": ExcelLib.setActiveCopy(ClipboardCopyType.anyType, true); break;
                        case "TEXT": ExcelLib.setActiveCopy(ClipboardCopyType.clipText, true); break;
                        case "DOCX": ExcelLib.setActiveCopy(ClipboardCopyType.clipDocx, true); break;
                        case "RTF": ExcelLib.setActiveCopy(ClipboardCopyType.clipRTF, true); break;
                        case "HTML": ExcelLib.setActiveCopy(ClipboardCopyType.clipHTML, true); break;
                        case "INTERNAL_SHAPE": ExcelLib.setActiveCopy(ClipboardCopyType.clipShapes, true); break;
                    }
                    OnPropertyChanged("CopyTEXT");
                    OnPropertyChanged("CopyDOCX");
                    OnPropertyChanged("CopyRTF");
                    OnPropertyChanged("CopyHTML");
                    OnPropertyChanged("CopyShapes");
                }
            }
        }

        private void ShowSubtotalError()
        {
            MSMessageBox.Show(LocalizersRegistry.Localize("ErrMsg_CannotExecuteInvalidSelection"), LocalizersRegistry.Localize("SheetsApplicationName"), MSMessageBoxButton.OK);
        }

        internal void DataSubTotal(object sender, ExecutedRoutedEventArgs e)
        {
            // Subtotals need a selection the library can prepare and non-null UI data; either
            // failure shows the same invalid-selection message.
            if (!ExcelLib.SubtotalPrepareSelection())
            {
                ShowSubtotalError();
                return;
            }
            SubtotalUIData data = ExcelLib.GetSubtotalUIData();
            if (data != null)
            {
                SubtotalsDialogViewModel model = new SubtotalsDialogViewModel();
                model.Data = data;
                SubtotalsDialog dlg = new SubtotalsDialog();
                dlg.DataContext = model;
                if (dlg.ShowDialog() == true)
                {
                    ExcelLib.InsertSubtotals(model.Data);
                }
            }
            else
                ShowSubtotalError();
        }

        internal void CanDataSubTotal(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanEnableSubtotals();
        }

        internal void ToggleRTLSheetOrientation(object sender, ExecutedRoutedEventArgs e)
        {
            // Flips orientation from the current sheet state; the UI learns of it through the
            // ActiveSheetRtlChanged event.
            ExcelLib.SetActiveSheetRtl(!IsActiveSheetRTL);
        }
        internal void CanToggleRTLSheetOrientation(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanSetActiveSheetRtl();
        }

        internal void UngroupClearOutlines(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ClearOutlines();
        }
        internal void UngroupColumns(object sender, ExecutedRoutedEventArgs e)
        {
            // The first argument selects rows (true) or columns (false) and the second selects
            // group (true) or ungroup (false), as in the three methods that follow.
            ExcelLib.ModifyOutlineGroup(false, false);
        }

        internal void GroupColumns(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ModifyOutlineGroup(false, true);
        }
        internal void UngroupRows(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ModifyOutlineGroup(true, false);
        }
        internal void GroupRows(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ModifyOutlineGroup(true, true);
        }

        internal void InsertOnlinePictures(object sender, ExecutedRoutedEventArgs e)
        {
            // --- open up online image search ---
            if (imgFormats == null)
            {
                imgFormats = ExcelLib.GetSupportedImageMimeTypes().ToArray();
            }

            DisposableList<ImageResult> res = OnlineGallery.ShowGallery(imgFormats, false);

            List<ImageInfo> info = new List<ImageInfo>();
            List<ImageResult> imgFiles = new List<ImageResult>();
            if (res != null)
            {
                // Unlike ChangePictureOnline, every returned image is inserted, in one library
                // call.
                foreach (ImageResult r in res)
                {
                    imgFiles.Add(r);
                    info.Add(new ImageInfo { ImagePath = r.Path, MimeType = r.MIME });
                }
                ExcelLib.InsertPictures(info);
                imgFiles = null;
            }
        }

        internal void DoRecordChartMacro(object sender, ExecutedRoutedEventArgs e)
        {
            var diag = new SaveFileDialog();
            if (diag.ShowDialog() == true)
            {
                // Setting the shared recorder starts chart recording; InsertChartInternal then
                // logs each chart insertion to it.
                ChartFormatViewModel.Recorder = new ChartJsonRecorder(diag.FileName);
            }
        }
        internal void DoStopRecordChartMacro(object sender, ExecutedRoutedEventArgs e)
        {
            if (ChartFormatViewModel.Recorder != null)
            {
                // Stores the recording before the recorder is cleared, so stopping twice is
                // harmless.
                ChartFormatViewModel.Recorder.Store();
            }
            ChartFormatViewModel.Recorder = null;
        }
        internal void DoShowChartMacroSideBar(object sender, ExecutedRoutedEventArgs e)
        {
            ShowFormatChartSideBar();
            SideBarsService.ShowSideBar("ChartMacroSideBar", SideBarPosition.Left, null);
        }

        internal void DoRecordMacro(object sender, ExecutedRoutedEventArgs e)
        {
            var diag = new SaveFileDialog();
            if (diag.ShowDialog() == true)
            {                
                ExcelLib.StartMacroRecording(diag.FileName);
            }
        }
        internal void DoStopRecordMacro(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.StopMacroRecording();
        }
        void ReplayRecursive(JsonExecutor exec)
        {
            // Runs one step of the replay and reschedules itself at ApplicationIdle, so the UI can
            // process input and render between steps until the executor reports it is finished.
            if(!exec.IsFinished())
            {
                exec.ExecNext();
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                    (Action)(() => { ReplayRecursive(exec); }));
            }
        }

        internal void DoMacroDataCheckPoint(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.DataCheckPoint();
        }

        internal void DoReplayMacro(object sender, ExecutedRoutedEventArgs e)
        {
            var diag = new OpenFileDialog();
            if (diag.ShowDialog() == true)
            {
                JsonExecutor exec = ExcelLib.GetJsonExecutor();
                if(exec!=null)
                {
                    // Replay starts only when an executor exists and the chosen file loads; the
                    // first step is queued rather than run in place.
                    if(exec.Load(diag.FileName))
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                            (Action)(() => { ReplayRecursive(exec); }));
                    }
                }
            }
        }

        internal void CanDoMacro(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppConfiguration.ShowDebugCommands;
        }
        internal void CanDoChartMacro(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppConfiguration.ShowDebugCommands;
        }

        #region AsyncTaskCallback Members

        bool AsyncTaskCallback.Start()
        {
            // Marks the operation as running and clears the previous error; a false return tells
            // the library the user already cancelled.
            IsInLongOperation = true;
            LastLibError = 0;
            return !_is_canceled;
        }

        void AsyncTaskCallback.SetError(int error)
        {
            LastLibError = error;
        }

        void AsyncTaskCallback.End(bool res)
        {
            // Completion is marshalled to the UI dispatcher; the finished result is 0 on success
            // and 1 on failure.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,(Action)(() =>
            {
                IsInLongOperation = false;
                ViewModelsFactory.MainModel.AsyncTaskDidFinish(this, new AsyncTaskFinishedEventArgs { result = !res ? 1 : 0 });
                ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
                GlobalControlEvents.OnAsyncTaskFinished(this, new AsyncTaskFinishedEventArgs { result = !res ? 1 : 0 });
                // This should execute last
                ViewModelsFactory.SelectionViewModel.NotifyAllPropertiesChanged();
                ViewModelsFactory.AlignmentFormatViewModel.InvalidateRibbonProperties();
                ViewModelsFactory.CellStylesViewModel.InvalidateRibbonProperties();
                OnPropertyChanged("CanInsertChart");
                // Requeries command gates that were closed during the long operation.
                CommandManager.InvalidateRequerySuggested();
            }));
        }

        ProgressBar AsyncTaskCallback.Progress()
        {
            // The same object serves as both callback and progress bar, so progress updates land
            // in this view model's properties.
            return this;
        }

        bool ProgressBar.SetDescription(string descr)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, (Action)(() => { StatusText = descr; }));
            return !_is_canceled;
        }

        bool ProgressBar.Start(string descr)
        {
            // Switches to determinate progress, shows the description and marks the operation as
            // running, all in one queued dispatcher call.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, (Action)(() => { IsInFiniteProgress = false; StatusText = descr; IsInLongOperation = true; CommandManager.InvalidateRequerySuggested(); }));
            return !_is_canceled;
        }

        bool ProgressBar.Progress(double val)
        {
            // The fraction is converted to a whole percent; for example 0.456 becomes (int)45.6 =
            // 45.
            OperationProgress =  (int)(100.0 * val);
            return !_is_canceled;
        }

        void ProgressBar.End()
        {
            // Clears the cancel flag so the next operation starts uncancelled.
            _is_canceled = false;
            IsInLongOperation = false;
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, (Action)(() =>
            {
                // Writing the field straight to true makes the following setter call see a change,
                // so it raises all its notifications and the long-operation-ended event even if
                // the earlier call already set the flag to false.
                isInLongOperation = true;
                IsInLongOperation = false;
                StatusText = string.Empty;
                ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
            }));
        }

        bool ProgressBar.ChangeState(bool indetermined)
        {
            // Switches between indeterminate and determinate progress on the UI thread; like the
            // other progress calls it reports cancellation through its return value.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, (Action)(() =>
            {
                IsInFiniteProgress = indetermined;
            }));
            return !_is_canceled;
        }

        #endregion AsyncTaskCallback Members

        // Manage External Links Start
        internal void DoDataRefreshExternalLinks(object sender, ExecutedRoutedEventArgs e)
        {
            var banderolVM = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
            banderolVM.RemoveBanderol<MSAppNS.Banderols.UI.ExternalLinksBanderol.ExternalLinksBanderolViewModel>();

            // The refresh runs asynchronously with an empty continuation; the banderol is removed
            // before it starts.
            ExcelLib.RefreshExternalLinks(new LibAsyncs.AsyncTaskCallbackWithContinuation((kw) =>
            {
            }));
        }

        internal void UpdateEditing()
        {
            // Queued on the dispatcher so the editing-allowed notification is raised on the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                this.OnPropertyChanged("IsEditingAllowed");
            }));
        }

        internal void CanDataRefreshExternalLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonCanExecute() && ExcelLib.CanRefreshExternalLinks();
        }

        private void OnExternalFilesChanged(object sender, EventArgs e)
        {
            // The banderol is shown again with the files-changed message only while the flag set
            // at load is still on; StopUpdatingExternalLinksAndCloseBanderol clears it.
            if (_showUpdateExternalLinksBanderol)
            {
                var banderolVM = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
                if (banderolVM is null)
                    return;

                var banderolExternalLinks = new MSAppNS.Banderols.UI.ExternalLinksBanderol.ExternalLinksBanderolViewModel()
                {
                    Message = LocalizersRegistry.Localize("ExternalLinksFilesChangedLabel"),
                    UpdateExternalLinks = new DelegateCommand(UpdateExternalLinksAndCloseBanderol),
                    StopUpdatingExternalLinks = new DelegateCommand(StopUpdatingExternalLinksAndCloseBanderol)
                };
                banderolVM.AddBanderol(banderolExternalLinks);
            }
        }
        // Manage External Links End

        ExternalLinksWatcher _externalLinksWatcher = new ExternalLinksWatcher();
        public bool CanSetSheetViewMode => ExcelLib.CanSetActiveSheetViewMode();

        public bool IsSheetLayoutView
        {
            get => ExcelLib.GetActiveSheetViewMode() == ESheetViewMode.ESVM_LAYOUT;
            set
            {
                // Only a true assignment acts, and only when the sheet is not already in layout
                // view; false is ignored, so this and IsNormalView work as a pair of radio
                // options.
                if (ExcelLib.GetActiveSheetViewMode() != ESheetViewMode.ESVM_LAYOUT && value)
                {
                    ExcelLib.SetActiveSheetViewMode(ESheetViewMode.ESVM_LAYOUT);
                    // A view-mode change can affect headings, constraints and page setup, so
                    // everything is refreshed.
                    UpdateAllProperties();
                }
            }
        }
        public bool IsNormalView
        {
            get => ExcelLib.GetActiveSheetViewMode() == ESheetViewMode.ESVM_NORMAL;
            set
            {
                if (ExcelLib.GetActiveSheetViewMode() != ESheetViewMode.ESVM_NORMAL && value)
                {
                    ExcelLib.SetActiveSheetViewMode(ESheetViewMode.ESVM_NORMAL);
                    UpdateAllProperties();
                }
            }
        }

    }
}
