/*
 * Declares FormulaBoxSelectedFontChanged, passing sender and
 * FormulaBoxSelectedFontChangedEventArgs to handlers.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxSelectedFontChanged(object sender, FormulaBoxSelectedFontChangedEventArgs e);
}
