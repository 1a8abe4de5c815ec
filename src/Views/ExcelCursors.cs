/*
 * Maps each pointer role of the sheet view to a stock WPF cursor; several roles, namely main, auto
 * fill and both shape insertion ones, share the Cross cursor.
 */
using System.Windows.Input;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The pointer shapes of the sheet view, taken from the system cursors closest to each use.
    /// </summary>
    public static class ExcelCursors
    {
        public static Cursor MainCursor => Cursors.Cross;
        public static Cursor AutoFillCursor => Cursors.Cross;
        public static Cursor MoveSelectionCursor => Cursors.SizeAll;
        public static Cursor ColumnHeaderCursor => Cursors.ScrollS;
        public static Cursor RowHeaderCursor => Cursors.ScrollE;
        /// <summary>
        /// The right-to-left row header mirrors ScrollE with the west-pointing ScrollW.
        /// </summary>
        public static Cursor RowRTLHeaderCursor => Cursors.ScrollW;
        public static Cursor ColumnResizeCursor => Cursors.SizeWE;
        public static Cursor RowResizeCursor => Cursors.SizeNS;
        public static Cursor FormatPainterCursor => Cursors.Pen;
        public static Cursor InsertShapeCursor => Cursors.Cross;
        public static Cursor InsertShapeDragCursor => Cursors.Cross;
        public static Cursor LinkCursor => Cursors.Hand;
        public static Cursor DragSheetCursor => Cursors.Arrow;
        public static Cursor DragRemoveCursor => Cursors.No;
    }
}
