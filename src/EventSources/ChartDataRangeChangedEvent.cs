/*
 * Internal handler signature carrying only a sender and base EventArgs.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void ChartDataRangeChangedHandler(object sender, EventArgs e);
}
