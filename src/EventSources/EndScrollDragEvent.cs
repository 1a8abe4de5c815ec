/*
 * Handler signature receiving WPF MouseButtonEventArgs, so handlers can read which button changed.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void EndScrollDragEventHandler(object sender, System.Windows.Input.MouseButtonEventArgs e);
}
