/*
 * Internal handler signature passing the sender and a BooleanEventArgs instance.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void MainViewForbidTakingFocusEventHandler(object sender, BooleanEventArgs args);
}
