/*
 * Handles drag and drop of pivot fields between the full field list (AllFields) and the four area
 * lists: filters, columns, rows and values. CheckBox_PreviewMouseLeftButtonDown records where the
 * button went down. Moving the held mouse at least 5 units from there starts a drag from AllFields
 * that carries the field and the document id, with a floating preview label. The area lists set a
 * shared flag on drag enter and leave, and that flag picks the feedback cursor. Dropping an area
 * field onto AllFields deletes it from its owning area and applies the change through the side bar
 * view model.
 */
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using Spreadsheet.Utils;
using Spreadsheet.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PivotFieldsLayoutControls.xaml
    /// </summary>
    public partial class PivotFieldsLayoutControls : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set true when a drag enters one of the four area lists and false when it leaves one;
        /// FieldsGiveFeedback reads it to pick the cursor.
        /// </summary>
        bool _allowDrop = false;
        /// <summary>
        /// Preview window showing the dragged field's name; it is created for each drag started
        /// from AllFields and closed and cleared when that drag is cancelled or DoDragDrop returns.
        /// </summary>
        private PreviewCursor _dragCursor;
        /// <summary>
        /// Position, relative to AllFields, where the left button went down; AllFields_MouseMove
        /// measures the drag distance from this point.
        /// </summary>
        private Point _initialDragPoint;
        /// <summary>
        /// Stops AllFields_MouseMove from starting a second DoDragDrop while one is still running.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Decided once in AllFields_DragEnter and reused by DragOver and Drop; it is Move only for
        /// a pivot field from this document whose source list is not AllFields, and it is reset to
        /// None after every drop.
        /// </summary>
        private System.Windows.DragDropEffects _allFieldsDDEffect;

        public PivotFieldsLayoutControls()
        {
            InitializeComponent();

            // AllFields is the source for new fields, so it gets feedback and cancel handling; the
            // area lists get feedback plus enter and leave events that track whether the cursor is
            // over a drop area.
            AllFields.GiveFeedback += AllFieldsGiveFeedback;
            AllFields.QueryContinueDrag += OnQueryContinueDrag;
            pivotFilters.FieldsListBox.GiveFeedback += FieldsGiveFeedback;
            pivotColumns.FieldsListBox.GiveFeedback += FieldsGiveFeedback;
            pivotRows.FieldsListBox.GiveFeedback += FieldsGiveFeedback;
            pivotValues.FieldsListBox.GiveFeedback += FieldsGiveFeedback;
            pivotFilters.FieldsListBox.DragEnter += FieldsDragEnter;
            pivotColumns.FieldsListBox.DragEnter += FieldsDragEnter;
            pivotRows.FieldsListBox.DragEnter += FieldsDragEnter;
            pivotValues.FieldsListBox.DragEnter += FieldsDragEnter;
            pivotFilters.FieldsListBox.DragLeave += FieldsDragLeave;
            pivotColumns.FieldsListBox.DragLeave += FieldsDragLeave;
            pivotRows.FieldsListBox.DragLeave += FieldsDragLeave;
            pivotValues.FieldsListBox.DragLeave += FieldsDragLeave;
        }

        private void FieldsDragLeave(object sender, System.Windows.DragEventArgs e)
        {
            _allowDrop = false;
        }

        private void FieldsDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            _allowDrop = true;
        }

        /// <summary>
        /// Runs while a field is dragged from an area list. Over an area it shows the move cursor.
        /// Elsewhere, if the current target allows Move (as AllFields does for area fields), it
        /// shows DragRemoveCursor; otherwise it uses the default cursors.
        /// </summary>
        void FieldsGiveFeedback(object sender, System.Windows.GiveFeedbackEventArgs e)
        {
            
            if (_allowDrop)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(ExcelCursors.MoveSelectionCursor);
            }
            else if ((e.Effects & DragDropEffects.Move) != 0)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(ExcelCursors.DragRemoveCursor);
            }
            else
            {
                e.UseDefaultCursors = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Shows the move cursor only when the target accepts Move; otherwise Handled stays false
        /// and WPF keeps its default cursors. Each feedback call also shows the preview window, if
        /// one exists.
        /// </summary>
        void AllFieldsGiveFeedback(object sender, System.Windows.GiveFeedbackEventArgs e)
        {
            if ((e.Effects & System.Windows.DragDropEffects.Move) != 0)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(ExcelCursors.MoveSelectionCursor);
                e.Handled = true;
            }
            _dragCursor?.Show(true);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rows 2 and 4 contribute their MinHeight and the other rows their fixed Height, which
            // gives the least height at which every row still fits.
            var minDropAreaHeight = RootGrid.RowDefinitions[0].Height.Value + RootGrid.RowDefinitions[1].Height.Value +
                                    RootGrid.RowDefinitions[2].MinHeight +
                                    RootGrid.RowDefinitions[3].Height.Value +
                                    RootGrid.RowDefinitions[4].MinHeight + RootGrid.RowDefinitions[5].Height.Value;

            // Example: rows summing to 300, a control 250 tall and margins of 5 and 5 give
            // max(300, 240) = 300, so the grid never shrinks below its rows.
            RootGrid.Height = Math.Max(minDropAreaHeight, e.NewSize.Height - this.Margin.Top - this.Margin.Bottom);
            RootGrid.InvalidateArrange();
            // Forces a layout pass so ActualHeight reflects the new height, then pins Height to
            // that measured value.
            RootGrid.UpdateLayout();
            RootGrid.Height = RootGrid.ActualHeight;
        }

        private void AllFields_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only a left-button move can start a drag, and only when no drag is already running.
            if (e.LeftButton == MouseButtonState.Pressed && !_isDragging)
            {
                System.Windows.Vector diff = e.GetPosition(AllFields) - _initialDragPoint;
                if (diff.Length < 5) return; // don't start dragging if mouse did not move enough

                // Walks up from the element under the mouse to its ListBoxItem; a move over empty
                // list space finds none and starts nothing.
                ListBoxItem item = (e.OriginalSource as DependencyObject).FindParent<ListBoxItem>();
                if (item != null)
                {

                    var dObject = new System.Windows.DataObject();

                    // Index is the position of the item's data object in AllFields.Items, not the
                    // visual container's position.
                    dObject.SetData(InternalDataFormats.PivotField, new Utils.ListBoxDragSourceInfo()
                    {
                        Source = AllFields,
                        SourceItem = item,
                        Index = AllFields.Items.IndexOf(item.DataContext)
                    });

                    // The document id lets drop targets reject fields dragged from another
                    // document, as AllFields_DragEnter does.
                    dObject.SetData(InternalDataFormats.AppId, new SheetsAppId() { Id = ExcelLib.GetDocId() });

                    // Assumes the item's DataContext is a PivotField, since its DisplayName
                    // becomes the preview text.
                    var label = new Label()
                    {
                        Content = (item.DataContext as PivotField).DisplayName,
                        Style = this.Resources["DragVisualStyle"] as Style
                    };
                    _dragCursor = new PreviewCursor(label);
                    try
                    {
                        _isDragging = true;
                        // DoDragDrop blocks until the drop completes or is cancelled; any
                        // exception is swallowed, so the cleanup below still runs.
                        System.Windows.DragDrop.DoDragDrop(AllFields, dObject, DragDropEffects.All);
                    }
                    catch { }
                    // Cleanup resets the guard flag and closes the preview; Handled stops further
                    // processing of this mouse move.
                    _isDragging = false;
                    _dragCursor?.Close();
                    _dragCursor = null;
                    e.Handled = true;
                }
            }
        }

        private void CheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _initialDragPoint = e.GetPosition(AllFields);
        }

        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // On cancel or Escape the preview closes at once; in other cases the cleanup in
            // AllFields_MouseMove closes it after DoDragDrop returns.
            if (e.Action == DragAction.Cancel || e.EscapePressed)
            {
                _dragCursor?.Close();
                _dragCursor = null;
            }
        }

        private void AllFields_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Accepts only data that carries this document's id and pivot field data; dragging an
            // AllFields item back onto AllFields gives None.
            if (e.Data.GetExternalAppId() == ExcelLib.GetDocId() &&
                e.Data.GetDataPresent(InternalDataFormats.PivotField))
            {
                var info = e.Data.GetData(InternalDataFormats.PivotField) as ListBoxDragSourceInfo;
                if (info != null && info.Source != AllFields)
                {
                    _allFieldsDDEffect = DragDropEffects.Move;
                }
                else
                {
                    _allFieldsDDEffect = DragDropEffects.None;
                }
            }
            else
            {
                _allFieldsDDEffect = DragDropEffects.None;
            }

            e.Effects = _allFieldsDDEffect;
            e.Handled = true;
        }

        private void AllFields_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Reuses the decision made on DragEnter, so the effect stays the same while the cursor
            // hovers.
            e.Effects = _allFieldsDDEffect;
            e.Handled = true;
        }

        private void AllFields_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Acts only if DragEnter decided on Move.
            if (_allFieldsDDEffect == DragDropEffects.Move)
            {
                var info = e.Data.GetData(InternalDataFormats.PivotField) as ListBoxDragSourceInfo;

                if (info != null && info.Source != AllFields)
                {
                    var applyChanges = false;

                    // Only an AxisField that has an owner area is removed; for any other item
                    // applyChanges stays false, nothing is applied and the event stays unhandled.
                    if (info.SourceItem.DataContext is AxisField item && item.Owner != null)
                    {
                        item.Owner.DeleteField(item, false);
                        applyChanges = true;
                    }
                    if (applyChanges)
                    {
                        // Applies the deletion through the shared pivot table side bar view model.
                        ViewModelsFactory.PivotTableSideBarViewModel.ApplyChanges();
                        e.Handled = true;
                    }
                }
            }

            // Reset so that the next drag starts from None.
            _allFieldsDDEffect = DragDropEffects.None;
        }

    }
}
