/*
 * Lets a touch user drag a row handle vertically to preview a new row position. RowPosition is the
 * position supplied from outside. LinePosition follows the drag while the dashed guide lines are
 * shown. Each step raises RowPositionChanged with the vertical step, and release raises a
 * completion carrying the start point and total offset, then hides the guides.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for TouchSelectionRowManipulator.xaml
    /// </summary>
    public partial class TouchSelectionRowManipulator
    {
        public delegate void RowPositionChange(PositionChangeArg arg);

        public event RowPositionChange RowPositionChanged;

        private bool _tapHandleMoveStarted = false;

        public TouchSelectionRowManipulator()
        {
            InitializeComponent();
            this.startSelection.DataContext = this;
        }

        public Point RowPosition
        {
            get
            {
                return (Point)GetValue(RowPositionProperty);
            }
            set
            {
                SetValue(RowPositionProperty, value);
            }
        }

        public static readonly DependencyProperty RowPositionProperty =
             DependencyProperty.Register("RowPosition",
                                         typeof(Point),
                                         typeof(TouchSelectionRowManipulator), new PropertyMetadata(new Point(0, 0), RowPosition_PropertyChanged));

        /// <summary>
        /// Any outside change to RowPosition snaps the preview line back onto it and hides the
        /// dashed guides.
        /// </summary>
        public static void RowPosition_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
           (d as TouchSelectionRowManipulator).LinePosition = (d as TouchSelectionRowManipulator).RowPosition;
           

            (d as TouchSelectionRowManipulator).LineDash.Visibility = Visibility.Hidden;
            (d as TouchSelectionRowManipulator).LineDash1.Visibility = Visibility.Hidden;

        }

        internal Point LinePosition
        {
            get
            {
                return (Point)GetValue(LinePositionProperty);
            }
            set
            {
                SetValue(LinePositionProperty, value);
            }
        }

        public static readonly DependencyProperty LinePositionProperty =
             DependencyProperty.Register("LinePosition",
                                         typeof(Point),
                                         typeof(TouchSelectionRowManipulator), new PropertyMetadata(new Point(0, 0)));


        private void OnTextSelectionChanged(Vector direction, bool isStartEdge)
        {
            _tapHandleMoveStarted = true;
            RowPositionChanged?.Invoke(new PositionChangeArg()
            {
                Original = null,
                Direction = direction,
                ChangeCompleted = false,
            });
        }


        private void startSelection_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            this.LineDash.Visibility = Visibility.Visible;
            this.LineDash1.Visibility = Visibility.Visible;
            // Only the vertical change counts; horizontal thumb movement is dropped. The preview
            // point is RowPosition shifted by the event's change.
            Point po = this.RowPosition + new Vector(0, e.VerticalChange);
            // Because po.Y minus RowPosition.Y equals the vertical change, this rejects an upward
            // move larger than the control's height. With ActualHeight 20, a change of -25 leaves
            // the line in place and raises no event, although the guides have already been shown.
            if (po.Y - this.RowPosition.Y < - ActualHeight)
            {
                return;
            }
            LinePosition = po;
            OnTextSelectionChanged(new Vector(0, e.VerticalChange), true);
        }

        /// <summary>
        /// The total offset is the preview line minus RowPosition. For example, RowPosition (0,100)
        /// and LinePosition (0,130) give Direction (0,30). If no step was accepted, nothing is
        /// raised.
        /// </summary>
        private void startSelection_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_tapHandleMoveStarted)
            {
                _tapHandleMoveStarted = false;
                RowPositionChanged?.Invoke(new PositionChangeArg()
                {
                    Original = this.RowPosition,
                    Direction = this.LinePosition - this.RowPosition,
                    ChangeCompleted = true
                });
                this.LineDash.Visibility = Visibility.Hidden;
                this.LineDash1.Visibility = Visibility.Hidden;
            }
        }
    }

    /// <summary>
    /// Payload of RowPositionChanged. Original is null for intermediate steps and holds the
    /// starting RowPosition on completion.
    /// </summary>
    public class PositionChangeArg
    {
        public Point? Original;
        public Vector Direction;
        public bool ChangeCompleted;
    }
}
