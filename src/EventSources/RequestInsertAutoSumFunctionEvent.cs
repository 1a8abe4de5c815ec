/*
 * Uses RequestInsertFunctionEventArgs, the same argument type as
 * RequestInsertFunctionEventHandler.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void RequestInsertAutoSumFunctionEventHandler(object sender, RequestInsertFunctionEventArgs args);
}
