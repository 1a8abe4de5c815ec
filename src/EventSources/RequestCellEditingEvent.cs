/*
 * Public handler signature passing the sender and RequestCellEditingEventArgs.
 */
namespace Spreadsheet.EventSources
{
	public delegate void RequestCellEditingEventHandler(object sender, RequestCellEditingEventArgs e);
}
