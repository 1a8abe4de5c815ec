/*
 * Print preview pane with two-way bindable Zoom and PixelSize properties. Ctrl plus the mouse
 * wheel steps Zoom by 0.1, and on load PixelSize takes the viewport size of the preview scroll
 * viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PrintPreviewControl.xaml
    /// </summary>
    public partial class PrintPreviewControl : UserControl
    {
        /// <summary>
        /// Defaults to 0.0 and binds two-way by default, so wheel changes flow back to the bound
        /// source.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(PrintPreviewControl),new FrameworkPropertyMetadata(0.0,FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public static readonly DependencyProperty PixelSizeProperty = DependencyProperty.Register("PixelSize",
           typeof(Size), typeof(PrintPreviewControl),
           new FrameworkPropertyMetadata(new Size(0, 0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Size PixelSize
        {
            get { return (Size)GetValue(PixelSizeProperty); }
            set { SetValue(PixelSizeProperty, value); }
        }

        public PrintPreviewControl()
        {
            InitializeComponent();
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            // Without Ctrl the wheel scrolls normally. With Ctrl any positive delta adds 0.1 and a
            // zero or negative delta subtracts 0.1, whatever the size of the delta; for example,
            // Zoom 1.0 and one notch up gives 1.1.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Delta > 0)
                {
                    Zoom += 0.1;
                }
                else
                {
                    Zoom -= 0.1;
                }
                // Marking the preview event handled keeps the scroll viewer from also scrolling on
                // the same wheel turn.
                e.Handled = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Read once at load; later resizes of the viewport do not update it.
            PixelSize = new Size(PreviewImageScroll.ViewportWidth, PreviewImageScroll.ViewportHeight);
        }
    }
}
