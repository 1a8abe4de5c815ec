/*
 * Declares FormulaBoxSelectionChanged, passing sender and FormulaBoxSelectionChangedEventArgs to
 * handlers.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxSelectionChanged(object sender, FormulaBoxSelectionChangedEventArgs e);
}
