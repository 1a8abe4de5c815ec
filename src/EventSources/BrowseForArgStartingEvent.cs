using System;

namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Browse for argument (in functions) action is in progress of starting.
	/// </summary>
	internal delegate void BrowseForArgStartingEventHandler(object sender, EventArgs e);
}
