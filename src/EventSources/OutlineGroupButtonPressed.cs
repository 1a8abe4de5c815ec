/*
 * Declares OutlineGroupButtonPressed, taking sender and OutlineSelectionEventArgs, like
 * OutlineHeaderSelected.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void OutlineGroupButtonPressed(object sender, OutlineSelectionEventArgs e);
}
