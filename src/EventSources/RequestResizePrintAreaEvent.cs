/*
 * Internal handler signature passing the sender and a RequestResizePrintAreaArg.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void RequestResizePrintAreaHandler(object sender, RequestResizePrintAreaArg args);
}
