using System;

namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Browse for argument (in functions) action is in progress of finishing.
	/// </summary>
	internal delegate void BrowseForArgFinishingEventHandler(object sender, EventArgs e);
}
