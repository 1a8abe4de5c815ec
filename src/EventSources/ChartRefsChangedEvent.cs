/*
 * Internal handler signature with a sender and plain EventArgs, no payload.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void ChartRefsChangedHandler(object sender, EventArgs e);
}
