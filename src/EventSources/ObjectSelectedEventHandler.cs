namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for when an object is selected, so we know to send those buttons to their form in XAML
	/// </summary>
	internal delegate void ObjectSelectedEventHandler(object sender, IntEventArgs args);
}
