/*
 * Declares FormulaBoxUndoRedoState, receiving the sender and UndoRedoStateEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxUndoRedoState(object sender, UndoRedoStateEventArgs e);
}
