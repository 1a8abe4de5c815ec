/*
 * Public handler signature passing the sender and SheetDeletedEventArgs.
 */
namespace Spreadsheet.EventSources
{
	public delegate void SheetDeletedEventHandler(object sender, SheetDeletedEventArgs args); 
}
