/*
 * Internal handler signature passing the sender and UndoRedoEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void UndoRedoEventHandler(object sender, UndoRedoEventArgs args);
}
