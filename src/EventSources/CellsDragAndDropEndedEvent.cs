namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Drag and Drop event
	/// </summary>
	internal delegate void CellsDragAndDropEndedEventHandler(object sender, CellsDragAndDropEventArgs e);
}
