/*
 * Shows and carries out a print-area drag in page layout view. setup captures the mouse and takes
 * the hit kind, start cell and pixel bounds from the request. Each move snaps the pointer to the
 * grid, records the snapped cell and redraws the outline. Releasing the left button turns the
 * snapped cell into a print area set through the selection. Losing capture, by release or
 * otherwise, clears the request and hides the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using Spreadsheet.EventSources;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Drags the print area in page layout view: the whole area moves, or one edge or the
    /// bottom-right corner follows the pointer, snapped to the grid. On release the cells under the
    /// new outline become the print area.
    /// </summary>
    public class PrintAreaResizer : Control
    {
        /// <summary>
        /// Must be set before setup, which calls PrepareForScrolling on it; captured moves are also
        /// forwarded to it.
        /// </summary>
        internal ExcelView ExcelView { get; set; }

        private const double penSize = 2;

        /// <summary>
        /// Non-null only from setup until capture is lost; rendering and move handling do nothing
        /// without it.
        /// </summary>
        private RequestResizePrintAreaArg request;
        private CellAddress current;
        private Rect area;
        private Pen pen;

        static PrintAreaResizer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PrintAreaResizer), new FrameworkPropertyMetadata(typeof(PrintAreaResizer)));
        }

        internal void setup(RequestResizePrintAreaArg args)
        {
            request = args;
            current = args.startCell;
            area = new Rect(new Point(args.MinPoint.X, args.MinPoint.Y), new Point(args.MaxPoint.X, args.MaxPoint.Y));
            pen = new Pen(BorderBrush, penSize);

            Mouse.Capture(this);
            ExcelView.PrepareForScrolling(args.startMousePoint);
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (request != null && pen != null)
                drawingContext.DrawRectangle(null, pen, area);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (request != null)
            {
                Point mouse = e.GetPosition(this);
                // Truncated to whole pixels for snapToGrid, which moves p onto the grid and fills
                // cell; when it returns false the previous outline and cell stay.
                ExcelLibInterop.Point p = new ExcelLibInterop.Point((int)mouse.X, (int)mouse.Y);
                CellAddress cell = new CellAddress();
                if (ExcelLib.baseView.snapToGrid(ref p, cell, true, true))
                {
                    current = cell;
                    area = MovedArea(p.X, p.Y);
                    InvalidateVisual();
                }
            }

            base.OnMouseMove(e);

            // The view's scroller sees the move only while this control holds capture.
            if (Mouse.Captured == this)
                ExcelView.TimeScroller_MouseMove(ExcelView, e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Kept in a local because releasing capture raises OnLostMouseCapture, which clears
            // request before ApplyArea could read it.
            var args = request;
            Mouse.Capture(null);

            // A release on the start cell changes nothing, so no print area is set.
            if (args != null && !current.IsEqual(args.startCell))
            {
                ApplyArea(args);
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // A capture loss without a button release ends the drag with no change.
            request = null;
            Visibility = Visibility.Hidden;
        }

        private bool IsMove => request.HitKind == HitTestKind.HitTestKind_ImageMovePrintArea;

        private Rect MovedArea(double x, double y)
        {
            // Bounds start from the request each time, so deltas never accumulate; e.g. Min
            // (100,50), Max (300,200), StartPoint (150,80) and snapped (170,100) move the outline
            // to (120,70)-(320,220). Kinds other than a move or the four edges drag the
            // bottom-right corner.
            double left = request.MinPoint.X, top = request.MinPoint.Y, right = request.MaxPoint.X, bottom = request.MaxPoint.Y;
            HitTestKind kind = request.HitKind;

            if (IsMove)
            {
                double dx = x - request.StartPoint.X, dy = y - request.StartPoint.Y;
                left += dx; right += dx; top += dy; bottom += dy;
            }
            else if (kind == HitTestKind.HitTestKind_ImageResizePrintArea_Left) left = x;
            else if (kind == HitTestKind.HitTestKind_ImageResizePrintArea_Right) right = x;
            else if (kind == HitTestKind.HitTestKind_ImageResizePrintArea_Top) top = y;
            else if (kind == HitTestKind.HitTestKind_ImageResizePrintArea_Bottom) bottom = y;
            else { right = x; bottom = y; }

            // The two-point Rect constructor orders the corners, so an edge dragged past the
            // opposite one still gives a valid rectangle.
            return new Rect(new Point(left, top), new Point(right, bottom));
        }

        /// <summary>
        /// The snapped cell is the one after the grid line, as for page breaks, so a dragged right
        /// or bottom edge ends on the cell before it.
        /// </summary>
        private void ApplyArea(RequestResizePrintAreaArg args)
        {
            int r1 = args.minCell.Row, c1 = args.minCell.Col, r2 = args.maxCell.Row, c2 = args.maxCell.Col;
            HitTestKind kind = args.HitKind;

            if (kind == HitTestKind.HitTestKind_ImageMovePrintArea)
            {
                // E.g. start cell (5,3) and snapped (9,5) shift rows 2-10 to 6-14 and columns 1-3
                // to 3-5.
                int dr = current.Row - args.startCell.Row, dc = current.Col - args.startCell.Col;
                r1 += dr; r2 += dr; c1 += dc; c2 += dc;
            }
            else if (kind == HitTestKind.HitTestKind_ImageResizePrintArea_Left) c1 = current.Col;
            else if (kind == HitTestKind.HitTestKind_ImageResizePrintArea_Right) c2 = current.Col - 1;
            else if (kind == HitTestKind.HitTestKind_ImageResizePrintArea_Top) r1 = current.Row;
            else if (kind == HitTestKind.HitTestKind_ImageResizePrintArea_Bottom) r2 = current.Row - 1;
            else { r2 = current.Row - 1; c2 = current.Col - 1; }

            // Min and Max reorder a crossed edge: r1 = 8 with a bottom edge snapped at row 4 (r2 =
            // 3) gives rows 3-8.
            var first = new CellAddress(Math.Min(r1, r2), Math.Min(c1, c2));
            var last = new CellAddress(Math.Max(r1, r2), Math.Max(c1, c2));

            // The print area is set from the selection, which is put back afterwards.
            string selection = ExcelLib.ActiveRange.FullAddress;
            ExcelLib.ActiveRange = new ExcelRange(new ExcelRange(first).Address + ":" + new ExcelRange(last).Address);
            // A range rejected as invalid is not set, but the selection is still restored below.
            if (ExcelLib.CanSetPrintArea() != SetPrintAreaResult.InvalidArea)
            {
                ExcelLib.SetPrintArea();
            }
            ExcelLib.ActiveRange = new ExcelRange(selection);
        }
    }
}
