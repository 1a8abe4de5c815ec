/*
 * Public handler signature taking a sender and plain EventArgs, with no extra data.
 */
using System;


namespace Spreadsheet.EventSources
{
	public delegate void ActiveSheetChangedEventHandler(object sender, EventArgs e);
}
