/*
 * Internal handler signature taking a sender and plain EventArgs, no payload.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void LastFormulaBoxShouldTakeFocusHandler(object sender, EventArgs e);
}
