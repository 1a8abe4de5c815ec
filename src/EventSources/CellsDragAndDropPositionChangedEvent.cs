namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Drag and Drop event
	/// </summary>
	internal delegate void CellsDragAndDropPositionChangedEventHandler(object sender, RectEventArgs e);
}
