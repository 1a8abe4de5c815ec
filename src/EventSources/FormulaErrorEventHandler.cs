/*
 * Internal handler signature taking a sender and plain EventArgs, named args.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void FormulaErrorEventHandler(object sender, EventArgs args);
}
