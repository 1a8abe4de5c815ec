/*
 * Adds, moves and deletes breaks on a ruler whose arrows are the items of r1. A press on the ruler
 * runs AddBreakCommand with the character position under the mouse. A press on an arrow starts a
 * drag that captures the mouse, and moves keep the arrow's container between its neighbours.
 * Releasing writes the new EndPos. Dropping onto a neighbour, double-clicking an arrow, or
 * pressing Delete on the selected arrow runs DeleteBreakCommand with an item index. dragIndex,
 * draggedArrow and selectedArrow carry drag and selection state between these handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for RulerWithArrowsOverlay.xaml
    /// </summary>
    public partial class RulerWithArrowsOverlay : UserControl
    {
        /// <summary>
        /// Item index of the dragged arrow, set on press. Its neighbours are found at dragIndex - 1
        /// and dragIndex + 1.
        /// </summary>
        int dragIndex;
        RulerArrow draggedArrow = null;
        RulerArrow selectedArrow = null;
        public static readonly DependencyProperty AddBreakCommandProperty =
        DependencyProperty.Register("AddBreakCommand", typeof(ICommand), typeof(RulerWithArrowsOverlay),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        [Bindable(true)]
        public ICommand AddBreakCommand
        {
            get { return (ICommand)GetValue(AddBreakCommandProperty); }
            set { SetValue(AddBreakCommandProperty, value); }
        }
        public static readonly DependencyProperty DeleteBreakCommandProperty =
        DependencyProperty.Register("DeleteBreakCommand", typeof(ICommand), typeof(RulerWithArrowsOverlay),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand DeleteBreakCommand
        {
            get { return (ICommand)GetValue(DeleteBreakCommandProperty); }
            set { SetValue(DeleteBreakCommandProperty, value); }
        }

        public RulerWithArrowsOverlay()
        {
            InitializeComponent();

        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.draggedArrow != null)
            {
                RulerArrow ar = this.draggedArrow as RulerArrow;

                // The x is snapped to a character position, then kept between the two neighbour
                // containers. With neighbours at 40 and 120, a snapped x of 130 becomes 120 and
                // one of 20 becomes 40.
                double tmpX = this.ruler.Snap(e.GetPosition(this.ruler).X);
                var ctnNext = ArrowFromIndex(this.dragIndex - 1);
                var ctnPrev = ArrowFromIndex(this.dragIndex + 1);

                if (ctnPrev != null && tmpX > Canvas.GetLeft(ctnPrev))
                {
                    // The position is set on the container that templates the arrow, because that
                    // element's Canvas.Left places the arrow.
                    Canvas.SetLeft(ar.TemplatedParent as UIElement, Canvas.GetLeft(ctnPrev));
                    return;
                }
                if (ctnNext != null && tmpX < Canvas.GetLeft(ctnNext))
                {
                    Canvas.SetLeft(ar.TemplatedParent as UIElement, Canvas.GetLeft(ctnNext));
                    return;
                }
                Canvas.SetLeft(ar.TemplatedParent as UIElement, tmpX);

            }
        }

        private void RulerArrow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.draggedArrow = sender as RulerArrow;
            this.draggedArrow.Selected = true;
            this.dragIndex = this.r1.Items.IndexOf(this.draggedArrow.DataContext);
            // Capturing sends later moves and the release to this control, even after the pointer
            // leaves the arrow.
            Mouse.Capture(this);

        }

        private void Ruler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var tmpPoint = e.GetPosition(this.ruler);
            // Nothing happens if no command is bound. The command receives the character index,
            // not the x coordinate.
            if (this.AddBreakCommand != null)
                this.AddBreakCommand.Execute(this.ruler.AsCharPos(tmpPoint.X));
        }

        ContentPresenter ArrowFromIndex(int index)
        {
            // An index out of range means there is no neighbour on that side. ContainerFromIndex
            // can also return null when no container exists.
            if (index < 0)
                return null;
            if (index >= r1.Items.Count)
                return null;
            return this.r1.ItemContainerGenerator.ContainerFromIndex(index) as ContentPresenter;
        }
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {

            if (Mouse.Captured == this)
            {
                // The arrow's drop position becomes its break's character position (an arrow just
                // deleted by a double-click has no break any more).
                if (this.draggedArrow.DataContext is Column column)
                    column.EndPos = this.ruler.AsCharPos(Canvas.GetLeft(this.draggedArrow.TemplatedParent as UIElement));
                // A drop exactly on the index + 1 neighbour deletes that neighbour's break and
                // keeps the dragged arrow selected. A drop on the index - 1 neighbour deletes the
                // dragged arrow's own break and clears draggedArrow, so no arrow stays selected.
                // With dragIndex 2, landing on item 3 deletes break 3, and landing on item 1
                // deletes break 2.
                var ctnNext = ArrowFromIndex(this.dragIndex - 1);
                var ctnPrev = ArrowFromIndex(this.dragIndex + 1);
                if (ctnPrev != null && Canvas.GetLeft(this.draggedArrow.TemplatedParent as UIElement) == Canvas.GetLeft(ctnPrev))
                {
                    if (this.DeleteBreakCommand != null)
                        this.DeleteBreakCommand.Execute(this.dragIndex + 1);
                }
                else if (ctnNext != null && Canvas.GetLeft(this.draggedArrow.TemplatedParent as UIElement) == Canvas.GetLeft(ctnNext))
                {
                    if (this.DeleteBreakCommand != null)
                        this.DeleteBreakCommand.Execute(this.dragIndex);
                    this.draggedArrow = null;
                }
                setSelectedArrow(this.draggedArrow);
                this.draggedArrow = null;
                // Capture is released last, after EndPos, any deletion and the selection are done.
                Mouse.Capture(null);
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete only arrives here once setSelectedArrow has given this control keyboard
            // focus. The item index is looked up at the time of the key press.
            if (this.selectedArrow != null)
            {
                if (e.Key == Key.Delete)
                {
                    if (this.DeleteBreakCommand != null)
                        this.DeleteBreakCommand.Execute(this.r1.Items.IndexOf(this.selectedArrow.DataContext));
                    this.selectedArrow = null;
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Clears Selected on the previous arrow and selects the new one. It then focuses this
        /// control so Delete reaches UserControl_KeyDown. Passing null just clears the selection.
        /// </summary>
        private void setSelectedArrow(RulerArrow arrow)
        {
            if (this.selectedArrow != null)
            {
                this.selectedArrow.Selected = false;
            }
            this.selectedArrow = arrow;
            if (this.selectedArrow != null)
            {
                this.selectedArrow.Selected = true;
                this.Focus();
                Keyboard.Focus(this);
            }
        }

        private void RulerArrow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var arrow=sender as RulerArrow;
            var index=this.r1.Items.IndexOf(arrow.DataContext);
            if (this.DeleteBreakCommand != null)
                this.DeleteBreakCommand.Execute(index);
            // Handling the double-click keeps it from being processed further up the tree after
            // the break is deleted.
            e.Handled = true;
        }
    }
}
