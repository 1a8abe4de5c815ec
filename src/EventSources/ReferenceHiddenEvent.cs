/*
 * Internal handler signature with a sender and plain EventArgs, named args.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void ReferenceHiddenEventHandler(object sender, EventArgs args);
}
