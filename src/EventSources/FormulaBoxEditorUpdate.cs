/*
 * Declares FormulaBoxEditorUpdate, receiving the sender and FormulaBoxEditorUpdateEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs e);
}
