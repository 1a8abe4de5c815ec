/*
 * Declares FormulaBoxUndoRedo, taking the same UndoRedoEventArgs as UndoRedoEventHandler.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxUndoRedo(object sender, UndoRedoEventArgs e);
}
