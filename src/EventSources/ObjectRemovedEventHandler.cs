/*
 * Internal handler signature receiving the sender and IntEventArgs, named args.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ObjectRemovedEventHandler(object sender, IntEventArgs args);
}
