/*
 * Internal handler signature; only a sender and base EventArgs are passed.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void ActiveSheetColorChangedHandler(object sender, EventArgs e);
}
