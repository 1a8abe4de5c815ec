/*
 * Sizes and positions the control from a single Rect dependency property, Selection. Each change
 * runs a static callback that copies the rectangle's width and height onto the control and its top
 * and left onto the Canvas attached properties. Those attached properties only take effect when
 * the parent is a Canvas.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    internal class DraggingBorderControl : Control
    {
        public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(
            "Selection",
            typeof(Rect),
            typeof(DraggingBorderControl),
            new FrameworkPropertyMetadata(
                new Rect(0, 0, 0, 0),
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange,
                new PropertyChangedCallback(OnSelectionPropertyChanged)));

        public Rect Selection
        {
            get => (Rect)GetValue(SelectionProperty);
            set => SetValue(SelectionProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private static void OnSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DraggingBorderControl dbc = d as DraggingBorderControl;
            Rect selection = (Rect)e.NewValue;
            // Rect.Empty has negative-infinite width and height, which Width and Height reject, so
            // an empty selection leaves the previous size and position in place.
            if (selection != Rect.Empty)
            {
                dbc.Width = selection.Width;
                dbc.Height = selection.Height;
                d.SetValue(Canvas.TopProperty, selection.Top);
                d.SetValue(Canvas.LeftProperty, selection.Left);
            }
        }
    }
}
