/*
 * Event data carrying an error message string together with a title string.
 */
using System;

namespace Spreadsheet.EventSources
{
    internal class ExcelErrorEventArgs : EventArgs
    {
        internal string Message { get; set; }
        internal string Title { get; set; }
    }
}
