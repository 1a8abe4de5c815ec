using System;

namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Drag and Drop event
	/// </summary>
	internal delegate void CellsDragAndDropStartedEventHandler(object sender, EventArgs e);
}
