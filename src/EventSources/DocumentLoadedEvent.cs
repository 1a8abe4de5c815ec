/*
 * Public handler signature taking a sender and plain EventArgs, no payload.
 */
using System;

namespace Spreadsheet.EventSources
{
	public delegate void DocumentLoadedEventHandler(object sender, EventArgs e);
}
