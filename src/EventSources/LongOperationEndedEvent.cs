/*
 * Internal handler signature; handlers receive only sender and base EventArgs.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void LongOperationEndedHandler(object sender, EventArgs e);
}
