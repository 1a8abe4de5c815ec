namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for cell Editing action finished.
	/// Args is true if the data was accepted; false otherwise.
	/// </summary>
	internal delegate void FinishedCellEditingEventHandler(object sender, BooleanEventArgs args);
}
