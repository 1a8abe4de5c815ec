using System;


namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler of formula updated.
	/// </summary>
	internal delegate void FormulaUpdatedEventHandler(object sender, EventArgs args);
}
