/*
 * Internal handler signature using fully qualified System.EventArgs as its second parameter.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void DefinedNamesChangedEventHandler(object sender, System.EventArgs e); 
}
