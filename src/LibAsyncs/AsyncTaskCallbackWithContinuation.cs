/*
 * Adapts a caller-supplied Action<bool> into a library AsyncTaskCallback. When the library calls
 * End, the continuation, a status-text reset and a command requery are queued on the application
 * dispatcher, in that order. Progress is reported through the document view model.
 */
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Spreadsheet.LibAsyncs
{
    public class AsyncTaskCallbackWithContinuation : AsyncTaskCallback
    {
        private Action<bool> _continuation;

        public int Error { get; set; }

        public AsyncTaskCallbackWithContinuation(Action<bool> continuation)
        {
            _continuation = continuation;
        }

        public void End(bool result)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // If the continuation throws, the status reset and command requery below are
                // skipped.
                _continuation(result);
                ViewModelsFactory.DocumentViewModel.StatusText = OfficeSuite.Localization.LocalizersRegistry.Localize("ReadyStatusText"); ;
                CommandManager.InvalidateRequerySuggested();
            }));
        }

        public ProgressBar Progress()
        {
            return ViewModelsFactory.DocumentViewModel;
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
}
