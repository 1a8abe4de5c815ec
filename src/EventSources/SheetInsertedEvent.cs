/*
 * Public handler signature passing the sender and SheetInsertedEventArgs.
 */
namespace Spreadsheet.EventSources
{
	public delegate void SheetInsertedEventHandler(object sender, SheetInsertedEventArgs args); 
}
