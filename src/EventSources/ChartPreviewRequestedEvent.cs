/*
 * Internal handler signature passing the sender and a ChartPreviewEventArgs instance.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ChartPreviewRequestedHandler(object sender, ChartPreviewEventArgs e);
}
