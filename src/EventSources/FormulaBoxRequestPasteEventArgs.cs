/*
 * Event data for a paste request into a formula box text range.
 */
using System;

namespace Spreadsheet.EventSources
{
    public class FormulaBoxRequestPasteEventArgs:EventArgs
    {
        public int SelectionStart;
        public int SelectionLength;
    }
}
