/*
 * Forwards mouse drags on an element to the app-wide scroll-drag events. When the attached
 * IsScrollExcelView property becomes true on a FrameworkElement, MouseMove goes to
 * GlobalControlEvents.OnMoveScrollDrag and PreviewMouseLeftButtonUp goes to OnEndScrollDrag, with
 * the original sender and arguments.
 */
using Spreadsheet.EventSources;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.Behaviours
{
    internal static class ExcelViewScrollBehaviour
    {
        public static readonly DependencyProperty IsScrollExcelViewProperty;

        /// <summary>
        /// The property is registered in the static constructor, so it exists before any setter or
        /// XAML use touches it.
        /// </summary>
        static ExcelViewScrollBehaviour()
        {
            IsScrollExcelViewProperty =
                DependencyProperty.RegisterAttached("IsScrollExcelView", typeof(bool), typeof(ExcelViewScrollBehaviour),
                                                   new UIPropertyMetadata(false, IsScrollExcelViewPropertyChanged));
        }

        public static void SetIsScrollExcelView(DependencyObject depObject, bool value)
        {
            depObject.SetValue(IsScrollExcelViewProperty, value);
        }

        public static bool GetIsScrollExcelView(DependencyObject depObject)
        {
            return (bool)depObject.GetValue(IsScrollExcelViewProperty);
        }

        private static void IsScrollExcelViewPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Only a true value on a FrameworkElement attaches the handlers; a false value or any
            // other target leaves them as they are.
            if (sender is FrameworkElement element && e.NewValue is bool && (bool)e.NewValue)
            {
                element.MouseMove += OnMouseMove;
                element.PreviewMouseLeftButtonUp += OnMouseUp;
            }
        }

        private static void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            GlobalControlEvents.OnEndScrollDrag(sender, e);
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            GlobalControlEvents.OnMoveScrollDrag(sender, e);
        }
    }
}
