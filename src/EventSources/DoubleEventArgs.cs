/*
 * Event data that wraps a single double value for internal subscribers.
 */
using System;

namespace Spreadsheet.EventSources
{
    internal class DoubleEventArgs : EventArgs
    {
        internal double Value { get; set; }
    }
}
