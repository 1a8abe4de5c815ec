/*
 * A canvas with one drag handle, startSelection, for moving a column boundary by touch.
 * ColumnPosition is set from outside, and each change copies it to LinePosition and hides the two
 * dashed lines. Dragging shows the lines, moves LinePosition sideways and raises
 * ColumnPositionChanged for each step. The end of a drag raises the event once more with the total
 * offset and ChangeCompleted set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for TouchSelectionColumnManipulator.xaml
    /// </summary>
    public partial class TouchSelectionColumnManipulator : Canvas
    {
        public TouchSelectionColumnManipulator()
        {
            InitializeComponent();
            // Bindings inside the handle resolve against this control's own properties.
            this.startSelection.DataContext = this;
        }

        /// <summary>
        /// Set by the first drag step, so a drag that ends with no movement raises no event.
        /// </summary>
        Boolean _columnMoveStarted = false;

        #region dependency properties
        public static readonly DependencyProperty ColumnPositionProperty = DependencyProperty.Register(
            "ColumnPosition", typeof(Point), typeof(TouchSelectionColumnManipulator),
            new PropertyMetadata(default(Point), ColumnPosition_PropertyChanged));

        public static readonly DependencyProperty LinePositionProperty = DependencyProperty.Register(
            "LinePosition", typeof(Point), typeof(TouchSelectionColumnManipulator));

        public Point ColumnPosition
        {
            get { return (Point)GetValue(ColumnPositionProperty); }
            set { SetValue(ColumnPositionProperty, value); }
        }

        /// <summary>
        /// Resetting LinePosition to the new ColumnPosition drops any preview offset, and the
        /// dashed lines stay hidden until the next drag step.
        /// </summary>
        public static void ColumnPosition_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TouchSelectionColumnManipulator).LinePosition = (d as TouchSelectionColumnManipulator).ColumnPosition;
            TouchSelectionColumnManipulator self = d as TouchSelectionColumnManipulator;
            self.LineDash.Visibility = Visibility.Hidden;
            self.LineDash1.Visibility = Visibility.Hidden;
        }

        internal Point LinePosition
        {
            get { return (Point)GetValue(LinePositionProperty); }
            set { SetValue(LinePositionProperty, value); }
        }
        #endregion

        #region event

        public delegate void ColumnPositionChange(PositionChangeArg arg);

        public event ColumnPositionChange ColumnPositionChanged;

        void OnTextSelectionChanged(Vector direction, bool isStartEdge)
        {
            ColumnPositionChange ColumnPositionChangedTemp = ColumnPositionChanged;

            if (ColumnPositionChangedTemp != null)
            {
                // An argument that will hold the data we want to pass to our clients
                PositionChangeArg posChangeArg = new PositionChangeArg
                {
                    Original = null,
                    Direction = direction,
                    ChangeCompleted = false
                };

                ColumnPositionChangedTemp(posChangeArg);
            }
        }
        #endregion

        #region interactions
        private void startSelection_DragDelta(object sender, DragDeltaEventArgs e)
        {
            _columnMoveStarted = true;
            LineDash.Visibility = Visibility.Visible;
            LineDash1.Visibility = Visibility.Visible;
            // Only the horizontal part of the drag counts; the vertical change is dropped.
            Point pointMove = this.ColumnPosition + new Vector(e.HorizontalChange, 0);
            // A step that would put the line more than the control's width to the left is ignored:
            // with ActualWidth 50, a change of -60 returns without moving the line or raising the
            // event.
            if (pointMove.X - this.ColumnPosition.X
                    < -this.ActualWidth)
            {
                return;
            }
            this.LinePosition = pointMove;
            OnTextSelectionChanged(new Vector(e.HorizontalChange, 0), true);
        }

        private void startSelection_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_columnMoveStarted)
            {
                _columnMoveStarted = false;

                // Direction is the whole move: ColumnPosition (100, 0) and LinePosition (130, 0)
                // give (30, 0).
                ColumnPositionChanged?.Invoke(
                    new PositionChangeArg
                    {
                        Original = ColumnPosition,
                        Direction = LinePosition - ColumnPosition,
                        ChangeCompleted = true
                    });
                LineDash.Visibility = Visibility.Hidden;
                LineDash1.Visibility = Visibility.Hidden;
            }
        }

        #endregion

    }
}
