/*
 * Internal handler signature passing the sender and a PointEventArgs instance.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ScrollOffsetChangedEventHandler(object sender, PointEventArgs args);
}
