using System;


namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Task
	/// </summary>
	public delegate void CancelAsyncTaskRequestedEventHandler(object sender, EventArgs e);
}
