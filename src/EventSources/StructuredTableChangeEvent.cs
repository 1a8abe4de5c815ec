namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event handler declaration for StructuredTable action.
	/// </summary>
	internal delegate void StructuredTableChangedEventHandler(object sender, IntEventArgs args);
}
