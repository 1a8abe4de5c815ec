/*
 * Declares public delegate ReturnFocus, taking a sender and plain EventArgs.
 */
using System;

namespace Spreadsheet.EventSources
{
	public delegate void ReturnFocus(object sender, EventArgs e);
}
