/*
 * Reports print progress in the document view model while the spreadsheet library prints, layered
 * on the cancellable task tracker it extends. Start and Finish post status text to the UI thread
 * without waiting. The page count is kept in _value, and the Track(uint) and Increase overloads
 * update it synchronously on the UI thread. Each override then defers to the base, so the base's
 * cancellation check still decides whether the operation continues.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using ExcelLibInterop;
using MobiSystems.Logging;
using OfficeSuite.Localization;
using Spreadsheet.ViewModels;

namespace Spreadsheet
{
    public class PrintProgressTracker : LibAsyncProgressTrackerBase
    {
        /// <summary>
        /// Running page count shown in the description. It is only written inside dispatcher
        /// delegates, so every read and write happens on the UI thread.
        /// </summary>
        private uint _value;

        public override bool Finish(bool succeeded)
        {
            Log.WriteRelease("Sheets Printing", "Finished printing");
            // Posted rather than invoked, so the caller does not wait for the UI before the base
            // completes the task.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => ViewModelsFactory
                .DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText")));

            return base.Finish(succeeded);
        }

        public override bool Start(AsyncOperationType operation)
        {
            // The base result is returned unchanged, so a cancelled task still stops the operation
            // even though the status text was posted.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => ViewModelsFactory
                .DocumentViewModel.StatusText = LocalizersRegistry.Localize("PreparingStatusText")));
            return base.Start(operation);
        }

        public override void Track(uint value)
        {
            // Invoke blocks the calling thread until the UI thread has stored the value and
            // refreshed the description.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this._value = value;
                ViewModelsFactory.DocumentViewModel.OperationDescription = string.Format(LocalizersRegistry.Localize("PreparingPagesStatusText"), this._value.ToString());
            }));
            base.Track(value);
        }

        public override bool Increase(uint value)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Adds to the running count rather than replacing it. For example, Track(3)
                // followed by Increase(2) shows 5.
                this._value += value;
                ViewModelsFactory.DocumentViewModel.OperationDescription = string.Format(LocalizersRegistry.Localize("PreparingPagesStatusText"), this._value.ToString());
            }));
            return base.Increase(value);
        }

        public override void Track(double value)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                // The fraction is turned into a percentage, so 0.25 becomes 25.
                Application.Current.Dispatcher.Invoke<double>(() => ViewModelsFactory.DocumentViewModel.OperationProgress = value * 100);
            }));
            base.Track(value);
        }
    }
}
