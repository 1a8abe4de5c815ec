namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for cell Editing action is almost finish, its ready for cells updating.
	/// Args is true if the data was accepted; false otherwise.
	/// </summary>
	internal delegate void PreFinishCellEditingEventHandler(object sender, BooleanEventArgs args);
}
