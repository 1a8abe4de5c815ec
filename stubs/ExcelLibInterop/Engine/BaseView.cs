// Stand-in for the spreadsheet engine interop (ExcelLibInterop): the sheet view as a plain grid of equal cells; it draws no cells, only a blank white page.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ExcelLibInterop
{
    public struct Point
    {
        public int X { get; set; }
        public int Y { get; set; }
        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct Size
    {
        public int CX { get; set; }
        public int CY { get; set; }
        public Size(int cx, int cy) { CX = cx; CY = cy; }
    }

    // The engine's callbacks into the table view; the engine calls them on its own thread.
    public interface ITableViewListener
    {
        void selectionWillChange();
        void selectionDidChange();
        void selectionDidChange(bool selectionResized);
        void selectionUpdated(bool redrawHeaders);
        void selectionExpanded(TableSelection sel);
        void sheetSizeChanged();
        void updateScrollOffset(ValueType offset);
        void refreshContentBar(string processedString);
        void referencePicked(TableSelection sel, string sheetName);
        void referencePicked(int pos, int length, TableSelection sel, string sheetName, bool add);
        void referenceReplaced(int pos, int length, TableSelection sel, string sheetName, string newRefRange);
        void referenceChanged(int pos, int length, TableSelection sel, string sheetName, string newRefRange);
        void referencesChanged();
        void referencesHidden();
        void referencesShown();
        void showFilterMenu(ValueType pos, CellAddress cell);
        void showPivotFilterMenu(ValueType pos, CellAddress cell);
        void showContextControls(ValueType pos, HitTestKind htk);
        void objectSelected(int objectId);
        void outlineHeaderSelected(bool isForRows, int level);
        void outlineGroupButtonPressed(bool isForRows, int itemIndex);
        void pivotExpandButtonPressed();
    }

    public class BaseView : IDisposable
    {
        const double CellWidth = 64, CellHeight = 20, HeadingWidth = 40;
        const double Grip = 10; // how near a selection corner a touch takes its handle
        internal ITableViewListener Listener { get; private set; }
        double viewWidth, viewHeight;
        Point offset;
        bool dragging;
        HitTestKind dragKind;
        (bool Right, bool Bottom)? touchCorner;

        public double Zoom { get; set; } = 1;
        public List<Rect> AutoFilterRects => new List<Rect>();
        public List<Rect> ShapesRects => new List<Rect>();
        public List<Rect> SelectionBoundingBoxes => new List<Rect> { RangeRect(ExcelLib.ActiveRange) };
        public Rect ActiveCellBoundingBox => CellBoundingBox(ExcelLib.ActiveRange.ActiveCell);

        public void SetListener(ITableViewListener listener) => Listener = listener;
        public void SetViewSize(System.Windows.Size size) { viewWidth = size.Width; viewHeight = size.Height; }
        public void Dispose() => Listener = null;
        // Draws no cells: the sheet shows as a blank white page.
        public void Render(WriteableBitmap target, int width, int height, int dpiX, int dpiY, bool rtl, bool drawSelected)
        {
            var white = new int[target.PixelWidth * target.PixelHeight];
            Array.Fill(white, -1);
            target.WritePixels(new Int32Rect(0, 0, target.PixelWidth, target.PixelHeight), white, target.PixelWidth * 4, 0);
        }

        double W => CellWidth * Zoom;
        double H => CellHeight * Zoom;
        double Left => ExcelLib.AreHeadingsVisible ? HeadingWidth * Zoom : 0;
        double Top => ExcelLib.AreHeadingsVisible ? H : 0;

        internal Rect RangeRect(ExcelRange r) => new Rect(Left + r.TopLeft.Col * W - offset.X, Top + r.TopLeft.Row * H - offset.Y, r.ColumnsCount * W, r.RowsCount * H);
        public Rect CellBoundingBox(CellAddress c) => RangeRect(new ExcelRange(c));
        public Rect CellCooridantes(CellAddress c) => CellBoundingBox(c);
        public CellAddress CellFromPoint(double x, double y) =>
            new CellAddress(Math.Clamp((int)((y - Top + offset.Y) / H), 0, ExcelRange.MaxRow), Math.Clamp((int)((x - Left + offset.X) / W), 0, ExcelRange.MaxCol));
        public int ShapeIdFromPoint(double x, double y) => -1;

        public HitTestKind hitTest(Point p) =>
            p.X < Left && p.Y < Top ? HitTestKind.HitTestKind_InHeadingCorner :
            p.Y < Top ? (Edge(p.X, false) >= 0 ? HitTestKind.HitTestKind_ColumnHeaderSplitter : HitTestKind.HitTestKind_ColumnHeader) :
            p.X < Left ? (Edge(p.Y, true) >= 0 ? HitTestKind.HitTestKind_RowHeaderSplitter : HitTestKind.HitTestKind_RowHeader) : InCell(CellFromPoint(p.X, p.Y));
        // A cell with a hyperlink is hit as the link, else one with a comment as the comment.
        static HitTestKind InCell(CellAddress c)
        {
            string author = null, text = null;
            ExcelLib.GetComment(c, ref author, ref text);
            return ExcelLib.GetHyperlink(c, out _) ? HitTestKind.HitTestKind_Hyperlink : text != null ? HitTestKind.HitTestKind_Comment : HitTestKind.HitTestKind_InDataArea;
        }
        // The row or column whose far edge lies within 3 pixels of a header point, or -1.
        int Edge(double at, bool rows)
        {
            double d = at - (rows ? Top - offset.Y : Left - offset.X), size = rows ? H : W;
            int n = (int)Math.Round(d / size);
            return n >= 1 && Math.Abs(d - n * size) <= 3 ? n - 1 : -1;
        }
        public HitTestKind selectionHitTestKind() => HitTestKind.HitTestKind_InDataArea;

        public Point screenPtToLogical(double x, double y) => new Point((int)x, (int)y);
        public Point clientPtToScreen(Point p) => p;
        public Size clientSizeToScreen(Size s) => s;
        public System.Windows.Point GetConstraintPoint(System.Windows.Point p) =>
            new System.Windows.Point(Math.Clamp(p.X, 0, Math.Max(0, viewWidth)), Math.Clamp(p.Y, 0, Math.Max(0, viewHeight)));

        public Point getScrollOffset() => offset;
        public Size getScrollSizes() => new Size((int)viewWidth, (int)viewHeight);
        Point ScrollTo(double x, double y)
        {
            offset = new Point((int)Math.Max(0, x), (int)Math.Max(0, y));
            Listener?.updateScrollOffset(offset);
            return offset;
        }
        public Point ScrollHorizontallyToPos(int pos) => ScrollTo(pos, offset.Y);
        public Point ScrollVerticallyToPos(int pos) => ScrollTo(offset.X, pos);
        public Point scrollByColumns(int n) => ScrollTo(offset.X + n * W, offset.Y);
        public Point scrollByRows(int n) => ScrollTo(offset.X, offset.Y + n * H);
        public Point scrollPageLeft() => ScrollTo(offset.X - viewWidth, offset.Y);
        public Point scrollPageRight() => ScrollTo(offset.X + viewWidth, offset.Y);
        public Point scrollPageUp() => ScrollTo(offset.X, offset.Y - viewHeight);
        public Point scrollPageDown() => ScrollTo(offset.X, offset.Y + viewHeight);

        public bool getSelection(ref TableSelection sel)
        {
            sel = ExcelLib.ActiveRange.ToSelection();
            return true;
        }
        public bool setSelection(TableSelection sel, bool refreshInlineEdit)
        {
            ExcelLib.ActiveRange = new ExcelRange(sel);
            return true;
        }

        // A click on the row header takes whole rows, on the column header whole columns, on the corner the sheet.
        void Select(CellAddress cell, bool extend, HitTestKind kind = HitTestKind.HitTestKind_InDataArea)
        {
            var cur = ExcelLib.ActiveRange;
            var a = extend ? cur.ActiveCell : cell;
            bool allRows = kind is HitTestKind.HitTestKind_ColumnHeader or HitTestKind.HitTestKind_InHeadingCorner;
            bool allCols = kind is HitTestKind.HitTestKind_RowHeader or HitTestKind.HitTestKind_InHeadingCorner;
            ExcelLib.ActiveRange = new ExcelRange(allRows ? 0 : a.Row, allCols ? 0 : a.Col, allRows ? ExcelRange.MaxRow : cell.Row, allCols ? ExcelRange.MaxCol : cell.Col) { ActiveCell = a.Copy() };
        }

        // Directions: 0 left, 1 right, 2 up, 3 down; 8, 9 and 10 widen the selection to entire columns, rows or the sheet; other moves keep the cell.
        static CellAddress Step(CellAddress c, int direction) => direction switch
        {
            0 => new CellAddress(c.Row, Math.Max(0, c.Col - 1)),
            1 => new CellAddress(c.Row, Math.Min(ExcelRange.MaxCol, c.Col + 1)),
            2 => new CellAddress(Math.Max(0, c.Row - 1), c.Col),
            3 => new CellAddress(Math.Min(ExcelRange.MaxRow, c.Row + 1), c.Col),
            _ => c.Copy(),
        };
        // A move keeps the cell it moves to in view.
        public void moveActiveCell(int direction)
        {
            Select(Step(ExcelLib.ActiveRange.ActiveCell, direction), false);
            makeSelectionVisible();
        }
        public void moveSelection(int direction, bool expand)
        {
            var r = ExcelLib.ActiveRange;
            var a = r.ActiveCell;
            if (direction is >= 8 and <= 10)
            {
                bool allRows = direction != 9, allCols = direction != 8;
                ExcelLib.ActiveRange = new ExcelRange(allRows ? 0 : r.TopLeft.Row, allCols ? 0 : r.TopLeft.Col, allRows ? ExcelRange.MaxRow : r.BottomRight.Row, allCols ? ExcelRange.MaxCol : r.BottomRight.Col) { ActiveCell = a.Copy() };
                return;
            }
            if (!expand) { moveActiveCell(direction); return; }
            var far = Step(new CellAddress(a.Row == r.TopLeft.Row ? r.BottomRight.Row : r.TopLeft.Row, a.Col == r.TopLeft.Col ? r.BottomRight.Col : r.TopLeft.Col), direction);
            ExcelLib.ActiveRange = new ExcelRange(a.Row, a.Col, far.Row, far.Col) { ActiveCell = a.Copy() };
            makeSelectionVisible(new TableSelection { Active = far });
        }
        public void moveActiveReference(int direction, bool expand) => moveSelection(direction, expand);

        public bool handleLeftMouseButtonDown(double x, double y, KeyboardFlags flags)
        {
            dragKind = hitTest(new Point((int)x, (int)y));
            if (dragKind is not (HitTestKind.HitTestKind_InDataArea or HitTestKind.HitTestKind_Hyperlink or HitTestKind.HitTestKind_Comment or HitTestKind.HitTestKind_RowHeader or HitTestKind.HitTestKind_ColumnHeader or HitTestKind.HitTestKind_InHeadingCorner)) return false;
            dragging = true;
            Select(CellFromPoint(x, y), flags.HasFlag(KeyboardFlags.KeyboardFlag_Shift), dragKind);
            return true;
        }
        public void handleMouseMove(Point p, KeyboardFlags flags)
        {
            if (dragging) Select(CellFromPoint(p.X, p.Y), true, dragKind);
        }
        public void handleLeftMouseButtonUp(double x, double y, KeyboardFlags flags) => dragging = false;
        public void handleRightMouseButtonUp(double x, double y, KeyboardFlags flags)
        {
            var cell = CellFromPoint(x, y);
            var kind = hitTest(new Point((int)x, (int)y));
            if (!ExcelLib.ActiveRange.Contains(cell.Row, cell.Col)) Select(cell, false, kind);
            Listener?.showContextControls(new Point((int)x, (int)y), kind);
        }
        // A touch on a corner of the selection (its handle) keeps the range with the opposite corner as anchor; the touched corner
        // then follows the finger to the nearest grid line. A touch elsewhere is a click.
        public void handleTouchDown(Point p)
        {
            var r = ExcelLib.ActiveRange;
            var box = RangeRect(r);
            bool right = Math.Abs(p.X - box.Right) <= Grip, bottom = Math.Abs(p.Y - box.Bottom) <= Grip;
            touchCorner = (right || Math.Abs(p.X - box.Left) <= Grip) && (bottom || Math.Abs(p.Y - box.Top) <= Grip) ? (right, bottom) : null;
            if (touchCorner == null) { handleLeftMouseButtonDown(p.X, p.Y, KeyboardFlags.KeyboardFlag_None); return; }
            ExcelLib.ActiveRange = new ExcelRange(r.TopLeft.Row, r.TopLeft.Col, r.BottomRight.Row, r.BottomRight.Col)
                { ActiveCell = new CellAddress(bottom ? r.TopLeft.Row : r.BottomRight.Row, right ? r.TopLeft.Col : r.BottomRight.Col) };
            dragging = true;
        }
        public void handleTouchMove(Point p)
        {
            if (dragging && touchCorner is (bool right, bool bottom)) Select(CellFromPoint(p.X + (right ? -W : W) / 2, p.Y + (bottom ? -H : H) / 2), true);
            else handleMouseMove(p, KeyboardFlags.KeyboardFlag_None);
        }
        public void handleTouchUp(Point start, Point end, ref bool ignoreHyperlink) => dragging = false;

        // On a header edge: the row or column before it, the edge's position and the drag's limits.
        public int canBeginResizeAtPoint(Point p, ref bool isRow, ref int headerPos, ref int minRc, ref int maxRc, ref int pos)
        {
            var kind = hitTest(p);
            isRow = kind == HitTestKind.HitTestKind_RowHeaderSplitter;
            if (!isRow && kind != HitTestKind.HitTestKind_ColumnHeaderSplitter) return -1;
            headerPos = Edge(isRow ? p.Y : p.X, isRow);
            double size = isRow ? H : W;
            pos = (int)((isRow ? Top - offset.Y : Left - offset.X) + (headerPos + 1) * size);
            minRc = pos - (int)size;
            maxRc = (int)(isRow ? viewHeight : viewWidth);
            return headerPos;
        }
        public bool canBeginMoveHPageBreakAtPoint(Point p, CellAddress cell, ref int minSplitter, ref int maxSplitter, ref int pos, ref int minRc, ref int maxRc) => false;
        public bool canBeginMoveVPageBreakAtPoint(Point p, CellAddress cell, ref int minSplitter, ref int maxSplitter, ref int pos, ref int minRc, ref int maxRc) => false;
        public bool canBeginMoveArea(Point p, CellAddress cell, CellAddress minCell, CellAddress maxCell, ref Point start, ref Point min, ref Point max) => false;
        public bool snapToGrid(ref Point p, CellAddress cell, bool vertical, bool horizontal)
        {
            var c = CellFromPoint(p.X, p.Y);
            cell.Row = c.Row;
            cell.Col = c.Col;
            var r = CellBoundingBox(c);
            p = new Point(vertical ? (int)r.Left : p.X, horizontal ? (int)r.Top : p.Y);
            return true;
        }

        public void recalculateSelection() { }
        public void UpdateDislpaySource() { }
        public void recalculateSheetSize() { }
        public void updateScrollAndFreeze() { }
        public void clearCFCache() { }
        public void showHeaders(bool show) { }
        public void makeShapesVisible() { }
        public void makeSelectionVisible() => makeSelectionVisible(ExcelLib.ActiveRange.ToSelection());
        public void makeSelectionVisible(TableSelection sel)
        {
            var r = CellBoundingBox(sel.Active);
            double x = offset.X, y = offset.Y;
            if (r.Left < Left) x += r.Left - Left;
            else if (viewWidth > 0 && r.Right > viewWidth) x = (sel.Active.Col + 1 - Math.Max(1, Math.Floor((viewWidth - Left) / W))) * W;
            if (r.Top < Top) y += r.Top - Top;
            else if (viewHeight > 0 && r.Bottom > viewHeight) y = (sel.Active.Row + 1 - Math.Max(1, Math.Floor((viewHeight - Top) / H))) * H;
            if (x != offset.X || y != offset.Y) ScrollTo(x, y);
        }
        // Snaps the offsets to whole cells.
        internal void SnapToCells() => ScrollTo(Math.Round(offset.X / W) * W, Math.Round(offset.Y / H) * H);
        public bool centerActiveCell()
        {
            var r = CellBoundingBox(ExcelLib.ActiveRange.ActiveCell);
            ScrollTo(offset.X + r.Left - viewWidth / 2, offset.Y + r.Top - viewHeight / 2);
            return true;
        }
    }
}
