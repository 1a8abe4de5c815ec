/*
 * Acts as an application-wide hub of static events, so separate views and controllers can notify
 * each other without holding references to each other. A component raises a notification by
 * calling the matching On... method, and listeners attach handlers to the static event. Every
 * raiser ends in a null-conditional invoke, so raising with no handlers does nothing, and handlers
 * run synchronously in the order they were added. OnSelectionChanged instead queues its handlers
 * on the WPF dispatcher, and OnRequestCellEditing may refuse with a message before any handler
 * runs. Because the events are static, a handler and its target stay attached until removed with
 * -=.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;

namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Being static, one set of handler lists is shared by every window and view in the
    /// application. Nothing has to be constructed or passed around before raising or subscribing.
    /// </summary>
    public static class GlobalControlEvents
    {
        /// <summary>
        /// A plain delegate field rather than an event. Any code in this assembly can invoke it
        /// directly, and assigning with = instead of += replaces every handler already attached.
        /// OnDocumentModified is the raiser that goes through it.
        /// </summary>
        internal static DocumentModifiedEventHandler DocumentModified;
        /// <summary>
        /// Also a field rather than an event. Its raiser OnAsyncTaskFinished is public, so callers
        /// outside this assembly can raise it even though they cannot reach the field to attach
        /// handlers.
        /// </summary>
        internal static AsyncTaskFinishedEventHandler AsyncTaskFinished;

        /// <summary>
        /// ProgressShow, ProgressHide, ProgressIncrement and ProgressFill all take
        /// ProgressEventArgs. Which of them a caller raises, and in what order, is decided by the
        /// callers, not here.
        /// </summary>
        internal static event ProgressShowEventHandler ProgressShow;
        internal static void OnProgressShow(object sender, ProgressEventArgs args)
        {
            // The null-conditional invoke reads the delegate once. A handler removed on another
            // thread between the check and the call therefore cannot cause a null reference, and
            // with no handlers the call is skipped.
            ProgressShow?.Invoke(sender, args);
        }

        internal static event ProgressHideEventHandler ProgressHide;
        internal static void OnProgressHide(object sender, ProgressEventArgs args)
        {
            ProgressHide?.Invoke(sender, args);
        }

        internal static event ProgressIncrementEventHandler ProgressIncrement;
        internal static void OnProgressIncrement(object sender, ProgressEventArgs args)
        {
            ProgressIncrement?.Invoke(sender, args);
        }

        internal static event ProgressFillEventHandler ProgressFill;
        internal static void OnProgressFill(object sender, ProgressEventArgs args)
        {
            ProgressFill?.Invoke(sender, args);
        }

        internal static event SelectionChangedEventHandler SelectionDidChange;
        /// <summary>
        /// Runs its handlers before returning, unlike OnSelectionChanged, although both use the
        /// same delegate and argument types.
        /// </summary>
        internal static void OnSelectionDidChanged(object sender, SelectionChangedEventArgs args)
        {
            SelectionDidChange?.Invoke(sender, args);
        }

        internal static event SelectionChangedEventHandler SelectionChanged;
        /// <summary>
        /// Posts the notification instead of raising it, so this method returns at once and
        /// handlers run later on the dispatcher's thread. Application.Current must be set, or the
        /// call throws before anything is queued. DataBind ranks below Normal and Send but above
        /// Render and Input. Queued Normal work therefore runs first, and the handlers run before a
        /// pending render pass.
        /// </summary>
        internal static void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // The lambda captures the args reference, not a copy. If the caller changes the object
            // after this call, for example setting Changed from true to false, handlers see false
            // when they finally run.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                // The event is read when the queued work runs, not when it was posted. A handler
                // attached between those two moments still receives this notification, and one
                // removed in between does not.
                SelectionChanged?.Invoke(sender, args);
            }));
        }

        internal static event SelectionBeginsToChangeEventHandler SelectionBeginsToChange;
        /// <summary>
        /// Raised synchronously, so every handler has finished with the
        /// SelectionWillChangeEventArgs before the caller continues.
        /// </summary>
        internal static void OnSelectionBeginsToChange(object sender, SelectionWillChangeEventArgs args)
        {
            SelectionBeginsToChange?.Invoke(sender, args);
        }

        internal static event FormulaTextChangedEventHandler FormulaTextChanged;
        internal static void OnFormulaTextChanged(object sender, EventArgs args)
        {
            FormulaTextChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// RequestInsertFunction and RequestInsertAutoSumFunction share one args type. A caller can
        /// read Handled on its own args object after the raise to learn whether a handler set it.
        /// </summary>
        internal static event RequestInsertFunctionEventHandler RequestInsertFunction;
        internal static void OnRequestInsertFunction(object sender, RequestInsertFunctionEventArgs args)
        {
            RequestInsertFunction?.Invoke(sender, args);
        }

        internal static event RequestInsertAutoSumFunctionEventHandler RequestInsertAutoSumFunction;
        internal static void OnRequestInsertAutoSumFunction(object sender, RequestInsertFunctionEventArgs args)
        {
            RequestInsertAutoSumFunction?.Invoke(sender, args);
        }

        internal static event RequestCellEditingEventHandler RequestCellEditing;
        /// <summary>
        /// Guards the edit before any handler sees it. Protection is checked first, then pivot
        /// tables, and the first condition that holds shows its localized message and ends the
        /// call. If both hold, only the protection message appears. The method returns nothing, so
        /// the caller cannot tell whether the request was passed on or refused.
        /// </summary>
        internal static void OnRequestCellEditing(object sender, RequestCellEditingEventArgs args)
        {
            if (ExcelLib.ProtectionForbidsSetActiveCellText())
            {
                MSMessageBox.Show(LocalizersRegistry.Localize("ProtectionPreventsCellChange"), LocalizersRegistry.Localize("SheetsApplicationName"));
                return;
            }
            if (ExcelLib.PivotTableForbidsSetActiveCellText())
            {
                MSMessageBox.Show(LocalizersRegistry.Localize("Err_CantChangePivotTable"), LocalizersRegistry.Localize("SheetsApplicationName"));
                return;
            }
            // Reached only when neither ExcelLib check forbids setting the active cell's text.
            RequestCellEditing?.Invoke(sender, args);
        }

        internal static event DocumentLoadedEventHandler DocumentLoaded;
        internal static void OnDocumentLoaded(object sender, EventArgs args)
        {
            DocumentLoaded?.Invoke(sender, args);
        }

        /// <summary>
        /// Declared with DocumentLoadedEventHandler, so one method with that signature can handle
        /// both DocumentLoaded and ActiveSheetChanged.
        /// </summary>
        internal static event DocumentLoadedEventHandler ActiveSheetChanged;
        internal static void OnActiveSheetChanged(object sender, EventArgs args)
        {
            ActiveSheetChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// Invokes the DocumentModified field the same way the raisers invoke events, so handlers
        /// on the field run synchronously in the order added.
        /// </summary>
        internal static void OnDocumentModified(object sender, DocumentModifiedEventArgs args)
        {
            DocumentModified?.Invoke(sender, args);
        }

        public static void OnAsyncTaskFinished(object sender, AsyncTaskFinishedEventArgs args)
        {
            AsyncTaskFinished?.Invoke(sender, args);
        }

        internal static event SheetInsertedEventHandler SheetInserted;
        /// <summary>
        /// The sheet raisers are public while their events are internal. Code outside this assembly
        /// can therefore raise sheet insertion, change and deletion but cannot subscribe to them.
        /// </summary>
        public static void OnSheetInserted(object sender, SheetInsertedEventArgs args)
        {
            SheetInserted?.Invoke(sender, args);
        }

        internal static event SheetsChangedEventHandler SheetsChanged;
        public static void OnSheetsChanged(object sender, EventArgs args)
        {
            SheetsChanged?.Invoke(sender, args);
        }

        internal static event SheetDeletedEventHandler SheetDeleted;
        public static void OnSheetDeleted(object sender, SheetDeletedEventArgs args)
        {
            SheetDeleted?.Invoke(sender, args);
        }

        /// <summary>
        /// FinishedCellEditing and PreFinishedCellEditing are separate events with the same
        /// BooleanEventArgs type, and any ordering between them comes from the callers.
        /// </summary>
        internal static event FinishedCellEditingEventHandler FinishedCellEditing;
        public static void OnFinishedCellEditing(object sender, BooleanEventArgs args)
        {
            FinishedCellEditing?.Invoke(sender, args);
        }

        internal static event PreFinishCellEditingEventHandler PreFinishedCellEditing;
        public static void OnPreFinishedCellEditing(object sender, BooleanEventArgs args)
        {
            PreFinishedCellEditing?.Invoke(sender, args);
        }

        internal static event RequestResizeRowColumnHandler RequestResizeRowColumn;
        /// <summary>
        /// The row or column resize, page-break and print-area requests pass their start positions
        /// and limits to handlers exactly as the caller filled them.
        /// </summary>
        public static void OnRequestResizeRowColumn(object sender, RequestRowColumnResizeArg args)
        {
            RequestResizeRowColumn?.Invoke(sender, args);
        }

        internal static event RequestMovePageBreakHandler RequestMovePageBreak;
        public static void OnRequestMovePageBreaks(object sender, RequestMovePageBreakArg args)
        {
            RequestMovePageBreak?.Invoke(sender, args);
        }

        internal static event RequestResizePrintAreaHandler RequestResizePrintArea;
        public static void OnRequestResizePrintArea(object sender, RequestResizePrintAreaArg args)
        {
            RequestResizePrintArea?.Invoke(sender, args);
        }

        internal static event RequestDragAndDropSheetsHandler RequestDragAndDropSheets;
        internal static void OnRequestDragAndDropSheets(object sender, RequestDragAndDropSheetsArgs args)
        {
            RequestDragAndDropSheets?.Invoke(sender, args);
        }

        internal static event ObjectSelectedEventHandler ObjectSelected;
        /// <summary>
        /// Wraps objectId in a new IntEventArgs. The null-conditional skips evaluating the
        /// arguments when no handler is attached, so the wrapper is only allocated when someone is
        /// listening.
        /// </summary>
        public static void OnObjectSelected(object sender, int objectId)
        {
            ObjectSelected?.Invoke(sender, new IntEventArgs(objectId));
        }

        internal static event ObjectPositionChangeEventHandler ObjectPositionChanged;
        public static void OnObjectPositionChanged(object sender, int objectId)
        {
            ObjectPositionChanged?.Invoke(sender, new IntEventArgs(objectId));
        }

        internal static event ObjectRotationChangeEventHandler ObjectRotatitionChanged;
        public static void OnObjectRotatitionChanged(object sender, int objectId)
        {
            ObjectRotatitionChanged?.Invoke(sender, new IntEventArgs(objectId));
        }

        internal static event ObjectRemovedEventHandler ObjectRemoved;
        public static void OnObjectRemoved(object sender, int objectId)
        {
            ObjectRemoved?.Invoke(sender, new IntEventArgs(objectId));
        }

        internal static event UpdateButtonsEventHandler UpdateButtons;

        internal static event CommandDidExecuteEventHandler CommandDidExecute;
        /// <summary>
        /// Creates one IntEventArgs per raise, and every handler of that raise receives the same
        /// instance.
        /// </summary>
        internal static void OnCommandDidExecute(object sender, int objectId)
        {
            CommandDidExecute?.Invoke(sender, new IntEventArgs(objectId));
        }

        internal static void OnUpdateButtons(object sender, EventArgs args)
        {
            UpdateButtons?.Invoke(sender, args);
        }

        internal static event AutoFillStartedEventHandler AutoFillStarted;
        internal static void OnAutoFillStarted(object sender, EventArgs args)
        {
            AutoFillStarted?.Invoke(sender, args);
        }

        internal static event SelectedObjectNeedsRedrawEventHandler SelectedObjectNeedsRedraw;
        internal static void OnSelectedObjectNeedsRedraw(object sender, IntEventArgs args)
        {
            SelectedObjectNeedsRedraw?.Invoke(sender, args);
        }

        internal static event ReferencesStateChangedHandler ReferencesStateChanged;
        internal static void OnReferencesStateChanged(object sender, ReferencesStateChangedArgs args)
        {
            ReferencesStateChanged?.Invoke(sender, args);
        }

        internal static event ReferencePickedEventHandler ReferencePicked;
        internal static void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            ReferencePicked?.Invoke(sender, args);
        }

        /// <summary>
        /// ReferenceReplaced and ReferenceChanged both carry ReferenceReplacedArgs, so the same
        /// position, length, sheet name and range reach either set of handlers.
        /// </summary>
        internal static event ReferenceReplacedEventHandler ReferenceReplaced;
        internal static void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            ReferenceReplaced?.Invoke(sender, args);
        }

        internal static event ReferenceChangedEventHandler ReferenceChanged;
        internal static void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            ReferenceChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// The four BrowseForArg events are named for the stages Starting, Started, Finishing and
        /// Finished. Each is raised independently with plain EventArgs, so their sequence depends
        /// entirely on the callers.
        /// </summary>
        internal static event BrowseForArgFinishedEventHandler BrowseForArgFinished;
        internal static void OnBrowseForArgFinished(object sender, EventArgs args)
        {
            BrowseForArgFinished?.Invoke(sender, args);
        }

        internal static event BrowseForArgFinishingEventHandler BrowseForArgFinishing;
        internal static void OnBrowseForArgFinishing(object sender, EventArgs args)
        {
            BrowseForArgFinishing?.Invoke(sender, args);
        }

        internal static event BrowseForArgStartedEventHandler BrowseForArgStarted;
        internal static void OnBrowseForArgStarted(object sender, EventArgs args)
        {
            BrowseForArgStarted?.Invoke(sender, args);
        }

        internal static event BrowseForArgStartingEventHandler BrowseForArgStarting;
        internal static void OnBrowseForArgStarting(object sender, EventArgs args)
        {
            BrowseForArgStarting?.Invoke(sender, args);
        }

        internal static event ZoomChangedEventHandler ZoomChanged;
        internal static void OnZoomChanged(object sender, EventArgs args)
        {
            ZoomChanged?.Invoke(sender, args);
        }

        internal static event EndScrollDragEventHandler EndScrollDrag;
        /// <summary>
        /// The scroll-drag raisers forward the WPF mouse arguments unchanged, so handlers can read
        /// button and position data from the original input event.
        /// </summary>
        internal static void OnEndScrollDrag(object sender, MouseButtonEventArgs args)
        {
            EndScrollDrag?.Invoke(sender, args);
        }

        internal static event MoveScrollDragEventHandler MoveScrollDrag;
        internal static void OnMoveScrollDrag(object sender, MouseEventArgs args)
        {
            MoveScrollDrag?.Invoke(sender, args);
        }

        /// <summary>
        /// Cell drag and drop uses three argument shapes: plain EventArgs at the start,
        /// RectEventArgs for each position change and CellsDragAndDropEventArgs at the end.
        /// </summary>
        internal static event CellsDragAndDropStartedEventHandler CellsDragAndDropStarted;
        internal static void OnCellsDragAndDropStarted(object sender, EventArgs args)
        {
            CellsDragAndDropStarted?.Invoke(sender, args);
        }

        internal static event CellsDragAndDropEndedEventHandler CellsDragAndDropEnded;
        internal static void OnCellsDragAndDropEnded(object sender, CellsDragAndDropEventArgs args)
        {
            CellsDragAndDropEnded?.Invoke(sender, args);
        }

        internal static event CellsDragAndDropPositionChangedEventHandler CellsDragAndDropPositionChanged;
        internal static void OnCellsDragAndDropPositionChanged(object sender, RectEventArgs args)
        {
            CellsDragAndDropPositionChanged?.Invoke(sender, args);
        }

        internal static event WindowIsClosingEventHandler WindowIsClosing;
        internal static void OnWindowIsClosing(object sender, EventArgs args)
        {
            WindowIsClosing?.Invoke(sender, args);
        }

        internal static event CanCloseApplicationEventHandler CanCloseApplication;
        /// <summary>
        /// Passes the caller's BooleanEventArgs to the handlers. Any answer they give has to come
        /// back through that object, since the method itself returns nothing.
        /// </summary>
        internal static void OnCanCloseApplication(object sender, BooleanEventArgs args)
        {
            CanCloseApplication?.Invoke(sender, args);
        }

        internal static event OverlayStateChangedEventHandler OverlayStateChanged;
        internal static void OnOverlayStateChanged(object sender, BooleanEventArgs args)
        {
            OverlayStateChanged?.Invoke(sender, args);
        }

        internal static event DefinedNamesChangedEventHandler DefinedNamesChanged;
        internal static void OnDefinedNamesChanged(object sender, EventArgs args)
        {
            DefinedNamesChanged?.Invoke(sender, args);
        }

        internal static event MainViewWillTakeFocusEventHandler MainViewWillTakeFocus;
        internal static void OnMainViewWillTakeFocus(object sender, EventArgs args)
        {
            MainViewWillTakeFocus?.Invoke(sender, args);
        }

        internal static event MainViewShouldTakeFocusEventHandler MainViewShouldTakeFocus;
        internal static void OnMainViewShouldTakeFocus(object sender, EventArgs args)
        {
            MainViewShouldTakeFocus?.Invoke(sender, args);
        }

        internal static event MainViewForbidTakingFocusEventHandler MainViewForbidTakingFocusOnSheetChange;
        /// <summary>
        /// Among the focus-related raisers here, this is the only one whose argument is not plain
        /// EventArgs.
        /// </summary>
        internal static void OnMainViewForbidTakingFocusOnSheetChange(object sender, BooleanEventArgs args)
        {
            MainViewForbidTakingFocusOnSheetChange?.Invoke(sender, args);
        }

        internal static event SelectionExpanded SelectionExpanded;
        internal static void OnSelectionExpanded(object sender, SelectionExpandedEventArgs args)
        {
            SelectionExpanded?.Invoke(sender, args);
        }

        internal static event RequestSheetNameEditingHandler RequestSheetNameEditing;
        internal static void OnRequestSheetNameEditing(object sender, EventArgs args)
        {
            RequestSheetNameEditing?.Invoke(sender, args);
        }

        internal static event BadFormulaHandler BadFormula;
        internal static void OnBadFormula(object sender, EventArgs args)
        {
            BadFormula?.Invoke(sender, args);
        }

        internal static event ConditionalFormatsChangedHandler ConditionalFormatsChanged;
        internal static void OnConditionalFormatsChanged(object sender, EventArgs args)
        {
            ConditionalFormatsChanged?.Invoke(sender, args);
        }

        internal static event ExcelErrorHandler ExcelError;
        /// <summary>
        /// Passes ExcelErrorEventArgs straight through. No message is shown here, unlike the
        /// refusal path in OnRequestCellEditing.
        /// </summary>
        internal static void OnExcelError(object sender, ExcelErrorEventArgs args)
        {
            ExcelError?.Invoke(sender, args);
        }

        internal static event ReferenceBorderClickedHandler ReferenceBorderClicked;
        internal static void OnReferenceBorderClicked(object sender, ReferernceBorderClickedEventArgs args)
        {
            ReferenceBorderClicked?.Invoke(sender, args);
        }

        internal static event CancelModeRequestedHandler CancelModeRequested;
        /// <summary>
        /// CancelModeRequested and EnterModeRequested take the same ModeEventArgs, so handlers read
        /// its mode field to see which mode the request concerns.
        /// </summary>
        internal static void OnCancelModeRequested(object sender, ModeEventArgs args)
        {
            CancelModeRequested?.Invoke(sender, args);
        }

        internal static event EnterModeRequestedHandler EnterModeRequested;
        internal static void OnEnterModeRequested(object sender, ModeEventArgs args)
        {
            EnterModeRequested?.Invoke(sender, args);
        }

        internal static event StructuredTableChangedEventHandler StructuredTableChanged;
        /// <summary>
        /// Unlike every other raiser, sender is typed as ExcelViewerBridge, so only that type can
        /// be passed in here.
        /// </summary>
        internal static void OnStructuredTableChanged(ExcelViewerBridge sender, IntEventArgs args)
        {
            StructuredTableChanged?.Invoke(sender, args);
        }

        internal static event StartSaveFileEventHandler StartSaveFile;
        internal static void OnStartSaveFile(object sender, EventArgs args)
        {
            StartSaveFile?.Invoke(sender, args);
        }

        internal static event AutoFilterChangedEventHandler AutoFilterChanged;
        internal static void OnAutoFilterChanged(object sender, EventArgs args)
        {
            AutoFilterChanged?.Invoke(sender, args);
        }

        internal static event SelectedChartTypeChangedHandler SelectedChartTypeChanged;
        internal static void OnSelectedChartTypeChanged(object sender, EventArgs args)
        {
            SelectedChartTypeChanged?.Invoke(sender, args);
        }

        internal static event ActiveSheetColorChangedHandler ActiveSheetColorChanged;
        internal static void OnActiveSheetColorChanged(object sender, EventArgs args)
        {
            ActiveSheetColorChanged?.Invoke(sender, args);
        }

        internal static event ChartPreviewRequestedHandler ChartPreviewRequested;
        internal static void OnChartPreviewRequested(object sender, ChartPreviewEventArgs args)
        {
            ChartPreviewRequested?.Invoke(sender, args);
        }

        internal static event ChartPreviewCanceledHandler ChartPreviewCanceled;
        internal static void OnChartPreviewCanceled(object sender, EventArgs args)
        {
            ChartPreviewCanceled?.Invoke(sender, args);
        }

        internal static event PrintOptionsChangedHandler PrintOptionsChanged;
        internal static void OnPrintOptionsChanged(object sender, EventArgs args)
        {
            PrintOptionsChanged?.Invoke(sender, args);
        }

        internal static event SharedSettingsChangedHandler SharedSettingsChanged;
        /// <summary>
        /// SharedSettingsChanged, like the sidebar events below, carries PropertyChangedEventArgs,
        /// so handlers can use PropertyName to tell which value changed.
        /// </summary>
        internal static void OnSharedSettingsChanged(object sender, PropertyChangedEventArgs args)
        {
            SharedSettingsChanged?.Invoke(sender, args);
        }

        internal static event PrinterChangedHandler PrinterChanged;
        internal static void OnPrinterChanged(object sender, EventArgs args)
        {
            PrinterChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// OutlineHeaderSelected and OutlineGroupButtonPressed both pass OutlineSelectionEventArgs,
        /// with IsForRows and Index as set by the caller.
        /// </summary>
        internal static event OutlineHeaderSelected OutlineHeaderSelected;
        internal static void OnOutlineHeaderSelected(object sender, OutlineSelectionEventArgs args)
        {
            OutlineHeaderSelected?.Invoke(sender, args);
        }

        internal static event OutlineGroupButtonPressed OutlineGroupButtonPressed;
        internal static void OnOutlineGroupButtonPressed(object sender, OutlineSelectionEventArgs args)
        {
            OutlineGroupButtonPressed?.Invoke(sender, args);
        }

        internal static event CopyCutRangeChangedHandler CopyCutRangeChanged;
        /// <summary>
        /// Takes only a sender. CopyCutRangeChanged, ClipboardChanged, SheetRenamed, FiltersChanged
        /// and TopLeftPositionChanged carry no args object, so nothing about the change travels
        /// with them.
        /// </summary>
        internal static void OnCopyCutRangeChanged(object sender)
        {
            CopyCutRangeChanged?.Invoke(sender);
        }

        internal static event ActiveSheetRtlChangedHandler ActiveSheetRtlChanged;
        internal static void OnActiveSheetRtlChanged(object sender, EventArgs args)
        {
            ActiveSheetRtlChanged?.Invoke(sender, args);
        }

        internal static event TopFormulaBoxShouldTakeFocusHandler TopFormulaBoxShouldTakeFocus;
        internal static void OnTopFormulaBoxShouldTakeFocus(object sender, EventArgs args)
        {
            TopFormulaBoxShouldTakeFocus?.Invoke(sender, args);
        }

        internal static event LastFormulaBoxShouldTakeFocusHandler LastFormulaBoxShouldTakeFocus;
        internal static void OnLastFormulaBoxShouldTakeFocus(object sender, EventArgs args)
        {
            LastFormulaBoxShouldTakeFocus?.Invoke(sender, args);
        }

        internal static event CloseFunctionsHandler CloseFunctions;
        internal static void OnCloseFunctions(object sender, EventArgs args)
        {
            CloseFunctions?.Invoke(sender, args);
        }

        internal static event UndoRedoEventHandler UndoRedoEvent;
        /// <summary>
        /// UndoRedoEvent and UndoRedoFinished share a delegate type and UndoRedoEventArgs. IsUndo
        /// tells handlers which direction was taken, and their relative order comes from the
        /// callers.
        /// </summary>
        internal static void OnUndoRedoEventHandler(object sender, UndoRedoEventArgs args)
        {
            UndoRedoEvent?.Invoke(sender, args);
        }

        internal static event UndoRedoEventHandler UndoRedoFinished;
        internal static void OnUndoRedoEventFinished(object sender, UndoRedoEventArgs args)
        {
            UndoRedoFinished?.Invoke(sender, args);
        }

        internal static event ClipboardChangedHandler ClipboardChanged;
        internal static void OnClipboardChanged(object sender)
        {
            ClipboardChanged?.Invoke(sender);
        }

        internal static event ActiveSheetProtectionChangedHandler ActiveSheetProtectionChanged;
        internal static void OnActiveSheetProtectionChanged(object sender, EventArgs args)
        {
            ActiveSheetProtectionChanged?.Invoke(sender, args);
        }

        internal static event SheetRenamedHandler SheetRenamed;
        internal static void OnSheetRenamed(object sender)
        {
            SheetRenamed?.Invoke(sender);
        }

        internal static event FiltersChangedHandler FiltersChanged;
        internal static void OnFiltersChanged(object sender)
        {
            FiltersChanged?.Invoke(sender);
        }

        internal static event TopLeftPositionChangedHandler TopLeftPositionChanged;
        internal static void OnTopLeftPositionChanged(object sender)
        {
            TopLeftPositionChanged?.Invoke(sender);
        }

        internal static event ShapeSidebarChangedHandler ShapeSidebarChanged;
        internal static void OnShapeSidebarChanged(object sender, PropertyChangedEventArgs e)
        {
            ShapeSidebarChanged?.Invoke(sender, e);
        }

        internal static event SideBarClosedHandler SideBarClosed;
        internal static void OnSideBarClosed(object sender, PropertyChangedEventArgs e)
        {
            SideBarClosed?.Invoke(sender, e);
        }

        internal static event SideBarOpenHandler SideBarOpen;
        internal static void OnSideBarOpen(object sender, PropertyChangedEventArgs e)
        {
            SideBarOpen?.Invoke(sender, e);
        }

        internal static event PivotExpandButtonPressed PivotExpandButtonPressed;
        internal static void OnPivotExpandButtonPressed(object sender, EventArgs args)
        {
            PivotExpandButtonPressed?.Invoke(sender, args);
        }

        /// <summary>
        /// The formula-box editor and font notifications each take their own args type and simply
        /// forward it. None of them adds any checks or queuing.
        /// </summary>
        internal static event FormulaBoxEditorUpdate FormulaBoxEditorUpdate;
        internal static void OnFormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs args)
        {
            FormulaBoxEditorUpdate?.Invoke(sender, args);
        }

        internal static event FormulaBoxFontUpdate FormulaBoxFontUpdate;
        internal static void OnFormulaBoxFontUpdate(object sender, FormulaBoxFontUpdateEventArgs args)
        {
            FormulaBoxFontUpdate?.Invoke(sender, args);
        }

        internal static event FormulaBoxSelectedFontChanged FormulaBoxSelectedFontChanged;
        internal static void OnFormulaBoxSelectedFontChanged(object sender, FormulaBoxSelectedFontChangedEventArgs args)
        {
            FormulaBoxSelectedFontChanged?.Invoke(sender, args);
        }

        internal static event FormulaBoxSelectionChanged FormulaBoxSelectionChanged;
        internal static void OnFormulaBoxSelectionChanged(object sender, FormulaBoxSelectionChangedEventArgs args)
        {
            FormulaBoxSelectionChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// The reverse of the sheet events: ReturnFocus is public, so code outside this assembly
        /// can attach handlers, but only this assembly can raise it through the internal
        /// OnReturnFocus.
        /// </summary>
        public static event ReturnFocus ReturnFocus;
        internal static void OnReturnFocus(object sender, EventArgs args)
        {
            ReturnFocus?.Invoke(sender, args);
        }

        internal static event FormulaBoxEditingStarted FormulaBoxEditingStarted;
        internal static void OnFormulaBoxEditingStarted(object sender, EventArgs args)
        {
            FormulaBoxEditingStarted?.Invoke(sender, args);
        }

        internal static event FormulaBoxRequestFontFormatDialog FormulaBoxRequestFontFormatDialog;
        internal static void OnFormulaBoxRequestFontFormatDialog(object sender, FormulaBoxRequestFontFormatDialogEventArgs args)
        {
            FormulaBoxRequestFontFormatDialog?.Invoke(sender, args);
        }

        internal static event FormulaBoxRequestPaste FormulaBoxRequestPaste;
        internal static void OnFormulaBoxRequestPaste(object sender, FormulaBoxRequestPasteEventArgs args)
        {
            FormulaBoxRequestPaste?.Invoke(sender, args);
        }

        internal static event FormulaBoxUndoRedo FormulaBoxUndoRedo;
        /// <summary>
        /// The formula-box undo path reuses UndoRedoEventArgs and UndoRedoStateEventArgs, so it
        /// reports the same IsUndo, CanUndo and CanRedo values. It does so through separate events
        /// with separate handler lists.
        /// </summary>
        internal static void OnFormulaBoxUndoRedo(object sender, UndoRedoEventArgs args)
        {
            FormulaBoxUndoRedo?.Invoke(sender, args);
        }

        internal static event FormulaBoxUndoRedoState FormulaBoxUndoRedoState;
        internal static void OnFormulaBoxUndoRedoState(object sender, UndoRedoStateEventArgs args)
        {
            FormulaBoxUndoRedoState?.Invoke(sender, args);
        }

        internal static event LongOperationEndedHandler LongOperationEnded;
        /// <summary>
        /// LongOperationEnded and the remaining raisers below pass only sender and plain EventArgs.
        /// Nothing about what ended or changed travels with the notification itself.
        /// </summary>
        internal static void OnLongOperationEnded(object sender, EventArgs args)
        {
            LongOperationEnded?.Invoke(sender, args);
        }

        internal static event ExternalFilesChangedHandler ExternalFilesChanged;
        internal static void OnExternalFilesChanged(object sender, EventArgs args)
        {
            ExternalFilesChanged?.Invoke(sender, args);
        }

        internal static event ChartDataRangeChangedHandler ChartDataRangeChanged;
        internal static void OnChartDataRangeChanged(object sender, EventArgs args)
        {
            ChartDataRangeChanged?.Invoke(sender, args);
        }

        internal static event ChartRefsChangedHandler ChartRefsChanged;
        internal static void OnChartRefsChanged(object sender, EventArgs args)
        {
            ChartRefsChanged?.Invoke(sender, args);
        }
    }
}
