/*
 * Draws a selection rectangle on a Canvas and cuts the active cell out of it. BoundingBox places
 * and sizes the whole control through Canvas.Top, Canvas.Left, Width and Height, while
 * ActiveCellBox, given in the same coordinates, becomes a hole in InsideBorder's clip and a
 * position for ActiveCellBorder. Both property callbacks and OnApplyTemplate end in UpdateClip,
 * which does nothing until the template parts have been looked up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Controls
{
    [TemplatePart(Name = "InsideBorder", Type = typeof(Border))]
    [TemplatePart(Name = "ActiveCellBorder", Type = typeof(Border))]
    [TemplatePart(Name = "OutsideBorder", Type = typeof(Border))]
    public class MultipleSelectionBorder : Control
    {
        private Border OutsideBorder;
        private Border InsideBorder;
        private Border ActiveCellBorder;

        public static readonly DependencyProperty BoundingBoxProperty;
        public static readonly DependencyProperty ActiveCellBoxProperty;

        /// <summary>
        /// Overriding the default style key makes the control take its template from the style
        /// keyed by its own type; only BoundingBox also affects measure and arrange.
        /// </summary>
        static MultipleSelectionBorder()
        {
            BoundingBoxProperty = DependencyProperty.Register("BoundingBox", typeof(Rect), typeof(MultipleSelectionBorder),
                new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender, OnBoundingBoxChanged));
            ActiveCellBoxProperty = DependencyProperty.Register("ActiveCellBox", typeof(Rect), typeof(MultipleSelectionBorder),
                new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsRender, OnActiveCellBoxChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultipleSelectionBorder), new FrameworkPropertyMetadata(typeof(MultipleSelectionBorder)));
        }

        /// <summary>
        /// Gets or sets the Rect of the object of interest to highlight.
        /// </summary>
        public Rect BoundingBox
        {
            get
            {
                return (Rect)GetValue(BoundingBoxProperty);
            }
            set
            {
                SetValue(BoundingBoxProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Rect of the active cell.
        /// </summary>
        public Rect ActiveCellBox
        {
            get
            {
                return (Rect)GetValue(ActiveCellBoxProperty);
            }
            set
            {
                SetValue(ActiveCellBoxProperty, value);
            }
        }

       
        /// <summary>
        /// Template parts are fetched with as-casts, so a template without that part leaves its
        /// field null; the clip is recomputed at once because the boxes may have been set before
        /// the template existed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            OutsideBorder = GetTemplateChild("OutsideBorder") as Border;
            InsideBorder = GetTemplateChild("InsideBorder") as Border;
            ActiveCellBorder = GetTemplateChild("ActiveCellBorder") as Border;
            UpdateClip();
        }

        private static void OnBoundingBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultipleSelectionBorder m = d as MultipleSelectionBorder;
            Rect newBox = (Rect)e.NewValue;
            // An empty rectangle hides the control (Hidden, so it keeps its layout slot) and
            // leaves its position and size as they were.
            if (newBox.IsEmpty)
            {
                m.Visibility = Visibility.Hidden;
                return;
            }
            m.Visibility = Visibility.Visible;
            d.SetValue(Canvas.TopProperty, newBox.Top);
            d.SetValue(Canvas.LeftProperty, newBox.Left);
            m.Width = newBox.Width;
            m.Height = newBox.Height;
            m.UpdateClip();
        }

        private static void OnActiveCellBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultipleSelectionBorder).UpdateClip();
        }

        private void UpdateClip()
        {
            if (InsideBorder == null)
                return;

            // Rect.Contains returns false when either rectangle is empty, so an unset
            // ActiveCellBox, or one reaching outside the bounding box, removes the hole and hides
            // ActiveCellBorder.
            bool drawActiveCell = BoundingBox.Contains(ActiveCellBox);
            if (drawActiveCell)
            {
                try
                {
                    CombinedGeometry combGeometry = new CombinedGeometry();
                    combGeometry.GeometryCombineMode = GeometryCombineMode.Exclude;
                    combGeometry.Geometry1 = new RectangleGeometry(new Rect(0, 0, BoundingBox.Width, BoundingBox.Height));
                    // Converts the active cell to coordinates relative to the bounding box and
                    // then to the border's inner area: with BoundingBox (100,50,200,80),
                    // ActiveCellBox (120,60,40,20) and zero margins and padding, this gives
                    // (20,10,40,20).
                    var toCutRect = new Rect(ActiveCellBox.Left - BoundingBox.Left, ActiveCellBox.Top - BoundingBox.Top, ActiveCellBox.Width, ActiveCellBox.Height);
                    toCutRect.Y -= (OutsideBorder.Margin.Top + OutsideBorder.Padding.Top);
                    toCutRect.X -= (OutsideBorder.Margin.Left + OutsideBorder.Padding.Left);
                    toCutRect.Height -= OutsideBorder.Margin.Bottom;
                    toCutRect.Width -= OutsideBorder.Margin.Right;
                    // The cut is one unit larger on each side, (19,9,42,22) in the example; since
                    // Rect is a struct the geometry keeps that copy, and deflating again gives
                    // ActiveCellBorder the unpadded (20,10,40,20).
                    toCutRect.Inflate(1, 1);
                    combGeometry.Geometry2 = new RectangleGeometry(toCutRect);
                    toCutRect.Inflate(-1, -1);
                    InsideBorder.Clip = combGeometry;

                    if (ActiveCellBorder != null)
                    {
                        ActiveCellBorder.Width = toCutRect.Width;
                        ActiveCellBorder.Height = toCutRect.Height;
                        ActiveCellBorder.SetValue(Canvas.TopProperty, toCutRect.Top);
                        ActiveCellBorder.SetValue(Canvas.LeftProperty, toCutRect.Left);
                        ActiveCellBorder.Visibility = Visibility.Visible;
                    }
                }
                catch
                {
                    // Any exception while building the clip, such as a negative width or height
                    // after subtracting margins, falls back to drawing no active cell.
                    drawActiveCell = false;
                }

            }
            if (!drawActiveCell)
            {
                if (InsideBorder != null)
                    InsideBorder.Clip = null;
                if (ActiveCellBorder != null)
                    ActiveCellBorder.Visibility = Visibility.Hidden;
            }
        }
    }
}
