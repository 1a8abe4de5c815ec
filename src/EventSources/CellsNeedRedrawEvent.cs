/*
 * Internal handler signature taking a sender and plain EventArgs, named args.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void CellsNeedRedrawEventHandler(object sender, EventArgs args);
}
