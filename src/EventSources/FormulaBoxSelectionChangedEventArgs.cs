/*
 * Event data reporting a formula box selection as start and length; the only constructor sets
 * both.
 */
using System;

namespace Spreadsheet.EventSources
{
    class FormulaBoxSelectionChangedEventArgs:EventArgs
    {
        public int SelectionStart;
        public int SelectionLength;
        public FormulaBoxSelectionChangedEventArgs(int selectionStart, int selectionLength)
        {
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }
    }
}
