/*
 * Public handler signature taking a sender and plain EventArgs only.
 */
using System;

namespace Spreadsheet.EventSources
{
	public delegate void SheetsChangedEventHandler(object sender, EventArgs e);
}
