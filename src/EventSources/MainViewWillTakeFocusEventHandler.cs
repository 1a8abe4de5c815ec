/*
 * Internal handler signature with a sender and base EventArgs, nothing else.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void MainViewWillTakeFocusEventHandler(object sender, EventArgs e);
}
