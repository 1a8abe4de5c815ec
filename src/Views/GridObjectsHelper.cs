using ExcelLibInterop;
using System.Windows;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Specifies which part of a Range to anchor
    /// </summary>
    public enum AnchorSide
    {
        /// <summary>
        /// Anchors the grid anchored object to the center of the range.
        /// The range is usually C1:D5, so the center of the range is C3.
        /// </summary>
        Center = 0,
        /// <summary>
        /// Anchors the grid anchored object's position X to the right side of the range. Does not change the position Y.
        /// </summary>
        Right = 0x1,
        /// <summary>
        /// Anchors the grid anchored object's position X to the left side of the range. Does not change the position Y.
        /// </summary>
        Left = 0x2,
        /// <summary>
        /// Anchors the grid anchored object's position Y to the top of the range. Does not change the position X.
        /// </summary>
        Top = 0x4,
        /// <summary>
        /// Anchors the grid anchored object's position Y to the bottom of the range. Does not change the position X.
        /// </summary>
        Bottom = 0x8,
        /// <summary>
        /// Moves the grid anchored object's position Y to the bottom of the range. Can overlap other row(s).
        /// </summary>
        VInside = 0x10,
        /// <summary>
        /// Moves the grid anchored object's position X to the right of the range. Can overlap other column(s).
        /// </summary>
        HInside = 0x20,
        /// <summary>
        /// Bit 0x40, separate from the side bits, so it can be combined with any of them; it
        /// overlaps none of the other declared values.
        /// </summary>
        ClipRange = 0x40,
        /// <summary>
        /// Anchors the grid anchored object to the top left corner of the range. Used as HACK to define if range is in settings or turned off.
        /// By merging enum values Left | Top.
        /// </summary>
        TopLeft = 0x6,
        /// <summary>
        /// Anchors the grid anchored object to the top right corner of the range. Used as HACK to define if range is in settings or turned off.
        /// By merging enum values Right | Top.
        /// </summary>
        TopRight = 0x5,
        /// <summary>
        /// Anchors the grid anchored object to the bottom left corner of the range. Used as HACK to define if range is in settings or turned off.
        /// By merging enum values Left | Bottom.
        /// </summary>
        BottomLeft = 0xA,
        /// <summary>
        /// Anchors the grid anchored object to the bottom right corner of the range. Used as HACK to define if range is in settings or turned off.
        /// By merging enum values Right | Bottom.
        /// </summary>
        BottomRight = 0x9,
        /// <summary>
        /// Anchors the grid anchored object to the bottom Center of the range. Used as HACK to define if range is in settings or turned off.
        /// </summary>
        BottomCenter = 0x400,
        /// <summary>
        /// Inside the range, at its right side.
        /// </summary>
        SideAndIn = Right | HInside,
        /// <summary>
        /// Outside the range, beside its right side.
        /// </summary>
        SideAndOut = Right,
    }

    /// <summary>
    /// Specifies the parameters for moving a cell cursor within a worksheet range.
    /// </summary>
    public enum SelectionMoveDirection
    {
        /// <summary>
        /// Not Defined
        /// </summary>
        none = -1,
        /// <summary>
        /// Moves the cursor to the column left of the cursor.
        /// </summary>
        left = 0,
        /// <summary>
        /// Moves the cursor to the column right of the cursor.
        /// </summary>
        right = 1,
        /// <summary>
        /// Moves the cursor to the row above the cursor.
        /// </summary>
        up = 2,
        /// <summary>
        /// Moves the cursor to the row below the cursor.
        /// </summary>
        down = 3,
        /// <summary>
        /// Moves the cursorand all other cells on the left by one full screen width worth of cells.
        /// </summary>
        pageLeft = 4,
        /// <summary>
        /// Moves the cursor and all other cells on the right by one full screen width worth of cells.
        /// </summary>
        pageRight = 5,
        /// <summary>
        /// Moves the cursor and all other cells up by one full screen height worth of cells.
        /// </summary>
        pageUp = 6,
        /// <summary>
        /// Moves the cursorand all other cells down by one full screen height worth of cells.
        /// </summary>
        pageDown = 7,
        /// <summary>
        /// Moves the cursor to the column currently shown in the active view.
        /// </summary>
        entireColumn = 8,
        /// <summary>
        /// Moves the cursor to the row currently shown in the active view.
        /// </summary>
        entireRow = 9,
        /// <summary>
        /// Moves the cursor and all other cells to the column and row currently shown in the active view.
        /// </summary>
        entireSheet = 10,
        /// <summary>
        /// Moves the cursor to the first cell in the worksheet.
        /// </summary>
        startOfSheet = 11,
        /// <summary>
        /// Moves the cursor to the first column in the current row.
        /// </summary>
        startOfRow = 12,
        /// <summary>
        /// Moves the cursor to the last cell used in the worksheet.
        /// </summary>
        endOfSheet = 13,
        /// <summary>
        /// Moves the cursor to the left edge of a data range.
        /// </summary>
        leftEdgeOfData = 14,
        /// <summary>
        /// Moves the cursor to the right edge of a data range.
        /// </summary>
        rightEdfeOfData = 15,
        /// <summary>
        /// Moves the cursor to the top edge of a data range.
        /// </summary>
        topEdgeOfData = 16,
        /// <summary>
        /// Moves the cursor to the bottom edge of a data range.
        /// </summary>
        bottomEdgeOfData = 17,
    }

    /// <summary>
    /// An object placed on the grid relative to a cell range and sheet, with its position expressed
    /// through Side and an offset.
    /// </summary>
    internal interface IGridAnchoredObject
    {
        /// <summary>
        /// The cell range the object follows; Side picks which edge, corner or center of it becomes
        /// the anchor.
        /// </summary>
        ExcelRange Range { get; set; }
        /// <summary>
        /// Offset from the anchor point before zoom is applied, so the same value holds at every
        /// scale.
        /// </summary>
        Point NonScaledOffset { get; set; }
        /// <summary>
        /// May hold a single side or a bitwise combination, so checks should test bits rather than
        /// compare equality. For example, TopLeft is 0x6, which is Left 0x2 plus Top 0x4.
        /// </summary>
        AnchorSide Side { get; set; }
        /// <summary>
        /// The area the object's content occupies.
        /// </summary>
        Rect ContentRect { get; set; }
        /// <summary>
        /// Visibility flag for the object, kept apart from the range so the anchor survives while
        /// it is hidden.
        /// </summary>
        bool IsObjectVisible { get; set; }
        /// <summary>
        /// When true, the object's size follows the range rather than its own content size.
        /// </summary>
        bool SizeToRange { get; set; }
        /// <summary>
        /// Name of the worksheet the range belongs to, since ExcelRange alone may be read against
        /// whichever sheet is active.
        /// </summary>
        string SheetName { get; set; }

        /// <summary>
        /// Receives the anchor point worked out from Range and Side, so the implementation can
        /// place itself relative to it.
        /// </summary>
        void SetCalculatedAnchorPoint(Point point);
    }
}
