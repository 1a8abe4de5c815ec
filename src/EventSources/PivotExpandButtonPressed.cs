/*
 * Declares PivotExpandButtonPressed, whose handlers receive a sender and plain EventArgs.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void PivotExpandButtonPressed(object sender, EventArgs e);
}
