/*
 * Internal handler signature passing the sender and ModeEventArgs, as CancelModeRequestedHandler
 * does.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void EnterModeRequestedHandler(object sender, ModeEventArgs args);
}
