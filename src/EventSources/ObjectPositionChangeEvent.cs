/*
 * Internal handler signature passing the sender and an IntEventArgs instance.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ObjectPositionChangeEventHandler(object sender, IntEventArgs args);
}
