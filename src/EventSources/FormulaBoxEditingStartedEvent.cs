/*
 * Declares FormulaBoxEditingStarted, a handler type taking sender and plain EventArgs.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxEditingStarted(object sender, EventArgs e);
}
