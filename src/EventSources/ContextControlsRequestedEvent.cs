/*
 * Internal handler signature passing the sender and ContextControlsEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ContextControlsRequestedEventHandler(object sender, ContextControlsEventArgs args);
}
