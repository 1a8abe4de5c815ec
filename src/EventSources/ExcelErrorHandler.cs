/*
 * Internal handler signature passing the sender and an ExcelErrorEventArgs instance.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ExcelErrorHandler(object sender, ExcelErrorEventArgs args);
}
