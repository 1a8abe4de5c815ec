/*
 * Declares FormulaBoxRequestPaste, receiving the sender and FormulaBoxRequestPasteEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxRequestPaste(object sender, FormulaBoxRequestPasteEventArgs e);
}
