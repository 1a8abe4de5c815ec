/*
 * Drives the sheet tab strip. It keeps the tab list's maximum width in step with the control size,
 * scrolls the selected tab into view, and routes the scroll commands to the list's ScrollViewer.
 * Pressing a tab records a start point, and moving the pointer 10 units from it starts a drag that
 * carries the tab's index and the current document id. DragEnter, DragOver, DragLeave and Drop
 * compare that id with this document's id, and drops act only when the two match. Dropping a sheet
 * raises a reorder request, while dropping a pivot field removes that field from its pivot table.
 * A style selector colours each tab and picks black or white text by brightness.
 */
#nullable enable

using ExcelLibInterop;

using MSAppNS.ResourceManagement;

using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.SideBars.PivotTables;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Point = System.Windows.Point;

using static Spreadsheet.Utils.InternalDataFormats;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for SheetsSelector.xaml
    /// </summary>
    public partial class SheetsSelector : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Upper limit for the tab list's width. The setter raises PropertyChanged only on a real
        /// change, so bindings follow without redundant notifications.
        /// </summary>
        private double _sheetsMaxWidth = 600;

        public event PropertyChangedEventHandler? PropertyChanged;

        public double SheetSelectorMaxWidth
        {
            get => _sheetsMaxWidth;
            set
            {
                if (value != _sheetsMaxWidth)
                {
                    _sheetsMaxWidth = value;
                    RaisePropertyChanged(nameof(SheetSelectorMaxWidth));
                }
            }
        }

        /// <summary>
        /// Time of the last automatic scroll during a drag. It throttles edge scrolling to one line
        /// per 200 ms.
        /// </summary>
        DateTime _lastScrollTime = DateTime.MinValue;
        public SheetsSelector()
        {
            InitializeComponent();
            SizeChanged += SheetsSelector_SizeChanged;
            GlobalControlEvents.DocumentLoaded += GlobalControlEvents_DocumentLoaded;
        }

        private void GlobalControlEvents_DocumentLoaded(object? sender, EventArgs e)
        {
            // On document load, the selected tab is scrolled into view and this document's id is
            // cached for the drag and drop checks.
            ListBoxSelectionChanged(sender, null);
            _myDocId = ExcelLib.GetDocId();
        }

        private void SheetsSelector_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width left after the buttons, the trailing drop element and a 10-unit margin, never
            // below 30. For example, a width of 500 with 120 for buttons and 40 for the trailing
            // element gives 330.
            SheetSelectorMaxWidth = Math.Max(30, e.NewSize.Width - ButtonContainer.ActualWidth - LastElementDragDrop.ActualWidth - 10);
            SheetSelector.UpdateLayout();
        }

        private void ListBoxSelectionChanged(object? sender, SelectionChangedEventArgs? e)
        {
            // The index check guards against a selection index beyond the current items. Layout is
            // updated first so the scroll uses current item sizes.
            if (SheetSelector.SelectedItem != null && SheetSelector.SelectedIndex < SheetSelector.Items.Count)
            {
                SheetSelector.UpdateLayout();
                object item = SheetSelector.Items.GetItemAt(SheetSelector.SelectedIndex);
                SheetSelector.ScrollIntoView(item);
            }
        }

        private void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void SheetSelector_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click commits any sheet name being edited in a focused text box whose Tag is
            // an EditableSheetName.
            if (Keyboard.FocusedElement is TextBox tb && tb.Tag is EditableSheetName c)
            {
                c.CommitChanges();
            }
        }

        private void ScrollToFirstSheet_Executed(object sender, ExecutedRoutedEventArgs e) => ScrollViewer?.ScrollToLeftEnd();
        /// <summary>
        /// The left-scrolling commands are enabled only when the offset is not zero. The
        /// right-scrolling ones are enabled when the offset differs from the scrollable width.
        /// </summary>
        private void ScrollToFirstSheet_CanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = (ScrollViewer?.HorizontalOffset ?? 0) != 0;
        private void ScrollToNextSheet_Executed(object sender, ExecutedRoutedEventArgs e) => ScrollViewer?.LineRight();
        private void ScrollToNextSheet_CanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ScrollViewer?.ScrollableWidth != ScrollViewer?.HorizontalOffset;
        private void ScrollToPreviousSheet_Executed(object sender, ExecutedRoutedEventArgs e) => ScrollViewer?.LineLeft();
        private void ScrollToPreviousSheet_CanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = (ScrollViewer?.HorizontalOffset ?? 0) != 0;
        private void ScrollToLastSheet_Executed(object sender, ExecutedRoutedEventArgs e) => ScrollViewer?.ScrollToRightEnd();
        /// <summary>
        /// Resolved on every access, so it is null whenever the list or its scroll viewer is not
        /// available.
        /// </summary>
        private ScrollViewer? ScrollViewer => SheetSelector?.GetScrollViewer();
        private void ScrollToLastSheet_CanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ScrollViewer?.ScrollableWidth != ScrollViewer?.HorizontalOffset;

        private void ItemsPanel_TouchDown(object sender, TouchEventArgs e)
        {
            if (e.OriginalSource is FrameworkElement v)
            {
                // A touch selects the tab under the finger through its data context and marks the
                // event handled.
                SheetSelector.SelectedItem = v.DataContext;
                e.Handled = true;
            }
        }

        #region Drag Drop Reordering

        /// <summary>
        /// Set on left button press and cleared once a drag starts, so one press starts at most one
        /// drag.
        /// </summary>
        Point? _initialDragPoint = null;

        private void SheetSelector_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _initialDragPoint is Point p1)
            {
                var p2 = e.GetPosition(SheetSelector);
                var vector = p2 - p1;
                // Movement of less than 10 units from the press point does not start a drag.
                if (vector.Length < 10)
                    return;

                var itemToDrag = (e.OriginalSource as DependencyObject).FindParent<ListBoxItem>();
                if (itemToDrag is not null)
                {
                    var dragSource = new DataObject();
                    dragSource.SetData(Sheet, new Utils.ListBoxDragSourceInfo
                    {
                        Source = SheetSelector,
                        SourceItem = itemToDrag,
                        Index = SheetSelector.Items.IndexOf(itemToDrag.DataContext as SheetTabItem),
                    });
                    _myDocId = ExcelLib.GetDocId();
                    // The document id travels with the drag data so drop targets can ignore drags
                    // from another document.
                    dragSource.SetData(AppId, new Utils.SheetsAppId
                    {
                        Id = _myDocId,
                    });

                    _initialDragPoint = null;

                    try
                    {
                        // DoDragDrop blocks until the drag ends. If the result is Move and Drop on
                        // this control has not already raised a reorder request, the tab is
                        // removed from this list. The flag is then reset for the next drag, and
                        // exceptions from the drag are swallowed.
                        if (DragDrop.DoDragDrop(SheetSelector, dragSource, DragDropEffects.All) == DragDropEffects.Move && !_moveHandled)
                        {
                            SheetSelector.Items.Remove(itemToDrag.DataContext as SheetTabItem);
                        }
                        _moveHandled = false;
                    }
                    catch { }

                    e.Handled = true;
                }
            }
        }

        private void SheetSelector_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // While a same-document drag is over the tabs, a custom sheet cursor replaces the
            // default cursors.
            if (_dragDropInside)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(ExcelCursors.DragSheetCursor);
            }
            else
            {
                e.UseDefaultCursors = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Set by Drop after a reorder request so the drag source does not also remove the tab.
        /// </summary>
        private bool _moveHandled = false;
        /// <summary>
        /// True between DragEnter and DragLeave for drags from this same document.
        /// </summary>
        private bool _dragDropInside = false;
        private string? _myDocId;
        private string? _externalDocId;

        /// <summary>
        /// _externalDocId receives the drag's app id only when the data carries an app id together
        /// with sheet or pivot field data. In every other case it stays null.
        /// </summary>
        private void UpdateExternalDocId(System.Windows.IDataObject dataObject)
        {
            if (_myDocId == null)
                _myDocId = ExcelLib.GetDocId();

            _externalDocId = null;

            if (dataObject == null || !dataObject.GetDataPresent(AppId))
                return;

            if (dataObject == null || !dataObject.GetDataPresent(Sheet) && !dataObject.GetDataPresent(Utils.InternalDataFormats.PivotField))
                return;

            Utils.SheetsAppId appId = (dataObject.GetData(AppId) as Utils.SheetsAppId)!;
            _externalDocId = appId.Id;
        }

        private void SheetSelector_DragEnter(object sender, DragEventArgs e)
        {
            UpdateExternalDocId(e.Data);

            // Drags from the same document are accepted as moves. The drop indicator is shown only
            // for sheet data, not for pivot fields.
            if (_externalDocId == _myDocId)
            {
                _dragDropInside = true;
                e.Effects = DragDropEffects.Move;
                if (e.Data.GetDataPresent(Sheet))
                {
                    dropIndicator.RenderTransformOrigin = new Point(0, 0);
                    dropIndicator.Visibility = Visibility.Visible;
                    UpdateDropIndicator(e);
                }
                e.Handled = true;
                return;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void SheetSelector_DragLeave(object sender, DragEventArgs e)
        {
            UpdateExternalDocId(e.Data);

            _dragDropInside = false;
            dropIndicator.Visibility = Visibility.Hidden;
            e.Handled = true;
        }

        private void SheetSelector_DragOver(object sender, DragEventArgs e)
        {
            // Uses the id set by the last DragEnter, since DragOver does not refresh it.
            if (_externalDocId == _myDocId)
            {
                e.Effects = DragDropEffects.Move;
                UpdateDropIndicator(e);
            }
            else
                e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void UpdateDropIndicator(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(Sheet))
                return;

            var p = e.GetPosition(SheetSelector);
            // At most once every 200 ms, the list scrolls one line when the pointer is within 20
            // units of either edge.
            if (DateTime.Now - _lastScrollTime > TimeSpan.FromMilliseconds(200))
            {
                _lastScrollTime = DateTime.Now;

                var scrollViewer = this.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer is not null)
                {
                    if (SheetSelector.ActualWidth - p.X < 20)
                    {
                        scrollViewer.LineRight();
                    }
                    else if (p.X < 20)
                    {
                        scrollViewer.LineLeft();
                    }
                }
            }

            ListBoxItem? itemToDrop = (VisualTreeHelper.HitTest(SheetSelector, p)?.VisualHit)?.FindParent<ListBoxItem>();
            if (itemToDrop is not null)
            {
                var p2 = e.GetPosition(itemToDrop);
                // A pointer on the left half of a tab places the indicator at that tab's left
                // edge, otherwise at its right edge. That point is mapped through screen
                // coordinates into the list's space.
                bool before = p2.X < itemToDrop.ActualWidth / 2;
                if (itemToDrop is not null)
                {
                    var v = SheetSelector.PointFromScreen(itemToDrop.PointToScreen((new Point(before ? 0 : itemToDrop.ActualWidth, 0))));
                    dropIndicator.RenderTransform = new TranslateTransform(v.X, 0);
                }
            }
        }

        private void SheetSelector_Drop(object sender, DragEventArgs e)
        {
            UpdateExternalDocId(e.Data);

            if (_externalDocId == _myDocId)
            {
                // A pivot field dropped on the tabs is deleted from its owning pivot table. The
                // side bar's changes are applied only when a deletion happened.
                if (e.Data.GetDataPresent(Utils.InternalDataFormats.PivotField))
                {
                    var moveHandled = false;

                    if (e.Data.GetData(Utils.InternalDataFormats.PivotField) is Utils.ListBoxDragSourceInfo data &&
                        data.SourceItem.DataContext is AxisField field &&
                        field.Owner is { } pivotTable)
                    {
                        pivotTable.DeleteField(field, false);
                        moveHandled = true;
                    }

                    if (moveHandled)
                    {
                        ViewModelsFactory.PivotTableSideBarViewModel.ApplyChanges();
                    }

                    dropIndicator.Visibility = Visibility.Hidden;
                    e.Handled = true;
                    return;
                }

                var dragInfo = (e.Data.GetData(Sheet) as Utils.ListBoxDragSourceInfo)!;

                // Only the single dragged tab is sent in the reorder request.
                List<SheetTabItem> items = new List<SheetTabItem>
                {
                    (dragInfo.SourceItem.DataContext as SheetTabItem)!,
                };

                Point point = e.GetPosition(SheetSelector);
                ListBoxItem? itemToDrop = (VisualTreeHelper.HitTest(SheetSelector, point)?.VisualHit)?.FindParent<ListBoxItem>();
                int position;

                if (itemToDrop is not null)
                {
                    bool before = e.GetPosition(itemToDrop).X < itemToDrop.ActualWidth / 2;
                    // Dropping on the left half of a tab yields that tab's index, and the right
                    // half yields index plus one. For tabs 0 to 4: right half of tab 2 gives
                    // 1+2=3; left half of tab 2 gives 1+1=2. The left half of tab 0 gives -1,
                    // which falls back to the strip-half rule.
                    position = SheetSelector.Items.IndexOf(itemToDrop.DataContext as SheetTabItem) - (before ? 1 : 0);
                    if (position < 0)
                    {
                        position = point.X < SheetSelector.ActualWidth / 2 ? 0 : -1;
                    }
                    else
                    {
                        position++;
                    }
                }
                else
                {
                    // With no tab under the pointer, the position is 0 on the strip's left half
                    // and -1 otherwise.
                    position = point.X < SheetSelector.ActualWidth / 2 ? 0 : -1;
                }

                GlobalControlEvents.OnRequestDragAndDropSheets(this, new RequestDragAndDropSheetsArgs
                {
                    position = position,
                    items = items,
                });
                // Tells the dragging code after DoDragDrop not to remove the tab itself.
                _moveHandled = true;
            }

            dropIndicator.Visibility = Visibility.Hidden;
            e.Handled = true;
        }
        #endregion

        private void SheetSelector_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview event, so the start point is recorded before the list handles the press.
            _initialDragPoint = e.GetPosition(SheetSelector);
        }
    }

    // This selector allows us to stylize items based on their Color
    internal class SheetTabItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Builds a new Style per call. Coloured tabs get their background from the sheet colour, a
        /// text colour chosen by brightness, and a matching protected icon. Transparent tabs use
        /// the no-colour base style instead. Both kinds allow dropping, and the container's
        /// automation id is set to the sheet name.
        /// </summary>
        public override Style? SelectStyle(object item, DependencyObject container)
        {
            if (container is ListBoxItem itemContainer)
            {
                SheetTabItem sheetTabItem = (item as SheetTabItem)!;
                Style? freshStyle = null;
                if (sheetTabItem.Color != Colors.Transparent)
                {
                    var baseStyle = Application.Current.Resources["DraggableListBoxItem"] as Style;

                    freshStyle = new Style(typeof(ListBoxItem), baseStyle);

                    freshStyle.Setters.Add(new Setter
                    {
                        Property = Control.BackgroundProperty,
                        Value = new SolidColorBrush(sheetTabItem.Color),
                    });

                    freshStyle.Setters.Add(new Setter
                    {
                        Property = UIElement.AllowDropProperty,
                        Value = true,
                    });

                    // Pure yellow (255,255,0) gives 255×√0.932 ≈ 246, so its text is black. Pure
                    // blue (0,0,255) gives 255×√0.068 ≈ 66, so its text is white.
                    if (Brightness(sheetTabItem.Color) > 129)
                    {
                        freshStyle.Setters.Add(new Setter
                        {
                            Property = Control.ForegroundProperty,
                            Value = new SolidColorBrush(Colors.Black)
                        });
                        sheetTabItem.ChangeProtectedIcon(false, false);
                    }
                    else
                    {
                        freshStyle.Setters.Add(new Setter
                        {
                            Property = Control.ForegroundProperty,
                            Value = new SolidColorBrush(Colors.White)
                        });
                        sheetTabItem.ChangeProtectedIcon(true, false);
                    }
                }
                else
                {
                    var baseStyle = Application.Current.Resources["DraggableListBoxItemNoColor"] as Style;

                    freshStyle = new Style(typeof(ListBoxItem), baseStyle);

                    freshStyle.Setters.Add(new Setter
                    {
                        Property = UIElement.AllowDropProperty,
                        Value = true,
                    });
                }

                itemContainer.SetValue(AutomationProperties.AutomationIdProperty, sheetTabItem.Name);

                return freshStyle;
            }
            return base.SelectStyle(item, container);
        }

        /// <summary>
        /// Weighted perceived brightness. The weights sum to 1, so results range from 0 for black
        /// to 255 for white.
        /// </summary>
        private static int Brightness(Color c)
        {
            return (int)Math.Sqrt(
            c.R * c.R * .241 +
            c.G * c.G * .691 +
            c.B * c.B * .068);
        }
    }
}
