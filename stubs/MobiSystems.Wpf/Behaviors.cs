// Stand-in for the control and infrastructure library (MobiSystems.Wpf): behaviours and attached properties.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace MobiSystems.Wpf.Controls.Behaviors
{
    public static class MenuItemBehavior
    {
        /// <summary>Width of the icon column, read by menu item templates.</summary>
        public static readonly DependencyProperty IconColumnWidthProperty = DependencyProperty.RegisterAttached(
            "IconColumnWidth", typeof(double), typeof(MenuItemBehavior), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>Caps the height of the drop-down of a menu item's submenu.</summary>
        public static readonly DependencyProperty SubMenuDropDownMaxHeightProperty = DependencyProperty.RegisterAttached(
            "SubMenuDropDownMaxHeight", typeof(double), typeof(MenuItemBehavior), new PropertyMetadata(double.PositiveInfinity, OnSubMenuDropDownMaxHeightChanged));

        public static double GetSubMenuDropDownMaxHeight(DependencyObject obj) => (double)obj.GetValue(SubMenuDropDownMaxHeightProperty);

        static void OnSubMenuDropDownMaxHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MenuItem item)
            {
                item.SubmenuOpened -= ApplyMaxHeight;
                item.SubmenuOpened += ApplyMaxHeight;
            }
        }

        static void ApplyMaxHeight(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            if (item.Template?.FindName("PART_Popup", item) is Popup { Child: FrameworkElement child })
                child.MaxHeight = GetSubMenuDropDownMaxHeight(item);
        }

        internal static ScrollViewer FindScrollViewer(DependencyObject root)
        {
            if (root is MenuItem item && item.Template?.FindName("PART_Popup", item) is Popup { Child: DependencyObject popupChild })
                root = popupChild;
            if (root is ScrollViewer sv)
                return sv;
            if (root is not Visual)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                if (FindScrollViewer(VisualTreeHelper.GetChild(root, i)) is ScrollViewer found)
                    return found;
            return null;
        }
    }

    /// <summary>While the mouse is over the element, Up/Down keys keep scrolling its scroll viewer.</summary>
    public class ScrollViewerContinuousKeyboardNavigationWhenMouseOverBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached() => AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;

        protected override void OnDetaching() => AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;

        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!AssociatedObject.IsMouseOver || (e.Key != Key.Up && e.Key != Key.Down))
                return;
            var sv = MenuItemBehavior.FindScrollViewer(AssociatedObject);
            if (sv == null)
                return;
            if (e.Key == Key.Up) sv.LineUp(); else sv.LineDown();
        }
    }
}

namespace MobiSystems
{
    /// <summary>
    /// Lets a list laid out at full height inside an outer scroll viewer (Parent) hand mouse-wheel
    /// scrolling to that viewer; CollapseIdentifier names the section the list belongs to.
    /// </summary>
    public class CollapsibleBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CollapseIdentifierProperty =
            DependencyProperty.Register("CollapseIdentifier", typeof(object), typeof(CollapsibleBehavior));

        public ScrollViewer Parent { get; set; }

        protected override void OnAttached() => AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;

        protected override void OnDetaching() => AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;

        void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Parent == null)
                return;
            Parent.ScrollToVerticalOffset(Parent.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
