/*
 * View models must provide Initialize and Shutdown, each taking the parent ExcelViewModel, plus
 * property-change notification; three delegates are declared alongside.
 */
using System.ComponentModel;

using ExcelLibInterop;

namespace Spreadsheet.ViewModels;

internal delegate void DocumentLoadBeginsEventHandler(object sender, System.EventArgs args);

public delegate void AsyncTaskFinished(AsyncTaskCallback sender);

public delegate void AsyncTaskStarted(AsyncTaskCallback sender);

public interface IBaseViewModel : INotifyPropertyChanged
{
	void Initialize(ExcelViewModel parent);

	void Shutdown(ExcelViewModel parent);
}
