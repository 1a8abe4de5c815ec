/*
 * Turns drags of two thumbs, start and end, into SelectionBoxChanged notifications for resizing a
 * selection box. Each drag step raises an event carrying the movement vector and which edge moved,
 * and releasing the thumb raises a final completion event. One flag, shared by both thumbs,
 * records whether the current drag has moved yet. It makes the first step report a start and lets
 * completion fire only after movement. IsDragging exposes the same state as a bindable property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for TouchSelectionManipulatorsAutoFill.xaml
    /// </summary>
    public partial class TouchSelectionManipulatorsAutoFill : Canvas
    {
        public delegate void SelectionBoxChange(SelectionBoxChangeArg arg);

        public event SelectionBoxChange SelectionBoxChanged;

        /// <summary>
        /// False between drags, and stays true from the first drag step until DragCompleted resets
        /// it.
        /// </summary>
        private bool _tapHandleMoveStarted = false;

        public TouchSelectionManipulatorsAutoFill()
        {
            InitializeComponent();
            // The thumbs' DataContext is this control, so their XAML bindings resolve against it
            // rather than the inherited DataContext.
            this.startSelection.DataContext = this;
            this.endSelection.DataContext = this;
        }

        public Point StartThumbHandle
        {
            get
            {
                return (Point)GetValue(StartThumbHandleProperty);
            }
            set
            {
                SetValue(StartThumbHandleProperty, value);
            }
        }

        public static readonly DependencyProperty StartThumbHandleProperty =
             DependencyProperty.Register("StartThumbHandle",
                                         typeof(Point),
                                         typeof(TouchSelectionManipulatorsAutoFill), new PropertyMetadata(new System.Windows.Point(0, 0)));


        public Point EndThumbHandle
        {
            get
            {
                return (Point)GetValue(EndThumbHandleProperty);
            }
            set
            {
                SetValue(EndThumbHandleProperty, value);
            }
        }

        public static readonly DependencyProperty EndThumbHandleProperty =
             DependencyProperty.Register("EndThumbHandle",
                                         typeof(Point),
                                         typeof(TouchSelectionManipulatorsAutoFill), new PropertyMetadata(new System.Windows.Point(0, 0)));


        /// <summary>
        /// True from the first drag step of either thumb until that drag completes.
        /// </summary>
        public bool IsDragging
        {
            get
            {
                return (bool)GetValue(IsDraggingProperty);
            }
            set
            {
                SetValue(IsDraggingProperty, value);
            }
        }

        public static readonly DependencyProperty IsDraggingProperty =
             DependencyProperty.Register("IsDragging",
                                         typeof(bool),
                                         typeof(TouchSelectionManipulatorsAutoFill),
                                         new PropertyMetadata(false));


        /// <summary>
        /// Builds the notification for one drag step. TextSelectionStarted is the inverse of the
        /// flag before it is set, so only the first step of a drag reports true. For example,
        /// dragging the start thumb by (3,0) then (2,1) raises Started=true with (3,0), then
        /// Started=false with (2,1). Releasing it raises a completion with a zero vector and
        /// IsStartEdge true.
        /// </summary>
        private void OnTextSelectionChanged(Vector direction, bool isStartEdge)
        {
            SelectionBoxChangeArg arg = new SelectionBoxChangeArg()
            {
                Original = null,
                Direction = direction,
                IsStartEdge = isStartEdge,
                TextSelectionCompleted = false,
                TextSelectionStarted = !_tapHandleMoveStarted,
                DataContext = this.DataContext
            };

            // The flag is set only after the argument is built. In the other order, every step,
            // the first included, would report Started=false.
            _tapHandleMoveStarted = true;
            this.IsDragging = true;
            SelectionBoxChanged?.Invoke(arg);
        }


        private void startSelection_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            OnTextSelectionChanged(new Vector(e.HorizontalChange, e.VerticalChange), true);
        }

        private void endSelection_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            OnTextSelectionChanged(new Vector(e.HorizontalChange, e.VerticalChange), false);
        }

        /// <summary>
        /// A release with no preceding drag step, such as a plain tap, raises nothing and leaves
        /// IsDragging unchanged.
        /// </summary>
        private void startSelection_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_tapHandleMoveStarted)
            {
                this.IsDragging = false;
                _tapHandleMoveStarted = false;
                SelectionBoxChanged?.Invoke(new SelectionBoxChangeArg()
                {
                    Original = null,
                    Direction = new Vector(),
                    IsStartEdge = true,
                    TextSelectionCompleted = true,
                });
            }
        }

        private void endSelection_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_tapHandleMoveStarted)
            {
                this.IsDragging = false;
                _tapHandleMoveStarted = false;
                SelectionBoxChanged?.Invoke(new SelectionBoxChangeArg()
                {
                    Original = null,
                    Direction = new Vector(),
                    IsStartEdge = false,
                    TextSelectionCompleted = true,
                });
            }
        }
    }
}
