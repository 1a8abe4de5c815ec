/*
 * Declares FormulaBoxRequestFontFormatDialog, receiving a sender and its matching EventArgs type.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FormulaBoxRequestFontFormatDialog(object sender, FormulaBoxRequestFontFormatDialogEventArgs e);
}
