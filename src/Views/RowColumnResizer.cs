using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The line shown while a row or column splitter is dragged with the mouse. It follows the
    /// pointer between MinPos and MaxPos; on release the row or column at Index is resized by the
    /// distance moved, in unzoomed units.
    /// </summary>
    public class RowColumnResizer : Control
    {
        /// <summary>
        /// A row resizer moves vertically, a column resizer horizontally.
        /// </summary>
        public bool IsRow { get; set; }
        public int Index { get; set; }
        public double InitialPos { get; set; }
        public double CurrentPos { get; set; }
        public int MinPos { get; set; }
        public int MaxPos { get; set; }
        /// <summary>
        /// Distance from the pointer to the splitter line when the drag started.
        /// </summary>
        public double Offset { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var parent = Parent as FrameworkElement;
            if (parent == null)
                return;

            var pen = new Pen(BorderBrush ?? Brushes.Black, 1) { DashStyle = DashStyles.Dash };
            drawingContext.DrawLine(pen, new Point(0, 0), IsRow ? new Point(parent.ActualWidth, 0) : new Point(0, parent.ActualHeight));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Mouse.Captured != this)
                return;

            Point p = e.GetPosition(Parent as IInputElement);
            double pos = (IsRow ? p.Y : p.X) + Offset;
            if (MaxPos > MinPos)
                pos = Math.Max(MinPos, Math.Min(MaxPos, pos));
            CurrentPos = pos;

            if (IsRow)
                Canvas.SetTop(this, CurrentPos);
            else
                Canvas.SetLeft(this, CurrentPos);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (Mouse.Captured != this)
                return;

            Mouse.Capture(null);
            double size = (CurrentPos - InitialPos) / ViewModelsFactory.ZoomViewModel.Zoom;
            if (size != 0)
            {
                if (IsRow)
                    ExcelLib.ResizeRow(Index, size);
                else
                    ExcelLib.ResizeColumn(Index, size);
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            Visibility = Visibility.Hidden;
        }
    }
}
