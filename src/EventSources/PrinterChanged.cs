using System;

namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for notifing for printer changes in print dialog
	/// </summary>
	internal delegate void PrinterChangedHandler(object sender, System.EventArgs e); 
}
