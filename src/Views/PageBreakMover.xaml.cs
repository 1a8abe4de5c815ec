using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Spreadsheet.Controls;
using ExcelLibInterop;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Represents a draggable page break line in a sheet.
    /// The same control moves both vertical (column) and horizontal (row) page breaks.
    /// </summary>
    public class PageBreakMover : Control
    {
        // Declare an intuitive abstraction for the ExcelView, used to Scroll while moving
        internal ExcelView ExcelView
        {
            set;
            get;
        }
        // Lowest row/column index at which the page break line is drawn
        internal int MinRC
        {
            set;
            get;
        }
        // Highest row/column index at which the page break line is drawn
        internal int MaxRC
        {
            set;
            get;
        }

        static PageBreakMover()
        {
            // Initialize Default Style Key
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageBreakMover), new FrameworkPropertyMetadata(typeof(PageBreakMover)));
        }

        // Starts moving the page break
        internal void setup(
            Point startMousePoint,
            bool vertical,
            CellAddress a_startCell,
            double minPos, double maxPos, double startPos
            )
        {
            isVertical = vertical;

            p1 = new Point();
            p2 = new Point();
            if (isVertical)
            {
                // The line sits half a pen width before the break position; with penSize 3, a
                // startPos of 100 gives 98.5.
                p1.X = p2.X = startPos - penSize / 2;
                p1.Y = minPos;
                p2.Y = maxPos;
            }
            else
            {
                p1.Y = p2.Y = startPos - penSize / 2;
                p1.X = minPos;
                p2.X = maxPos;
            }

            pen = new Pen(this.BorderBrush, penSize);
            // row_col starts at the start cell's index, so a release without a snapping move
            // leaves the page break where it was.
            row_col = isVertical ? a_startCell.Col : a_startCell.Row;

            this.startCell = a_startCell;

            Mouse.Capture(this);

            ExcelView.PrepareForScrolling(startMousePoint);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Drawn only while the snapped index lies within MinRC..MaxRC and a pen exists, which
            // it does only after setup.
            if (MinRC <= row_col && row_col <= MaxRC && pen != null)
                drawingContext.DrawLine(pen, p1, p2);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point p_mouse = e.GetPosition(this);

            ExcelLibInterop.Point p = new ExcelLibInterop.Point();
            // Truncated to whole pixels for snapping; the snapped point comes back through p.
            p.X = (int)p_mouse.X;
            p.Y = (int)p_mouse.Y;

            CellAddress row_col = new CellAddress();
            // A move that does not snap leaves the line where it was.
            if (ExcelLib.baseView.snapToGrid(ref p, row_col, isVertical, !isVertical))
            {
                if (isVertical)
                {
                    p1.X = p2.X = p.X - penSize / 2;
                    this.row_col = row_col.Col;
                }
                else
                {
                    p1.Y = p2.Y = p.Y - penSize / 2;
                    this.row_col = row_col.Row;
                }
                this.InvalidateVisual();
            }

            base.OnMouseMove(e);

            // While captured, moves also drive the view's timed scrolling.
            if (Mouse.Captured == this)
            {
                ExcelView.TimeScroller_MouseMove(ExcelView, e);
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Finish showing the mover when the mouse is not captured any longer
            Visibility = Visibility.Hidden;
        }

        // Called when mouse is released, to complete the PageBreakMover
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Releasing capture hides the mover through OnLostMouseCapture. The break moves only
            // if the snapped index differs from the start cell's column (vertical) or row.
            Mouse.Capture(null);
            if ((isVertical == true /*for column*/ && row_col != startCell.Col) 
                || (isVertical == false /*for row*/ && row_col != startCell.Row))
            {
                ExcelLib.MovePageBreak(isVertical, startCell, row_col);
            }
            base.OnMouseLeftButtonUp(e);

        }

        private double penSize = 3;

        Point p1;
        Point p2;
        int row_col;
        bool isVertical;
        Pen pen;

        CellAddress startCell;

    }
}
