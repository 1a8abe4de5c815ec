using System;

namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Browse for argument (in functions) action started.
	/// </summary>
	internal delegate void BrowseForArgStartedEventHandler(object sender, EventArgs e);
}
