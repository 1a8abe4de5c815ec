/*
 * Internal handler signature whose second parameter, named args, is plain EventArgs.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void BadFormulaHandler(object sender, EventArgs args);
}
