/*
 * Keeps a second scroll viewer (ThirdScroll), r1 and a ruler on the canvas horizontally in step
 * with FirstScroll, and pads the canvas margins so it clears FirstScroll's visible scroll bars.
 * Horizontal scrolling in FirstScroll drives everything: offsets are snapped to whole numbers,
 * ThirdScroll is moved to the same offset, and the canvas children are shifted left by the same
 * amount. The scroll-bar sizes come from walking the visual tree with GetChildOfType and reading
 * the first bar of the wanted orientation. Both header dependency properties route their changes
 * to RebuildHeaders.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;
using System.Data;
using System.Windows.Threading;
using MSAppNS;
using System.Windows.Automation;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ImportTextFixedWidthControl.xaml
    /// </summary>
    public partial class ImportTextFixedWidthControl : UserControl
    {


        #region HeaderCells

        /// <summary>
        /// Registered with a null default; every new value, including clearing it, runs
        /// HeaderCellTemplatePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HeaderCellTemplateProperty =
            DependencyProperty.Register("HeaderCellTemplate", typeof(DataTemplate),
            typeof(ImportTextFixedWidthControl), new FrameworkPropertyMetadata(null,
            new PropertyChangedCallback(HeaderCellTemplatePropertyChanged)));


        public static readonly DependencyProperty HeaderCellStyleProperty =
            DependencyProperty.Register("HeaderCellStyle", typeof(Style),
            typeof(ImportTextFixedWidthControl), new FrameworkPropertyMetadata(null,
            new PropertyChangedCallback(HeaderCellStylePropertyChanged)));


        [Bindable(true)]
        public DataTemplate HeaderCellTemplate
        {
            get { return (DataTemplate)GetValue(HeaderCellTemplateProperty); }
            set { SetValue(HeaderCellTemplateProperty, value); }
        }

        [Bindable(true)]
        public Style HeaderCellStyle
        {
            get { return (Style)GetValue(HeaderCellStyleProperty); }
            set { SetValue(HeaderCellStyleProperty, value); }
        }

        #endregion

        public ImportTextFixedWidthControl()
        {
            InitializeComponent();

            // InitializeComponent must run first, because canvas and its ruler are created by the
            // XAML load; the ruler width is whatever canvas.ruler.AsCoord returns for 191.
            canvas.ruler.Width = canvas.ruler.AsCoord(191);
        }


        /// <summary>
        /// Vertical-only scrolling has a HorizontalChange of 0 and is ignored, so only horizontal
        /// movement reaches ThirdScroll, r1 and the ruler.
        /// </summary>
        private void FirstScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                // Only whole-number offsets are passed on to ThirdScroll; a fractional offset such
                // as 40.6 is first snapped down to 40 in the else branch, and the scroll change
                // that follows arrives whole and lands here.
                if (e.HorizontalOffset == (int)e.HorizontalOffset)
                {
                    this.ThirdScroll.ScrollToHorizontalOffset(this.FirstScroll.HorizontalOffset);
                    // Subtracting the change keeps canvas children in step with the content:
                    // scrolling 10 units right moves r1 and the ruler 10 units left.
                    canvas.r1.SetValue(Canvas.LeftProperty, (double)canvas.r1.GetValue(Canvas.LeftProperty) - e.HorizontalChange);
                    canvas.ruler.SetValue(Canvas.LeftProperty, (double)canvas.ruler.GetValue(Canvas.LeftProperty) - e.HorizontalChange);
                }
                else
                {
                    // Both branches shift r1 and the ruler by this event's change, so the
                    // fractional step and the correction that follows add up to the net movement.
                    this.FirstScroll.ScrollToHorizontalOffset((int)e.HorizontalOffset);
                    canvas.r1.SetValue(Canvas.LeftProperty, (double)canvas.r1.GetValue(Canvas.LeftProperty) - e.HorizontalChange);
                    canvas.ruler.SetValue(Canvas.LeftProperty, (double)canvas.ruler.GetValue(Canvas.LeftProperty) - e.HorizontalChange);
                }
            }

        }



        /// <summary>
        /// Depth-first search of the visual tree that collects every descendant of type T; once a
        /// child matches, its own children are not searched. A null root yields an empty list.
        /// </summary>
        public static List<T> GetChildOfType<T>(DependencyObject depObj)
         where T : DependencyObject
        {
            List<T> children = new List<T>();
            if (depObj == null) return children;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                if (child != null)
                {
                    if (child is T)
                    {
                        children.Add(child as T);
                    }
                    else
                    {
                        children.AddRange(GetChildOfType<T>(child));
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// Returns the ActualWidth of the first vertical bar in the list, or 0 when there is none;
        /// getHScrollHeight below does the same with the first horizontal bar's ActualHeight.
        /// </summary>
        private double getVScrollWdith(List<ScrollBar> l)
        {
            foreach (ScrollBar sb in l)
            {
                if (sb.Orientation == Orientation.Vertical)
                    return sb.ActualWidth;
            }
            return 0;
        }

        private double getHScrollHeight(List<ScrollBar> l)
        {
            foreach (ScrollBar sb in l)
            {
                if (sb.Orientation == Orientation.Horizontal)
                    return sb.ActualHeight;
            }
            return 0;
        }

        private void RebuildHeaders()
        {
        }

        /// <summary>
        /// Template and style changes both end in RebuildHeaders on the instance whose property
        /// changed.
        /// </summary>
        private static void HeaderCellTemplatePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            (d as ImportTextFixedWidthControl).RebuildHeaders();
        }

        private static void HeaderCellStylePropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            (d as ImportTextFixedWidthControl).RebuildHeaders();
        }

        /// <summary>
        /// Reserves each visible scroll bar's size plus 2 in the canvas margin; for a vertical bar
        /// 17 wide the right margin becomes 19.
        /// </summary>
        private void Tb_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.FirstScroll.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                List<ScrollBar> l = GetChildOfType<ScrollBar>(this.FirstScroll);
                double vScrollHeight = getVScrollWdith(l);

                // Thickness is a struct, so the margin is copied, edited and assigned back;
                // changing Right on the copy alone would not affect the canvas.
                Thickness previousMargin = this.canvas.Margin;
                previousMargin.Right = vScrollHeight + 2; // 2 because of the ruler border
                this.canvas.Margin = previousMargin;
            }

            if (this.FirstScroll.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                List<ScrollBar> l = GetChildOfType<ScrollBar>(this.FirstScroll);
                double hScrollHeight = getHScrollHeight(l);

                Thickness previousMargin = this.canvas.Margin;
                previousMargin.Bottom = hScrollHeight + 2; // 2 because of the ruler border
                this.canvas.Margin = previousMargin;
            }
        }
      
        /// <summary>
        /// Marking the request handled stops it from bubbling to ancestor ScrollViewers, so
        /// bringing a child into view does not scroll the control by itself.
        /// </summary>
        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
