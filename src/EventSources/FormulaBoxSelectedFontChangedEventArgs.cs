/*
 * Event data carrying a font for the formula box's selected text.
 */
using ExcelApp;
using System;

namespace Spreadsheet.EventSources
{
    class FormulaBoxSelectedFontChangedEventArgs:EventArgs
    {
        public ExcelLibInterop.Font Font;
    }
}
