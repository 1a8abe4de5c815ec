/*
 * Declares CommandDidExecuteEventHandler, whose handlers receive a sender and IntEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void CommandDidExecuteEventHandler(object sender, IntEventArgs args);
}
