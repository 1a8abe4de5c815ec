/*
 * Event data pairing a Commit flag with the drop cell address for drag-and-drop.
 */
using ExcelLibInterop;
using System;

namespace Spreadsheet.EventSources
{
    internal class CellsDragAndDropEventArgs : EventArgs
    {
        internal bool Commit { get; set; }

        internal CellAddress dropCell { get; set; }
    }
}
