/*
 * Internal handler signature taking a sender and plain EventArgs only.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void CloseFunctionsHandler(object sender, EventArgs e);
}
