using System.Windows;
using System.Windows.Media;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// A small borderless window that shows a drag visual next to the mouse pointer. The pointer
    /// position is read from the system, because WPF mouse input is not updated while
    /// DragDrop.DoDragDrop runs.
    /// </summary>
    public class PreviewCursor
    {
        // Keeps the window off the point under the pointer, so it never becomes the drop target.
        private const double PointerGap = 12;

        private readonly Window window;

        public PreviewCursor(UIElement content)
        {
            window = new Window
            {
                Content = content,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                IsHitTestVisible = false,
            };
        }

        /// <summary>
        /// Shows the visual at the current pointer position, or hides it.
        /// </summary>
        public void Show(bool visible)
        {
            if (!visible)
            {
                window.Hide();
                return;
            }

            var pixels = System.Windows.Forms.Cursor.Position;
            var source = PresentationSource.FromVisual(window);
            var point = new Point(pixels.X, pixels.Y);
            if (source?.CompositionTarget != null)
                point = source.CompositionTarget.TransformFromDevice.Transform(point);

            window.Left = point.X + PointerGap;
            window.Top = point.Y + PointerGap;
            if (!window.IsVisible)
                window.Show();
        }

        public void Close()
        {
            window.Close();
        }
    }
}
