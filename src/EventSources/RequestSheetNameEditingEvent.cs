using System;
using System.Linq;


namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for when RenameSheet command in invoked from the ribbon
	/// </summary>
	internal delegate void RequestSheetNameEditingHandler(object sender, EventArgs args);
}
