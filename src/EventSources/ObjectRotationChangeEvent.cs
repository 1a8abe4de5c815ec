/*
 * Internal handler signature passing a sender and an IntEventArgs instance.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ObjectRotationChangeEventHandler(object sender, IntEventArgs args);
}
