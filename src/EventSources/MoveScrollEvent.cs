/*
 * Handler signature receiving WPF MouseEventArgs, from which pointer position can be read.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void MoveScrollDragEventHandler(object sender, System.Windows.Input.MouseEventArgs e);
}
