/*
 * Shows a print operation's progress in a modal WPF dialog bound to this object and lets the user
 * cancel it. Start clears the shared _finished flag and queues a UI callback that polls the flag
 * for about one second, so the dialog only appears if the operation is still running. Progress
 * pushes scaled values through PropertyChanged. DoCancel and End set the flag under the mutex and
 * close the dialog. Progress, SetDescription and ChangeState return the negated flag, telling the
 * caller whether to go on.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MSAppNS;
using Spreadsheet.Dialogs;

namespace Spreadsheet.ProgressTrackers
{
    public class PrintProgressTrackerWithDialog : ExcelLibInterop.ProgressBar, INotifyPropertyChanged
    {
        /// <summary>
        /// Created once per tracker and bound to this object through DataContext, so Title,
        /// ProgressValue and CancelCommand feed it.
        /// </summary>
        ProgressDialog dlg = new ProgressDialog();
        /// <summary>
        /// Guards _finished, which is set from the calling thread and the cancel command and polled
        /// on the dispatcher.
        /// </summary>
        Mutex _m = new Mutex();
        bool _finished = false;
        private DelegateCommand _cancel_cmd = null;
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public string OperationName { get; set; }
        public double ProgressValue { get; set; }
        public bool IsIndeterminate { get { return false; } }
        string _title = String.Empty;
        public string Title { get { return _title; } }
        public ICommand CancelCommand { get { return _cancel_cmd; } }
        public PrintProgressTrackerWithDialog(string title)
        {
            _title = title;
            _cancel_cmd = new DelegateCommand((arg) => { DoCancel(); });
        }

        public bool Start(string operation)
        {
            _m.WaitOne();
            _finished = false;
            _m.ReleaseMutex();
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.DataBind,
                new Action(() =>
                {
                    // Ten 100 ms waits, about one second, checking the flag each time; if End or
                    // DoCancel sets it first, the dialog is never shown.
                    for (int i = 0; i < 10; ++i)
                    {
                        Thread.Sleep(100);
                        _m.WaitOne();
                        bool fin = _finished;
                        _m.ReleaseMutex();
                        if (fin)
                        {
                            return;
                        }
                    }
                    dlg.DataContext = this;
                    dlg.ShowDialog();
                }));
            return true;
        }

        void DoCancel()
        {
            _m.WaitOne();
            try
            {
                if (!_finished)
                {
                    ExcelLibInterop.ExcelLib.SetOperationCancelled();
                    _finished = true;
                    // Closes the dialog on the UI thread before the mutex is released; the
                    // IsClosing and IsVisible checks skip a dialog that is already closing or was
                    // never shown.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!dlg.IsClosing && dlg.IsVisible)
                        {
                            dlg.Close();
                        }
                    }));
                }
            }
            finally
            {
                _m.ReleaseMutex();
            }
        }
        public bool SetDescription(string descr)
        {
            _title = descr;
            return !_finished;
        }

        public bool Progress(double val)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // val is scaled by 100 for the bar, so 0.42 becomes 42.
                ProgressValue = val * 100;
                RaisePropertyChanged("ProgressValue");
            }));
            // Returns false after End or a cancel, so the caller can stop.
            return !_finished;
        }

        public bool ChangeState(bool indetermined)
        {
            return !_finished;
        }

        public void End()
        {
            _m.WaitOne();
            _finished = true;
            _m.ReleaseMutex();
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (dlg.IsVisible)
                    {
                        dlg.Close();
                    }
                }));
        }
    }
}
