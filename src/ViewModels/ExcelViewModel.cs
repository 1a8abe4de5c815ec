/*
 * Wraps the native spreadsheet library in a WPF view model that runs new, open, recover, save,
 * copy and close operations and reports them through bindable properties and events. Each
 * asynchronous operation stores a TaskCompletionSource in taskCompletionSource.
 * FailIfAnotherTaskIsRunning rejects a second operation while that field is set, and
 * AsyncTaskDidFinish or Cancel later completes and clears it. Busy, Modified and visibility flags
 * change as global control events arrive, and library errors raised during an operation are held
 * in pending_error_message until the task is faulted. Initialize subscribes to the global events
 * and creates the library interface, and Shutdown reverses both and keeps the macro recording file
 * for the next Initialize.
 */
using System;
using System.IO;
using System.Windows;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Interactivity;
using System.Windows.Threading;
using System.Windows.Input;

using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using MobiSystems.Telemetry;
using MSAppNS;
using MSAppNS.Controls;
using MSAppNS.MSConnect;
using Spreadsheet.Dialogs;
using MSApplication = MSAppNS.MSApplication;
using MSMessageBox = MSAppNS.MSMessageBox;
using OfficeSuite.Localization;
using MSDispatcher = MSAppNS.MSDispatcher;
using ExcelLibInterop;
using Spreadsheet.LibAsyncs;
using Spreadsheet.ViewModels.SideBars;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
    public class ExcelViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event DocumentLoadedEventHandler DocumentLoaded;

        internal event DocumentLoadBeginsEventHandler DocumentLoadBegins;

        public event AsyncTaskFinishedEventHandler AsyncTaskFinished;

        /// <summary>
        /// Raises PropertyChanged with the given property name and does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Forwards to the public DocumentLoaded event; the global DocumentLoaded handler further
        /// down calls this after it has updated its own state.
        /// </summary>
        protected void OnDocumentLoaded(EventArgs args)
        {
            DocumentLoaded?.Invoke(this, args);
        }

        protected void OnDocumentLoadBegins(EventArgs args)
        {
            DocumentLoadBegins?.Invoke(this, args);
        }

        protected void OnAsyncTaskFinished(AsyncTaskFinishedEventArgs args)
        {
            AsyncTaskFinished?.Invoke(this, args);
        }

        /// <summary>
        /// Result codes compared in AsyncTaskDidFinish: LibErrorOk completes the pending task with
        /// FileExtension, and a match on LibErrorCancel ends it as canceled.
        /// </summary>
        const int LibErrorOk = 0;
        const int LibErrorCancel = 5242966;

        /// <summary>
        /// Set by Cancel and read by AsyncTaskDidFinish, which then cancels the pending task
        /// instead of completing it and resets this flag to false.
        /// </summary>
        bool canceled = false;
        /// <summary>
        /// Guards Initialize and Shutdown so each does its work once per cycle and the global event
        /// handlers are not subscribed twice.
        /// </summary>
        bool Initialized = false;

        /// <summary>
        /// Extension of the current file, taken from the opened path (with its leading dot, as
        /// Path.GetExtension returns it) or from the save file type; a successful task returns it
        /// as its result.
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        /// The single in-flight open, save, copy or recover operation; while it is non-null, new
        /// operations are rejected. New does not use it.
        /// </summary>
        TaskCompletionSource<string> taskCompletionSource;

        FontFormatRibbonViewModel _fontFormatViewModel;
        #region Properties

        public bool HasDocument => ExcelLib.HasDocument;

        bool _mainControlVisible;

        /// <summary>
        /// Reads true only while a document exists, so setting it true before the library has a
        /// document still reads false; the setter notifies even when the value does not change.
        /// </summary>
        public bool IsMainControlVisible
        {
            get => HasDocument && _mainControlVisible;
            set
            {
                _mainControlVisible = value;
                OnPropertyChanged("IsMainControlVisible");
            }
        }

        /// <summary>
        /// True while an operation is pending and Cancel has not yet been called for it.
        /// </summary>
        public bool CanCancelOperation
        {
            get { return !canceled && taskCompletionSource != null; }
        }

        /// <summary>
        /// Created on first access and initialized with this view model.
        /// </summary>
        public FontFormatRibbonViewModel FontFormatViewModel
        {
            get
            {
                if (_fontFormatViewModel == null)
                {
                    _fontFormatViewModel = new FontFormatRibbonViewModel();
                    _fontFormatViewModel.Initialize(this);
                }

                return _fontFormatViewModel;
            }
        }

        bool m_Busy = false;

        /// <summary>
        /// Notifies only on an actual change; each switch to false also resets the document status
        /// text to the localized ready text, so callers need not do that themselves.
        /// </summary>
        public bool Busy
        {
            get => m_Busy;

            set
            {
                if (m_Busy != value)
                {
                    m_Busy = value;
                    if (!m_Busy)//Busy == false
                    {
                        ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
                    }
                    OnPropertyChanged("Busy");
                }
            }
        }


        string m_FilePath = null;
        public string FilePath
        {
            get
            {
                return m_FilePath;
            }
            set
            {
                if (m_FilePath != value)
                {
                    m_FilePath = value;
                    OnPropertyChanged("FilePath");
                }
            }
        }

        bool modified = false;
        public bool Modified
        {
            get
            {
                return modified;
            }
            set
            {
                if (modified != value)
                {
                    modified = value;
                    OnPropertyChanged("Modified");
                }
            }
        }


        /// <summary>
        /// False while an operation runs or between the BrowseForArgStarted and
        /// BrowseForArgFinished events.
        /// </summary>
        public bool IsReady => !Busy && !in_browse_for_args;

        #region Filters
        private Spreadsheet.ViewModels.Dialogs.SingleFilterViewModel filterViewModel;
        /// <summary>
        /// The filter view models have internal setters that notify only when a different instance
        /// is assigned.
        /// </summary>
        public Spreadsheet.ViewModels.Dialogs.SingleFilterViewModel SingleFilterViewModel
        {
            get { return filterViewModel; }

            internal set
            {
                if (value != filterViewModel)
                {
                    filterViewModel = value;
                    OnPropertyChanged("SingleFilterViewModel");
                }
            }
        }
        private Spreadsheet.ViewModels.Dialogs.PivotPageFilterViewModel pivotPageFilterViewModel;
        public Spreadsheet.ViewModels.Dialogs.PivotPageFilterViewModel PivotPageFilterViewModel
        {
            get { return pivotPageFilterViewModel; }

            internal set
            {
                if (value != pivotPageFilterViewModel)
                {
                    pivotPageFilterViewModel = value;
                    OnPropertyChanged("PivotPageFilterViewModel");
                }
            }
        }
        private Spreadsheet.ViewModels.Dialogs.PivotFieldFilterViewModel pivotFieldFilterViewModel;
        public Spreadsheet.ViewModels.Dialogs.PivotFieldFilterViewModel PivotFieldFilterViewModel
        {
            get { return pivotFieldFilterViewModel; }

            internal set
            {
                if (value != pivotFieldFilterViewModel)
                {
                    pivotFieldFilterViewModel = value;
                    OnPropertyChanged("PivotFieldFilterViewModel");
                }
            }
        }
        #endregion Filters

        /// <summary>
        /// These pass-throughs expose view models owned by ViewModelsFactory so that bindings on
        /// this view model can reach them.
        /// </summary>
        public ShapeStrokeViewModel SideBarShapeStrokeEditor => ViewModelsFactory.ShapeFormatViewModel.SideBarShapeStrokeEditor;

        public ShapeFillViewModel SideBarShapeFillEditor => ViewModelsFactory.ShapeFormatViewModel.SideBarShapeFillEditor;

        public ExcelShapeEditorViewModel ShapeEditorViewModel => ViewModelsFactory.SelectionViewModel.ExcelShapeEditorViewModel;

        public ChartFormatViewModel ChartFormatViewModel => ViewModelsFactory.ChartFormatViewModel;

        public ChartDataOptionsViewModel ChartDataOptionsViewModel => ViewModelsFactory.ChartDataOptionsViewModel;
        
        public string DocumentName { get; set; }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Does nothing unless an operation is pending. canceled is set before AsyncTaskDidFinish
        /// runs, so the pending task ends as canceled whatever result the default event args carry.
        /// </summary>
        public void Cancel()
        {
            if (taskCompletionSource != null)
            {
                ExcelLib.CancelAsyncOperation();
                canceled = true;
                ViewModelsFactory.DocumentViewModel.AsyncOperationFinished();
                AsyncTaskDidFinish(this, new AsyncTaskFinishedEventArgs());
            }
        }

        internal ExcelLibInterface excelLibInterface;
        /// <summary>
        /// Runs its setup once until the next Shutdown; later calls do nothing. It always returns
        /// true.
        /// </summary>
        public bool Initialize()
        {
            if (Initialized == false)
            {
                excelLibInterface = new ExcelLibInterface();
                excelLibInterface.Initialize();

                GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
                GlobalControlEvents.DocumentModified += OnDocumentModified;
                GlobalControlEvents.BrowseForArgFinished += BrowseForArgsFinished;
                GlobalControlEvents.BrowseForArgStarted += BrowseForArgsStarted;
                GlobalControlEvents.ExcelError += GlobalControlEvents_ExcelError;
                GlobalControlEvents.WindowIsClosing += GlobalControlEvents_WindowIsClosing;

                Initialized = true;

                // A macro file kept by the previous Shutdown restarts macro recording into the
                // same file.
                if (!string.IsNullOrEmpty(macro_file))
                {
                    ExcelLib.StartMacroRecording(macro_file);
                }

                ViewModelsFactory.SelectionViewModel.Initialize(this);

                // The chart properties are announced again so bindings read them from
                // ViewModelsFactory after this setup.
                OnPropertyChanged("ChartFormatViewModel");
                OnPropertyChanged("ChartDataOptionsViewModel");
            }
            return true;
        }

        /// <summary>
        /// Acts only after Initialize. The macro file is read from the library before the library
        /// interface is shut down, so a later Initialize can resume recording.
        /// </summary>
        public void Shutdown()
        {
            if (Initialized == true)
            {
                ViewModelsFactory.Shutdown();
                ViewModelsFactory.SelectionViewModel.Shutdown(this);

                GlobalControlEvents.DocumentModified -= OnDocumentModified;
                GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
                GlobalControlEvents.BrowseForArgFinished -= BrowseForArgsFinished;
                GlobalControlEvents.BrowseForArgStarted -= BrowseForArgsStarted;
                GlobalControlEvents.ExcelError -= GlobalControlEvents_ExcelError;

                macro_file = ExcelLib.GetMacroFile();

                excelLibInterface.Shutdown();
                Initialized = false;
                excelLibInterface = null;

                ViewModelsFactory.FontFormatViewModel?.UpdateFromModel();
                ViewModelsFactory.CellStylesViewModel.Reset();
            }
        }

        /// <summary>
        /// Creates a blank workbook synchronously and returns a task that is already complete.
        /// NewFile receives an empty name, so it takes its blank-workbook branch, and
        /// taskCompletionSource is not set, so later operations are not blocked.
        /// </summary>
        public Task New(string FileName, string tempFolder)
        {
            Task<string> failed = FailIfAnotherTaskIsRunning();
            if (failed != null)
            {
                return failed;
            }

            TaskCompletionSource<bool> AsyncOperationSource = new TaskCompletionSource<bool>();

            NewFile("", tempFolder);
            AsyncOperationSource.SetResult(true);
            ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
            return AsyncOperationSource.Task;
        }

        /// <summary>
        /// True for the plain-text and delimited formats that must pass through the text import
        /// dialog before opening.
        /// </summary>
        bool NeedTextImportDialog(EFileFormats fmt)
        {
            switch (fmt)
            {
                case EFileFormats.UNK_TEXT:
                case EFileFormats.TXT_OOC:
                case EFileFormats.CSV_OOC:
                case EFileFormats.FIXED_LEN_TEXT:
                case EFileFormats.CSV_WSU:
                case EFileFormats.TAB_OOC:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the custom text key needs the export dialog; the argument is compared against a
        /// save-filter key.
        /// </summary>
        private bool NeedTextExportDialog(string filepath)
        {
            return filepath == "SaveFileDialogFilterTSVCustom";
        }

        /// <summary>
        /// Starts from the current culture's decimal and list separators, a double-quote qualifier
        /// and CRLF line ends, then sets the encoding for each preset key. For example,
        /// "SaveFileDialogFilterTSVUtf8" gives tab-separated UTF-8 output. Any other key returns
        /// null, and SaveFileAsync then passes null options to the library.
        /// </summary>
        TextExportOptions GetTextExportOptions(string filepath)
        {
            var res = new TextExportOptions();
            res.DecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            res.ColumnsSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            res.TextQualifier = "\"";
            res.Eol = "\r\n";

            switch (filepath)
            {
                case "SaveFileDialogFilterCSV":
                    res.Encoding = "ISO-8859-1";
                    return res;
                case "SaveFileDialogFilterCSVUtf8":
                    res.Encoding = "UTF-8";
                    return res;
                case "SaveFileDialogFilterCSVUtf16":
                    res.Encoding = "UTF-16LE";
                    return res;
                case "SaveFileDialogFilterTSVUtf8":
                    res.ColumnsSeparator = "\t";
                    res.Encoding = "UTF-8";
                    return res;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Captures the pending task before raising the global finished event with result -1, so
        /// the task can still be returned if a handler completes the operation and clears
        /// taskCompletionSource.
        /// </summary>
        Task<string> FailedOpenTask()
        {
            var task = taskCompletionSource.Task;
            GlobalControlEvents.OnAsyncTaskFinished(this, new AsyncTaskFinishedEventArgs() { result = -1 });
            return task;
        }

        /// <summary>
        /// taskCompletionSource is created before the text import dialog appears, so a second
        /// operation started while the dialog is open is rejected. If the dialog is dismissed, the
        /// task ends canceled and the field is cleared at once. Otherwise the task stays pending
        /// until AsyncTaskDidFinish completes it, and FailedOpenTask is used when the library
        /// refuses to start.
        /// </summary>
        public Task<string> Open(string filepath, string fileName, string TempDir)
        {
            Task<string> failed = FailIfAnotherTaskIsRunning();
            if (failed != null)
            {
                return failed;
            }
            IsMainControlVisible = true;
            TextImportOptions text_opt = null;
            var fmt = ExcelLib.RecognizeFormat(filepath);
            taskCompletionSource = new TaskCompletionSource<string>();

            if (NeedTextImportDialog(fmt))
            {
                text_opt = GetTextImportOptions(filepath);
                if (text_opt == null)
                {
                    taskCompletionSource.SetCanceled();
                    var res = taskCompletionSource.Task;
                    taskCompletionSource = null;
                    Busy = false;
                    return res;
                }
                else
                {
                    // The chosen import options decide which save filter is preselected for a
                    // later Save As.
                    SetLastSaveAsFilter(text_opt);
                }
            }

            ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("OpenFileStatusText");
            ViewModelsFactory.DocumentViewModel.OperationDescription = fileName;
            FileExtension = Path.GetExtension(filepath);

            if (OpenFileAsync(filepath, TempDir, text_opt))
            {
                return taskCompletionSource.Task;
            }

            return FailedOpenTask();
        }

        /// <summary>
        /// Maps import options to a save-filter key, checked in order. Custom delimiters, or no
        /// delimiter splitting, give the custom key. Comma-only splitting gives the CSV key for
        /// UTF-16 (utf-16, utf-16le or utf-16be), UTF-8 or ISO-8859-1. For example, encoding
        /// "utf-8" with only SplitBySpaces set gives the UTF-8 TSV key. Anything else falls back to
        /// the custom key.
        /// </summary>
        private void SetLastSaveAsFilter(TextImportOptions text_opt)
        {
            if (!string.IsNullOrEmpty(text_opt.CustomDelimiters) || !text_opt.SplitByDelimiters)
            {
                ViewModelsFactory.SaveExtensionKeyViewModel.LastSaveExtension = "SaveFileDialogFilterTSVCustom";
                return;
            }

            if (text_opt.Encoding.Equals("utf-16", StringComparison.OrdinalIgnoreCase)
                || text_opt.Encoding.Equals("utf-16le", StringComparison.OrdinalIgnoreCase) 
                || text_opt.Encoding.Equals("utf-16be", StringComparison.OrdinalIgnoreCase))
            {
                if (text_opt.SplitByCommas
                    && !text_opt.SplitByColons
                    && !text_opt.SplitBySpaces
                    && !text_opt.SplitByTabs)
                {
                    ViewModelsFactory.SaveExtensionKeyViewModel.LastSaveExtension = "SaveFileDialogFilterCSVUtf16";
                    return;
                }
            }
            if (text_opt.Encoding.Equals("utf-8", StringComparison.OrdinalIgnoreCase)
                && text_opt.SplitByCommas
                    && !text_opt.SplitByColons
                    && !text_opt.SplitBySpaces
                    && !text_opt.SplitByTabs)
            {
                ViewModelsFactory.SaveExtensionKeyViewModel.LastSaveExtension = "SaveFileDialogFilterCSVUtf8";
                return;
            }            
            if (text_opt.Encoding.Equals("ISO-8859-1", StringComparison.OrdinalIgnoreCase) && text_opt.SplitByCommas 
                && !text_opt.SplitByColons
                    && !text_opt.SplitBySpaces
                    && !text_opt.SplitByTabs)
            {
                ViewModelsFactory.SaveExtensionKeyViewModel.LastSaveExtension = "SaveFileDialogFilterCSV";
                return;
            }
            if (text_opt.Encoding.Equals("UTF-8", StringComparison.OrdinalIgnoreCase) 
                && !text_opt.SplitByCommas && !text_opt.SplitByColons && text_opt.SplitBySpaces && !text_opt.SplitByTabs)
            {
                ViewModelsFactory.SaveExtensionKeyViewModel.LastSaveExtension = "SaveFileDialogFilterTSVUtf8";
                return;
            }
            ViewModelsFactory.SaveExtensionKeyViewModel.LastSaveExtension = "SaveFileDialogFilterTSVCustom";
        }

        /// <summary>
        /// Returns null when the library cannot recognize the file or the user closes the dialog
        /// without confirming; Open treats null as a cancel.
        /// </summary>
        TextImportOptions GetTextImportOptions(string filepath)
        {
            var rec = ExcelLib.RecognizeFile(filepath);

            if (rec != null)
            {
                var vm = new ImportTextDataViewModel(filepath, rec, true);

                ImportTextDataDialog diag = new ImportTextDataDialog();
                diag.DataContext = vm;

                if (diag.ShowDialog() == true)
                {
                    return vm.Result;
                }
            }
            return null;
        }

        /// <summary>
        /// When the save starts, the returned task stays pending until the save callback completes
        /// it. When SaveFileAsync returns false (export dialog dismissed or library refused), the
        /// task comes back already canceled and the field is cleared.
        /// </summary>
        public Task<string> SaveAs(string filepath, string fileName, string fileType, string selectedSaveExtensionKey)
        {
            Task<string> failed = FailIfAnotherTaskIsRunning();
            if (failed != null)
            {
                return failed;
            }
            GlobalControlEvents.OnStartSaveFile(this, EventArgs.Empty);
            FileExtension = fileType;
            taskCompletionSource = new TaskCompletionSource<string>();

            ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("SaveFileStatusText");
            ViewModelsFactory.DocumentViewModel.OperationDescription = fileName;

            if (SaveFileAsync(filepath, fileType, selectedSaveExtensionKey) == true)
            {
                return taskCompletionSource.Task;
            }

            taskCompletionSource.SetCanceled();
            Busy = false;
            var res = taskCompletionSource.Task;
            taskCompletionSource = null;
            return res;
        }

        /// <summary>
        /// Saves through the library with no text export options and, unlike SaveFileAsync, does
        /// not clear the modified flag on success. A failed callback or a refused start ends the
        /// task as canceled.
        /// </summary>
        public Task<string> SaveCopyAsync(string fileName, string fileType)
        {
            Task<string> failed = FailIfAnotherTaskIsRunning();
            if (failed != null)
            {
                return failed;
            }
            GlobalControlEvents.OnStartSaveFile(this, EventArgs.Empty);
            FileExtension = fileType;
            taskCompletionSource = new TaskCompletionSource<string>();

            ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("SaveFileStatusText");
            ViewModelsFactory.DocumentViewModel.OperationDescription = fileName;
            Busy = true;

            if (ExcelLib.Save(new AsyncTaskCallbackWithContinuation(res =>
            {
                if (res)
                {
                    AsyncTaskDidFinish(this, new AsyncTaskFinishedEventArgs() { result = LibErrorOk });
                }
                else
                {
                    // Busy is reset here because AsyncTaskDidFinish, which would otherwise reset
                    // it, is not called on failure.
                    taskCompletionSource.SetCanceled();
                    Busy = false;
                    taskCompletionSource = null;
                }
                ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
                CommandManager.InvalidateRequerySuggested();
            }), fileName, fileType, null))
            {
                return taskCompletionSource.Task;
            }

            taskCompletionSource.SetCanceled();
            Busy = false;
            var res = taskCompletionSource.Task;
            taskCompletionSource = null;
            return res;
        }

        /// <summary>
        /// The document view model is passed to the library only when saving. Shutdown follows to
        /// release the global handlers and the library interface, and HasDocument is then announced
        /// again for bindings.
        /// </summary>
        public void CloseFile(bool SaveIfModified)
        {
            Busy = true;
            ExcelLib.Close(SaveIfModified, SaveIfModified ? ViewModelsFactory.DocumentViewModel : null);

            Shutdown();
            OnPropertyChanged("HasDocument");
            IsMainControlVisible = false;
        }

        /// <summary>
        /// Returns a task that stays pending until AsyncTaskDidFinish or Cancel completes it;
        /// FileExtension is not changed here, so a successful recover returns the previous
        /// extension.
        /// </summary>
        public Task Recover(string filepath, string tempDir)
        {
            Task<string> failed = FailIfAnotherTaskIsRunning();
            if (failed != null)
            {
                return failed;
            }
            taskCompletionSource = new TaskCompletionSource<string>();

            ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("OpenFileStatusText");
            ViewModelsFactory.DocumentViewModel.OperationDescription = Path.GetFileName(filepath);

            RecoverFile(filepath, tempDir);
            return taskCompletionSource.Task;
        }

        #region new open save
        protected bool RecoverFile(string FileName, string TempDir)
        {
            Busy = true;
            OnDocumentLoadBegins(EventArgs.Empty);
            return ExcelLib.RecoverFile(FileName, TempDir, true,
            ViewModelsFactory.DocumentViewModel);
        }
        #endregion

        /// <summary>
        /// Handles the global DocumentLoaded event: it clears Busy, shows the main control, raises
        /// this view model's own DocumentLoaded, drops the cached function-name filter and reads
        /// the library's modified flag.
        /// </summary>
        void OnDocumentLoaded(object sender, EventArgs args)
        {
            Busy = false;
            IsMainControlVisible = true;
            OnPropertyChanged("HasDocument");
            OnDocumentLoaded(args);
            ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames = null;
            Modified = ExcelLib.IsModified();
            // The selection change is posted at ApplicationIdle priority so it runs after the UI
            // has finished handling the load.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle
                , new Action(() =>
                {
                    GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
                }));
        }

        /// <summary>
        /// Completes the pending task in a fixed order. Cancellation (from Cancel, from the event
        /// result or from the document's last library error) comes before success, and any other
        /// result faults the task with the held error message. For example, result 0 after Cancel
        /// still ends canceled. The reset below runs even when no task is pending.
        /// </summary>
        public void AsyncTaskDidFinish(object sender, AsyncTaskFinishedEventArgs args)
        {
            if (taskCompletionSource != null)
            {
                if (canceled || args.result == LibErrorCancel ||
                    ViewModelsFactory.DocumentViewModel.LastLibError == LibErrorCancel)
                {
                    taskCompletionSource.SetCanceled();
                }
                else if (args.result == LibErrorOk)
                {
                    taskCompletionSource.SetResult(FileExtension);
                }
                else
                {
                    // The held message is cleared after use so that a later failure does not reuse
                    // it.
                    taskCompletionSource.SetException(new Exception(pending_error_message));
                    pending_error_message = string.Empty;
                }
            }

            canceled = false;
            Busy = false;
            taskCompletionSource = null;
            // Asks WPF to re-evaluate CanExecute for its commands now that Busy has changed.
            CommandManager.InvalidateRequerySuggested();
            OnPropertyChanged("HasDocument");
            IsMainControlVisible = true;
            OnAsyncTaskFinished(args);
        }

        internal bool CanExecuteCommands()
        {
            return !Busy && HasDocument;
        }

        void OnDocumentModified(object sender, DocumentModifiedEventArgs e)
        {
            Modified = ExcelLib.IsModified();
        }

        void CurrentUser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                MSApplication.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (MSConnect.Instance != null && MSConnect.Instance.CurrentUser != null
                        && !string.IsNullOrEmpty(MSConnect.Instance.CurrentUser.Name))
                    {
                        ExcelLib.setCurrentUser(MSConnect.Instance.CurrentUser.Name);
                    }
                }));
            }
        }

        private bool in_browse_for_args = false;
        private string pending_error_message;
        private string macro_file;

        /// <summary>
        /// Cancels a pending operation when the window starts closing.
        /// </summary>
        private void GlobalControlEvents_WindowIsClosing(object sender, EventArgs e)
        {
            if (CanCancelOperation)
            {
                Cancel();
            }
        }

        /// <summary>
        /// An empty message is replaced by the title, and the title then by the application name;
        /// an empty title on its own also becomes the application name. For example, Message "" and
        /// Title "Read error" show "Read error" under the application name.
        /// </summary>
        private void GlobalControlEvents_ExcelError(object sender, ExcelErrorEventArgs args)
        {
            string msg = args.Message;
            string tl = args.Title;
            if (string.IsNullOrEmpty(msg))
            {
                msg = tl;
                tl = MSApplication.ApplicationName;
            }
            if (string.IsNullOrEmpty(tl))
            {
                tl = MSApplication.ApplicationName;
            }

            // With no operation pending, the error is shown at once on the UI thread. Otherwise it
            // is kept for AsyncTaskDidFinish, which puts it into the faulted task's exception.
            if (taskCompletionSource == null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                MSMessageBox.Show(msg, tl,
                MSMessageBoxButton.OK, MSMessageBoxImage.Error));
            }
            else
            {
                pending_error_message = msg;
            }
        }

        private void BrowseForArgsStarted(object sender, EventArgs e)
        {
            in_browse_for_args = true;
        }

        private void BrowseForArgsFinished(object sender, EventArgs e)
        {
            in_browse_for_args = false;
        }

        /// <summary>
        /// A non-empty name goes to OpenFileAsync. An empty one creates a blank workbook whose
        /// direction follows the main window's right-to-left setting. Busy stays set here and is
        /// cleared by the DocumentLoaded handler.
        /// </summary>
        protected void NewFile(string FileName, string TempDir)
        {
            Busy = true;
            if (!string.IsNullOrEmpty(FileName))
            {
                IsMainControlVisible = true;
                OpenFileAsync(FileName, TempDir, null);
                return;
            }
            OnDocumentLoadBegins(EventArgs.Empty);
            ExcelLib.New(FileName, TempDir, true, Application.Current.MainWindow?.FlowDirection == FlowDirection.RightToLeft);
            IsMainControlVisible = true;
            OnPropertyChanged("HasDocument");
        }
        /// <summary>
        /// Returns whether the library accepted the open request; completion arrives later through
        /// the global events.
        /// </summary>
        protected bool OpenFileAsync(string FileName, string TempDir, TextImportOptions text_opt)
        {
            Busy = true;
            OnDocumentLoadBegins(EventArgs.Empty);
            return ExcelLib.Open(FileName, TempDir, true,
               ViewModelsFactory.DocumentViewModel, text_opt);
        }

        /// <summary>
        /// The selected key is stored as the last save filter before anything else. The custom text
        /// key shows the export dialog, and dismissing that dialog returns false before Busy is
        /// set; other keys use the preset options.
        /// </summary>
        protected bool SaveFileAsync(string FileName, string fileType, string selectedSaveExtensionKey)
        {
            TextExportOptions text_opt = null;
            if (!string.IsNullOrEmpty(selectedSaveExtensionKey))
            {
                ViewModelsFactory.SaveExtensionKeyViewModel.LastSaveExtension = selectedSaveExtensionKey;
            }
            if (NeedTextExportDialog(selectedSaveExtensionKey))
            {
                ExportTextDataDialog dialogTextExport = new ExportTextDataDialog();
                Spreadsheet.ViewModels.Dialogs.ExportTextDataViewModel vmTextExport = new Spreadsheet.ViewModels.Dialogs.ExportTextDataViewModel();

                dialogTextExport.DataContext = vmTextExport;
                if (dialogTextExport.ShowDialog() == true)
                {
                    text_opt = vmTextExport.Result;
                }
                else return false;
            }
            else
            {
                text_opt = GetTextExportOptions(selectedSaveExtensionKey);
            }
            Busy = true;

            return ExcelLib.Save(new AsyncTaskCallbackWithContinuation(res =>
            {
                if (res)
                {
                    // After a successful save, the file format is checked. A TXT_OOC or CSV_OOC
                    // result faults the pending task, resets state, sends a telemetry event and
                    // throws from the callback.
                    EFileFormats what = ExcelLib.GetFileFormat(FileName, false);
                    if (what == EFileFormats.TXT_OOC || what == EFileFormats.CSV_OOC)
                    {
                        taskCompletionSource.SetException(new Exception());
                        Busy = false;
                        taskCompletionSource = null;
                        MsTelemetry.Instance.SendEvent("mobisystems.Windows.Sheets.Save.InvalidFile");
                        throw new Exception();
                    }
                    else
                    {
                        // Only this path clears the modified flag in both the library and this
                        // view model, before completing the task with LibErrorOk.
                        ExcelLib.ClearModified();
                        Modified = false;
                        AsyncTaskDidFinish(this, new AsyncTaskFinishedEventArgs() { result = LibErrorOk });
                    }
                }
                else
                {
                    taskCompletionSource.SetCanceled();
                    Busy = false;
                    taskCompletionSource = null;
                }
                ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
                CommandManager.InvalidateRequerySuggested();
            }),
                FileName, fileType, text_opt);
        }

        /// <summary>
        /// Returns a task already faulted with NotSupportedException when an operation is pending,
        /// or null to let the caller proceed.
        /// </summary>
        Task<string> FailIfAnotherTaskIsRunning()
        {
            if (taskCompletionSource != null)
            {
                TaskCompletionSource<string> whenError = new TaskCompletionSource<string>();
                whenError.SetException(new NotSupportedException());
                return whenError.Task;
            }
            else return null;
        }
        #endregion Methods
    }
}
