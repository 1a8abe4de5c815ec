/*
 * Internal handler signature with a sender and base EventArgs as its only inputs.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void ActiveSheetRtlChangedHandler(object sender, EventArgs e);
}
