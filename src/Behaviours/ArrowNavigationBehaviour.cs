/*
 * Moves a ListBox's selection with the arrow keys as if its items formed a grid laid out by a wrap
 * panel. Setting the attached ArrowNavigation property hooks PreviewKeyDown. Left and Right move
 * the selected index by one. Up and Down move it by a whole row, which is the number of times the
 * selected item's container width fits into the wrap panel's width.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MobiSystems.Wpf.Controls;

namespace Spreadsheet.Behaviours
{
    public static class ArrowNavigationBehaviour
    {
        public static readonly DependencyProperty ArrowNavigationProperty =
            DependencyProperty.RegisterAttached("ArrowNavigation", typeof(bool), typeof(ArrowNavigationBehaviour),
                new PropertyMetadata(false, OnArrowNavigationChanged));

        public static bool GetArrowNavigation(DependencyObject obj)
        {
            return (bool)obj.GetValue(ArrowNavigationProperty);
        }

        public static void SetArrowNavigation(DependencyObject obj, bool value)
        {
            obj.SetValue(ArrowNavigationProperty, value);
        }

        private static void OnArrowNavigationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ListBox targets get the key handler; other elements are ignored.
            if (d is ListBox list)
            {
                list.PreviewKeyDown += List_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Out-of-range indices are ignored, so an arrow pressed at the first or last item leaves
        /// the selection where it is.
        /// </summary>
        private static void setSelectedIndex(ListBox list, int item_idx)
        {
            if (item_idx < 0 || item_idx >= list.Items.Count)
                return;
            list.SelectedItem = list.Items[item_idx];
        }
        private static void List_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is not ListBox list) return;
            object focusedObj = list.SelectedItem;

            // Nothing happens without a selected item or with fewer than two items, since there is
            // nowhere to move.
            if (e.Handled || focusedObj == null || list?.Items == null || list.Items.Count < 2)
                return;


            int idxItem = list.Items.IndexOf(focusedObj);
            // The container is null when the item has no generated container, for example while
            // virtualized; the key then passes through unhandled.
            var targetItem = (ListBoxItem)list.ItemContainerGenerator.ContainerFromItem(focusedObj);
            if (targetItem == null) return;

            double listItemWidth = targetItem.ActualWidth;
            double listPanelWidth = GetListPanelWidth(list);

            // The key is marked handled before the switch, so arrow keys are consumed even when
            // the move falls out of range; the default branch gives every other key back.
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Right:
                    {
                        setSelectedIndex(list, ++idxItem);
                        break;
                    }
                case Key.Left:
                    {
                        setSelectedIndex(list, --idxItem);
                        break;
                    }
                case Key.Up:
                    {
                        if (listItemWidth > 0)
                        {
                            // Items per row is the panel width divided by the item width,
                            // truncated. A 500-wide panel with 120-wide items gives 4, so Up moves
                            // from index 9 to 5. With no wrap panel found the width is 0, the step
                            // is 0 and the selection stays.
                            int step = (int)(listPanelWidth / listItemWidth);
                            setSelectedIndex(list, idxItem - step);
                        }
                        break;
                    }
                case Key.Down:
                    {
                        if (listItemWidth > 0)
                        {
                            int step = (int)(listPanelWidth / listItemWidth);
                            setSelectedIndex(list, idxItem + step);
                        }
                        break;
                    }
                default:
                    e.Handled = false;
                    break;
            }


        }

        /// <summary>
        /// An MSWrapPanel inside the list is tried first, then an MSVirtualizingWrapPanel; 0 is
        /// returned when neither is found.
        /// </summary>
        private static double GetListPanelWidth(ListBox list)
        {
            double listPanelWidth = 0;
            var panelWrap = list.FindChildByType<MSWrapPanel>();
            if (panelWrap is not null)
                listPanelWidth = panelWrap.ActualWidth;
            else
            {
                var panelVirtWrap = list.FindChildByType<MSVirtualizingWrapPanel>();
                if (panelVirtWrap is not null)
                    listPanelWidth = panelVirtWrap.ActualWidth;
            }
            return listPanelWidth;
        }
    }
}
