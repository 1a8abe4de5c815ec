/*
 * Internal handler signature receiving a sender and plain EventArgs, nothing more.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void ActiveSheetProtectionChangedHandler(object sender, EventArgs e);
}
