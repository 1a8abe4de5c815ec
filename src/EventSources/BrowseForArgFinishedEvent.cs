using System;

namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Browse for argument (in functions) action finish.
	/// </summary>
	internal delegate void BrowseForArgFinishedEventHandler(object sender, EventArgs e);
}
