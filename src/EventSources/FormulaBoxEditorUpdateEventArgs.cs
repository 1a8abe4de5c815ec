/*
 * Event data for a formula box editor update: the selection before and after, plus an Immediate
 * flag.
 */
using System;
using static Spreadsheet.Views.FormulaBoxBase;

namespace Spreadsheet.EventSources
{
    public class FormulaBoxEditorUpdateEventArgs: EventArgs
    {
        public SelectionTracker oldState;
        public SelectionTracker newState;
        public bool Immediate;
    }
}
