/*
 * A canvas with two drag handles, startSelection and endSelection, for resizing a selection box by
 * touch. Each drag step on either handle raises SelectionBoxChanged with the two-dimensional
 * change, which edge moved and this control's DataContext, and sets IsDragging. The end of a drag
 * raises the event once more with TextSelectionCompleted set, then clears the drag state.
 * StartThumbHandle and EndThumbHandle only store points set from outside; nothing in this class
 * writes them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for TouchSelectionManipulators.xaml
    /// </summary>
    public partial class TouchSelectionManipulators : Canvas
    {
        public TouchSelectionManipulators()
        {
            InitializeComponent();
            // Bindings inside both handles resolve against this control's own properties.
            this.startSelection.DataContext = this;
            this.endSelection.DataContext = this;
        }

        /// <summary>
        /// False between drags; it tells the first step of a drag apart from later ones and lets
        /// completion fire only after some movement.
        /// </summary>
        Boolean _tapHandleMoveStarted = false;

        #region dependency properties
        public static readonly DependencyProperty StartThumbHandleProperty = DependencyProperty.Register(
            "StartThumbHandle", typeof(Point), typeof(TouchSelectionManipulators));

        public static readonly DependencyProperty EndThumbHandleProperty = DependencyProperty.Register(
            "EndThumbHandle", typeof(Point), typeof(TouchSelectionManipulators));

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register(
            "BorderBrush", typeof(Brush), typeof(TouchSelectionManipulators),
            new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty IsDraggingProperty = DependencyProperty.Register(
            "IsDragging", typeof(bool), typeof(TouchSelectionManipulators),
            new PropertyMetadata(false));

        public Point StartThumbHandle
        {
            get { return (Point)GetValue(StartThumbHandleProperty); }
            set { SetValue(StartThumbHandleProperty, value); }
        }

        public Point EndThumbHandle
        {
            get { return (Point)GetValue(EndThumbHandleProperty); }
            set { SetValue(EndThumbHandleProperty, value); }
        }

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        #endregion

        #region event

        public delegate void SelectionBoxChange(SelectionBoxChangeArg arg);

        public event SelectionBoxChange SelectionBoxChanged;

        void OnTextSelectionChanged(Vector direction, bool isStartEdge)
        {
            // TextSelectionStarted is read before the flag below is set, so it is true only on the
            // first step of a drag and false on every later step.
            SelectionBoxChangeArg arg = new SelectionBoxChangeArg
            {
                Original = null,
                Direction = direction,
                IsStartEdge = isStartEdge,
                TextSelectionCompleted = false,
                TextSelectionStarted = !_tapHandleMoveStarted,
                DataContext = this.DataContext
            };

            _tapHandleMoveStarted = true;
            IsDragging = true;
            SelectionBoxChanged?.Invoke(arg);
        }

        void OnTextSelectionCompleted(bool isStartEdge)
        {
            // A completion with no earlier drag step raises nothing and leaves IsDragging
            // unchanged.
            if (_tapHandleMoveStarted)
            {
                IsDragging = false;
                _tapHandleMoveStarted = false;

                // Direction is NaN in both parts because a completion carries no movement of its
                // own.
                SelectionBoxChangeArg arg = new SelectionBoxChangeArg
                {
                    Original = null,
                    Direction = new Vector(Double.NaN, Double.NaN),
                    IsStartEdge = isStartEdge,
                    TextSelectionCompleted = true,
                    TextSelectionStarted = false,
                    DataContext = this.DataContext
                };
                SelectionBoxChanged?.Invoke(arg);
            }
        }
        #endregion

        #region interactions
        private void startSelection_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The start handle reports both the horizontal and the vertical change, with
            // isStartEdge true.
            OnTextSelectionChanged(new Vector(e.HorizontalChange, e.VerticalChange), true);
        }

        private void endSelection_DragDelta(object sender, DragDeltaEventArgs e)
        {
            OnTextSelectionChanged(new Vector(e.HorizontalChange, e.VerticalChange), false);
        }

        private void startSelection_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            OnTextSelectionCompleted(true);
        }

        private void endSelection_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            OnTextSelectionCompleted(false);
        }

        #endregion

    }

    /// <summary>
    /// Event data for SelectionBoxChanged; both events raised in this class leave Original null.
    /// </summary>
    public class SelectionBoxChangeArg
    {
        public Point? Original;
        /// <summary>
        /// The change from one drag step, or NaN in both parts once the drag has completed.
        /// </summary>
        public Vector Direction;
        public Boolean IsStartEdge;
        public Boolean TextSelectionStarted;
        public Boolean TextSelectionCompleted;
        public object DataContext;
    }
}
