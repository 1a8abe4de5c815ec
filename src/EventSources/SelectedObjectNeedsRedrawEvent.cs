/*
 * Internal handler signature passing the sender and IntEventArgs, parameter named e.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void SelectedObjectNeedsRedrawEventHandler(object sender, IntEventArgs e);
}
