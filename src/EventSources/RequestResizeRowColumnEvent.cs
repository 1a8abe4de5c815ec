/*
 * Internal handler signature passing the sender and a RequestRowColumnResizeArg.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void RequestResizeRowColumnHandler(object sender, RequestRowColumnResizeArg args);
}
