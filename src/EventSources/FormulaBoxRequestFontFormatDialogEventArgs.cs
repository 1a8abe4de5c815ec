/*
 * Event data asking for the font format dialog for a formula box text range, with its font.
 */
using ExcelApp;
using System;

namespace Spreadsheet.EventSources
{
    public class FormulaBoxRequestFontFormatDialogEventArgs : EventArgs
    {
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        public ExcelLibInterop.Font Font { get; set; }
    }
}
