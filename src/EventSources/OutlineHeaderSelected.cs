/*
 * Declares OutlineHeaderSelected, sharing OutlineSelectionEventArgs with
 * OutlineGroupButtonPressed.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void OutlineHeaderSelected(object sender, OutlineSelectionEventArgs e);
}
