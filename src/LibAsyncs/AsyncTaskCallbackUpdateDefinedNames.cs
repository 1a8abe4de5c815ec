/*
 * Completes a string task with an empty result when a library operation ends. Then, on the UI
 * thread at idle priority, it raises the defined-names-changed event and restores the ready status
 * text. Start must run before End, because Start creates the task source.
 */
using ExcelLibInterop;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.LibAsyncs
{
    class AsyncTaskCallbackUpdateDefinedNames : AsyncTaskCallback
    {
        public TaskCompletionSource<string> taskCompletionSource;
        public int Error;

        public void End(bool result)
        {
            taskCompletionSource.SetResult("");
            // Both steps touch UI state, so they are queued to the dispatcher instead of running
            // on the caller's thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                GlobalControlEvents.OnDefinedNamesChanged(this, EventArgs.Empty);
                ViewModelsFactory.DocumentViewModel.StatusText = OfficeSuite.Localization.LocalizersRegistry.Localize("ReadyStatusText");
            }));
        }

        public ProgressBar Progress()
        {
            return null;
        }

        public bool Start()
        {
            taskCompletionSource = new TaskCompletionSource<string>();
            return true;
        }

        public void SetError(int error)
        {
            Error = error;
        }
    }
}
