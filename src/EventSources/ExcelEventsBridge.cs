/*
 * Receives document events from the spreadsheet library and re-raises them as application events
 * on a dispatcher thread. OnEvent queues each event onto the WPF dispatcher. The queued
 * HandleEventOnNextRunCycle first hands the event back to ExcelLib.DeliverEvent with a callback
 * chosen by event type. It then maps the event type to a GlobalControlEvents notification or to
 * one of this bridge's own events. The two callback classes finish formula-error and
 * data-validation processing, and the formula-error one posts FormulaError back through the bridge
 * that created it.
 */
using ExcelLibInterop;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.EventSources
{

    /// <summary>
    /// Callback created fresh for each formula-error event and bound to the bridge that delivered
    /// it.
    /// </summary>
    internal class FormulaErrorAsync : AsyncTaskCallback
    {
        ExcelEventsBridge _bridge;

        public int Error { get; private set; }

        internal FormulaErrorAsync(ExcelEventsBridge bridge)
        {
            _bridge = bridge;
        }

        /// <summary>
        /// The result flag is ignored. UpdateEditing runs on whichever thread calls End. The
        /// FormulaError event is deferred to the application dispatcher so its handlers run there.
        /// </summary>
        public void End(bool result)
        {
            ViewModels.ViewModelsFactory.DocumentViewModel.UpdateEditing();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                _bridge.OnFormulaError(EventArgs.Empty);
            }));
        }

        /// <summary>
        /// Returning null supplies no progress reporter for this task.
        /// </summary>
        public ProgressBar Progress()
        {
            return null;
        }

        /// <summary>
        /// Always reports true; no setup is done before the task.
        /// </summary>
        public bool Start()
        {
            return true;
        }

        /// <summary>
        /// Only records the code; End does not consult it.
        /// </summary>
        public void SetError(int error)
        {
            Error = error;
        }
    }

    /// <summary>
    /// Same callback shape as FormulaErrorAsync, but End only refreshes editing state and raises no
    /// event.
    /// </summary>
    internal class DataValidationAsync : AsyncTaskCallback
    {
        ExcelEventsBridge _bridge;

        public int Error { get; private set; }

        internal DataValidationAsync(ExcelEventsBridge bridge)
        {
            _bridge = bridge;
        }

        public void End(bool result)
        {
            ViewModels.ViewModelsFactory.DocumentViewModel.UpdateEditing();
        }

        public ProgressBar Progress()
        {
            return null;
        }

        public bool Start()
        {
            return true;
        }

        public void SetError(int error)
        {
            Error = error;
        }
    }

    class ExcelEventsBridge : EventsSubscriber
    {
        internal event FormulaUpdatedEventHandler FormulaUpdated;
        protected void OnFormulaUpdated(EventArgs args)
        {
            if (FormulaUpdated != null)
            {
                FormulaUpdated(this, args);
            }
        }

        internal event FormulaErrorEventHandler FormulaError;
        /// <summary>
        /// Internal rather than protected because FormulaErrorAsync raises it from its queued
        /// dispatcher action.
        /// </summary>
        internal void OnFormulaError(EventArgs args)
        {
            FormulaError?.Invoke(this, args);
        }

        internal event CellsNeedRedrawEventHandler CellsNeedRedraw;
        protected void OnCellsNeedRedraw(EventArgs args)
        {
            if (CellsNeedRedraw != null)
            {
                CellsNeedRedraw(this, args);
            }
        }

        internal ExcelEventsBridge()
        {
        }

        /// <summary>
        /// Runs on the dispatcher after OnEvent queues it, and always returns true. Example:
        /// evtSheetInserted with errCode 2 first goes to DeliverEvent with a null callback. It then
        /// raises SheetInserted with InsertedSheetIndex 2.
        /// </summary>
        internal bool HandleEventOnNextRunCycle(int EventType, DocEventData data)
        {
            switch (EventType)
            {
                // Load and save set the document view model busy before delivery and pass the view
                // model itself as the callback; nothing here clears the flag.
                case (int)EDocEvents.evtSaveDocLoading:
                case (int)EDocEvents.evtSaveDocSaving:
                    ViewModels.ViewModelsFactory.DocumentViewModel.IsInLongOperation = true;
                    ExcelLib.DeliverEvent(EventType, data, ViewModels.ViewModelsFactory.DocumentViewModel);
                    break;
                case (int)EDocEvents.evtFmlError:
                    ExcelLib.DeliverEvent(EventType, data, new FormulaErrorAsync(this));
                    break;
                case (int)EDocEvents.evtDataValidationInternal:
                    ExcelLib.DeliverEvent(EventType, data, new DataValidationAsync(this));
                    break;
                // All other event types are delivered with no callback.
                default:
                    ExcelLib.DeliverEvent(EventType, data, null);
                    break;
            }
            // Runs after DeliverEvent for every event type; types not listed here raise nothing.
            switch ((EDocEvents)EventType)
            {
                case EDocEvents.evtDocLoaded:
                    GlobalControlEvents.OnDocumentLoaded(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtAsyncTaskFinished:
                    // The library is told the async command finished, then the same code is
                    // forwarded as the task result.
                    ExcelLib.FinishAsyncCommand(data.errCode);
                    GlobalControlEvents.OnAsyncTaskFinished(this, new EventSources.AsyncTaskFinishedEventArgs { result = data.errCode });
                    break;
                case EDocEvents.evtFmlUpdate:
                    OnFormulaUpdated(EventArgs.Empty);
                    break;
                case EDocEvents.evtProgressShow:
                    // For all four progress events, errCode is passed through unchanged as
                    // progressIncrement.
                    GlobalControlEvents.OnProgressShow(this, new EventSources.ProgressEventArgs { progressIncrement = data.errCode });
                    break;
                case EDocEvents.evtProgressHide:
                    GlobalControlEvents.OnProgressHide(this, new EventSources.ProgressEventArgs { progressIncrement = data.errCode });
                    break;
                case EDocEvents.evtProgressIncrement:
                    GlobalControlEvents.OnProgressIncrement(this, new EventSources.ProgressEventArgs { progressIncrement = data.errCode });
                    break;
                case EDocEvents.evtProgressFill:
                    GlobalControlEvents.OnProgressFill(this, new EventSources.ProgressEventArgs { progressIncrement = data.errCode });
                    break;
                case EDocEvents.evtCellsNeedsRedraw:
                    OnCellsNeedRedraw(EventArgs.Empty);
                    break;
                case EDocEvents.evtActiveSheet:
                    GlobalControlEvents.OnActiveSheetChanged(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtSheetInserted:
                    // For sheet insertion and deletion, errCode carries the sheet index.
                    GlobalControlEvents.OnSheetInserted(this, new EventSources.SheetInsertedEventArgs { InsertedSheetIndex = data.errCode });
                    break;
                case EDocEvents.evtSheetDeleted:
                    GlobalControlEvents.OnSheetDeleted(this, new EventSources.SheetDeletedEventArgs { DeletedSheetIndex = data.errCode });
                    break;
                case EDocEvents.evtCopyCutRangeChanged:
                    GlobalControlEvents.OnCopyCutRangeChanged(this);
                    break;
                case EDocEvents.evtRtlViewChanged:
                    GlobalControlEvents.OnActiveSheetRtlChanged(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtSheetVisiblityChanged:
                    GlobalControlEvents.OnSheetsChanged(this, EventArgs.Empty);
                    break;
                case EDocEvents.evtClipboardChanged:
                    GlobalControlEvents.OnClipboardChanged(this);
                    break;
                case EDocEvents.evtSheetRenamed:
                    GlobalControlEvents.OnSheetRenamed(this);
                    break;
                case EDocEvents.evtFiltersChanged:
                    GlobalControlEvents.OnFiltersChanged(this);
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns true at once, before handling happens, so the caller never sees the outcome of
        /// the queued work.
        /// </summary>
        public override bool OnEvent(int EventType, DocEventData data, string docId)
        {
            Dispatcher dispatcher = null;
            // Without a WPF Application or its dispatcher, falls back to
            // Dispatcher.CurrentDispatcher, which creates one for the calling thread if needed.
            // Queued work then runs only if that thread processes its dispatcher queue.
            if (Application.Current == null || Application.Current.Dispatcher == null)
            {
                dispatcher = Dispatcher.CurrentDispatcher;
            }
            else
            {
                dispatcher = Application.Current.Dispatcher;
            }

            // The event type and data object are captured by the closure and read only when the
            // queued call runs.
            dispatcher.BeginInvoke(new Action(() =>
            {
                HandleEventOnNextRunCycle(EventType, data);
            }));

            return true;
        }

        /// <summary>
        /// No cleanup is performed on release.
        /// </summary>
        public override void Release()
        {
        }
    }
}
