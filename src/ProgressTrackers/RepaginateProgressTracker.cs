/*
 * Mirrors repagination progress in the document view model's status text, page count description
 * and progress value. Each override posts its UI update to the dispatcher at DataBind priority and
 * then calls the base implementation without waiting for it. Start and Finish switch the status
 * text between the preparing and ready strings. Track(uint) sets the page count, and Increase adds
 * to it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using ExcelLibInterop;
using OfficeSuite.Localization;
using static Spreadsheet.ViewModels.ViewModelsFactory;

namespace Spreadsheet.ProgressTrackers
{
	public class RepaginateProgressTracker : LibAsyncProgressTrackerBase
	{
	    /// <summary>
	    /// Running page count, changed only inside dispatcher callbacks, so updates apply in
	    /// posting order: Track(3) then Increase(2) shows 5 pages.
	    /// </summary>
	    private uint _value = 0;

	    public override bool Finish(bool succeeded)
	    {
	        Application.Current.Dispatcher.BeginInvoke(
	            DispatcherPriority.DataBind,
	            new Action(() =>
	            {
	                DocumentViewModel.StatusText = LocalizersRegistry.Localize("ReadyStatusText");
	            }));
	        return base.Finish(succeeded);
	    }

	    public override bool Start(AsyncOperationType operation)
	    {
	        Application.Current.Dispatcher.BeginInvoke(
	            DispatcherPriority.DataBind,
	            new Action(() =>
	            {
	                DocumentViewModel.StatusText = LocalizersRegistry.Localize("PreparingStatusText");
	            }));
	        return base.Start(operation);
	    }

	    public override void Track(uint value)
	    {
	        Application.Current.Dispatcher.BeginInvoke(
	            DispatcherPriority.DataBind,
	            new Action(() =>
	            {
	                _value = value;
	                DocumentViewModel.OperationDescription = String.Format(LocalizersRegistry.Localize("PreparingPagesStatusText"), _value.ToString());
	            }));
	        base.Track(value);
	    }

	    public override bool Increase(uint value)
	    {
	        Application.Current.Dispatcher.BeginInvoke(
	            DispatcherPriority.DataBind,
	            new Action(() =>
	            {
	                _value += value;
	                DocumentViewModel.OperationDescription = String.Format(LocalizersRegistry.Localize("PreparingPagesStatusText"), _value.ToString());
	            }));
	        return base.Increase(value);
	    }

	    public override void Track(double value)
	    {
	        Application.Current.Dispatcher.BeginInvoke(
	            DispatcherPriority.DataBind,
	            new Action(() =>
	            {
	                // value is a fraction scaled to percent, so 0.25 sets 25; the nested Invoke
	                // runs inline because this callback already runs on the UI thread.
	                Application.Current.Dispatcher.Invoke(new Func<double>(() => DocumentViewModel.OperationProgress = value * 100));
	            }));
	        base.Track(value);
	    }
	}
}
