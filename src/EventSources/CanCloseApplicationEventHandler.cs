/*
 * Internal handler signature passing the sender and a BooleanEventArgs instance.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void CanCloseApplicationEventHandler(object sender, BooleanEventArgs e);
}
