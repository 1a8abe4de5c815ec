/*
 * Internal handler signature taking a sender and plain EventArgs, carrying no payload.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void AutoFillStartedEventHandler(object sender, EventArgs e);
}
