/*
 * Internal handler signature using System.EventArgs as its second parameter.
 */
using System;


namespace Spreadsheet.EventSources
{
	internal delegate void StartSaveFileEventHandler(object sender, System.EventArgs e);
}
