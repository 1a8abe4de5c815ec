/*
 * Handles a list box of pivot axis fields. Routed command handlers pass reorder, remove,
 * move-to-area and settings actions to the AxisFieldsViewModel in DataContext, usually as the list
 * position of the command parameter. Drag and drop is handled here too. A left press records a
 * start point, and mouse movement then starts a drag that carries a ListBoxDragSourceInfo and the
 * document id. DragEnter decides the effect from that id, DragOver moves a drop indicator and
 * auto-scrolls, and Drop works out the insertion index and hands the field to the view model.
 * _ddEffect, _initialDragPoint and _dragCursor carry state between these events.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ListBox = System.Windows.Controls.ListBox;
using Point = System.Windows.Point;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PivotAxisFieldsControl.xaml
    /// </summary>
    public partial class PivotAxisFieldsControl : UserControl
    {
        /// <summary>
        /// Preview window that follows the pointer while this list is the drag source; it is
        /// created when a drag starts, shown on each GiveFeedback, and closed after DoDragDrop
        /// returns or when the drag is cancelled.
        /// </summary>
        PreviewCursor _dragCursor;
        /// <summary>
        /// Document id taken once at construction; DragEnter compares it with the id carried by
        /// incoming drag data.
        /// </summary>
        string _myDocId;
        /// <summary>
        /// Set by DragEnter and reset by DragLeave; DragOver reports this stored value instead of
        /// inspecting the data again.
        /// </summary>
        DragDropEffects _ddEffect;
        /// <summary>
        /// Time of the last auto-scroll step, so scrolling advances at most one line per 200 ms
        /// during a drag.
        /// </summary>
        DateTime _lastScrollTime;
        /// <summary>
        /// Press position relative to FieldsListBox, or null when no drag is pending; it is cleared
        /// once a drag finishes.
        /// </summary>
        Point? _initialDragPoint;

        public PivotAxisFieldsControl()
        {
            InitializeComponent();
            _myDocId = ExcelLib.GetDocId();
        }

        #region Commands

        void MoveUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The view model receives source and target positions; for the third item this becomes
            // MoveFieldTo(2, 1).
            var index = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.MoveFieldTo(index, index - 1);
            e.Handled = true;
        }

        void MoveUp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Only the item at position 0 is excluded.
            e.CanExecute = FieldsListBox.Items != null && FieldsListBox.Items.IndexOf(e.Parameter) != 0;
        }

        void MoveDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var index = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.MoveFieldTo(index, index + 1);
            e.Handled = true;
        }

        void MoveDown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Only the last item is excluded; with 5 items, position 4 is disabled.
            e.CanExecute = FieldsListBox.Items != null && FieldsListBox.Items.IndexOf(e.Parameter) != FieldsListBox.Items.Count - 1;
        }

        void MoveToStart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var index = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.MoveFieldTo(index, 0);
            e.Handled = true;
        }

        void MoveToStart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = FieldsListBox.Items != null && FieldsListBox.Items.IndexOf(e.Parameter) != 0;
        }

        void MoveToEnd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var index = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.MoveFieldTo(index, FieldsListBox.Items.Count - 1);
            e.Handled = true;
        }

        void MoveToEnd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = FieldsListBox.Items != null && FieldsListBox.Items.IndexOf(e.Parameter) != FieldsListBox.Items.Count - 1;
        }

        void RemoveField_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var index = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.DeleteField(index, true);
            e.Handled = true;
        }

        void RemoveField_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Enabled whenever the Items collection exists, whatever the parameter.
            e.CanExecute = FieldsListBox.Items != null;
        }

        void MoveToValues_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as AxisFieldsViewModel)?.MoveToValues(e.Parameter as AxisField);
            e.Handled = true;
        }

        void MoveToValues_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var ctx = DataContext as AxisFieldsViewModel;
            e.CanExecute = ctx != null && ctx.CanMoveToValues(FieldsListBox.ItemsSource);
            // This second check uses the list's selected item, not the command parameter: it is
            // disabled while the selected field is the values field.
            e.CanExecute = e.CanExecute && ((FieldsListBox.SelectedItem as AxisField)?.IsValuesField != true);
        }

        void MoveToRows_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as AxisFieldsViewModel)?.MoveToRowLabels(e.Parameter as AxisField);
            e.Handled = true;
        }

        void MoveToRows_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var ctx = DataContext as AxisFieldsViewModel;
            // Unlike the values and filters checks, rows and columns add no values-field test.
            e.CanExecute = ctx != null && ctx.CanMoveToRowLabels(FieldsListBox.ItemsSource);
        }

        void MoveToColumns_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as AxisFieldsViewModel)?.MoveToColumnLabels(e.Parameter as AxisField);
            e.Handled = true;
        }

        void MoveToColumns_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var ctx = DataContext as AxisFieldsViewModel;
            e.CanExecute = ctx != null && ctx.CanMoveToColumnLabels(FieldsListBox.ItemsSource);
        }

        void MoveToFilters_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as AxisFieldsViewModel)?.MoveToFilters(e.Parameter as AxisField);
            e.Handled = true;
        }

        void MoveToFilters_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var ctx = DataContext as AxisFieldsViewModel;
            e.CanExecute = ctx != null && ctx.CanMoveToFilters(FieldsListBox.ItemsSource);
            e.CanExecute = e.CanExecute && ((FieldsListBox.SelectedItem as AxisField)?.IsValuesField != true);
        }

        void FieldSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            var ctx = DataContext as AxisFieldsViewModel;
            // The dialog edits a view model built from the parameter and the current field list;
            // ReplaceField runs only when the dialog returns true, so cancelling leaves the field
            // unchanged.
            var viewModel = new PivotValueFieldSettingsDialogViewModel(e.Parameter as AxisField, ctx.Fields);
            var dlg = new Spreadsheet.Dialogs.PivotValueFieldSettingsDialog();
            dlg.DataContext = viewModel;
            if (dlg.ShowDialog() == true)
            {
                (DataContext as AxisFieldsViewModel).ReplaceField(e.Parameter as AxisField, viewModel.Result);
            }
        }

        void FieldSettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var ctx = DataContext as AxisFieldsViewModel;
            // Enabled only when the view model reports settings and is not deferring updates.
            e.CanExecute = ctx != null && ctx.HasSettings && !ctx.DefersUpdates;
        }
        #endregion Commands

        #region Events

        void FieldsListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag can start only while the left button is held and a press point has been
            // recorded.
            if (e.LeftButton == MouseButtonState.Pressed && _initialDragPoint != null)
            {
                var diff = e.GetPosition(FieldsListBox) - _initialDragPoint;
                // Small movements are ignored: a move of (3,2) has length about 3.6 and returns
                // early, while (3,3) is about 4.24 and starts a drag.
                if ((diff?.Length ?? 0) < 4)
                    return;

                // The hit test uses the press point, not the current pointer, so the dragged item
                // is the one clicked even if the pointer has moved onto a neighbour.
                var hitTest = VisualTreeHelper.HitTest(FieldsListBox, _initialDragPoint.Value);
                if (hitTest?.VisualHit?.FindParent<ListBoxItem>() is ListBoxItem listBoxItem)
                {
                    var dragSource = new ListBoxDragSourceInfo()
                    {
                        Source = FieldsListBox,
                        SourceItem = listBoxItem,
                        Index = FieldsListBox.Items.IndexOf(listBoxItem.DataContext),
                    };
                    var dataObject = new DataObject();
                    // Index records the item's position at drag start, stored under the PivotField
                    // format.
                    dataObject.SetData(InternalDataFormats.PivotField, dragSource);
                    // The document id travels with the data; DragEnter only accepts drags whose id
                    // matches this control's document.
                    dataObject.SetData(InternalDataFormats.AppId, new SheetsAppId() { Id = _myDocId });
                    // The drag visual is a label showing the field's DisplayName, styled from the
                    // control's resources.
                    var drawing = new Label() { Content = (listBoxItem.DataContext as AxisField).DisplayName };
                    drawing.Style = Resources["DragVisualStyle"] as Style;
                    _dragCursor = new PreviewCursor(drawing);
                    try
                    {
                        // DoDragDrop blocks until the drop or cancel; any exception is swallowed
                        // so that the cleanup below still runs.
                        DragDrop.DoDragDrop(FieldsListBox, dataObject, DragDropEffects.All);
                    }
                    catch { }
                    _dragCursor?.Close();
                    _dragCursor = null;
                    // Clearing the press point stops further mouse moves from starting another
                    // drag until the next press.
                    _initialDragPoint = null;
                    e.Handled = true;
                }
            }
        }

        private void FieldsListBox_DragOver(object sender, DragEventArgs e)
        {
            // The indicator is only moved when DragEnter accepted the drag.
            if (_ddEffect != DragDropEffects.None)
            {
                UpdateDropIndicator(e);
            }
            e.Effects = _ddEffect;
            e.Handled = true;
        }

        private void FieldsListBox_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(InternalDataFormats.PivotField))
            {
                var dragSource = e.Data.GetData(InternalDataFormats.PivotField) as ListBoxDragSourceInfo;
                var p = e.GetPosition(FieldsListBox);
                var hitTest = VisualTreeHelper.HitTest(FieldsListBox, p);
                var dropTarget = hitTest?.VisualHit?.FindParent<ListBoxItem>();
                int index;
                if (dropTarget != null)
                {
                    // Pointing at the upper half of an item inserts before it, the lower half
                    // after it: for the item at index 2 with height 20, Y = 14 gives index 3.
                    // Dropping below all items gives Count, which appends.
                    var isTop = e.GetPosition(dropTarget).Y < dropTarget.ActualHeight / 2;
                    index = FieldsListBox.Items.IndexOf(dropTarget.DataContext) + (isTop ? 0 : 1);
                }
                else
                {
                    index = FieldsListBox.Items.Count;
                }

                var fields = new List<AxisField>();
                // Add pivot item as its OLAP equivalent;
                if (dragSource.SourceItem.DataContext is PivotField pf)
                {
                    fields.Add(new AxisField()
                    {
                        Index = pf.Index.ToString(),
                        Name = pf.Name,
                        SubtotalKind = pf.IsNumeric ? SubtotalType.expSubtotalSum : SubtotalType.expSubtotalCount,
                        NumberFormat = pf.NumberFormat,
                    });
                }
                else
                {
                    fields.Add(dragSource.SourceItem.DataContext as AxisField);
                }
                (DataContext as AxisFieldsViewModel)?.Drop(fields, index);
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            // The indicator is hidden in both branches.
            dropIndicator.Visibility = Visibility.Collapsed;
        }

        void UpdateDropIndicator(DragEventArgs e)
        {
            var p = e.GetPosition(FieldsListBox);
            // Auto-scroll is throttled to one step per 200 ms. A pointer within 20 px of the
            // bottom scrolls down one line and one within 20 px of the top scrolls up, using the
            // first ScrollViewer among the children.
            if (DateTime.Now - _lastScrollTime > TimeSpan.FromMilliseconds(200))
            {
                _lastScrollTime = DateTime.Now;
                var sv = this.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (sv != null)
                {
                    if (FieldsListBox.ActualHeight - p.Y < 20)
                    {
                        sv.LineDown();
                    }
                    else if (p.Y < 20)
                    {
                        sv.LineUp();
                    }
                }
            }

            var hitTest = VisualTreeHelper.HitTest(FieldsListBox, p);
            var dropTarget = hitTest?.VisualHit?.FindParent<ListBoxItem>();
            if (dropTarget != null)
            {
                var isTop = e.GetPosition(dropTarget).Y < dropTarget.ActualHeight / 2;
                // The item's top or bottom edge is mapped through screen coordinates into list box
                // coordinates, and the indicator is shifted vertically to it.
                var pos = FieldsListBox.PointFromScreen(dropTarget.PointToScreen(new Point(0, isTop ? 0 : dropTarget.ActualHeight)));
                dropIndicator.RenderTransform = new TranslateTransform(0, pos.Y);
            }
            else
            {
                // When the pointer is not over an item, the indicator goes under the last
                // container, or to the top if the list is empty.
                if (FieldsListBox.Items.Count > 0)
                {
                    var item = FieldsListBox.ItemContainerGenerator.ContainerFromIndex(FieldsListBox.Items.Count - 1) as ListBoxItem;
                    var pos = FieldsListBox.PointFromScreen(item.PointToScreen(new Point(0, item.ActualHeight)));
                    dropIndicator.RenderTransform = new TranslateTransform(0, pos.Y);
                }
                else
                {
                    dropIndicator.RenderTransform = new TranslateTransform(0, 0);
                }
            }
        }

        private void FieldsListBox_DragEnter(object sender, DragEventArgs e)
        {
            // The drag is accepted only when the carried document id equals this control's id and
            // PivotField data is present; anything else gets None.
            if (DragAndDropUtils.GetExternalAppId(e.Data) == _myDocId && e.Data.GetDataPresent(InternalDataFormats.PivotField))
            {
                _ddEffect = DragDropEffects.Move;
            }
            else
            {
                _ddEffect = DragDropEffects.None;
            }
            e.Effects = _ddEffect;
            if (_ddEffect == DragDropEffects.Move)
            {
                dropIndicator.RenderTransformOrigin = new Point(0, 0);
                // The indicator is given the width of the StackPanel named ItemsPanel, or 0 if
                // that panel is not found.
                var panel = FieldsListBox.FindChild<StackPanel>("ItemsPanel");
                dropIndicator.Width = panel?.ActualWidth ?? 0;
                dropIndicator.Visibility = Visibility.Visible;
            }
        }

        private void FieldsListBox_DragLeave(object sender, DragEventArgs e)
        {
            // Resetting here makes DragOver report None once the pointer has left.
            _ddEffect = DragDropEffects.None;
            dropIndicator.Visibility = Visibility.Collapsed;
        }

        private void FieldsListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event records the point on every left press, before the list box handles
            // selection.
            _initialDragPoint = e.GetPosition(FieldsListBox);
        }

        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // On cancel or Escape the preview closes early; the null assignment makes the later
            // close in MouseMove a no-op.
            if (e.Action == DragAction.Cancel || e.EscapePressed)
            {
                _dragCursor?.Close();
                _dragCursor = null;
            }
        }

        private void FieldsListBox_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Re-shows the preview on each feedback so it keeps tracking the pointer.
            _dragCursor?.Show(true);
        }
        #endregion Events
    }
}
