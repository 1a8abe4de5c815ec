/*
 * Internal handler signature receiving the sender and a ModeEventArgs instance.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void CancelModeRequestedHandler(object sender, ModeEventArgs args);
}
