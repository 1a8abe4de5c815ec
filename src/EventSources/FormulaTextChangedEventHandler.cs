/*
 * Public handler signature with a sender and plain EventArgs only.
 */
using System;


namespace Spreadsheet.EventSources
{
	public delegate void FormulaTextChangedEventHandler(object sender, EventArgs e);
}
