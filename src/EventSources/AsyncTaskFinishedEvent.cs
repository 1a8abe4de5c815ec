namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Task
	/// </summary>
	public delegate void AsyncTaskFinishedEventHandler(object sender, AsyncTaskFinishedEventArgs e);
}
