/*
 * Hosts the spreadsheet view and adapts raw input for it. A shared overlay event is re-wired to
 * the hosted view on each change. Shift and Ctrl mouse-wheel input becomes horizontal scrolling or
 * zoom commands. Scrollbar presses block scroll-size recalculation until the matching release. The
 * split between the two template columns is kept in the TabRatio property, stored in thousandths.
 * Finishing a splitter drag writes TabRatio, and its change callback sets the column widths again
 * through useTabRatio.
 */
using Spreadsheet.EventSources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Spreadsheet.Views
{
    /// <summary>
    /// DispatcherTimer that also carries a tooltip text and the point it refers to, so a tick
    /// handler can read both from the timer itself.
    /// </summary>
    public class TooltipDispatcherTimer : DispatcherTimer
    {
        #region public fields

        /// <summary>
        /// Text to show when the timer fires.
        /// </summary>
        public string TooltipText { get; set; }

        /// <summary>
        /// Position the tooltip relates to.
        /// </summary>
        public Point HyperlinkPoint { get; set; }

        #endregion
    }

    /// <summary>
    /// Interaction logic for ExcelViewControl.xaml
    /// </summary>
    public partial class ExcelViewControl : UserControl
    {
        #region static fields

        /// <summary>
        /// TabRatio is the property used to interact with the splitter position.
        /// Splitter position is saved in 1/1000 for TabRatio. It will be setup to grid proportions when restored.
        /// </summary>
        public static readonly DependencyProperty TabRatioProperty = DependencyProperty.Register(
            "TabRatio",
            typeof(int),
            typeof(ExcelViewControl),
            new UIPropertyMetadata(600, TabRatioPropertyChangedCallback)
            );

        #endregion static fields

        #region public fields

        /// <summary>
        /// Left-column share in thousandths of the splitter grid, from 0 to 1000 when set by a
        /// drag; the default is 600.
        /// </summary>
        public int TabRatio
        {
            get { return (int)GetValue(TabRatioProperty); }
            set { SetValue(TabRatioProperty, value); }
        }

        /// <summary>
        /// Callback triggered when TabRatioProperty value is changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void TabRatioPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for ExcelViewControl, but the cast is still checked
            // before use.
            var viewControl = d as ExcelViewControl;
            if (viewControl != null)
            {
                // The splitter lives in the scroll viewer's template, so it is looked up by its
                // part name rather than through a generated field.
                GridSplitter gs = viewControl.scrollViewer.Template.FindName(
                    "PART_splitter",
                    viewControl.scrollViewer) as GridSplitter;
                viewControl.useTabRatio(gs, (int)e.NewValue);
            }
        }

        #endregion public fields

        #region constructors

        /// <summary>
        /// The overlay event is a shared static event, so the control manages its own subscription
        /// across load and unload.
        /// </summary>
        public ExcelViewControl()
        {
            EventSources.GlobalControlEvents.OverlayStateChanged += GlobalControlEvents_OverlayStateChanged;
            Loaded += (s, e) =>
            {
                // Removing before adding keeps exactly one subscription when Loaded follows the
                // constructor's subscription or fires again after an Unloaded.
                EventSources.GlobalControlEvents.OverlayStateChanged -= GlobalControlEvents_OverlayStateChanged;
                EventSources.GlobalControlEvents.OverlayStateChanged += GlobalControlEvents_OverlayStateChanged;
            };
            // Dropping the handler on unload stops the static event from calling into, and holding
            // on to, a detached control.
            Unloaded += (s, e) => EventSources.GlobalControlEvents.OverlayStateChanged -= GlobalControlEvents_OverlayStateChanged;
            InitializeComponent();
        }

        /// <summary>
        /// A true value means the sender is the active overlay. The view and overlay are then
        /// cross-linked and the overlay's shape editor is shared with the view. A false value only
        /// detaches the overlay.
        /// </summary>
        private void GlobalControlEvents_OverlayStateChanged(object sender, BooleanEventArgs e)
        {
            if (ExcelView != null)
            {
                if (e.Value)
                {
                    this.ExcelView.Overlay = sender as Overlay;
                    this.ExcelView.Overlay.MainExcelView = this.ExcelView;
                    this.ExcelView.SheetsShapeEditor = this.ExcelView.Overlay.SheetsShapeEditor;
                    this.ExcelView.Overlay.SheetsShapeEditor.ExcelView = this.ExcelView;
                }
                else
                {
                    this.ExcelView.Overlay = null;
                }
            }
        }

        /// <summary>
        /// When focus lands on this container itself, it is passed on to the inner view so
        /// keystrokes reach the sheet. The event is marked handled in every case.
        /// </summary>
        private void Control_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == this)
            {
                Keyboard.Focus(this.ExcelView);
            }
            
            e.Handled = true;
        }

        #endregion constructors

        #region private methods

        /// <summary>
        /// Shift is checked before Ctrl, so Shift+Ctrl+wheel scrolls horizontally. Without either
        /// key the event stays unhandled and normal scrolling applies.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);

            bool ctrlDown = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));

            if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
            {
                // Step count is delta/120 plus its sign: 120 gives 2, -240 gives -3, and a
                // fine-grained 60 gives 1, so every non-zero notch moves at least one step.
                ExcelView?.ChangeHorizontalOffset(e.Delta / 120 + Math.Sign(e.Delta));
                e.Handled = true;
            }
            else
            {
                if (ctrlDown)
                {
                    // Each notch zooms by a fixed 0.1, passed as a string parameter. A zero delta
                    // takes the zoom-out branch.
                    if (e.Delta > 0)
                    {
                        ExcelApp.ExcelCommands.ChangeZoom.
                            Execute(string.Format("{0}", 0.1), this);
                    }
                    else
                    {
                        ExcelApp.ExcelCommands.ChangeZoom.
                            Execute(string.Format("{0}", -0.1), this);
                    }

                    e.Handled = true;
                }
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            // Popups are closed once focus leaves the control and everything inside it.
            if (!IsKeyboardFocusWithin)
            {
                ExcelView?.HidePopups();
            }
        }

        /// <summary>
        /// Pressing a scrollbar freezes scroll-size updates until the mouse-up handlers release
        /// them. With Shift or left Ctrl held, the vertical sizes are refreshed first.
        /// </summary>
        private void PART_VerticalScrollBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ExcelView != null)
            {
                this.ExcelView.BlockUpdateOfScrollSizes = true;

                if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl)))
                {
                    // Update the range with and height which might have been set in the preview state.
                    this.ExcelView.UpdateScrollBars(ExcelView.ScrollBarUpdate.Vertical, true);

                    // Invalidate the vertical scrollbar property, to make it recompute its size and position.
                    (sender as ScrollBar).InvalidateProperty(RangeBase.MaximumProperty);
                }
            }
        }

        /// <summary>
        /// Ends a horizontal scrollbar interaction: unblocks size updates, refreshes both bars and
        /// notifies the view that scrolling finished.
        /// </summary>
        private void PART_HorizontalScrollBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ExcelView != null)
            {
                this.ExcelView.BlockUpdateOfScrollSizes = false;
                this.ExcelView.UpdateScrollBars(ExcelView.ScrollBarUpdate.All, true);
                this.ExcelView.ScrollFinished();
            }
        }

        /// <summary>
        /// Vertical counterpart of the mouse-up handler above, with the same three steps in the
        /// same order.
        /// </summary>
        private void PART_VerticalScrollBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ExcelView != null)
            {
                this.ExcelView.BlockUpdateOfScrollSizes = false;
                this.ExcelView.UpdateScrollBars(ExcelView.ScrollBarUpdate.All, true);
                this.ExcelView.ScrollFinished();
            }
        }

        /// <summary>
        /// Same blocking as the vertical handler, but only Shift triggers the early horizontal
        /// refresh.
        /// </summary>
        private void PART_HorizontalScrollBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ExcelView != null)
            {
                this.ExcelView.BlockUpdateOfScrollSizes = true;

                if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                {
                    // Update the range with and height which might have been set in the preview state.
                    this.ExcelView.UpdateScrollBars(ExcelView.ScrollBarUpdate.Horizontal, true);
                }
            }
        }

        /// <summary>
        /// Turns the dragged column widths into thousandths for the left column. Setting TabRatio
        /// then reapplies the widths through the change callback.
        /// </summary>
        private void GridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            GridSplitter gs = sender as GridSplitter;
            if (gs != null)
            {
                Grid myGrid = gs.Parent as Grid;
                if (myGrid != null && myGrid.ColumnDefinitions.Count == 3)
                {
                    GridLength first = myGrid.ColumnDefinitions[0].Width;
                    GridLength second = myGrid.ColumnDefinitions[2].Width;
                    double total = first.Value + second.Value;
                    // Rounded to the nearest thousandth, for example widths 300 and 500 give
                    // 300*1000/800 + 0.5 = 375.5, stored as 375.
                    var firstRatio = (int)((first.Value * 1000.0 / total) + 0.5);
                    if(firstRatio < 0)
                    {
                        firstRatio = 0;
                    }
                    else if(firstRatio > 1000)
                    {
                        firstRatio = 1000;
                    }
                    TabRatio = firstRatio;
                }
            }
        }

        /// <summary>
        /// Method called to use save splitter bar
        /// </summary>
        /// <param name="gs"></param>
        /// <param name="newValue"></param>
        public void useTabRatio(GridSplitter gs, int newValue)
        {
            // restore splitter position
            if (gs != null)
            {
                Grid myGrid = gs.Parent as Grid;
                if (myGrid != null && myGrid.ColumnDefinitions.Count == 3)
                {
                    int rightPart = (int)newValue;
                    int leftPart = 1000 - rightPart;
                    myGrid.ColumnDefinitions[0].Width = new GridLength(rightPart, GridUnitType.Star);
                    myGrid.ColumnDefinitions[2].Width = new GridLength(leftPart, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Event to prevent scrolling to much when the maximum is reached.
        /// This does minimize artefacts.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the event suppresses the window bounce that touch panning shows at the
            // scroll limits.
            e.Handled = true; // this prevents scrolling past the edges
        }

        #endregion private methods
    }
}
