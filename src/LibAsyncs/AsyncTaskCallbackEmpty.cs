/*
 * Completes a string task with an empty result when a library operation ends, then resets the
 * status text and requeries commands on the UI thread. Start must run before End, because Start is
 * what creates the task source.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using Spreadsheet.ViewModels;
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Spreadsheet.LibAsyncs
{
    class AsyncTaskCallbackEmpty : AsyncTaskCallback
    {
        public TaskCompletionSource<string> taskCompletionSource;
        public int Error;

        public void End(bool result)
        {
            taskCompletionSource.SetResult("");
            // BeginInvoke queues the work instead of waiting for it, so End returns at once even
            // when it is called off the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
                CommandManager.InvalidateRequerySuggested();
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
