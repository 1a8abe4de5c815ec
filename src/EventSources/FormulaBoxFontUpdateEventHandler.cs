/*
 * Declares FormulaBoxFontUpdate, receiving the sender and FormulaBoxFontUpdateEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxFontUpdate(object sender, FormulaBoxFontUpdateEventArgs e);
}
