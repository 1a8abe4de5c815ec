/*
 * Internal handler signature; handlers get only the sender and base EventArgs.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void AutoFilterChangedEventHandler(object sender, EventArgs e);
}
