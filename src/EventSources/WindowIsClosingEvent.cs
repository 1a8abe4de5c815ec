/*
 * Internal handler signature with a sender and base EventArgs, nothing more.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void WindowIsClosingEventHandler(object sender, EventArgs e);
}
