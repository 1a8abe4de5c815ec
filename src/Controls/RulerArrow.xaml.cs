/*
 * Draws a break marker: a filled triangle at the top and a vertical line down the control's
 * height. The Selected flag and mouse enter/leave switch it between the Clicked, MouseEnter and
 * MouseLeave visual states. Leaving the arrow returns it to Clicked while it is selected. Hit
 * testing reports a hit for any point it is asked about. The cursor over the arrow is the
 * horizontal resize arrow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Controls
{
    public class RulerArrow : Control
    {
        bool selected = false;

        public bool Selected
        {
            get { return this.selected; }
            set
            {
                // The visual state is switched only when the value actually changes. Setting the
                // same value again does nothing.
                if (value!= this.selected)
                {
                    this.selected = value;

                    if (this.selected)
                        VisualStateManager.GoToElementState(this, "Clicked", false);
                    else
                        VisualStateManager.GoToElementState(this, "MouseLeave", false);
                }
            }
        }




        protected override void OnRender(DrawingContext drawingContext)
        {
            {
                // The triangle goes from (-5,0) up to (0,-5) and back to (5,0). It is centred on x
                // = 0 and lies above the top edge. Its segments are not stroked, so the shape is
                // only filled with BorderBrush.
                LineSegment ls1 = new LineSegment(new Point(0, -5), false);
                ls1.Freeze();
                LineSegment ls3 = new LineSegment(new Point(5, 0), false);
                ls3.Freeze();

                PathFigure bdriangle = new PathFigure();
                bdriangle.StartPoint = new Point(-5, 0);
                bdriangle.Segments.Add(ls1);
                bdriangle.Segments.Add(ls3);
                bdriangle.Freeze();
                var bdgeo = new PathGeometry();
                bdgeo.Figures.Add(bdriangle);

                drawingContext.DrawGeometry(BorderBrush, null, bdgeo);
            }
            // The vertical line is drawn at x = 0, which is the triangle's apex and the point the
            // container's Canvas.Left positions.
            drawingContext.DrawLine(new Pen(this.BorderBrush,1),new Point(0,0), new Point(0,this.ActualHeight));
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            VisualStateManager.GoToElementState(this, "MouseEnter", false);
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Keeps the Clicked look after hover ends while the arrow is selected, instead of
            // dropping it back to the MouseLeave state.
            if (!this.Selected)
                VisualStateManager.GoToElementState(this, "MouseLeave", false);
            else
                VisualStateManager.GoToElementState(this, "Clicked", false);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // Every tested point counts as a hit, so a press registers wherever hit testing
            // reaches the arrow, not only on drawn pixels.
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }
        protected override void OnQueryCursor(System.Windows.Input.QueryCursorEventArgs e)
        {
            // Marking the query handled keeps the horizontal resize cursor instead of letting
            // elements further up choose another one.
            e.Cursor = System.Windows.Input.Cursors.SizeWE;
            e.Handled = true;
        }
    }
}
