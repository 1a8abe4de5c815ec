/*
 * Internal handler signature passing the sender and RequestInsertFunctionEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void RequestInsertFunctionEventHandler(object sender, RequestInsertFunctionEventArgs args);
}
