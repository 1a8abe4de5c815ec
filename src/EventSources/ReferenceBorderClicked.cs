/*
 * Internal handler signature passing the sender and ReferernceBorderClickedEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ReferenceBorderClickedHandler(object sender, ReferernceBorderClickedEventArgs args);
}
