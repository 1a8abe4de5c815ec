/*
 * Internal handler signature passing the sender and RequestDragAndDropSheetsArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void RequestDragAndDropSheetsHandler(object sender, RequestDragAndDropSheetsArgs args);
}
