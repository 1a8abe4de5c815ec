namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for a reference picking action
	/// </summary>
	internal delegate void ReferencePickedEventHandler(object sender, ReferencePickedArgs args);
}
