/*
 * Hosts the spreadsheet grid as a WPF element: the library's BaseView renders into a
 * WriteableBitmap that OnRender draws, and UpdateDisplay gathers RenderReason flags so that
 * several changes cost one render. Mouse, stylus and touch input is hit-tested and turned into
 * library calls, drag operations (cell moves, auto-fill, resize and page-break requests) and hover
 * tooltips, and a dispatcher timer scrolls while a drag is near an edge. The class implements
 * IScrollInfo by copying the base view's offset and the library's scroll sizes into the
 * ScrollViewer. Most members do nothing until InitializeExcelView has run, because they return
 * early while excelView is null, and Shutdown detaches what InitializeExcelView attached.
 * Overlays, filter popups and context menus are placed from grid ranges and placed again after
 * selection, scroll and zoom changes.
 */
#region

using ExcelApp;
using ExcelLibInterop;
using MobiSystems.Logging;
using MobiSystems.Telemetry;
using MobiSystems.Wpf;
using MobiSystems.Wpf.Enums;
using MSAppNS;
using MSAppNS.ResourceManagement;
using MSAppNS.Utils;
using OfficeSuite.Localization;
using Spreadsheet.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.Views.AutomationPeers;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using SpreadsheetApp.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Rect = System.Windows.Rect;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using SelectionChangedEventArgs = Spreadsheet.EventSources.SelectionChangedEventArgs;
using LOID = ExcelLibInterop;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextEditing;
#endregion

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for ExcelView.xaml
    /// </summary>
    public partial class ExcelView : FrameworkElement, IScrollInfo, INotifyPropertyChanged, IDisposable
    {
        #region dragdropsupport

        /// <summary>
        /// Ordered list of external drag-and-drop handlers. OnDragEnter takes the first one whose
        /// CanDrop accepts the data, so when the data carries several formats the earlier entry
        /// wins.
        /// </summary>
        private List<DragAndDropHandler> drag_and_drop_actions;
        /// <summary>
        /// Handler chosen in OnDragEnter. While it is null, OnDragOver reports
        /// DragDropEffects.None. OnDragLeave and OnDrop clear it.
        /// </summary>
        private DragAndDropHandler current_ddhandler;

        /// <summary>
        /// Alt state seen on the previous OnDragOver. Comparing against it means only a change of
        /// the key is acted on, not holding it down.
        /// </summary>
        bool AltWasDownDuringDrop = false;
        /// <summary>
        /// Orientation flag that DropFilesAtPoint passes to ExcelLib.InsertFilesAtCell. It flips
        /// each time Alt goes down during a drag and also picks the status text.
        /// </summary>
        bool HorizontalDrop = false;

        bool doDrop = false;  //true when Space was pressed on inCellsDragAndDrop and we need to do a cells drop

        /// <summary>
        /// True from OnCellsDragAndDropStarted until StopCellsDragAndDrop. It gates the Space and
        /// Escape keys, DragCells inside DoMouseMove, and the status text.
        /// </summary>
        bool inCellsDragAndDrop = false;
        /// <summary>
        /// last_cell_under_cursor and cells_drag_and_drop_offset together give the drop target: the
        /// cell under the pointer minus the grab offset inside the selection (see CalcDropPoint).
        /// Despite its Point type, the offset holds whole column counts in X and whole row counts
        /// in Y.
        /// </summary>
        CellAddress last_cell_under_cursor;
        Point cells_drag_and_drop_offset;
        /// <summary>
        /// Becomes true once the pointer has moved more than 2 pixels from
        /// drag_and_drop_start_point. Until then DragCells ignores movement, so a plain click does
        /// not start a move.
        /// </summary>
        bool min_drag_and_drop_distance_reached = false;
        Point drag_and_drop_start_point;

        /// <summary>
        /// The three text handlers differ only in the format they read and are tried in the order
        /// UnicodeText, Text, CommaSeparatedValue. Data that offers Unicode text is therefore read
        /// in that format first. Each handler is constructed with this view.
        /// </summary>
        private void InitializeDragAndDropHandlers()
        {
            drag_and_drop_actions = new List<DragAndDropHandler>();
            drag_and_drop_actions.Add(new FilesDragAndDropHandler(this));
            drag_and_drop_actions.Add(new FileContentsDragAndDropHandler(this));
            drag_and_drop_actions.Add(new TextDragAndDropHandler(System.Windows.DataFormats.UnicodeText, this));
            drag_and_drop_actions.Add(new TextDragAndDropHandler(System.Windows.DataFormats.Text, this));
            drag_and_drop_actions.Add(new TextDragAndDropHandler(System.Windows.DataFormats.CommaSeparatedValue, this));
            drag_and_drop_actions.Add(new DibDragAndDropHandler(this));
            drag_and_drop_actions.Add(new BitmapDragAndDropHandler(this));
            drag_and_drop_actions.Add(new PivotFieldDragAndDropHandler(this));
        }

        /// <summary>
        /// Runs repeatedly while data is dragged over the view. It refuses the data when no handler
        /// matched, performs a drop that Space requested, reports the handler's effects, scrolls
        /// near the edges, tracks Alt, and publishes the rectangle of the target cell.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            if (current_ddhandler == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                base.OnDragOver(e);
                return;
            }

            // OnPreviewKeyDown sets doDrop when Space is pressed. The drop is made here because
            // DoDrop needs the DragEventArgs, which carry the data and the position, and the key
            // event has neither. The drag goes on after this drop.
            if (doDrop)
            {
                doDrop = false;
                DoDrop(e, false);
            }

            e.Effects = current_ddhandler.GetDragAndDropEffects();

            // Edge scrolling goes through TimeScroller_DragAndDrop, which records the left button
            // as pressed and then runs the same PrepareForScrolling logic as a mouse drag.
            ScrollIfNeeded(e);

            bool curAlt = (Keyboard.Modifiers & ModifierKeys.Alt) != 0;
            // Example: Alt is pressed, so curAlt (true) differs from the stored false and
            // HorizontalDrop flips. While Alt is held, later calls see no change. When Alt is
            // released the state is stored and the status refreshed, but nothing flips. Each press
            // therefore toggles the orientation once.
            if (AltWasDownDuringDrop != curAlt)
            {
                AltWasDownDuringDrop = curAlt;
                if (curAlt) HorizontalDrop = !HorizontalDrop;
                DragAndDrop_UpdateStatusText(true);
            }

            // Only handlers that ask for a cell target get the highlight rectangle.
            // ValidCellFromPoint keeps that cell at row 1 and column 1 or beyond.
            if (current_ddhandler.WantCellsSelection())
            {
                CellAddress c = ValidCellFromPoint(e.GetPosition(this));
                Rect r = new ExcelRange(c).ToScreenRect();

                GlobalControlEvents.OnCellsDragAndDropPositionChanged(this, new RectEventArgs { Rect = r });
            }

            e.Handled = true;

            base.OnDragOver(e);
        }
        /// <summary>
        /// Hiding always writes the empty status text. Showing writes nothing unless a cells drag
        /// is in progress. With an external handler it writes an orientation text only when that
        /// handler supports orientation drops; with no handler it writes the cells drag-and-drop
        /// text.
        /// </summary>
        private void DragAndDrop_UpdateStatusText(bool visible)
        {
            if (visible == false)
            {
                ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("EmptyStatusText");
                return;
            }

            if (inCellsDragAndDrop)
            {
                if (current_ddhandler != null)
                {
                    if (current_ddhandler.SupportsOrientationDrop())
                    {
                        ViewModelsFactory.DocumentViewModel.StatusText = HorizontalDrop ? 
                            LocalizersRegistry.Localize("StatusTextVertical") :
                            LocalizersRegistry.Localize("StatusTextHorizontal");
                    }
                }
                else
                {
                    ViewModelsFactory.DocumentViewModel.StatusText = LocalizersRegistry.Localize("StatusTextCellsDragAndDrop");
                }
            }
        }

        /// <summary>
        /// Picks the handler: the first match in list order wins. When one matches,
        /// GlobalControlEvents.OnCellsDragAndDropStarted also reaches this view's
        /// OnCellsDragAndDropStarted handler (subscribed in AttachToNETEvents). That handler sets
        /// inCellsDragAndDrop, captures the mouse and records the grab offset.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            foreach (DragAndDropHandler handler in drag_and_drop_actions)
            {
                if (handler != null && handler.CanDrop(e.Data))
                {
                    current_ddhandler = handler;
                    e.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                    e.Handled = true;
                    break;
                }
            }

            if (current_ddhandler == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                // This runs before the started event is raised, so it writes text only if
                // inCellsDragAndDrop was already set.
                DragAndDrop_UpdateStatusText(true);

                GlobalControlEvents.OnCellsDragAndDropStarted(this, EventArgs.Empty);
            }

            base.OnDragEnter(e);

        }

        /// <summary>
        /// Leaving the view abandons the drag. The handler is dropped, and the edge-scroll timer is
        /// stopped through TimeScroller_PreviewMouseUp, which ignores its event argument so null is
        /// accepted. Any cells drag ends without committing.
        /// </summary>
        protected override void OnDragLeave(DragEventArgs e)
        {
            current_ddhandler = null;
            e.Handled = true;

            TimeScroller_PreviewMouseUp(this, null);
            StopCellsDragAndDrop(false);

            base.OnDragLeave(e);

        }

        /// <summary>
        /// Gives the chosen handler the drop position, in this view's coordinates, and the data,
        /// then reports the handler's effects. Does nothing when no handler was chosen.
        /// </summary>
        private void DoDrop(DragEventArgs e, bool drag_and_drop_ends)
        {
            if (current_ddhandler != null)
            {
                current_ddhandler.Drop(e.GetPosition(this), e.Data);
                e.Effects = current_ddhandler.GetDragAndDropEffects();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Performs the final drop, then tears down in a fixed order: the handler is cleared, the
        /// status text emptied, and the cells drag ended. Because the drag ends with commit false,
        /// the ended event carries Commit false and no drop cell.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            DoDrop(e, true);
            current_ddhandler = null;
            DragAndDrop_UpdateStatusText(false);
            StopCellsDragAndDrop(false);

            base.OnDrop(e);
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
        }

        /// <summary>
        /// During a cells drag, Space either leaves an external drop for the next OnDragOver
        /// through doDrop, or, when only cells are dragged, copies the selection to CalcDropPoint
        /// by giving ExcelLib.DropSelection the Ctrl flag. Escape ends the drag without committing.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                if (inCellsDragAndDrop)
                {
                    if (current_ddhandler != null)
                    {
                        doDrop = true;
                        e.Handled = true;
                    }
                    else //make a copy on selection because we are dragging only cells
                    {
                        ExcelLib.DropSelection(CalcDropPoint(),
                            ExcelLibInterop.KeyboardFlags.KeyboardFlag_Ctrl);
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == Key.Escape && inCellsDragAndDrop)
            {
                StopCellsDragAndDrop(false);
                // Replaying the move with MouseButtonState.Released makes DoMouseMove take its
                // hover branch instead of forwarding a drag to the library.
                DoMouseMove(Mouse.GetPosition(this), MouseButtonState.Released, false);
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Each Drop*AtPoint helper turns a point in this view's coordinates into a cell through
        /// ValidCellFromPoint and returns the library's success flag.
        /// </summary>
        internal bool DropTextAtPoint(Point client_pos, string string_data)
        {
            bool ret = ExcelLib.ImportText(ValidCellFromPoint(client_pos), string_data);
            return ret;
        }

        internal bool DropBitmapAtPoint(Point client_pos, string image_file_name)
        {
            bool res = ExcelLib.InsertImageAtCell(ValidCellFromPoint(client_pos), image_file_name);
            return res;
        }

        /// <summary>
        /// HorizontalDrop, toggled with Alt during the drag, is passed along as the orientation
        /// argument.
        /// </summary>
        internal bool DropFilesAtPoint(Point client_pos, List<string> supported_files)
        {
            CellAddress where = ValidCellFromPoint(client_pos);
            bool res = ExcelLib.InsertFilesAtCell(where, supported_files, HorizontalDrop);
            return res;
        }

        internal void ScrollIfNeeded(DragEventArgs e)
        {
            TimeScroller_DragAndDrop(this, e);
        }

        /// <summary>
        /// Raises both coordinates to at least 1, so a point over the headings, or left of or above
        /// the grid, maps to the first column or row. For example, Col 0 and Row 7 become Col 1 and
        /// Row 7. Returns null when no base view is attached.
        /// </summary>
        internal CellAddress ValidCellFromPoint(Point client_pos)
        {
            if (excelView != null)
            {
                CellAddress cell = excelView.CellFromPoint(client_pos.X, client_pos.Y);

                cell.Col = Math.Max(1, cell.Col);
                cell.Row = Math.Max(1, cell.Row);

                return cell;
            }

            return null;
        }

        #endregion

        #region cells dragndrop

        /// <summary>
        /// Runs on each mouse move of an internal cells drag. Once the 2-pixel threshold is passed,
        /// it publishes the screen rectangle of the active range shifted so the grabbed cell sits
        /// under the pointer. It publishes only when the pointer enters a different cell.
        /// </summary>
        private void DragCells(Point mouse_pos)
        {
            if (excelView == null)
            {
                return;
            }

            if (!min_drag_and_drop_distance_reached)
            {
                // We did not reach the minimal distance for a drag and drop
                // Check now if we could go on a drag and drop
                double distX = drag_and_drop_start_point.X - mouse_pos.X;
                double distY = drag_and_drop_start_point.Y - mouse_pos.Y;
                // Example: start (100, 100) and pointer (101, 102) give a distance of √5 ≈ 2.24,
                // which is over 2, so the drag starts. A one-pixel diagonal wiggle (√2 ≈ 1.41) is
                // ignored.
                double dist = Math.Sqrt((distX * distX) + (distY * distY));
                if (dist > 2)
                {
                    min_drag_and_drop_distance_reached = true;
                }
                else
                {
                    return;
                }
            }

            DragAndDrop_UpdateStatusText(true);

            ExcelRange range = ExcelLib.ActiveRange;
            CellAddress ca = excelView.CellFromPoint(mouse_pos.X, mouse_pos.Y);

            if (!ca.IsEqual(last_cell_under_cursor))
            {
                last_cell_under_cursor = ca;

                // The range keeps its size. Its position comes from the cell under the pointer
                // minus the grab offset, the same difference CalcDropPoint computes for the actual
                // drop.
                Rect r = new ExcelRange(range.Address).Offset(
                    new CellAddress(last_cell_under_cursor.Row - (int)cells_drag_and_drop_offset.Y,
                                last_cell_under_cursor.Col - (int)cells_drag_and_drop_offset.X)).ToScreenRect();

                GlobalControlEvents.OnCellsDragAndDropPositionChanged(this, new RectEventArgs { Rect = r });
            }
        }

        /// <summary>
        /// Raised through GlobalControlEvents when a cells drag starts. It enters the drag state,
        /// switches the cursor and remembers the raw start point for the distance threshold. It
        /// then clamps a copy of the pointer into the selection's screen rectangle before reading
        /// the cell under it, so the grab offset always lies inside the selection. Capturing the
        /// mouse keeps moves arriving here even after the pointer leaves the view.
        /// </summary>
        void OnCellsDragAndDropStarted(object sender, EventArgs e)
        {
            if (excelView == null)
                return;

            inCellsDragAndDrop = true;
            currentCursor = ExcelCursors.MoveSelectionCursor;
            Point mouse_pos = Mouse.GetPosition(this);
            ExcelRange range = ExcelLib.ActiveRange;
            Rect r = range.ToScreenRect();

            min_drag_and_drop_distance_reached = false;
            drag_and_drop_start_point = mouse_pos;

            // Example: the selection spans x 100 to 180. A pointer at x 95 becomes 101 and one at
            // x 190 becomes 180. The +1 on the left and top edges moves the point off the boundary
            // line into the first cell.
            if (mouse_pos.X <= r.Left)
                mouse_pos.X = r.Left + 1;
            else if (r.Right < mouse_pos.X)
                mouse_pos.X = r.Right;

            if (mouse_pos.Y <= r.Top)
                mouse_pos.Y = r.Top + 1;
            else if (r.Bottom < mouse_pos.Y)
                mouse_pos.Y = r.Bottom;

            last_cell_under_cursor = excelView.CellFromPoint(
                mouse_pos.X, mouse_pos.Y);
            // Grab offset in cells. For example, a selection whose top-left is row 3, column 2,
            // grabbed at row 5, column 3, gives X = 1 and Y = 2.
            cells_drag_and_drop_offset.X = last_cell_under_cursor.Col - range.TopLeft.Col;
            cells_drag_and_drop_offset.Y = last_cell_under_cursor.Row - range.TopLeft.Row;

            Mouse.Capture(this);
            TakeInputFocus();

        }

        /// <summary>
        /// Returns the top-left cell where the dragged range would land: the cell under the pointer
        /// minus the grab offset, kept at row and column 1 or beyond. Example: pointer over row 10,
        /// column 6 with offset X 1, Y 2 gives row 8, column 5. The same offset with the pointer
        /// over row 1, column 1 gives row −1, column 0, which is raised to row 1, column 1.
        /// </summary>
        private CellAddress CalcDropPoint()
        {
            CellAddress cell = new CellAddress();

            cell.Col = (int)(last_cell_under_cursor.Col - cells_drag_and_drop_offset.X);
            cell.Row = (int)(last_cell_under_cursor.Row - cells_drag_and_drop_offset.Y);

            if (cell.Col <= 0)
            {
                cell.Col = 1;
            }

            if (cell.Row <= 0)
            {
                cell.Row = 1;
            }

            return cell;
        }

        /// <summary>
        /// Returns at once when no cells drag is active, so it can be called on every release or
        /// leave. The drop cell is computed only on commit and is null otherwise.
        /// inCellsDragAndDrop is cleared before the ended event is raised, so handlers see the drag
        /// as finished.
        /// </summary>
        private void StopCellsDragAndDrop(bool commit)
        {
            if (inCellsDragAndDrop)
            {
                DragAndDrop_UpdateStatusText(false);

                CellAddress cell = null;
                if (commit)
                {
                    cell = CalcDropPoint();
                }

                inCellsDragAndDrop = false;

                CellsDragAndDropEventArgs display_message = new CellsDragAndDropEventArgs();

                display_message.Commit = commit;
                display_message.dropCell = cell;

                GlobalControlEvents.OnCellsDragAndDropEnded(this, display_message);
            }
        }

        #endregion

        #region overlay

        /// <summary>
        /// Set after scrolling or zooming. DoRender then repositions the overlays once, after the
        /// next bitmap update, instead of on every scroll step.
        /// </summary>
        private bool NeedToUpdateOverlayObjectsPositions = false;

        /// <summary>
        /// Keys into overlay_objects. Each key holds at most one overlay, and replacing it through
        /// SetOverlayObjectWithId hides the previous one.
        /// </summary>
        private const string InputMessageId = "InputMessage";
        private const string ValidationListDropDown = "ValidationListDropDown";
        private const string HyperlinkTooltipId = "HyperlinkTooltip";
        private const string FormatPainterId = "format_painter";
        private const string QuickTextToColumnsId = "QuickTextToColumns";

        /// <summary>
        /// Overlays anchored to grid ranges. A value may be null after its overlay has been
        /// cleared, and every reader here checks for that.
        /// </summary>
        private Dictionary<string, IGridAnchoredObject> overlay_objects =
            new Dictionary<string, IGridAnchoredObject>
            {
            };

        /// <summary>
        /// Returns null both for an id that was never set and for one that has been cleared.
        /// </summary>
        private IGridAnchoredObject GetOverlayObjectWithId(string id)
        {
            overlay_objects.TryGetValue(id, out IGridAnchoredObject obj);
            return obj;
        }

        /// <summary>
        /// Passing null hides the current overlay and leaves a null entry behind. Setting the same
        /// instance again does not hide it.
        /// </summary>
        private void SetOverlayObjectWithId(string id, IGridAnchoredObject obj)
        {
            IGridAnchoredObject old_obj = GetOverlayObjectWithId(id);
            if (old_obj != obj && old_obj != null)
            {
                old_obj.IsObjectVisible = false;
            }

            overlay_objects[id] = obj;
        }

        /// position a IGridAnchoredObject overlay object the way we want
        private void UpdateOverlayObjectPosition(IGridAnchoredObject obj)
        {
            // Decides visibility as well as position. The overlay is hidden when it belongs to
            // another sheet, when its range has no screen rectangle, when the anchor gives an
            // infinite coordinate, or when the final point falls outside the view.
            if (obj == null || excelView == null)
            {
                return;
            }

            // An empty SheetName skips the sheet check, so such an overlay can appear on any
            // sheet.
            if (!string.IsNullOrEmpty(obj.SheetName) && obj.SheetName != ViewModelsFactory.SheetsViewModel.SelectedSheetItem.Name)
            {
                obj.IsObjectVisible = false;
                return;
            }

            Rect b = obj.Range.ToScreenRect();
            if (b.IsEmpty)
            {
                obj.IsObjectVisible = false;
                return;
            }

            Size heading_size = ExcelLib.GetHeadingsSize();
            BaseSelectionSideAnchor side_anchor = SelectionSideAnchorFactory.get(obj.Side);
            Point res_pos = new Point(0, 0);

            // The anchor is computed against the grid area without the headings. For example,
            // 40×20 headings in an 800×600 view give the area (40, 20, 760, 580).
            side_anchor.CalcAnchorPoint(
                ref res_pos,
                b,
                new Rect(heading_size.Width, heading_size.Height, ActualWidth - heading_size.Width, ActualHeight - heading_size.Height),
                obj.ContentRect);
            if (!double.IsInfinity(res_pos.X) && !double.IsInfinity(res_pos.Y))
            {
                // NonScaledOffset is converted with the base view's clientSizeToScreen before it
                // is added to the anchor point.
                ExcelLibInterop.Size size_with_offset = excelView.clientSizeToScreen(new ExcelLibInterop.Size((int)obj.NonScaledOffset.X, (int)obj.NonScaledOffset.Y));
                res_pos.X += size_with_offset.CX;
                res_pos.Y += size_with_offset.CY;
                obj.SetCalculatedAnchorPoint(res_pos);
                // The bounds are checked after SetCalculatedAnchorPoint, so a hidden overlay still
                // holds its latest computed position.
                if (res_pos.X < 0 || res_pos.Y < 0)  // position is negative
                {
                    obj.IsObjectVisible = false;
                }
                else if (ActualWidth < res_pos.X || ActualHeight < res_pos.Y)  // position is too big
                {
                    obj.IsObjectVisible = false;
                }
                else
                {
                    obj.IsObjectVisible = true;
                }
            }
            else
            {
                obj.IsObjectVisible = false;
            }
        }

        private void UpdateOverlayObjectPosition(string id)
        {
            IGridAnchoredObject obj = GetOverlayObjectWithId(id);
            UpdateOverlayObjectPosition(obj);
        }

        /// <summary>
        /// Does nothing while the view is hidden. Later scroll, zoom or render passes call it
        /// again.
        /// </summary>
        private void UpdateOverlayObjectsPositions()
        {
            if (this.IsVisible)
            {
                foreach (IGridAnchoredObject obj in overlay_objects.Values)
                {
                    UpdateOverlayObjectPosition(obj);
                }
            }
        }

        /// <summary>
        /// Hides the comment popup, the hyperlink tooltip and every GridTooltip overlay, such as
        /// the validation input message. Other overlays, like the validation drop-down, stay as
        /// they are.
        /// </summary>
        internal void HidePopups()
        {
            HideCommentPopup();
            HideHyperlinkTooltip();
            foreach (IGridAnchoredObject obj in overlay_objects.Values)
            {
                if (obj is GridTooltip)
                {
                    obj.IsObjectVisible = false;
                }
            }
        }

        /// <summary>
        /// Moving the main window recomputes the positions of all overlays.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            UpdateOverlayObjectsPositions();
        }

        #endregion

        #region IScrollInfo interface

        const double Magic = 0.1;

        const double DragMaxVelocityY = 3 * Magic;
        const double DragInitialVelocityY = 0.01;

        const double DragMaxVelocityX = 1 * Magic;
        const double DragInitialVelocityX = 0.01;

        /// <summary>
        /// Interval of the edge-scroll timer in milliseconds. CreateTimer resets it to 500, and
        /// TickDragScroll recomputes it while the pointer is less than 20 pixels past the edge.
        /// </summary>
        private double ScrollRefreshTime = 500; //ms   
        /// <summary>
        /// Library scroll sizes cached between UpdateScrollBars calls. The value (-1, -1), set by
        /// DocumentModified, marks the cache as stale.
        /// </summary>
        private Point _cached_library_scroll_sizes = new Point(-1, -1);
        /// <summary>
        /// Scrollable extent reported to the ScrollViewer. It starts at 256 by 10000 until the
        /// first UpdateScrollBars call replaces it.
        /// </summary>
        private ExcelLibInterop.Size scrollInfo_Extent = new ExcelLibInterop.Size(256, 10000);
        /// <summary>
        /// Viewport equal to the view's own size, updated in ExcelView_SizeChanged.
        /// </summary>
        private System.Windows.Size scrollInfo_Viewport = new System.Windows.Size(0, 0);
        /// <summary>
        /// Scroll offset in the units the base view reports. It is refreshed after each scroll call
        /// and in BaseViewListener_ScrollOffsetChanged.
        /// </summary>
        private ExcelLibInterop.Point scrollInfo_Offset = new ExcelLibInterop.Point(0, 0);

        /// <summary>
        /// Hit-test kind of the last left press. PrepareForScrolling uses it so that a drag begun
        /// on a row header never scrolls left and one begun on a column header never scrolls up.
        /// MouseLeftUp uses it to recognise clicks on links in drawings.
        /// </summary>
        private HitTestKind last_hit_test = HitTestKind.HitTestKind_InGrid;
        /// <summary>
        /// Presses shorter than one second may follow a cell hyperlink in MouseLeftUp; longer
        /// presses never do.
        /// </summary>
        private TimeSpan long_click_span = new TimeSpan(0, 0, 0, 1);
        /// <summary>
        /// Id of the shape whose hyperlink is under the pointer, set by DisplayHyperlink. The value
        /// -1 means none.
        /// </summary>
        private int shapeId_under_cursor = -1;
        /// <summary>
        /// Edge-scroll timer, static and so shared by all instances. CreateTimer makes it and
        /// StopTimer discards it (sets it to null), so a new timer is made each time scrolling
        /// restarts.
        /// </summary>
        private static DispatcherTimer _dragScrollTimer = null;
        /// <summary>
        /// Set by BlockScrollTimer when a filter popup opens. While it is set, UpdateScroller never
        /// starts the timer. The next MouseLeftDown clears it.
        /// </summary>
        private static bool TimerIsBlocked = false;
        
        public bool CanVerticallyScroll { get; set; }

        public bool CanHorizontallyScroll { get; set; }

        public double ExtentWidth
        {
            get { return scrollInfo_Extent.CX; }
        }

        public double ExtentHeight
        {
            get { return scrollInfo_Extent.CY; }
        }

        public double ViewportWidth
        {
            get { return scrollInfo_Viewport.Width; }
        }

        public double ViewportHeight
        {
            get { return scrollInfo_Viewport.Height; }
        }

        public double HorizontalOffset
        {
            get { return scrollInfo_Offset.X; }
        }

        public double VerticalOffset
        {
            get { return scrollInfo_Offset.Y; }
        }

        public ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Line and wheel steps scroll by whole rows or columns through the base view: one per line
        /// and three per wheel notch.
        /// </summary>
        public void LineUp()
        {
            ChangeVerticalOffset(-1);
        }

        public void LineDown()
        {
            ChangeVerticalOffset(1);
        }

        public void LineLeft()
        {
            ChangeHorizontalOffset(-1);
        }

        public void LineRight()
        {
            ChangeHorizontalOffset(1);
        }

        /// <summary>
        /// Page steps use the base view's page scrolling, and only the sign of the argument
        /// matters.
        /// </summary>
        public void PageUp()
        {
            ChangeVerticalOffsetByPage(-1);
        }

        public void PageDown()
        {
            ChangeVerticalOffsetByPage(1);
        }

        public void PageLeft()
        {
            ChangeHorizontalOffsetByPage(-1);
        }

        public void PageRight()
        {
            ChangeHorizontalOffsetByPage(1);
        }

        public void MouseWheelUp()
        {
            ChangeVerticalOffset(-3);
        }

        public void MouseWheelDown()
        {
            ChangeVerticalOffset(3);
        }

        public void MouseWheelLeft()
        {
            ChangeHorizontalOffset(-3);
        }

        public void MouseWheelRight()
        {
            ChangeHorizontalOffset(3);
        }

        /// <summary>
        /// The ScrollViewer passes absolute positions here. Infinite values are mapped in
        /// SetHScrollPos and SetVScrollPos.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            SetHScrollPos(offset);
        }

        public void SetVerticalOffset(double offset)
        {
            SetVScrollPos(offset);
        }

        /// <summary>
        /// Returns the rectangle unchanged and scrolls nothing.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }
        
        /// <summary>
        /// Scroll-drag events raised elsewhere drive the same edge-scroll logic as this view's own
        /// mouse moves.
        /// </summary>
        private void GlobalControlEvents_MoveScrollDrag(object sender, MouseEventArgs e)
        {
            TimeScroller_MouseMove(sender, e);
        }

        private void GlobalControlEvents_EndScrollDrag(object sender, MouseButtonEventArgs e)
        {
            TimeScroller_PreviewMouseUp(sender, e);
        }
        
        /// <summary>
        /// Any mouse release, and also leaving the view during drag and drop, stops edge scrolling.
        /// The event argument is not read.
        /// </summary>
        private void TimeScroller_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            StopTimer();
        }

        /// <summary>
        /// Left button state of the last real or simulated move. TickDragScroll replays it, so a
        /// timer-driven scroll keeps extending the selection.
        /// </summary>
        MouseButtonState _lastMouseEvent_LeftButton = MouseButtonState.Released;
        /// <summary>
        /// Point that DoMouseMove receives on each scroll tick. When scrolling left or up it is
        /// pinned one pixel past the point GetConstraintPoint returns.
        /// </summary>
        Point point_for_scroll_drag;
        /// <summary>
        /// _directionX and _directionY hold the active scroll directions, each −1, 0 or 1.
        /// StopTimer sets both to 0.
        /// </summary>
        int _directionX = 0;
        int _directionY = 0;
        Spreadsheet.Views.AutomationPeers.ExcelViewAutomationPeer _peer;

        /// <summary>
        /// Decides for each axis whether the pointer is within 15 pixels of an edge. The low edge
        /// is measured from the point GetConstraintPoint returns and counts only when the view is
        /// already scrolled away from its start; the high edge is the view's own size. Example:
        /// with ActualWidth 800, a pointer at x 790 gives directionX 1. The timer is created when
        /// any direction is set and stopped otherwise, and UpdateScroller then starts it if the
        /// directions changed.
        /// </summary>
        internal void PrepareForScrolling(Point mousePosition)
        {
            if (excelView == null)
                return;

            int directionX = 0;
            int directionY = 0;
            Size sz = RenderSize;
            Point p = excelView.GetConstraintPoint(mousePosition);

            // Figure out if we should scroll
            if (mousePosition.X < p.X + 15 && scrollInfo_Offset.X > 0)
            {
                if (last_hit_test != HitTestKind.HitTestKind_RowHeaderSplitter &&
                    last_hit_test != HitTestKind.HitTestKind_RowHeader &&
                    last_hit_test != HitTestKind.HitTestKind_InHeadingCorner)
                {
                    directionX = -1;
                    point_for_scroll_drag.X = p.X + 1;
                    point_for_scroll_drag.Y = mousePosition.Y;
                }
            }
            else if (mousePosition.X > ActualWidth - 15)
            {
                directionX = 1;
                point_for_scroll_drag.X = mousePosition.X;
                point_for_scroll_drag.Y = mousePosition.Y;
            }
            else
            {
                point_for_scroll_drag = mousePosition;
            }

            if (mousePosition.Y < p.Y + 15 && scrollInfo_Offset.Y > 0)
            {
                if (last_hit_test != HitTestKind.HitTestKind_ColumnHeaderSplitter &&
                        last_hit_test != HitTestKind.HitTestKind_ColumnHeader &&
                        last_hit_test != HitTestKind.HitTestKind_InHeadingCorner)
                {
                    directionY = -1;
                    point_for_scroll_drag.Y = p.Y + 1;
                    if (directionX == 0) point_for_scroll_drag.X = mousePosition.X;
                }
            }
            else if (mousePosition.Y > ActualHeight - 15)
            {
                directionY = 1;
                point_for_scroll_drag.Y = mousePosition.Y;
                if (directionX == 0) point_for_scroll_drag.X = mousePosition.X;
            }
            else
            {
                point_for_scroll_drag = mousePosition;
            }


            if (directionX != 0 || directionY != 0)
            {
                CreateTimer();
            }
            else
                StopTimer();

            UpdateScroller(directionX, directionY);

        }

        /// <summary>
        /// Ignores moves made with neither button pressed. Otherwise it stores the left button
        /// state for the timer's replays.
        /// </summary>
        internal void TimeScroller_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
                return;

            Point mousePosition = e.GetPosition(this);
            _lastMouseEvent_LeftButton = e.LeftButton;
            PrepareForScrolling(mousePosition);
        }

        /// <summary>
        /// Drag-and-drop moves always record the left button as pressed, whatever the event says.
        /// </summary>
        private void TimeScroller_DragAndDrop(object sender, DragEventArgs e)
        {
            Point mousePosition = e.GetPosition(this);
            _lastMouseEvent_LeftButton = MouseButtonState.Pressed;
            PrepareForScrolling(mousePosition);
        }

        /// <summary>
        /// Acts only when the pair of directions changes and the timer is not blocked. Starting
        /// resets both velocities to the initial 0.01, so each new direction starts slowly until
        /// TickDragScroll measures the real distance. It relies on CreateTimer having run, which
        /// PrepareForScrolling does first.
        /// </summary>
        private void UpdateScroller(int directionX, int directionY)
        {
            if (directionX == _directionX && directionY == _directionY)
                return;
            if (TimerIsBlocked)
                return;

            if (directionX == 0 && directionY == 0)
            {
                StopTimer();
            }
            else
            {
                _dragVelocityX = DragInitialVelocityX;
                _dragVelocityY = DragInitialVelocityY;

                _dragScrollTimer.Start();
            }

            _directionX = directionX;
            _directionY = directionY;
        }

        /// <summary>
        /// The velocities are static and shared across instances, like the timer.
        /// </summary>
        static double _dragVelocityX;
        static double _dragVelocityY;
        /// <summary>
        /// Creates the timer only when none exists. ApplicationIdle priority ranks below input and
        /// rendering in the dispatcher queue. The first interval is 500 ms.
        /// </summary>
        private void CreateTimer()
        {
            if (_dragScrollTimer == null)
            {
                _dragScrollTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
                _dragScrollTimer.Tick += TickDragScroll;
                ScrollRefreshTime = 500;
                _dragScrollTimer.Interval = new System.TimeSpan(0, 0, 0, 0, (int)ScrollRefreshTime);
            }
        }
        private void UnBlockScrollTimer()
        {
            TimerIsBlocked = false;
        }
        /// <summary>
        /// Blocks and stops in one step. The block lasts until the next MouseLeftDown calls
        /// UnBlockScrollTimer.
        /// </summary>
        private void BlockScrollTimer()
        {
            TimerIsBlocked = true;
            StopTimer();
        }
        /// <summary>
        /// Unhooks and discards the timer rather than only stopping it, and resets both directions
        /// so the next UpdateScroller call sees a change.
        /// </summary>
        private void StopTimer()
        {
            if (_dragScrollTimer != null)
            {
                _dragScrollTimer.Stop();
                _dragScrollTimer.Tick -= TickDragScroll;
                _dragScrollTimer = null;
            }

            _directionX = 0;
            _directionY = 0;
        }
        
        /// <summary>
        /// Each tick scrolls by the current velocity, then measures how far the pointer is past the
        /// edge and sets the next interval and step from that. Under 20 pixels the interval shrinks
        /// in proportion and the step is 1: at 10 pixels, 500 × 10/20 = 250 ms per row. At 20
        /// pixels or more the interval is 1 ms and the step is a tenth of the distance: 45 pixels
        /// gives 4.5, truncated to 4 rows. Finally the stored point is replayed so the selection
        /// follows the scroll.
        /// </summary>
        private void TickDragScroll(object sender, EventArgs e)
        {
            if (_directionX != 0)
            {
                // The offset helpers cast the step to int, so the first tick, at the initial
                // velocity of 0.01, scrolls by zero and only measures the distance.
                ChangeHorizontalOffset(_directionX * _dragVelocityX);
            }

            if (_directionY != 0)
            {
                ChangeVerticalOffset(_directionY * _dragVelocityY);
            }

            Point screenMousePosition = this.PointToScreen(Mouse.GetPosition(this));
            Point scrollerMouseScreenPosition = PointToScreen(excelView.GetConstraintPoint(Mouse.GetPosition(this)));

            // Re-read actual velocity while scrolling
            if (_directionX == -1)
            {
                // For left and up, the distance is from the pointer back to the constraint point
                // and is positive while the pointer is past it. For right and down, it is the
                // distance past the view's far edge, which is negative while the pointer is still
                // inside the 15-pixel band; hence the absolute values below.
                _dragVelocityX = scrollerMouseScreenPosition.X - screenMousePosition.X;
            }
            else if (_directionX == 1)
            {
                _dragVelocityX = screenMousePosition.X - PointToScreen(new Point(RenderSize.Width, 0)).X;
            }

            if (_directionY == -1)
            {
                _dragVelocityY = scrollerMouseScreenPosition.Y - screenMousePosition.Y;
            }
            else if (_directionY == 1)
            {
                _dragVelocityY = screenMousePosition.Y - PointToScreen(new Point(0, RenderSize.Height)).Y;
            }

            // The larger of the two distances sets the interval and, in the slow case, both steps.
            double direct_velocity = Math.Max(Math.Abs(_dragVelocityX), Math.Abs(_dragVelocityY));
            if (direct_velocity < 20)
            {
                ScrollRefreshTime = 500 * (direct_velocity / 20);
                _dragScrollTimer.Interval = new System.TimeSpan(0, 0, 0, 0, (int)ScrollRefreshTime);

                _dragVelocityY = 1;
                _dragVelocityX = 1;
            }
            else
            {
                _dragScrollTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 1);
                _dragVelocityX /= 10;
                _dragVelocityY /= 10;
            }

            DoMouseMove(point_for_scroll_drag, _lastMouseEvent_LeftButton);
        }

        /// <summary>
        /// Set during a touch drag in OnManipulationDelta and cleared in OnManipulationCompleted.
        /// While it is set, UpdateScrollBars ignores calls made for both bars.
        /// </summary>
        internal bool BlockUpdateOfScrollSizes { get; set; } = false;

        /// <summary>
        /// Masks for UpdateScrollBars naming the scroll bars whose extents are recomputed: the
        /// bit of the other bar is set, so that bar keeps the view's own size.
        /// </summary>
        internal static class ScrollBarUpdate
        {
            /// <summary>
            /// All leaves both bits clear, so UpdateScrollBars recomputes both extents from the
            /// library sizes.
            /// </summary>
            internal const int All = 0;
            internal const int Horizontal = (int)ExcelLibInterop.ScrollOrientation.SBT_VERT;
            internal const int Vertical = (int)ExcelLibInterop.ScrollOrientation.SBT_HORZ;
        }
        /// <summary>
        /// First refreshes the offset from the base view, then sets the extent of each axis. An
        /// axis whose bit in which is clear gets the larger of the library size and offset +
        /// viewport + 1, so the scroll position always fits inside the extent. An axis whose bit is
        /// set keeps the base view's own scroll size. Example: library width 5000, offset 4800 and
        /// viewport 400 give an extent of 5201. Library sizes come from the cache when
        /// use_cached_sizes is true and the cache is valid.
        /// </summary>
        internal void UpdateScrollBars(int which = (int)ExcelLibInterop.ScrollOrientation.SBT_BOTH, bool use_cached_sizes = false)
        {
            if (excelView == null)
                return;

            if (which == (int)ExcelLibInterop.ScrollOrientation.SBT_BOTH && BlockUpdateOfScrollSizes)
                return;

            scrollInfo_Offset = excelView.getScrollOffset();

            if (!use_cached_sizes || (_cached_library_scroll_sizes.X == -1 && _cached_library_scroll_sizes.Y == -1))
            {
                _cached_library_scroll_sizes = ExcelLib.GetScrollSizes();
            }

            Point xls_sizes = _cached_library_scroll_sizes;

            LOID.Size visible_sizes = excelView.getScrollSizes();
            int cx = visible_sizes.CX;
            if ((which & (int)ExcelLibInterop.ScrollOrientation.SBT_HORZ) == 0) /* update the horizontal, if need */
            {
                cx = (int)Math.Max(xls_sizes.X, scrollInfo_Offset.X + scrollInfo_Viewport.Width + 1);
            }

            int cy = visible_sizes.CY;
            if ((which & (int)ExcelLibInterop.ScrollOrientation.SBT_VERT) == 0) /* update the vertical, if need */
            {
                cy = (int)Math.Max(xls_sizes.Y, scrollInfo_Offset.Y + scrollInfo_Viewport.Height + 1);
            }

            scrollInfo_Extent = new LOID.Size(cx, cy);
            // ScrollOwner stays null until a ScrollViewer adopts this view. InvalidateScrollInfo
            // makes the viewer read the extent, viewport and offset again.
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }

            // Raised whether or not a ScrollViewer is attached.
            GlobalControlEvents.OnTopLeftPositionChanged(this);
        }

        /// <summary>
        /// Called when a touch pan completes. ExcelLib.FixScrollPosition runs first, so the scroll
        /// bars (from cached sizes), overlays, bitmap and references that follow all read the final
        /// offset.
        /// </summary>
        internal void ScrollFinished()
        {
            ExcelLib.FixScrollPosition();

            UpdateScrollBars(use_cached_sizes: true);
            UpdateOverlayObjectsPositions();
            InvalidateVisual();
            ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
        }

        /// <summary>
        /// Runs on every document modification. Clearing the cache also makes any cached-size call
        /// made before the deferred update read the library sizes again.
        /// </summary>
        internal void DocumentModified(object sender, DocumentModifiedEventArgs args)
        {
            /* invalidate cache */
            _cached_library_scroll_sizes.X = -1;
            _cached_library_scroll_sizes.Y = -1;

            /* do later so the commit effects are reflected */
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                new Action(() =>
                {
                    UpdateScrollBars(
                        (int)ExcelLibInterop.ScrollOrientation.SBT_BOTH
                        , use_cached_sizes: false
                        );
                }));
        }

        #endregion

        /// <summary>
        /// Its GraphicsCanvas receives the mode controls and the validation drop-down.
        /// </summary>
        internal Overlay Overlay { get; set; }
        /// <summary>
        /// OnRender reads RenderSelected from this editor on every render. Mouse handling asks it
        /// about shape insertion.
        /// </summary>
        public ExcelShapeEditor SheetsShapeEditor { get; set; }

        /// <summary>
        /// Hooks commands, window and application events, sheet-direction changes and the
        /// drag-and-drop handlers. The library view is attached later by InitializeExcelView; until
        /// then excelView is null and most handlers return early.
        /// </summary>
        public ExcelView()
        {
            InitializeComponent();
            isTakingFocusForbiddenOnSheetChange = false;

            BlockUpdateOfScrollSizes = false;
            CanHorizontallyScroll = false;
            CanVerticallyScroll = false;

            CommandBindings.Add(new CommandBinding(ExcelCommands.EditCellMouseDoubleClick, EditCell_Executed));
            Application.Current.MainWindow.LocationChanged += MainWindow_LocationChanged;
            Application.Current.Deactivated += OnApplicationDeactivated;
            GlobalControlEvents.ActiveSheetRtlChanged += GlobalControlEvents_ActiveSheetRtlChanged;
            InitializeDragAndDropHandlers();

            SizeChanged += ExcelView_SizeChanged;

            zoomableCanvas = new TouchZoomCanvas(this);
        }

        /// <summary>
        /// The full redraw is queued on the dispatcher at Normal priority rather than run inside
        /// the event.
        /// </summary>
        private void GlobalControlEvents_ActiveSheetRtlChanged(object sender, EventArgs e)
        {
            Action updateAction = () => UpdateDisplay(RenderReason.WindowSizeChanged);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, updateAction);
        }

        /// <summary>
        /// Ignored until both this view's base view and the library's current base view exist. The
        /// new size becomes the viewport and is passed to the library view before the extents are
        /// recomputed from fresh library sizes, since the extent formula adds the viewport. The
        /// full redraw is queued rather than run inline.
        /// </summary>
        void ExcelView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (excelView == null || ExcelLib.baseView == null)
                return;

            scrollInfo_Viewport.Height = e.NewSize.Height;
            scrollInfo_Viewport.Width = e.NewSize.Width;

            ExcelLib.baseView.SetViewSize(e.NewSize);

            UpdateScrollBars(use_cached_sizes: false);
            ScrollOwner.InvalidateScrollInfo();

            Action updateAction = () => UpdateDisplay(RenderReason.WindowSizeChanged);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, updateAction);
        }
        /// <summary>
        /// Set through the MainViewForbidTakingFocusOnSheetChange event. While it is true,
        /// switching sheets leaves keyboard focus where it is.
        /// </summary>
        bool isTakingFocusForbiddenOnSheetChange;
        TouchZoomCanvas zoomableCanvas;

        #region modesupport

        /// <summary>
        /// Mode from the last EnterModeRequested. CancelModeRequested and CursorFromHitTest act on
        /// this value, not on the mode carried by their own events.
        /// </summary>
        private CurrentMode currentMode;

        /// <summary>
        /// Ignores args.mode and cancels whatever mode is current. It clears that mode's overlay
        /// and requests Select, which reaches this view's EnterModeRequested and resets
        /// currentMode. In any other mode nothing happens.
        /// </summary>
        private void CancelModeRequested(object sender, ModeEventArgs args)
        {
            switch (currentMode)
            {
                case CurrentMode.FormatPainter:
                    SetOverlayObjectWithId(FormatPainterId, null);
                    GlobalControlEvents.OnEnterModeRequested(this, new ModeEventArgs { mode = CurrentMode.Select });
                    break;
                case CurrentMode.QuickTextToColumns:
                    SetOverlayObjectWithId(QuickTextToColumnsId, null);
                    GlobalControlEvents.OnEnterModeRequested(this, new ModeEventArgs { mode = CurrentMode.Select });
                    break;
            }
        }

        /// <summary>
        /// Stores the mode before anything else, so a QuickTextToColumns request turned down for an
        /// empty selection still leaves currentMode set to it. FormatPainter draws a dashed outline
        /// the size of the selection. QuickTextToColumns shows its control below the selection, or
        /// beside it when it would run past the right edge.
        /// </summary>
        private void EnterModeRequested(object sender, ModeEventArgs args)
        {
            currentMode = args.mode;
            switch (currentMode)
            {
                case CurrentMode.FormatPainter:
                    {
                        var sizeControl = new GridControl(
                            ExcelLib.ActiveRange,
                            AnchorSide.SideAndIn,
                            new Point(0, 0)
                            );

                        Rect selectionBox = ExcelLibInterface.SelectionBoundingBox;
                        // An infinite selection bounding box gives a zero-size rectangle.
                        sizeControl.Content = new Rectangle
                        {
                            Width = double.IsInfinity(selectionBox.Width) ? 0 : selectionBox.Width,
                            Height = double.IsInfinity(selectionBox.Height) ? 0 : selectionBox.Height,
                            StrokeDashArray = new DoubleCollection()
                                                {
            2,
            2
                                                },
                            Stroke = new SolidColorBrush(Colors.DarkGreen),
                            StrokeThickness = 2
                        };

                        sizeControl.SizeToRange = true;
                        sizeControl.SheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem.Name;
                        Overlay.GraphicsCanvas.Children.Add(sizeControl);
                        SetOverlayObjectWithId(FormatPainterId, sizeControl);

                        UpdateOverlayObjectPosition(FormatPainterId);
                    }
                    break;
                case CurrentMode.QuickTextToColumns:
                    {
                        // The message box is shown through Dispatcher.Invoke, and the method
                        // returns without creating an overlay.
                        if(ExcelLib.IsSelectionEmpty())
                        {
                            string title = LocalizersRegistry.Localize("TextToColumnsTitleMb");
                            string message = LocalizersRegistry.Localize("TextToColumnsEmptySelectionError");
                            Application.Current.Dispatcher.Invoke(() => MSMessageBox.Show(message, title, MSMessageBoxButton.OK));
                            return;
                        }
                        var control = new GridControl(
                            ExcelLib.ActiveRange,
                            AnchorSide.BottomCenter,
                            new Point(0, 0)
                            );
                        control.Content = new QuickTextToColumnsControl();
                        control.SheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem.Name;
                        Rect range = ExcelLib.ActiveRange.ToScreenRect();
                        // Example: content 300 wide, selection right edge at 600 and an overlay
                        // 800 wide give 900 > 800, so SideAndOut replaces BottomCenter.
                        if ((control.ContentRect.Width + range.Right) > this.Overlay.ActualWidth)
                        {
                            control.Side = AnchorSide.SideAndOut;
                        }
                        Overlay.GraphicsCanvas.Children.Add(control);
                        SetOverlayObjectWithId(QuickTextToColumnsId, control);

                        UpdateOverlayObjectPosition(QuickTextToColumnsId);
                    }
                    break;
            }
        }

        /// <summary>
        /// Stops a pending hyperlink tooltip and hides the popups, so none of them stays open while
        /// another application is active.
        /// </summary>
        private void OnApplicationDeactivated(object sender, EventArgs e)
        {
            if (hyperlinkTimer != null)
            {
                hyperlinkTimer.Stop();
            }
            HidePopups();
        }

        ~ExcelView()
        {
            ViewModelsFactory.ZoomViewModel.PropertyChanged -= Zoom_Changed;
        }

        #endregion

        #region updateDisplay

        public bool Busy { get { return false; } }

        /// <summary>
        /// Cleared when a document loads or an async task finishes, and set briefly in
        /// OnReferenceBorderClicked. BaseViewListener_SelectionWillChange skips its event while it
        /// is true.
        /// </summary>
        internal bool _Busy;
        /// <summary>
        /// RenderReason flags gathered since the last DoRender. UpdateDisplay ORs new reasons in,
        /// and DoRender resets the field to None.
        /// </summary>
        internal RenderReason renderReason;

        internal void AsyncTaskFinished()
        {
            _Busy = false;
        }

        /// <summary>
        /// WindowSizeChanged, ZoomChanged and FullRedraw share the value 11, which is TableChanged
        /// (1) | SelectionChanged (2) | DrawingObjectChanged (8).
        /// </summary>
        [Flags]
        internal enum RenderReason
        {
            None = 0,
            TableChanged = 1,
            SelectionChanged = 2,
            TableAndSelectionChanged = TableChanged | SelectionChanged,
            ScrollChanged = 4,
            DrawingObjectChanged = 8,

            WindowSizeChanged = TableChanged | SelectionChanged | DrawingObjectChanged,
            ZoomChanged = WindowSizeChanged,
            FullRedraw = WindowSizeChanged,
        }

        /// <summary>
        /// Can be called from any thread. The reasons are added and the dirty flag set at once; the
        /// invalidation itself is posted at Render priority when the call comes from another
        /// thread. Several calls before the next render collapse into one DoRender.
        /// </summary>
        internal void UpdateDisplay(RenderReason reason)
        {
            this.renderReason |= reason;
            isDirty = true;

            if (this.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId)
                this.InvalidateVisual();
            else
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(delegate
                {
                    this.InvalidateVisual();
                }));
        }
        #endregion

        /// <summary>
        /// Creates and hooks the custom peer only once, and only when automation is enabled.
        /// Otherwise it returns null, so no peer is exposed.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (AppConfiguration.AutomationMode == AutomationMode.Enabled && this._peer == null)
            {
                this._peer = new ExcelViewAutomationPeer(this);
                this._peer.AttachToEvents();
            }
            return this._peer;
        }

        /// <summary>
        /// WPF calls this after InvalidateVisual. The whole grid is drawn as the single bitmap
        /// produced by DoRender.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            DoRender(dc, SheetsShapeEditor.RenderSelected);
        }

        /// <summary>
        /// Reads the live keyboard state rather than an event's modifiers and merges the left and
        /// right keys of Shift, Alt, Ctrl and Win into library flags. For example, Left Shift with
        /// Right Ctrl gives Shift | Ctrl.
        /// </summary>
        internal static KeyboardFlags KeyboardFlags
        {
            get
            {
                KeyboardFlags f = KeyboardFlags.KeyboardFlag_None;

                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    f |= KeyboardFlags.KeyboardFlag_Shift;

                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                    f |= KeyboardFlags.KeyboardFlag_Alt;

                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    f |= KeyboardFlags.KeyboardFlag_Ctrl;

                if (Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin))
                    f |= KeyboardFlags.KeyboardFlag_Win;

                return f;
            }
        }

        #region comment-support

        /// <summary>
        /// commentPopup holds either a read-only CommentPopup or a CommentEditor. Only an open
        /// editor counts as editing, and while one is open hover neither hides nor replaces it.
        /// </summary>
        private bool IsEditingComment()
        {
            return (commentPopup is CommentEditor) && commentPopup.IsOpen;
        }

        /// <summary>
        /// Closes a hover popup and installs the editor. The editor's placement rectangle becomes a
        /// 1×1 point to the right of and above its old rectangle, each by
        /// Constants.CommentViewOffset.
        /// </summary>
        internal void SetCommentEditor(CommentEditor comment_editor)
        {
            HideCommentPopup();
            commentPopup = comment_editor;
            commentPopup.Closed += new EventHandler(CommentEditor_Closed);
            Rect r = commentPopup.PlacementRectangle;

            commentPopup.PlacementRectangle = new Rect(r.Right + Constants.CommentViewOffset, r.Top - Constants.CommentViewOffset, 1, 1);
        }

        /// <summary>
        /// Clears the field only while it still holds an editor, so a hover popup created since
        /// then is kept.
        /// </summary>
        private void CommentEditor_Closed(object sender, EventArgs e)
        {
            if (commentPopup is CommentEditor)
            {
                commentPopup = null;
            }
        }

        #endregion
        
        /// <summary>
        /// A single tap inside a selection, or inside the active cell when no in-place edit is
        /// shown, starts a timer of the system double-click time; if no second tap cancels it, the
        /// context popup opens at the tap. A single tap anywhere else hides the popup and replays a
        /// left press at once and a release later. Two or more taps cancel the timer and start cell
        /// editing when that is allowed.
        /// </summary>
        private void Tapped(int tapCount, Point tapPosition)
        {
            if (tapCount == 1)
            {
                bool handled = false;

                if (ViewModelsFactory.SelectionViewModel.SelectionVisibility == Visibility.Visible && ViewModelsFactory.SelectionViewModel.Selections != null)
                {
                    if (ViewModelsFactory.SelectionViewModel.Selections != null)
                    {
                        foreach (ReferenceProperties refProp in ViewModelsFactory.SelectionViewModel.Selections)
                        {
                            if (refProp.BoundingBox.Contains(tapPosition))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }

                    if (!handled && !ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible)
                    {
                        if (ViewModelsFactory.SelectionViewModel.ActiveCellBoundingBox.Contains(tapPosition))
                        {
                            handled = true;
                        }
                    }
                }

                if (handled)
                {
                    // Any earlier timer is discarded, so only the newest tap can open the popup.
                    if (_timerSingleTap != null)
                    {
                        _timerSingleTap.Stop();
                        _timerSingleTap.Dispose();
                        _timerSingleTap = null;
                    }

                    if (_timerSingleTap == null)
                    {
                        // System.Timers.Timer raises Elapsed on a thread-pool thread, so the
                        // handler moves to the UI thread with Dispatcher.Invoke.
                        _timerSingleTap = new System.Timers.Timer(System.Windows.Forms.SystemInformation.DoubleClickTime);
                        _timerSingleTap.Elapsed += (object oT, ElapsedEventArgs eT) =>
                        {
                            Dispatcher.Invoke(() =>
                            {
                                // A second tap may have stopped this timer while the call waited.
                                if (_timerSingleTap != oT)
                                {
                                    return;
                                }

                                ViewModelsFactory.SelectionViewModel.SelectionByFinger = true;

                                ContextPopupService.ShowPopup(this, new ContextPopupEventArgs
                                {
                                    PopupPosition = tapPosition
                                });

                                _timerSingleTap.Stop();
                                _timerSingleTap.Dispose();
                                _timerSingleTap = null;
                            });
                        };
                        _timerSingleTap.Start();
                    }
                }
                else
                {
                    ContextPopupService.HidePopup();

                    ViewModelsFactory.SelectionViewModel.SelectionByFinger = true;
                    MouseLeftDown(tapPosition);

                    // The release runs later, at ApplicationIdle priority, after pending
                    // dispatcher work of higher priority.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        MouseLeftUp(tapPosition);
                    }), DispatcherPriority.ApplicationIdle);
                }
            }

            if (tapCount > 1)
            {
                if (_timerSingleTap != null)
                {
                    _timerSingleTap.Stop();
                    _timerSingleTap.Dispose();
                    _timerSingleTap = null;
                }

                ContextPopupService.HidePopup();

                if (ExcelCommands.EditCell.CanExecute(null, this))
                {
                    ExcelCommands.EditCell.Execute(null, this);
                }
            }
        }

        /// <summary>
        /// Counts taps itself. A tap within the double-click time of the previous one adds to the
        /// count, and from the second tap on calls Tapped; a slower tap resets the count to 1.
        /// Example with a 500 ms double-click time: taps at 10000 and 10300 ms give a count of 2
        /// and edit the cell, and a third at 10600 gives 3 and edits again. Any other gesture
        /// resets the count. Gestures from child elements are swallowed.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (e.OriginalSource != e.Source)
            {
                e.Handled = true;
                return;
            }

            var pt = e.GetPosition(this);
            _dragGesture = e.SystemGesture == SystemGesture.Drag;

            if (e.SystemGesture == SystemGesture.Tap)
            {
                int ticks = Environment.TickCount;
                if (ticks - _tapPrevTime < System.Windows.Forms.SystemInformation.DoubleClickTime)
                {
                    _tapCount++;
                    if (_tapCount > 1)
                    {
                        Tapped(_tapCount, pt);
                        e.Handled = true;
                    }
                }
                else
                {
                    _tapCount = 1;
                    Tapped(_tapCount, pt);
                    e.Handled = true;
                }

                _tapPrevTime = ticks;
            }
            else
            {
                _tapCount = 0;
            }
        }

        bool _dragGesture;
        /// <summary>
        /// Every manipulation starts as a non-drag until OnStylusSystemGesture sees a Drag gesture.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            _dragGesture = false;

            base.OnManipulationStarting(e);
        }

        /// <summary>
        /// While a drag gesture pans, scroll-size updates for both bars are blocked and the finger
        /// handles are hidden. OnManipulationCompleted lifts both and runs ScrollFinished once.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            base.OnManipulationDelta(e);

            if (_dragGesture)
            {
                BlockUpdateOfScrollSizes = true;
                ViewModelsFactory.SelectionViewModel.HideFingerHandlesTemporary(true);
            }
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            base.OnManipulationCompleted(e);

            BlockUpdateOfScrollSizes = false;
            ScrollFinished();

            ViewModelsFactory.SelectionViewModel.HideFingerHandlesTemporary(false);
        }

        /// <summary>
        /// Mouse events promoted from stylus or touch carry a StylusDevice. The preview handlers
        /// below swallow such events, so touch goes only through the gesture paths.
        /// </summary>
        bool IsConvertedFromTouchEvent(MouseButtonEventArgs e)
        {
            return e.StylusDevice != null;
        }

        bool IsConvertedFromTouchEvent(MouseEventArgs e)
        {
            return e.StylusDevice != null;
        }

        int _tapCount;
        int _tapPrevTime = 0;
        System.Timers.Timer _timerSingleTap = null;

        /// <summary>
        /// A real mouse press marks the selection as not made by finger. MouseLeftDown then allows
        /// resize, page-break and print-area drags, and OnQueryCursor shows cursors again.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (IsConvertedFromTouchEvent(e))
            {
                e.Handled = true;
                return;
            }

            ViewModelsFactory.SelectionViewModel.SelectionByFinger = false;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (IsConvertedFromTouchEvent(e))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// A real release also stops edge scrolling.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (IsConvertedFromTouchEvent(e))
            {
                e.Handled = true;
                return;
            }

            ViewModelsFactory.SelectionViewModel.SelectionByFinger = false;
            TimeScroller_PreviewMouseUp(this, e);
        }

        /// <summary>
        /// A right press hides the hover comment unless inBrowseForArgs is set.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);

            if (inBrowseForArgs == false)
            {
                DisplayCommentForCell(false, new Point(0, 0));
            }
        }

        /// <summary>
        /// Public entry that lets other elements pass a right release into this view's own
        /// handling.
        /// </summary>
        public void mouseRightButtonUp(MouseButtonEventArgs e)
        {
            OnMouseRightButtonUp(e);
        }

        /// <summary>
        /// Passes the release point and the live modifiers to the base view, except while
        /// inBrowseForArgs is set.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            if (excelView == null)
                return;

            if (!inBrowseForArgs)
            {
                Point pt = e.GetPosition(this);
                excelView.handleRightMouseButtonUp(pt.X, pt.Y, KeyboardFlags);
            }
        }

        /// <summary>
        /// ignoreHyperlink is copied from hyperlinksBlocked at each press and set by any later
        /// mouse move. Only a click without movement, made while links are not blocked, follows a
        /// cell hyperlink.
        /// </summary>
        bool ignoreHyperlink = false;
        bool hyperlinksBlocked = false;

        private DateTime time_of_last_mouse_down = new DateTime();

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            hyperlinksBlocked = false;
        }

        private void OnBrowseForArgStarting(object sender, EventArgs e)
        {
            hyperlinksBlocked = true;
        }

        /// <summary>
        /// Shared by real presses, simulated taps and SelectWithMouse; a true result tells the
        /// caller to capture the mouse. Checks run in order: a pending shape insertion, then a
        /// modifier-free click on a drawing's link, which is remembered for MouseLeftUp and not
        /// passed to the library. For non-finger input come the drags: row or column resize,
        /// horizontal and vertical page breaks, and the print area, each raising a request event
        /// and returning false. Anything else goes to the base view.
        /// </summary>
        private bool MouseLeftDown(Point pt)
        {
            if (this.excelView == null)
                return false;

            if (SheetsShapeEditor != null && SheetsShapeEditor.HasShapeToInsert && SheetsShapeEditor.InsertShapeInProgress == false)
            {
                SheetsShapeEditor.BeginInsertShape(PointToScreen(pt));
                return true;
            }

            GlobalControlEvents.OnMainViewWillTakeFocus(this, EventArgs.Empty);
            UnBlockScrollTimer();

            last_hit_test = HitTestKind.HitTestKind_InGrid;
            HitTestKind ht = excelView.hitTest(new LOID.Point((int)pt.X, (int)pt.Y));
            currentCursor = CursorFromHitTest(ht);

            switch (ht)
            {
                case LOID.HitTestKind.HitTestKind_Hyperlink_in_Drawing:
                case LOID.HitTestKind.HitTestKind_Drawing_Hyperlink:
                case LOID.HitTestKind.HitTestKind_Hyperlink_Text_in_Drawing:
                    {
                        // With any modifier held, the click falls through and is handled as an
                        // ordinary press. Setting time_of_last_mouse_down to MinValue makes the
                        // short-click test in MouseLeftUp fail for this path.
                        if (this.shapeId_under_cursor >= 0 && KeyboardFlags == ExcelLibInterop.KeyboardFlags.KeyboardFlag_None)
                        {
                            time_of_last_mouse_down = DateTime.MinValue;
                            ignoreHyperlink = hyperlinksBlocked;
                            last_hit_test = ht;
                            return true;
                        }
                        break;
                    }
            }

            LOID.Point logicalpt = this.excelView.screenPtToLogical(pt.X, pt.Y);

            if (ViewModelsFactory.SelectionViewModel.SelectionByFinger == false)
            {
                bool isrow = false;
                int headerpos = 0, minrc = 0, maxrc = 0, pos = 0, minSplitterPos = 0, maxSplitterPos = 0;
                int res = this.excelView.canBeginResizeAtPoint(logicalpt, ref isrow, ref headerpos, ref minrc, ref maxrc, ref pos);
                // A result of 0 or more means the point is on a header splitter; isrow, headerpos,
                // the limits and pos are filled through the refs.
                if (res >= 0)
                {
                    TakeInputFocus();

                    RequestRowColumnResizeArg args = new RequestRowColumnResizeArg();
                    if (isrow)
                    {
                        args.StartPoint = new Point(pt.X, excelView.clientPtToScreen(new LOID.Point(pos, 0)).X);
                        // Offset is the distance from the pointer to the splitter line along the
                        // drag axis.
                        args.Offset = (args.StartPoint.Y) - pt.Y;
                    }
                    else
                    {
                        args.StartPoint = new Point(excelView.clientPtToScreen(new LOID.Point(pos, 0)).X, pt.Y);
                        args.Offset = (args.StartPoint.X) - pt.X;
                    }

                    args.IsRow = isrow;
                    args.ItemPosition = headerpos;
                    args.MinimalPosition = excelView.clientPtToScreen(new LOID.Point(minrc, 0)).X;
                    args.MaximalPosition = excelView.clientPtToScreen(new LOID.Point(maxrc, 0)).X;

                    // The request is raised only when the library allows resizing, but the press
                    // is consumed either way.
                    if (ExcelLib.CanResizeRowColumn())
                    {
                        GlobalControlEvents.OnRequestResizeRowColumn(this, args);
                    }

                    return false;
                }

                CellAddress cell = new CellAddress(0, 0);
                // Both HitTestKind_VPageBreak and HitTestKind_HPageBreak lead to the horizontal
                // page-break move (IsVertical false). The VH and HH kinds lead to the vertical
                // move below.
                isrow = ht == LOID.HitTestKind.HitTestKind_VPageBreak || ht == LOID.HitTestKind.HitTestKind_HPageBreak;
                if (isrow && this.excelView.canBeginMoveHPageBreakAtPoint(logicalpt, cell, ref minSplitterPos, ref maxSplitterPos, ref pos, ref minrc, ref maxrc))
                {
                    RequestMovePageBreakArg args = new RequestMovePageBreakArg();
                    args.IsVertical = false;
                    args.startCell = cell;
                    args.MinRC = minSplitterPos;
                    args.MaxRC = maxSplitterPos;
                    args.StartPos = pos;
                    args.MinPos = minrc;
                    args.MaxPos = maxrc;
                    GlobalControlEvents.OnRequestMovePageBreaks(this, args);
                    return false;

                }

                bool iscol = ht == LOID.HitTestKind.HitTestKind_VHPageBreak || ht == LOID.HitTestKind.HitTestKind_HHPageBreak;
                CellAddress cell2 = new CellAddress(0, 0);
                if (iscol && this.excelView.canBeginMoveVPageBreakAtPoint(logicalpt, cell2, ref minSplitterPos, ref maxSplitterPos, ref pos, ref minrc, ref maxrc))
                {
                    RequestMovePageBreakArg args = new RequestMovePageBreakArg();
                    args.startMousePoint = pt;
                    args.IsVertical = true;
                    args.startCell = cell2;
                    args.MinRC = minSplitterPos;
                    args.MaxRC = maxSplitterPos;
                    args.StartPos = pos;
                    args.MinPos = minrc;
                    args.MaxPos = maxrc;
                    GlobalControlEvents.OnRequestMovePageBreaks(this, args);
                    return false;
                }

                // Only the print-area move and resize kinds start this drag, and the hit kind is
                // passed on with the request.
                bool isPrintArea = ht == LOID.HitTestKind.HitTestKind_ImageMovePrintArea ||
                                    ht == LOID.HitTestKind.HitTestKind_ImageResizePrintArea ||
                                    ht == LOID.HitTestKind.HitTestKind_ImageResizePrintArea_Left ||
                                    ht == LOID.HitTestKind.HitTestKind_ImageResizePrintArea_Right ||
                                    ht == LOID.HitTestKind.HitTestKind_ImageResizePrintArea_Top ||
                                    ht == LOID.HitTestKind.HitTestKind_ImageResizePrintArea_Bottom;

                TableSelectionSingle printArea = new TableSelectionSingle();
                CellAddress cellPrintArea = new CellAddress(0, 0);
                CellAddress minCellPrintArea = new CellAddress();
                CellAddress maxCellPrintArea = new CellAddress();
                LOID.Point printAreaStartPoint = new LOID.Point(0, 0);
                LOID.Point minPrintAreaPoint = new LOID.Point(0, 0);
                LOID.Point maxPrintAreaPoint = new LOID.Point(0, 0);

                if (isPrintArea && this.excelView.canBeginMoveArea(logicalpt, cellPrintArea, minCellPrintArea, maxCellPrintArea, ref printAreaStartPoint, ref minPrintAreaPoint, ref maxPrintAreaPoint))
                {
                    RequestResizePrintAreaArg args = new RequestResizePrintAreaArg();
                    args.startMousePoint = pt;
                    args.startCell = cellPrintArea;
                    args.minCell = minCellPrintArea;
                    args.maxCell = maxCellPrintArea;
                    args.StartPoint = printAreaStartPoint;
                    args.MinPoint = minPrintAreaPoint;
                    args.MaxPoint = maxPrintAreaPoint;
                    args.HitKind = ht;
                    GlobalControlEvents.OnRequestResizePrintArea(this, args);
                    return false;
                }


            }

            // When handleLeftMouseButtonDown returns true, the view takes focus and CommitEditing
            // runs.
            if (this.excelView.handleLeftMouseButtonDown(pt.X, pt.Y, KeyboardFlags))
            {
                TakeInputFocus();
                ExcelCommands.CommitEditing.Execute(true, this);
            }

            time_of_last_mouse_down = DateTime.Now;
            ignoreHyperlink = hyperlinksBlocked;
            last_hit_test = ht;

            return true;
        }

        /// <summary>
        /// Capture is taken only when MouseLeftDown returns true, which excludes the resize,
        /// page-break and print-area requests.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            Point pt = e.GetPosition(this);

            if (MouseLeftDown(pt))
                Mouse.Capture(this);

            e.Handled = true;
        }

        /// <summary>
        /// Makes the base view recompute its selection, then announces a selection change with
        /// (false, true).
        /// </summary>
        internal void recalculateSelectionRect()
        {
            if (Busy == false && excelView != null)
            {
                excelView.recalculateSelection();
                GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(false, true));
            }
        }

        /// <summary>
        /// A shape id of 0 or more reads that shape's hyperlink; otherwise the GetHyperlink
        /// overload without a cell is used. An external RelTarget is opened, or else the internal
        /// Location is navigated to. Nothing happens when the library reports no hyperlink or both
        /// fields are empty.
        /// </summary>
        public void followHiperLink(int shape_id)
        {
            HideHyperlinkTooltip();

            HyperlinkProperties proprieties;
            if (shape_id >= 0 ? ExcelLib.GetShapeHyperlink(shape_id, out proprieties) : ExcelLib.GetHyperlink(out proprieties))
            {
                if (!string.IsNullOrEmpty(proprieties.RelTarget))
                {
                    MSAppNS.Utils.UriUtils.Open(proprieties.RelTarget, false);
                }
                else if (!string.IsNullOrEmpty(proprieties.Location))
                {
                    ExcelLib.Goto(proprieties.Location);
                }
            }
        }

        /// <summary>
        /// Releases capture first so no further drag moves arrive. Then it ends a shape insertion,
        /// or passes the release to the library, ends auto-fill and any cells drag with commit, and
        /// either applies the format painter or follows a hyperlink. Example: a 200 ms click
        /// without movement on a cell link follows it; a 1.5 s press, any move in between, or a
        /// click while hyperlinksBlocked is set does not.
        /// </summary>
        private void MouseLeftUp(Point pt)
        {
            TimeSpan delta = DateTime.Now - time_of_last_mouse_down;

            if (this == Mouse.Captured)
            {
                Mouse.Capture(null);
            }

            if (excelView == null)
                return;

            if (SheetsShapeEditor != null && SheetsShapeEditor.InsertShapeInProgress)
            {
                SheetsShapeEditor.EndInsertShape();
                return;
            }

            bool clickedInDrawingLink =
                (last_hit_test == HitTestKind.HitTestKind_Hyperlink_in_Drawing ||
                last_hit_test == HitTestKind.HitTestKind_Drawing_Hyperlink ||
                last_hit_test == HitTestKind.HitTestKind_Hyperlink_Text_in_Drawing) &&
                shapeId_under_cursor >= 0 &&
                KeyboardFlags == ExcelLibInterop.KeyboardFlags.KeyboardFlag_None;


            // A drawing-link click was not passed to the library on press, so its release is not
            // passed either.
            if (clickedInDrawingLink == false)
            {
                excelView.handleLeftMouseButtonUp(pt.X, pt.Y, KeyboardFlags);
            }

            // Both stop calls return at once when their mode is not active, so they can run on
            // every release.
            StopAutoFill(commit: true);
            StopCellsDragAndDrop(commit: true);

            if (ExcelLib.IsInFormatPainterMode())
            {
                ExcelCommands.ApplyFormatPainter.Execute(null, this);
            }
            else
            {
                if (clickedInDrawingLink
                || (this.shapeId_under_cursor < 0 && ignoreHyperlink == false && delta < long_click_span)
                    )
                {
                    followHiperLink(clickedInDrawingLink ? shapeId_under_cursor : -1);
                    this.shapeId_under_cursor = -1;
                }
            }

            // Reset so that PrepareForScrolling no longer treats the next drag as starting on a
            // header.
            last_hit_test = HitTestKind.HitTestKind_InGrid;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (excelView != null)
            {
                Point pt = e.GetPosition(this);
                MouseLeftUp(pt);
            }
        }

        /// <summary>
        /// Drives the mouse path from outside with explicit phases: start is a press, completion a
        /// release, and anything in between a forced drag move plus edge scrolling.
        /// </summary>
        public void SelectWithMouse(Point point, bool started, bool completed)
        {
            if (excelView == null)
                return;

            var pt = excelView.screenPtToLogical(point.X, point.Y);
            if (started)
            {
                MouseLeftDown(point);
            }
            else if (completed)
            {
                MouseLeftUp(point);
            }
            else
            {
                DoMouseMove(point, MouseButtonState.Pressed, fingerTap: true);

                _lastMouseEvent_LeftButton = MouseButtonState.Pressed;
                PrepareForScrolling(point);
            }
        }

        /// <summary>
        /// Same phases routed to the base view's touch calls in logical coordinates. Completion
        /// also stops edge scrolling, and the ignore-hyperlink output is not used.
        /// </summary>
        public void SelectWithTap(Point point, bool started, bool completed)
        {
            if (excelView == null)
                return;

            var pt = excelView.screenPtToLogical(point.X, point.Y);
            if (started)
            {
                excelView.handleTouchDown(pt);
            }
            else if (completed)
            {
                bool ignore_hyperlink = false;
                excelView.handleTouchUp(pt, pt, ref ignore_hyperlink);
                StopTimer();
            }
            else
            {
                excelView.handleTouchMove(pt);

                _lastMouseEvent_LeftButton = MouseButtonState.Pressed;
                PrepareForScrolling(point);
            }
        }

        /// <summary>
        /// Bottom-right corner of the selection when auto-fill started. DoMouseMove keeps drag
        /// points on the row or column through it.
        /// </summary>
        Point autoFillStartPoint;
        bool inAutoFill = false;

        /// <summary>
        /// With fingerTap, or with the mouse captured and the left button down, the move is
        /// forwarded to the library as a drag and nothing else happens. Otherwise the point is
        /// hit-tested and the hyperlink tooltip and comment popup are updated for hover.
        /// </summary>
        private void DoMouseMove(Point pt, MouseButtonState leftButtonState, bool fingerTap = false)
        {
            if (Busy || excelView == null)
                return;

            // Any move, hover or drag, cancels following a cell hyperlink on the next release.
            ignoreHyperlink = true;

            // only move the grid around on mouse move when the left button is down
            if (fingerTap ||
                (this == Mouse.Captured && leftButtonState == MouseButtonState.Pressed))
            {
                ExcelLibInterop.Point pAlt = new ExcelLibInterop.Point();

                if (inAutoFill)
                {
                    // Auto-fill moves along one axis only. Example: start (300, 200) and pointer
                    // (420, 230) give |dx| 120 > |dy| 30, so the point sent is (419, 199). That
                    // keeps the start row, one pixel inside the corner, and takes the pointer's
                    // column.
                    double dx = autoFillStartPoint.X - pt.X;
                    double dy = autoFillStartPoint.Y - pt.Y;

                    if (Math.Abs(dx) > Math.Abs(dy))
                        pAlt = this.excelView.screenPtToLogical(pt.X - 1, autoFillStartPoint.Y - 1);
                    else
                        pAlt = this.excelView.screenPtToLogical(autoFillStartPoint.X - 1, pt.Y - 1);
                }
                else if (inCellsDragAndDrop)
                {
                    // The drop preview is updated before the move is passed to the library.
                    DragCells(pt);
                    pAlt = this.excelView.screenPtToLogical(pt.X, pt.Y);
                }
                else
                {
                    pAlt = this.excelView.screenPtToLogical(pt.X, pt.Y);
                }

                excelView.handleMouseMove(pAlt, KeyboardFlags);
                return;
            }

            // hittest on Comment mouse move
            HitTestKind ht = this.excelView.hitTest(new ExcelLibInterop.Point((int)pt.X, (int)pt.Y));

            // The hover comment closes once the pointer leaves a comment hit, but an open editor
            // is left alone.
            if ((ht != ExcelLibInterop.HitTestKind.HitTestKind_Comment) && (commentPopup != null) && !IsEditingComment())
            {
                HideCommentPopup();
            }

            bool comment_visible = false;
            bool hyperlink_visible = false;
            bool for_cell = true;

            switch (ht)
            {
                case ExcelLibInterop.HitTestKind.HitTestKind_Comment:
                    comment_visible = true;
                    break;
                case ExcelLibInterop.HitTestKind.HitTestKind_Hyperlink:
                    hyperlink_visible = true;
                    break;
                case ExcelLibInterop.HitTestKind.HitTestKind_Hyperlink_in_Drawing:
                case ExcelLibInterop.HitTestKind.HitTestKind_Drawing_Hyperlink:
                case ExcelLibInterop.HitTestKind.HitTestKind_Hyperlink_Text_in_Drawing:
                    hyperlink_visible = true;
                    for_cell = false;
                    break;
            }

            // Called on every hover move; DisplayHyperlink itself decides whether the tooltip text
            // changed.
            DisplayHyperlink(hyperlink_visible, pt, for_cell);

            if (!IsEditingComment())
            {
                DisplayCommentForCell(comment_visible, pt);
            }
        }

        /// <summary>
        /// During a shape insertion, moves only resize the new shape. Otherwise the move is
        /// processed, and while the mouse is captured it is also checked for edge scrolling.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (SheetsShapeEditor != null && SheetsShapeEditor.InsertShapeInProgress)
            {
                SheetsShapeEditor.ResizeInsertShape(PointToScreen(e.GetPosition(this)));
                return;
            }

            DoMouseMove(e.GetPosition(this), e.LeftButton);            
            base.OnMouseMove(e);
            
            if (Mouse.Captured == this)
            {
                TimeScroller_MouseMove(this, e);
            }
        }

        /// <summary>
        /// Cursor chosen at the last press or drag start. OnQueryCursor keeps it while a button is
        /// held, so the cursor does not change in the middle of a drag.
        /// </summary>
        Cursor currentCursor;

        /* calculates cursor appearance for reference highlighting and grid cell mouse move */
        private Cursor CursorFromHitTest(Point pt)
        {
            if (excelView == null)
            {
                return null;
            }

            HitTestKind ht = excelView.hitTest(new ExcelLibInterop.Point((int)pt.X, (int)pt.Y));
            return CursorFromHitTest(ht);
        }

        /// <summary>
        /// Mode overrides come first: format painter, then a shape insertion in progress or
        /// pending. Only then does the hit kind decide, and kinds not listed get the main grid
        /// cursor.
        /// </summary>
        private Cursor CursorFromHitTest(HitTestKind ht)
        {
            if (currentMode == CurrentMode.FormatPainter)
            {
                return ExcelCursors.FormatPainterCursor;
            }

            if (SheetsShapeEditor != null)
            {
                if (SheetsShapeEditor.InsertShapeInProgress)
                {
                    return ExcelCursors.InsertShapeDragCursor;
                }
                else if (SheetsShapeEditor.HasShapeToInsert)
                {
                    return ExcelCursors.InsertShapeCursor;
                }
            }

            switch (ht)
            {
                case HitTestKind.HitTestKind_InGrid:
                    return Cursors.Arrow;
                case HitTestKind.HitTestKind_HPageBreak:
                case HitTestKind.HitTestKind_VPageBreak:
                case HitTestKind.HitTestKind_ImageResizePrintArea:
                    return Cursors.SizeNS;//vertical 
                case HitTestKind.HitTestKind_HHPageBreak:
                case HitTestKind.HitTestKind_VHPageBreak:
                case HitTestKind.HitTestKind_ImageMovePrintArea:
                    return Cursors.SizeWE;//horizontal 
                case HitTestKind.HitTestKind_ImageResizePrintArea_Left:
                case HitTestKind.HitTestKind_ImageResizePrintArea_Right:
                    return Cursors.SizeNWSE;
                case HitTestKind.HitTestKind_ImageResizePrintArea_Top:
                case HitTestKind.HitTestKind_ImageResizePrintArea_Bottom:
                    return Cursors.SizeNESW;
                case HitTestKind.HitTestKind_RowHeaderSplitter:
                    return ExcelCursors.RowResizeCursor;
                case HitTestKind.HitTestKind_ColumnHeaderSplitter:
                    return ExcelCursors.ColumnResizeCursor;
                case HitTestKind.HitTestKind_Hyperlink:
                    return ExcelCursors.LinkCursor;
                case HitTestKind.HitTestKind_ColumnHeader:
                    return ExcelCursors.ColumnHeaderCursor;
                case HitTestKind.HitTestKind_RowHeader:
                    // On right-to-left sheets, row headers use the right-to-left cursor.
                    return ExcelLib.IsActiveSheetRtl ? ExcelCursors.RowRTLHeaderCursor : ExcelCursors.RowHeaderCursor;

                case LOID.HitTestKind.HitTestKind_InDisabledData:
                    return Cursors.Arrow;
                case LOID.HitTestKind.HitTestKind_Drawing_Image_Crop:
                    return Cursors.Arrow;

                case LOID.HitTestKind.HitTestKind_Hyperlink_in_Drawing:
                case LOID.HitTestKind.HitTestKind_Drawing_Hyperlink:
                case LOID.HitTestKind.HitTestKind_Hyperlink_Text_in_Drawing:
                    {
                        return ExcelCursors.LinkCursor;
                    }
                case LOID.HitTestKind.HitTestKind_Drawing_Move:
                case LOID.HitTestKind.HitTestKind_Drawing_Resize:
                case LOID.HitTestKind.HitTestKind_Drawing_Move_Text:
                    {
                        return ExcelCursors.MoveSelectionCursor;
                    }
                case LOID.HitTestKind.HitTestKind_PivotRowHeader:
                    return Cursors.Arrow;
                default:
                    return ExcelCursors.MainCursor;
            }
        }

        /// <summary>
        /// Finger selection and fill-tap mode mark the query handled without setting a cursor.
        /// While a button is pressed, currentCursor is kept. Otherwise the cursor comes from a
        /// fresh hit test, and a null result (no base view) leaves e.Cursor unchanged.
        /// </summary>
        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);

            if (ViewModelsFactory.SelectionViewModel != null && (ViewModelsFactory.SelectionViewModel.SelectionByFinger || ViewModelsFactory.SelectionViewModel.IsInFillTapMode))
            {
                e.Handled = true;
                return;
            }

            if (Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed)
            {
                e.Cursor = currentCursor;
            }
            else
            {
                Point pt;
                pt = e.GetPosition(this);
                Cursor cursor = CursorFromHitTest(pt);
                if (cursor != null)
                {
                    e.Cursor = cursor;
                }
            }
        }

        #region tooltip support

        /// <summary>
        /// Holds either a hover CommentPopup or a CommentEditor (see IsEditingComment).
        /// </summary>
        private Popup commentPopup;
        private Popup hyperlinkToolTip;
        /// <summary>
        /// Cell whose hyperlink tooltip text was last built; null while a drawing is hovered.
        /// </summary>
        private CellAddress cell_under_cursor;
        /// <summary>
        /// Delay timer: the tooltip opens 500 ms after the latest text change. It carries the text
        /// and the point to show.
        /// </summary>
        private TooltipDispatcherTimer hyperlinkTimer;
        /// <summary>
        /// Cell whose comment the hover popup shows; null when none is shown.
        /// </summary>
        private CellAddress addresOfCellWithComment;

        /// <summary>
        /// Closes only a CommentPopup; a CommentEditor held in the field stays open.
        /// </summary>
        private void HideCommentPopup()
        {
            if (commentPopup != null && commentPopup is SpreadsheetApp.Views.CommentPopup)
            {
                commentPopup.IsOpen = false;
                commentPopup = null;
                addresOfCellWithComment = null;
            }
        }

        private void HideHyperlinkTooltip()
        {
            if (hyperlinkToolTip != null)
            {
                hyperlinkToolTip.IsOpen = false;
                hyperlinkToolTip = null;
            }
        }

        /// <summary>
        /// Rebuilds the tip text only when the shape or cell under the pointer changed, or when no
        /// tooltip is open. Otherwise tip stays null and the running timer is left alone. With new
        /// text the timer restarts, so the tooltip appears 500 ms after the pointer settles on a
        /// new link.
        /// </summary>
        public void DisplayHyperlink(bool visible, Point pt, bool for_cell = false)
        {
            if (!visible || excelView == null)
            {
                HideHyperlinkTooltip();
                if (hyperlinkTimer != null)
                {
                    hyperlinkTimer.Stop();
                }
                return;
            }

            string tip = null;
            if (for_cell == false)
            {
                cell_under_cursor = null;
                int shape_under_cursor = this.excelView.ShapeIdFromPoint(pt.X, pt.Y);
                if (shape_under_cursor != this.shapeId_under_cursor || this.hyperlinkToolTip == null)
                {
                    this.shapeId_under_cursor = shape_under_cursor;
                    if (this.shapeId_under_cursor >= 0)
                    {
                        HyperlinkProperties proprieties;
                        if (ExcelLib.GetShapeHyperlink(this.shapeId_under_cursor, out proprieties))
                        {
                            tip = proprieties.DisplayString;
                        }
                    }
                    else
                    {
                        // A drawing-link hit with no shape id under the pointer hides the tooltip
                        // and cancels the timer.
                        this.HideHyperlinkTooltip();
                        if (this.hyperlinkTimer != null)
                        {
                            this.hyperlinkTimer.Stop();
                        }
                        return;
                    }
                }
            }
            else
            {
                this.shapeId_under_cursor = -1;
                CellAddress ca = this.excelView.CellFromPoint(pt.X, pt.Y);
                if (cell_under_cursor == null || this.hyperlinkToolTip == null || !ca.IsEqual(cell_under_cursor))
                {
                    cell_under_cursor = ca;

                    HyperlinkProperties hp;
                    ExcelLib.GetHyperlink(cell_under_cursor, out hp);
                    // The localized format receives RelTarget, or Location when RelTarget is
                    // empty.
                    tip = string.Format(LocalizersRegistry.Localize("HLink_Tooltip"),
                        string.IsNullOrEmpty(hp.RelTarget) ? hp.Location : hp.RelTarget);
                }
            }

            if (!string.IsNullOrEmpty(tip))
            {
                if (hyperlinkTimer != null)
                {
                    hyperlinkTimer.Stop();
                }
                else
                {
                    hyperlinkTimer = new TooltipDispatcherTimer();
                    hyperlinkTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 500);
                    hyperlinkTimer.Tick += hyperlinkTimer_Thick;
                }

                if (for_cell)
                {
                    Rect cell_rect = (Rect)this.excelView.CellBoundingBox(cell_under_cursor);
                    // Cell tooltips anchor at the cell's bottom-left corner; drawing tooltips
                    // anchor at the pointer.
                    hyperlinkTimer.HyperlinkPoint = new Point(cell_rect.Left, cell_rect.Bottom);
                }
                else
                {
                    hyperlinkTimer.HyperlinkPoint = pt;
                }

                hyperlinkTimer.TooltipText = tip;
                hyperlinkTimer.Start();
            }
        }
        

        /// <summary>
        /// Fires once: it stops the timer, then replaces any open tooltip with a new popup placed
        /// below a 1×1 rectangle at the stored point, using the main window's flow direction.
        /// </summary>
        private void hyperlinkTimer_Thick(object sender, EventArgs e)
        {
            hyperlinkTimer.Stop();

            if (excelView == null)
                return;

            this.HideHyperlinkTooltip();
            hyperlinkToolTip = new Popup();
            hyperlinkToolTip.FlowDirection = Application.Current.MainWindow.FlowDirection;
            hyperlinkToolTip.Child = new TextBlock
            {
                Text = hyperlinkTimer.TooltipText,
                Background = new BrushConverter().ConvertFromString("#FFFFE1") as SolidColorBrush
            };
            hyperlinkToolTip.PlacementTarget = this;
            hyperlinkToolTip.Placement = PlacementMode.Bottom;
            hyperlinkToolTip.PlacementRectangle = new Rect(hyperlinkTimer.HyperlinkPoint.X,
                hyperlinkTimer.HyperlinkPoint.Y, 1, 1); hyperlinkToolTip.IsOpen = true;
        }

        /// <summary>
        /// Shows the comment of the cell under the pointer, unless a context menu is open. A new
        /// popup is built only when none exists or the cell changed; hovering the same cell reuses
        /// the popup. Example: moving from B2 to B3 closes B2's popup and opens a new one filled
        /// from ExcelLib.GetComment.
        /// </summary>
        private void DisplayCommentForCell(bool visible, Point pt)
        {
            if (!visible)
            {
                HideCommentPopup();
                return;
            }

            if (ContextPopupService.IsContextMenuVisible)
            {
                return;
            }

            if (excelView == null)
                return;

            CommentPopup tip = commentPopup as CommentPopup;

            CellAddress ca = excelView.CellFromPoint(pt.X, pt.Y);

            // ShowHideComment becomes true when the hovered cell differs in column or row from the
            // one whose comment is shown.
            bool ShowHideComment = addresOfCellWithComment == null;
            // A null address (no tip yet, or one just hidden) compares unequal, so a tip is shown.
            ShowHideComment |= !(addresOfCellWithComment?.Col == ca.Col);
            ShowHideComment |= !(addresOfCellWithComment?.Row == ca.Row);

            string author_name = null;
            string comment_text = null;

            if (tip == null || ShowHideComment)
            {
                if (commentPopup != null)
                {
                    commentPopup.IsOpen = false;
                }

                tip = new CommentPopup();
                addresOfCellWithComment = ca;
                ExcelLib.GetComment(ca, ref author_name, ref comment_text);
                CommentEditViewModel comment = new CommentEditViewModel(author_name, comment_text, ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell);
                tip.RTB.Document = comment.CommentContent;
                commentPopup = tip;
            }

            RepositionComment(pt);
            commentPopup.IsOpen = true;

        }

        /// <summary>
        /// Places the popup to the right of r when it fits inside the view, otherwise to its left,
        /// each time at a 1×1 point offset by Constants.CommentViewOffset and kept at non-negative
        /// coordinates. When SystemParameters.MenuDropAlignment is true (right-aligned menus), the
        /// comment's text width is added to the offset. Example: a view 800 wide and r from 600 to
        /// 700 gives 700 &lt; 800 with offset 0, so right; with offset 150 it gives 850, so left.
        /// </summary>
        internal void RepositionComment(Popup popup, UIElement target, Rect r)
        {
            double offset = 0;
            if (System.Windows.SystemParameters.MenuDropAlignment)
            {
                CommentPopup c1 = commentPopup as CommentPopup;
                CommentEditor c2 = commentPopup as CommentEditor;
                if (c1 != null)
                {
                    // Opening the hover popup here gives its text box a measured ActualWidth
                    // before that width is read.
                    c1.IsOpen = true;
                    offset = c1.RTB.ActualWidth + Constants.CommentViewOffset;
                }
                else if (c2 != null)
                {
                    offset = c2.RTB.ActualWidth + Constants.CommentViewOffset;
                }
            }

            if (r.Width + r.Left + offset < ActualWidth)
            {
                popup.PlacementTarget = target;
                popup.Placement = PlacementMode.Right;
                popup.PlacementRectangle = new Rect(Math.Max(0, r.Right + Constants.CommentViewOffset + offset),
                    Math.Max(0, r.Top - Constants.CommentViewOffset), 1, 1);
            }
            else
            {
                popup.PlacementTarget = target;
                popup.Placement = PlacementMode.Left;
                popup.PlacementRectangle = new Rect(Math.Max(0, r.Left - Constants.CommentViewOffset - offset),
                    Math.Max(0, r.Top - Constants.CommentViewOffset), 1, 1);
            }

        }

        /// <summary>
        /// Runs only while the popup exists but is closed, so an open popup keeps its place.
        /// DisplayCommentForCell calls it just before opening the popup.
        /// </summary>
        private void RepositionComment(Point pt)
        {
            if (commentPopup != null && !commentPopup.IsOpen && excelView != null)
            {
                CellAddress ca = excelView.CellFromPoint(pt.X, pt.Y);
                Rect r = (Rect)excelView.CellBoundingBox(ca);

                RepositionComment(commentPopup, this, r);
            }
        }

        #endregion

        public ObservableCollection<string> SheetNames
        {
            get { return _sheetNames; }
        }

        #region INotifyPropertyChanged

        ObservableCollection<string> _sheetNames = new ObservableCollection<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region focus-ing

        /// <summary>
        /// Makes the element focusable before asking for focus, since Keyboard.Focus does not focus
        /// a non-focusable element. Skips the request when the element already has focus.
        /// </summary>
        internal void TakeInputFocus()
        {
            this.Focusable = true;
            if (Keyboard.FocusedElement != this)
            {
                Keyboard.Focus(this);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape)
                HandleKeyEscape(e);
        }

        public bool CanScroll
        {
            get { return true; }
        }

        /// <summary>
        /// Calls DoClearClipboardObject, leaves fill-tap mode and asks for the current mode to be
        /// cancelled. CancelModeRequested acts on currentMode, not on the FormatPainter value
        /// passed here.
        /// </summary>
        private void HandleKeyEscape(KeyEventArgs e)
        {
            ViewModelsFactory.SelectionViewModel?.DoClearClipboardObject();
            ViewModelsFactory.SelectionViewModel.IsInFillTapMode = false;
            GlobalControlEvents.OnCancelModeRequested(this, new ModeEventArgs() { mode = CurrentMode.FormatPainter });
            e.Handled = true;
        }

        #endregion

        #region zoom-support

        /// <summary>
        /// Acts only on the Zoom property, and only when it differs from the base view's zoom, so
        /// the copy made in UpdateOnActiveSheetChanged does not loop back. It applies the zoom and
        /// size, redraws fully, announces zoom and selection changes, refreshes hover, and leaves
        /// overlay positions to the next render.
        /// </summary>
        private void Zoom_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Zoom" && excelView != null &&
                excelView.Zoom != ViewModelsFactory.ZoomViewModel.Zoom)
            {
                excelView.Zoom = ViewModelsFactory.ZoomViewModel.Zoom;
                excelView.SetViewSize(new Size(ActualWidth, ActualHeight));
                UpdateDisplay(ExcelView.RenderReason.WindowSizeChanged);
                GlobalControlEvents.OnZoomChanged(this, EventArgs.Empty);
                GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(false, true));

                DoMouseMove(Mouse.GetPosition(this), Mouse.LeftButton);
                RepositionComment(Mouse.GetPosition(this));
                NeedToUpdateOverlayObjectsPositions = true;

                UpdateScrollBars(use_cached_sizes: true);
            }
        }

        #endregion

        #region Input and Caret Selection Support

        /// <summary>
        /// Typed text scrolls the selection into view and passes the characters in a cell-editing
        /// request for the active cell. Marking the event handled keeps the text from other
        /// handlers.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (excelView != null)
            {
                excelView.makeSelectionVisible();
                GlobalControlEvents.OnRequestCellEditing(this, new RequestCellEditingEventArgs(ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell, false, e.Text));
                e.Handled = true;
            }

            base.OnPreviewTextInput(e);
        }

        #endregion

        #region ContextMenu Support

        /// <summary>
        /// Returns the resource keys of the context menu and toolbar for the current selection, or
        /// (null, null) without a base view or for kinds that have no menu.
        /// </summary>
        public Tuple<string, string> SelectionContextControls()
        {
            if (excelView == null)
            {
                return new Tuple<string, string>(null, null);
            }

            HitTestKind ht = excelView.selectionHitTestKind();

            return ContextControlsFromHtk(ht);
        }

        /// <summary>
        /// Handles only menus opened from the keyboard. The popup goes to the selected drawing's
        /// top-left or the active cell's bottom-right, kept inside the view (x 950 in an 800-wide
        /// view becomes 800), and the menu for the selection is installed. Other openings are only
        /// marked handled.
        /// </summary>
        private void FrameworkElement_ContextPopupOpening(object sender, ContextPopupEventArgs args)
        {
            if (excelView == null)
                return;

            if (args.OpenByKeyboard)
            {
                HitTestKind ht = excelView.selectionHitTestKind();
                var controls = ContextControlsFromHtk(ht);

                Point popupPosition;
                if (ViewModelsFactory.SelectionViewModel.ShapeEditorVisible == Visibility.Visible)
                {
                    var vv = (Rect)ExcelLib.SelectedDrawingBoundingBox(false);
                    popupPosition = vv.TopLeft;
                }
                else
                {
                    var caddress = ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell;
                    var rect = (Rect)excelView.CellCooridantes(caddress);

                    popupPosition = rect.BottomRight;
                }

                popupPosition.X = Math.Max(0, Math.Min(popupPosition.X, ActualWidth));
                popupPosition.Y = Math.Max(0, Math.Min(popupPosition.Y, ActualHeight));

                args.PopupPosition = popupPosition;

                if (controls.Item1 != null)
                {
                    TwoPartContextMenu menu = ((MSApplication)Application.Current).Resources[controls.Item1] as TwoPartContextMenu;
                    FrameworkElement toolbar = ((MSApplication)Application.Current).Resources[controls.Item2] as FrameworkElement;

                    var selectionViewModel = ViewModelsFactory.SelectionViewModel;

                    // While text inside a shape is being edited, the shape editor owns the menu
                    // instead of the grid.
                    var context = (selectionViewModel?.ShapeEditorViewModel as TextEditorViewModel)?.IsEditingText == true
                        ? (FrameworkElement) selectionViewModel?.ExcelShapeEditor
                        : this;

                    if (menu != null)
                    {
                        // The toolbar is reassigned only when it differs, because one menu
                        // resource is paired with different toolbars: ImageContexMenu, for
                        // example, takes either the text or the shape toolbar.
                        if (menu.AdditionalPart != toolbar)
                        {
                            menu.AdditionalPart = toolbar;
                        }
                    }

                    ContextPopupService.SetContextMenu(context, menu);
                    ViewModelsFactory.ContextMenuViewModel.EvaluateContextMenuProperties(controls.Item1);
                }

            }
            else
            {
                args.Handled = true;
            }

        }

        #endregion

        /// <summary>
        /// Double-click command. On a header splitter it auto-fits that column or row. On cells,
        /// links, comments or filters it forwards EditCell to the parent. On pivot fields and
        /// expand buttons it opens field settings or toggles expansion. Other hit kinds leave the
        /// command unhandled.
        /// </summary>
        private void EditCell_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Busy == false && excelView != null)
            {
                var point = Mouse.GetPosition(this);

                LOID.Point p = excelView.screenPtToLogical(point.X, point.Y);

                bool isrow = false;
                int headerpos = 0, minrc = 0, maxrc = 0, pos = 0;
                int res = this.excelView.canBeginResizeAtPoint(p, ref isrow, ref headerpos, ref minrc, ref maxrc, ref pos);
                if (res != -1)
                {
                    e.Handled = true;
                    if (isrow == false)
                    {
                        ExcelCommands.AutoFitColumnWidth.Execute(headerpos, this);
                    }
                    else
                    {
                        ExcelCommands.AutoFitRowHeight.Execute(headerpos, this);
                    }
                }
                else
                {
                    switch (excelView.hitTest(new LOID.Point((int)point.X, (int)point.Y)))
                    {
                        case HitTestKind.HitTestKind_InDataArea:
                        case HitTestKind.HitTestKind_Hyperlink:
                        case HitTestKind.HitTestKind_Comment:
                        case HitTestKind.HitTestKind_Filter:
                            {
                                if (ExcelCommands.EditCell.CanExecute(e.Parameter, Parent as IInputElement))
                                {
                                    ExcelCommands.EditCell.Execute(e.Parameter, Parent as IInputElement);
                                    e.Handled = true;
                                }
                            }
                            break;
                        case HitTestKind.HitTestKind_PivotField:
                            {
                                ExcelCommands.SelectedPivotFieldSettings.Execute(null, this);
                                e.Handled = true;
                                break;
                            }
                        case HitTestKind.HitTestKind_PivotExpandButton:
                            {
                                ExcelLib.TogglePivotExpansion(Spreadsheet.ViewModels.ViewModelsFactory.DocumentViewModel);
                                e.Handled = true;
                                break;
                            }
                        default:
                            /* doing nothing */
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Return moves focus back to the main window.
        /// </summary>
        private void comboFont_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MSApplication.Current.MainWindow.Focus();
            }
        }

        #region inputMessageOverlayValidation

        /// <summary>
        /// Shows the data-validation input message under the active cell when it is enabled and has
        /// a title or body. A new GridTooltip is built on each call, and SetOverlayObjectWithId
        /// hides the previous one. While the view is hidden, or when there is no message, the slot
        /// is cleared.
        /// </summary>
        private void UpdateValidationInputMessageOverlay(LOID.CellAddress active_cell, DataValidationUIOptions validation_data)
        {
            if (validation_data != null && validation_data.IsInputMessageVisible &&
                (!string.IsNullOrEmpty(validation_data.InputMessageBody) ||
                !string.IsNullOrEmpty(validation_data.InputMessageTitle)))
            {
                if (this.IsVisible)
                {
                    LOID.ExcelRange one_cell_range = new LOID.ExcelRange(active_cell);

                    var updateInputMsgStatus = new GridTooltip(this, one_cell_range, AnchorSide.BottomCenter, new Point(0, 5));
                    updateInputMsgStatus.Padding = new Thickness(0);

                    RichTextBox updateInputMsgRichTextBox = new RichTextBox();
                    // The width is capped at 300, so long messages wrap.
                    updateInputMsgRichTextBox.MaxWidth = 300;
                    updateInputMsgRichTextBox.Margin = new Thickness(0);
                    updateInputMsgRichTextBox.BorderThickness = new Thickness(0);
                    updateInputMsgRichTextBox.Background = Brushes.Transparent;
                    updateInputMsgRichTextBox.Document = BuildFlowDocument(validation_data.InputMessageTitle,
                        validation_data.InputMessageBody);

                    updateInputMsgStatus.Content = updateInputMsgRichTextBox;
                    SetOverlayObjectWithId(InputMessageId, updateInputMsgStatus);
                    UpdateOverlayObjectPosition(InputMessageId);
                }
                else
                {
                    SetOverlayObjectWithId(InputMessageId, null);
                }
            }
            else
            {
                SetOverlayObjectWithId(InputMessageId, null);
            }
        }

        /// <summary>
        /// For list validations, the drop-down control is created once, added to the overlay
        /// canvas, and then moved to each new active cell with ChangeCell. For any other cell the
        /// slot is cleared, which hides it.
        /// </summary>
        private void UpdateValidationListDropDownOverlay(LOID.CellAddress active_cell, DataValidationUIOptions validation_data)
        {
            if (validation_data != null && validation_data.IsDropDownVisible && validation_data.ValidationType == DVType.DVT_LIST)
            {
                ValidationInplaceList updateInputMsgStatus = GetOverlayObjectWithId(ValidationListDropDown)
                                                                as ValidationInplaceList;
                LOID.ExcelRange one_cell_range = new LOID.ExcelRange(active_cell);
                if (updateInputMsgStatus == null)
                {
                    var res = new ValidationInplaceList(one_cell_range, AnchorSide.SideAndIn,
                        new Point(0, 0));
                    Overlay.GraphicsCanvas.Children.Add(res);
                    SetOverlayObjectWithId(ValidationListDropDown, res);
                }
                else
                {
                    updateInputMsgStatus.ChangeCell(one_cell_range);
                }

                UpdateOverlayObjectPosition(ValidationListDropDown);
            }
            else
            {
                SetOverlayObjectWithId(ValidationListDropDown, null);
            }
        }

        /// <summary>
        /// Reads the validation of the active cell once and passes it to both overlays.
        /// </summary>
        private void UpdateValidationOverlaysOnSelectionChanged()
        {
            var cell = ExcelLib.ActiveRange.ActiveCell;
            var val_options = ExcelLib.GetDataValidation(cell);

            UpdateValidationInputMessageOverlay(cell, val_options);
            UpdateValidationListDropDownOverlay(cell, val_options);
        }

        /// <summary>
        /// Both SelectionChanged and SelectionDidChange arrive here. Only changes flagged Changed
        /// refresh the validation overlays and cancel the current mode.
        /// </summary>
        private void GlobalControlEvents_SelectionDidChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.Changed)
            {
                UpdateValidationOverlaysOnSelectionChanged();
                CancelModeRequested(this, new ModeEventArgs() { mode = CurrentMode.FormatPainter });
            }
        }

        /// <summary>
        /// The title paragraph is added only when the title is non-empty and is semi-bold. The body
        /// paragraph is always added, even when empty. Both use font size 12.
        /// </summary>
        private FlowDocument BuildFlowDocument(string title, string body)
        {
            FlowDocument flowDocument = new FlowDocument();
            if (!string.IsNullOrEmpty(title))
            {
                Paragraph tooltip_title = new Paragraph();
                tooltip_title.Inlines.Add(title);
                tooltip_title.FontWeight = FontWeights.SemiBold;
                tooltip_title.FontSize = 12;
                flowDocument.LineHeight = 1;
                flowDocument.Blocks.Add(tooltip_title);
            }

            var tooltip_body = new Paragraph();
            tooltip_body.FontWeight = FontWeights.Regular;
            tooltip_body.FontSize = 12;
            tooltip_body.Inlines.Add(body);
            flowDocument.Blocks.Add(tooltip_body);

            return flowDocument;
        }

        #endregion

        private void GlobalControlEvents_MainViewShouldTakeFocus(object sender, EventArgs e)
        {
            TakeInputFocus();
        }
        private void GlobalControlEvents_MainViewForbidTakingFocusOnSheetChange(object sender, BooleanEventArgs args)
        {
            isTakingFocusForbiddenOnSheetChange = args.Value;
        }

        /// <summary>
        /// A changed selected drawing forces a full redraw, since DoRender widens
        /// DrawingObjectChanged to WindowSizeChanged.
        /// </summary>
        private void OnSelectedObjectNeedsRedraw(object sender, EventArgs args)
        {
            UpdateDisplay(RenderReason.DrawingObjectChanged);
        }

        #region  IDisposable pattern

        public void Dispose()
        {
            Shutdown(null);
            if (excelView != null)
                excelView.Dispose();
        }

        #endregion

        #region events_support

        /// <summary>
        /// Copy of the shared Enter-direction setting, refreshed in OnExcelSharedSettingsChanged.
        /// </summary>
        private EnterKeyDirectionSetting enterKeyDirection = new EnterKeyDirectionSetting { Key = ExcelSharedSettings.KeyEnterDirection.Key };

        /// <summary>
        /// ProgressFill is a GlobalControlEvents event subscribed alongside the bridge's own
        /// events, and DetachFromEventsBridge removes the same set. A null bridge subscribes
        /// nothing, ProgressFill included.
        /// </summary>
        private void AttachToEventsBridge(ExcelEventsBridge eeb)
        {
            if (eeb == null)
                return;

            eeb.FormulaUpdated += EventsBridge_FormulaUpdated;
            eeb.FormulaError += EventsBridge_FormulaError;
            GlobalControlEvents.ProgressFill += EventsBridge_ProgressFill;
            eeb.CellsNeedRedraw += EventBridge_CellsNeedRedraw;
        }

        private void DetachFromEventsBridge(ExcelEventsBridge eeb)
        {
            if (eeb == null)
                return;

            eeb.CellsNeedRedraw -= EventBridge_CellsNeedRedraw;
            GlobalControlEvents.ProgressFill -= EventsBridge_ProgressFill;
            eeb.FormulaUpdated -= EventsBridge_FormulaUpdated;
            eeb.FormulaError -= EventsBridge_FormulaError;
        }

        /// <summary>
        /// Binds the navigation commands to the selection helpers, most of them enabled through
        /// CommonCanExecute. MoveActiveCell takes its SelectionMoveDirection from the command
        /// parameter. Key bindings from the ExcelTableViewKeyBindings resource are appended later,
        /// at Loaded priority.
        /// </summary>
        private void InitInputBindings()
        {
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionPageDown, (sender, e) => MoveSelection(SelectionMoveDirection.pageDown, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionPageUp, (sender, e) => MoveSelection(SelectionMoveDirection.pageUp, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionPageRight, (sender, e) => MoveSelection(SelectionMoveDirection.pageRight, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionPageLeft, (sender, e) => MoveSelection(SelectionMoveDirection.pageLeft, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionDown, (sender, e) => MoveSelection(SelectionMoveDirection.down, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionUp, (sender, e) => MoveSelection(SelectionMoveDirection.up, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionRight, (sender, e) => MoveSelection(SelectionMoveDirection.right, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionLeft, (sender, e) => MoveSelection(SelectionMoveDirection.left, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToBeginOfRow, (sender, e) => MoveSelection(SelectionMoveDirection.startOfRow, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.ExpandSelectionToRows, (sender, e) => MoveSelection(SelectionMoveDirection.entireRow, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.ExpandSelectionToColumns, (sender, e) => MoveSelection(SelectionMoveDirection.entireColumn, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveActiveCellPrev, (sender, e) => MoveActiveCell(SelectionMoveDirection.left, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveActiveCellNext, (sender, e) => MoveActiveCell(SelectionMoveDirection.right, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.GotoSelectedCell, (sender, e) => GotoSelectedCell(sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(OfficeCommandsBase.SelectAll, (sender, e) => MoveSelection(SelectionMoveDirection.entireSheet, sender, e), CanSelectAll));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveActiveCell, (sender, e) => MoveActiveCell((SelectionMoveDirection)e.Parameter, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToBeginSheet, (sender, e) => MoveSelection(SelectionMoveDirection.startOfSheet, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToEndOfSheet, (sender, e) => MoveSelection(SelectionMoveDirection.endOfSheet, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToTopEdgeOfData, (sender, e) => MoveSelection(SelectionMoveDirection.topEdgeOfData, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToBottomEdgeOfData, (sender, e) => MoveSelection(SelectionMoveDirection.bottomEdgeOfData, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToLeftEdgeOfData, (sender, e) => MoveSelection(SelectionMoveDirection.leftEdgeOfData, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToRightEdgeOfData, (sender, e) => MoveSelection(SelectionMoveDirection.rightEdfeOfData, sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveCellOnEnterKey, MoveCellOnEnterKey));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.MoveCellOnShiftEnterKey, MoveCellOnShiftEnterKey));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.OpenDropDown, (sender, e) => OpenDropDown(sender, e), CommonCanExecute));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.ReapplyFilter, (sender, e) => ReapplyFilter(sender, e), CanReapplyFilter));
            
            // add new bindings after initialbindings
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => {

                var newBindings = Application.Current.Resources["ExcelTableViewKeyBindings"] as InputBindingCollection;
                if (newBindings != null)
                {
                    this.InputBindings.AddRange(newBindings);
                }

            }));
        }

        /// <summary>
        /// Enter moves the active cell in the configured direction. MoveCellOnShiftEnterKey below
        /// moves it the opposite way, for example Down becomes up and Right becomes left.
        /// </summary>
        private void MoveCellOnEnterKey(object sender, ExecutedRoutedEventArgs e)
        {
            switch (enterKeyDirection.Key)
            {
                case KeyDirection.Right:
                    {
                        MoveActiveCell(SelectionMoveDirection.right, sender, e);
                    }
                    break;
                case KeyDirection.Down:
                    {
                        MoveActiveCell(SelectionMoveDirection.down, sender, e);
                    }
                    break;
                case KeyDirection.Left:
                    {
                        MoveActiveCell(SelectionMoveDirection.left, sender, e);
                    }
                    break;
                case KeyDirection.Up:
                    {
                        MoveActiveCell(SelectionMoveDirection.up, sender, e);
                    }
                    break;
            }
        }
        private void MoveCellOnShiftEnterKey(object sender, ExecutedRoutedEventArgs e)
        {
            switch (enterKeyDirection.Key)
            {
                case KeyDirection.Down:
                    {
                        MoveActiveCell(SelectionMoveDirection.up, sender, e);
                    }
                    break;
                case KeyDirection.Up:
                    {
                        MoveActiveCell(SelectionMoveDirection.down, sender, e);
                    }
                    break;
                case KeyDirection.Left:
                    {
                        MoveActiveCell(SelectionMoveDirection.right, sender, e);
                    }
                    break;
                case KeyDirection.Right:
                    {
                        MoveActiveCell(SelectionMoveDirection.left, sender, e);
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds two conditions to CommonCanExecute: inBrowseForArgs must be false and the library
        /// must allow Select All.
        /// </summary>
        void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = inBrowseForArgs == false && ExcelLib.CanSelectAll();
            }
        }

        void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Busy == false;
        }

        /// <summary>
        /// Points the library at this view's base view even when that is null. With a view, it
        /// sizes it, rebuilds the scroll extents, copies its zoom into the view model and installs
        /// the bindings. It takes focus unless that is forbidden, repositions overlays and renders
        /// at once.
        /// </summary>
        private void UpdateOnActiveSheetChanged()
        {
            /* update the active view */
            ExcelLib.baseView = excelView;
            if (excelView == null)
            {
                return;
            }

            excelView.SetViewSize(new Size(ActualWidth, ActualHeight));

            UpdateScrollBars(use_cached_sizes: false);
            ViewModelsFactory.ZoomViewModel.Zoom = excelView.Zoom;
            InitInputBindings();
            if (isTakingFocusForbiddenOnSheetChange == false)
            {
                TakeInputFocus();
            }
            UpdateOverlayObjectsPositions();
            this.DoRender(true);
        }

        private void OnActiveSheetChanged(object sender, EventArgs args)
        {
            UpdateOnActiveSheetChanged();
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
            UpdateDisplay(RenderReason.TableAndSelectionChanged);
        }

        private void AsyncTaskDidFinish(object sender, AsyncTaskFinishedEventArgs e)
        {
            _Busy = false;
        }

        /// <summary>
        /// Loading a document clears the busy flag before the view is brought in line with the
        /// active sheet.
        /// </summary>
        private void OnDocumentLoaded(object sender, EventArgs args)
        {
            _Busy = false;
            UpdateOnActiveSheetChanged();
        }

        private void EventsBridge_FormulaUpdated(object sender, EventArgs args)
        {
            UpdateDisplay(RenderReason.TableChanged);
        }

        private void EventsBridge_FormulaError(object sender, EventArgs args)
        {
            UpdateDisplay(RenderReason.TableChanged);
            GlobalControlEvents.OnBadFormula(this, args);
        }

        /// <summary>
        /// Only ProgressEventArgs instances end the busy state; other arguments are ignored.
        /// </summary>
        private void EventsBridge_ProgressFill(object sender, EventArgs args)
        {
            if (args is ProgressEventArgs)
                AsyncTaskFinished();
        }

        private void EventBridge_CellsNeedRedraw(object sender, EventArgs args)
        {
            UpdateDisplay(RenderReason.TableChanged);
        }

        /// <summary>
        /// Listener events drive selection, scrolling, context menus and filter popups.
        /// DetachFromBaseViewListener removes the same eight handlers.
        /// </summary>
        private void AttachToBaseViewListener(ExcelTableViewListener excelViewListener)
        {
            if (excelViewListener == null)
            {
                return;
            }

            excelViewListener.SelectionDidChange += BaseViewListener_SelectionDidChange;
            excelViewListener.SelectionWillChange += BaseViewListener_SelectionWillChange;
            excelViewListener.SelectionUpdated += BaseViewListener_SelectionUpdated;
            excelViewListener.ScrollOffsetChanged += BaseViewListener_ScrollOffsetChanged;
            excelViewListener.ContextControlsRequested += BaseViewListener_ContextControlsRequested;
            excelViewListener.FiltersUIRequested += ExcelViewListener_FiltersUIRequested;
            excelViewListener.PivotPageFiltersUIRequested += ExcelViewListener_PivotPageFiltersUIRequested;
            excelViewListener.PivotFieldFiltersUIRequested += ExcelViewListener_PivotFieldFiltersUIRequested;
        }

        private void DetachFromBaseViewListener(ExcelTableViewListener excelViewListener)
        {
            if (excelViewListener == null)
            {
                return;
            }

            excelViewListener.ContextControlsRequested -= BaseViewListener_ContextControlsRequested;
            excelViewListener.SelectionDidChange -= BaseViewListener_SelectionDidChange;
            excelViewListener.SelectionWillChange -= BaseViewListener_SelectionWillChange;
            excelViewListener.SelectionUpdated -= BaseViewListener_SelectionUpdated;
            excelViewListener.ScrollOffsetChanged -= BaseViewListener_ScrollOffsetChanged;
            excelViewListener.FiltersUIRequested -= ExcelViewListener_FiltersUIRequested;
            excelViewListener.PivotPageFiltersUIRequested -= ExcelViewListener_PivotPageFiltersUIRequested;
            excelViewListener.PivotFieldFiltersUIRequested -= ExcelViewListener_PivotFieldFiltersUIRequested;
        }
        /// <summary>
        /// Last popup windows opened for each kind of filter.
        /// </summary>
        private FilterPopupWindow filterPopupWindow;
        private PivotPageFilterPopupWindow pivotPageFilterPopupWindow;
        private PivotFieldFilterPopupWindow pivotFieldFilterPopupWindow;
        
        /// <summary>
        /// Stops drag scrolling and publishes the filter view model. When the active cell has a
        /// screen box, it opens the popup under a 20×20 square at the cell's right end. Example:
        /// cell box X 200 and width 80 give a square at X 260; on a right-to-left sheet X becomes
        /// −200 − 80 = −280. The view's screen origin is converted from device pixels to
        /// device-independent units before the offsets are added. Show is deferred to the
        /// dispatcher.
        /// </summary>
        private void ExcelViewListener_FiltersUIRequested(object sender, FiltersUIRequestedEventArgs args)
        {
            BlockScrollTimer();

            SingleFilterViewModel sfvm = new SingleFilterViewModel(args.cell, false);
            ViewModelsFactory.MainModel.SingleFilterViewModel = sfvm;

            Rect boundingBox = ExcelLibInterface.ActiveCellBoundingBox;

            if (!((Rect)boundingBox).IsEmpty)
            {
                FilterPopupWindow popupWindow = new FilterPopupWindow();
                popupWindow.DataContext = sfvm;
                filterPopupWindow = popupWindow;

                boundingBox.X = ExcelLib.IsActiveSheetRtl ? -boundingBox.X - boundingBox.Width : boundingBox.X + boundingBox.Width - 20;
                boundingBox.Width = 20;
                boundingBox.Height = 20;

                Point absolutePoint = PointToScreen(new Point(0, 0));
                Point transformedPoint = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(absolutePoint);
                popupWindow.Left = (transformedPoint.X + boundingBox.X);
                popupWindow.Top = (transformedPoint.Y + boundingBox.Y + boundingBox.Height);

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    popupWindow.Show();
                }));
            }
        }

        /// <summary>
        /// Same placement as the filter popup, but without right-to-left mirroring.
        /// </summary>
        private void ExcelViewListener_PivotPageFiltersUIRequested(object sender, FiltersUIRequestedEventArgs args)
        {
            BlockScrollTimer();

            PivotPageFilterViewModel sfvm = new PivotPageFilterViewModel(args.cell);
            ViewModelsFactory.MainModel.PivotPageFilterViewModel = sfvm;

            Rect boundingBox = ExcelLibInterface.ActiveCellBoundingBox;

            if (!((Rect)boundingBox).IsEmpty)
            {
                PivotPageFilterPopupWindow popupWindow = new PivotPageFilterPopupWindow();
                popupWindow.DataContext = sfvm;
                pivotPageFilterPopupWindow = popupWindow;

                boundingBox.X = boundingBox.X + boundingBox.Width - 20;
                boundingBox.Width = 20;
                boundingBox.Height = 20;

                Point absolutePoint = PointToScreen(new Point(0, 0));
                Point transformedPoint = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(absolutePoint);
                popupWindow.Left = (transformedPoint.X + boundingBox.X);
                popupWindow.Top = (transformedPoint.Y + boundingBox.Y + boundingBox.Height);

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    popupWindow.Show();
                }));
            }
        }

        /// <summary>
        /// Unlike the other filter popups, its view model is created and assigned only in the
        /// deferred call, just before Show.
        /// </summary>
        private void ExcelViewListener_PivotFieldFiltersUIRequested(object sender, FiltersUIRequestedEventArgs args)
        {
            BlockScrollTimer();

            Rect boundingBox = ExcelLibInterface.ActiveCellBoundingBox;

            if (!((Rect)boundingBox).IsEmpty)
            {
                PivotFieldFilterPopupWindow popupWindow = new PivotFieldFilterPopupWindow();
                pivotFieldFilterPopupWindow = popupWindow;
                
                boundingBox.X = boundingBox.X + boundingBox.Width - 20;
                boundingBox.Width = 20;
                boundingBox.Height = 20;

                Point absolutePoint = PointToScreen(new Point(0, 0));
                Point transformedPoint = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(absolutePoint);
                popupWindow.Left = (transformedPoint.X + boundingBox.X);
                popupWindow.Top = (transformedPoint.Y + boundingBox.Y + boundingBox.Height);

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    PivotFieldFilterViewModel sfvm = new PivotFieldFilterViewModel(args.cell);
                    ViewModelsFactory.MainModel.PivotFieldFilterViewModel = sfvm;
                    popupWindow.DataContext = sfvm;
                    popupWindow.Show();
                }));
            }
        }

        /// <summary>
        /// Enabled only when commands can run at all and the library has filters to reapply.
        /// </summary>
        private void CanReapplyFilter(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanReapplyFilters();
            }
        }

        private void ReapplyFilter(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ReapplyFilters();
        }

        /// <summary>
        /// Maps a hit kind to a pair of resource keys: context menu and toolbar. Null keys mean no
        /// menu, and images use an empty toolbar key. A comment hit also closes the hover comment.
        /// Cell hits then choose between the column, row and cell menus according to the selection.
        /// </summary>
        private Tuple<string, string> ContextControlsFromHtk(HitTestKind htk)
        {
            switch (htk)
            {
                case HitTestKind.HitTestKind_Hyperlink:
                    return new Tuple<string, string>("CellContextMenu", "GridContextToolbar");
                case HitTestKind.HitTestKind_Comment:
                    HideCommentPopup();
                    return new Tuple<string, string>("CellContextMenu", "GridContextToolbar");
                case HitTestKind.HitTestKind_InDataArea:
                    return contextMenuOnCellHit();
                case HitTestKind.HitTestKind_InHeadingCorner:
                    return new Tuple<string, string>("TableContextMenu", "GridContextToolbar");
                case HitTestKind.HitTestKind_RowHeader:
                case HitTestKind.HitTestKind_RowHeaderSplitter:
                    return new Tuple<string, string>("RowContextMenu", "GridContextToolbar");
                case HitTestKind.HitTestKind_ColumnHeader:
                case HitTestKind.HitTestKind_ColumnHeaderSplitter:
                    return new Tuple<string, string>("ColumnContextMenu", "GridContextToolbar");
                case HitTestKind.HitTestKind_InDrawing_Chart:
                case HitTestKind.HitTestKind_InBorders_Chart:
                    return new Tuple<string, string>("ChartContextMenu", "ChartContextToolbar");
                case HitTestKind.HitTestKind_InDrawing_Image:
                case HitTestKind.HitTestKind_InBorders_Image:
                    return new Tuple<string, string>("ImageContexMenu", string.Empty);
                case HitTestKind.HitTestKind_InDrawing_Shape:
                case HitTestKind.HitTestKind_InBorders_Shape:
                    {
                        return new Tuple<string, string>("ImageContexMenu", 
                            ((TextEditorViewModel)ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel).IsEditingText ? "TextContextToolbar" : "ShapeContextToolbar");
                    }
                case HitTestKind.HitTestKind_Filter:
                    return new Tuple<string, string>("StructuredTableContextMenu", "StructuredTableContextToolbar");

                case HitTestKind.HitTestKind_InDisabledData:
                case HitTestKind.HitTestKind_Drawing_Image_Crop:
                    return new Tuple<string, string>(null, null);

                case HitTestKind.HitTestKind_PivotField:
                    return new Tuple<string, string>("PivotValueFieldContextMenu", "GridContextToolbar");
                case HitTestKind.HitTestKind_PivotTable:
                    return new Tuple<string, string>("PivotTableContextMenu", "GridContextToolbar");
                case HitTestKind.HitTestKind_PivotExpandButton:
                case HitTestKind.HitTestKind_PivotRowHeader:
                    return new Tuple<string, string>("PivotFieldContextMenu", "GridContextToolbar");

                default:
                    return new Tuple<string, string>(null, null);
            }
        }

        /// <summary>
        /// Ignores requests while a menu is already shown. A whole-sheet selection gets the corner
        /// menu whatever was hit, and shape hits do not take keyboard focus. The menu gets its
        /// toolbar, is set on the grid or the shape editor, and opens at the pointer position
        /// relative to that element.
        /// </summary>
        private void BaseViewListener_ContextControlsRequested(object sender, ContextControlsEventArgs args)
        {
            if (ContextPopupService.IsContextMenuVisible)
            {
                return;
            }

            var v = ExcelLib.ActiveRange.IsEntireTable ? HitTestKind.HitTestKind_InHeadingCorner : args.htk;

            bool doFocus = v != LOID.HitTestKind.HitTestKind_InBorders_Shape && v != LOID.HitTestKind.HitTestKind_InDrawing_Shape;
            if (v == HitTestKind.HitTestKind_Comment)
            {
                HideCommentPopup();
            }
            var controls = ContextControlsFromHtk(v);
            
            if (controls.Item1 != null)
            {
                if (doFocus)
                {
                    TakeInputFocus();
                }

                TwoPartContextMenu menu = ((MSApplication)Application.Current).Resources[controls.Item1] as TwoPartContextMenu;
                FrameworkElement toolbar = ((MSApplication)Application.Current).Resources[controls.Item2] as FrameworkElement;

                var selectionViewModel = ViewModelsFactory.SelectionViewModel;

                var context = (selectionViewModel?.ShapeEditorViewModel as TextEditorViewModel)?.IsEditingText == true
                    ? (FrameworkElement)selectionViewModel?.ExcelShapeEditor
                    : this;

                if (menu != null)
                {
                    if (menu.AdditionalPart != toolbar)
                    {
                        menu.AdditionalPart = toolbar;
                    }
                }

                ContextPopupService.SetContextMenu(context, menu);

                ContextPopupService.ShowPopup(context,
                    new ContextPopupEventArgs(Mouse.GetPosition(context).X,
                                              Mouse.GetPosition(context).Y));

                ViewModelsFactory.ContextMenuViewModel.EvaluateContextMenuProperties(controls.Item1);
            }
        }

        /// <summary>
        /// A finished selection change commits any auto-fill in progress, redraws the selection and
        /// announces it with (true, true).
        /// </summary>
        private void BaseViewListener_SelectionDidChange(object sender, BooleanEventArgs args)
        {
            StopAutoFill(true);
            UpdateDisplay(RenderReason.SelectionChanged);
            GlobalControlEvents.OnSelectionDidChanged(this,
                new SelectionChangedEventArgs(true, true));
        }

        /// <summary>
        /// Takes a snapshot of the selection before it changes and broadcasts it, unless this view
        /// or its view model is busy.
        /// </summary>
        private void BaseViewListener_SelectionWillChange(object sender, EventArgs args)
        {
            ExcelViewModel model = DataContext as ExcelViewModel;

            if (_Busy == false && excelView != null && model != null && model.Busy == false)
            {
                TableSelection selection = new TableSelection();
                excelView.getSelection(ref selection);
                GlobalControlEvents.OnSelectionBeginsToChange(this, new SelectionWillChangeEventArgs { Selection = selection });
            }
        }

        /// <summary>
        /// Redraws and announces the selection like SelectionDidChange, but without committing
        /// auto-fill, and with (false, true).
        /// </summary>
        private void BaseViewListener_SelectionUpdated(object sender, BooleanEventArgs args)
        {
            UpdateDisplay(RenderReason.SelectionChanged);
            GlobalControlEvents.OnSelectionDidChanged(this,
                new SelectionChangedEventArgs(false, true));
        }

        /// <summary>
        /// A scroll started by the library updates the stored offset only when it differs,
        /// refreshes the scroll bars from cached sizes when a ScrollViewer is attached, and queues
        /// a scroll redraw. Unlike PostScrollOffsetChange, it does not refresh hover or overlays.
        /// </summary>
        private void BaseViewListener_ScrollOffsetChanged(object sender, PointEventArgs args)
        {
            if (args != null)
            {
                ExcelLib.baseView = excelView;
                if (scrollInfo_Offset.X != args.Value.X || scrollInfo_Offset.Y != args.Value.Y)
                {
                    scrollInfo_Offset = args.Value;

                    if (ScrollOwner != null)
                    {
                        UpdateScrollBars(use_cached_sizes: true);
                    }

                    UpdateDisplay(RenderReason.ScrollChanged);
                }
            }
        }

        /// <summary>
        /// Every subscription here has a matching removal in DetachFromNETEvents.
        /// BrowseForArgFinished has two handlers, one for inBrowseForArgs and one for
        /// hyperlinksBlocked. SelectionChanged and SelectionDidChange both go to the same handler.
        /// </summary>
        private void AttachToNETEvents()
        {
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
            GlobalControlEvents.ActiveSheetChanged += OnActiveSheetChanged;
            GlobalControlEvents.AsyncTaskFinished += AsyncTaskDidFinish;
            GlobalControlEvents.ObjectSelected += OnObjectSelected;
            GlobalControlEvents.AutoFillStarted += OnAutoFillStarted;
            GlobalControlEvents.CellsDragAndDropStarted += OnCellsDragAndDropStarted;
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgsFinished;
            GlobalControlEvents.BrowseForArgStarted += OnBrowseForArgsStarted;
            GlobalControlEvents.ReferenceBorderClicked += OnReferenceBorderClicked;
            GlobalControlEvents.SharedSettingsChanged += OnExcelSharedSettingsChanged;
            ViewModelsFactory.ZoomViewModel.PropertyChanged += Zoom_Changed;
            GlobalControlEvents.EndScrollDrag += GlobalControlEvents_EndScrollDrag;
            GlobalControlEvents.MoveScrollDrag += GlobalControlEvents_MoveScrollDrag;
            GlobalControlEvents.SelectionChanged += GlobalControlEvents_SelectionDidChange;
            GlobalControlEvents.SelectionDidChange += GlobalControlEvents_SelectionDidChange;
            GlobalControlEvents.MainViewShouldTakeFocus += GlobalControlEvents_MainViewShouldTakeFocus;
            GlobalControlEvents.BrowseForArgStarting += OnBrowseForArgStarting;
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.CancelModeRequested += CancelModeRequested;
            GlobalControlEvents.EnterModeRequested += EnterModeRequested;
            GlobalControlEvents.DocumentModified += DocumentModified;
            GlobalControlEvents.SelectedObjectNeedsRedraw += OnSelectedObjectNeedsRedraw;
            GlobalControlEvents.MainViewForbidTakingFocusOnSheetChange += GlobalControlEvents_MainViewForbidTakingFocusOnSheetChange;
        }

        private void DetachFromNETEvents()
        {
            // Don't forget to detach the handlers, you don't want to leak the ExcelView instance anywhere
            GlobalControlEvents.ActiveSheetChanged -= OnActiveSheetChanged;
            GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
            GlobalControlEvents.AsyncTaskFinished -= AsyncTaskDidFinish;
            GlobalControlEvents.ObjectSelected -= OnObjectSelected;
            GlobalControlEvents.AutoFillStarted -= OnAutoFillStarted;
            GlobalControlEvents.CellsDragAndDropStarted -= OnCellsDragAndDropStarted;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgsFinished;
            GlobalControlEvents.BrowseForArgStarted -= OnBrowseForArgsStarted;
            GlobalControlEvents.ReferenceBorderClicked -= OnReferenceBorderClicked;
            GlobalControlEvents.SharedSettingsChanged -= OnExcelSharedSettingsChanged;
            ViewModelsFactory.ZoomViewModel.PropertyChanged -= Zoom_Changed;
            GlobalControlEvents.EndScrollDrag -= GlobalControlEvents_EndScrollDrag;
            GlobalControlEvents.MoveScrollDrag -= GlobalControlEvents_MoveScrollDrag;
            GlobalControlEvents.SelectionChanged -= GlobalControlEvents_SelectionDidChange;
            GlobalControlEvents.SelectionDidChange -= GlobalControlEvents_SelectionDidChange;
            GlobalControlEvents.MainViewShouldTakeFocus -= GlobalControlEvents_MainViewShouldTakeFocus;
            GlobalControlEvents.BrowseForArgStarting -= OnBrowseForArgStarting;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.CancelModeRequested -= CancelModeRequested;
            GlobalControlEvents.EnterModeRequested -= EnterModeRequested;
            GlobalControlEvents.DocumentModified -= DocumentModified;
            GlobalControlEvents.SelectedObjectNeedsRedraw -= OnSelectedObjectNeedsRedraw;
            GlobalControlEvents.MainViewForbidTakingFocusOnSheetChange -= GlobalControlEvents_MainViewForbidTakingFocusOnSheetChange;
        }

        #endregion

        #region libinterface -- base

        /// <summary>
        /// Static, so InitializeExcelView and Shutdown are serialized across all ExcelView
        /// instances.
        /// </summary>
        private static Mutex mut = new Mutex();
        private ExcelViewerBridge viewerBridge;
        /// <summary>
        /// Library-side view that this element renders and sends input to. It is null before
        /// InitializeExcelView and after Shutdown, which is why most methods check it first.
        /// </summary>
        private BaseView excelView;
        private ExcelSelection activeSelection = new ExcelSelection();
        /// <summary>
        /// Set by BrowseForArgStarted and cleared by BrowseForArgFinished. While it is true, right
        /// clicks and Select All are not handled.
        /// </summary>
        private bool inBrowseForArgs = false;

        /// <summary>
        /// Order matters: the base view must exist before it becomes ExcelLib.baseView and gets the
        /// listener, and the selection is bound to it before the .NET events that use it are
        /// attached. A null EventsBridge is skipped, but libInterface itself must not be null.
        /// </summary>
        internal bool InitializeExcelView(ExcelLibInterface libInterface)
        {
            mut.WaitOne();

            /* init viewer */
            viewerBridge = new ExcelViewerBridge(this);

            /* init events bridge */
            AttachToEventsBridge(libInterface.EventsBridge);

            /* init base view and listener */
            excelView = new BaseView();
            AttachToBaseViewListener(libInterface.TableViewListener);
            ExcelLib.baseView = excelView;
            excelView.SetListener(libInterface.TableViewListener);

            ExcelLib.SetViewer(viewerBridge);

            activeSelection = new ExcelSelection();
            activeSelection.SetBaseView(excelView);

            AttachToNETEvents();

            excelView.SetViewSize(new Size(ActualWidth, ActualHeight));
            mut.ReleaseMutex();

            return true;
        }

        /// <summary>
        /// Detaches what InitializeExcelView attached and clears the view references. With a null
        /// interface, as Dispose passes, the events-bridge and listener detach calls return at once
        /// and only the GlobalControlEvents handlers are removed.
        /// </summary>
        internal bool Shutdown(ExcelLibInterface libInterface)
        {
            mut.WaitOne();
            DetachFromEventsBridge(libInterface?.EventsBridge);
            DetachFromBaseViewListener(libInterface?.TableViewListener);
            DetachFromNETEvents();

            activeSelection.SetBaseView(null);
            activeSelection = null;
            excelView = null;

            viewerBridge = null;

            mut.ReleaseMutex();

            return true;
        }

        private void OnBrowseForArgsStarted(object sender, EventArgs e)
        {
            inBrowseForArgs = true;
        }

        private void OnBrowseForArgsFinished(object sender, EventArgs e)
        {
            inBrowseForArgs = false;
        }

        internal void setFormulaStringAndRefresh(string txt, bool bRefreshUI)
        {
            GlobalControlEvents.OnFormulaTextChanged(this, new EventArgs());
        }
        #endregion

        #region libinterface-stuff

        private void GotoSelectedCell(object sender, ExecutedRoutedEventArgs e)
        {
            GotoSelectedCell();
        }

        private void MoveActiveCell(SelectionMoveDirection direction, object sender, ExecutedRoutedEventArgs e)
        {
            MoveActiveCell(direction);
        }

        /// <summary>
        /// On right-to-left sheets, horizontal moves are swapped left for right so they follow the
        /// visual direction. The command parameter must be the string "True" or "False" (any letter
        /// case); null or other text makes bool.Parse throw.
        /// </summary>
        private void MoveSelection(SelectionMoveDirection direction, object sender, ExecutedRoutedEventArgs e)
        {
            if(ExcelLib.IsActiveSheetRtl)
            {
                switch(direction)
                {
                    case SelectionMoveDirection.left: direction = SelectionMoveDirection.right; break;
                    case SelectionMoveDirection.right: direction = SelectionMoveDirection.left; break;
                    case SelectionMoveDirection.leftEdgeOfData: direction = SelectionMoveDirection.rightEdfeOfData; break;
                    case SelectionMoveDirection.rightEdfeOfData: direction = SelectionMoveDirection.leftEdgeOfData; break;
                }
            }

            MoveSelection(direction, bool.Parse(e.Parameter as string));    
        }

        private void OpenDropDown(object sender, ExecutedRoutedEventArgs e)
        {
            OpenDropDown();
        }

        /// <summary>
        /// Same parameter rule as MoveSelection: the string is parsed as the expand flag.
        /// </summary>
        internal void MoveActiveReference(SelectionMoveDirection direction, object sender, ExecutedRoutedEventArgs e)
        {
            MoveActiveReference(direction, bool.Parse(e.Parameter as string));
            e.Handled = true;
        }

        #endregion

        #region libinterface -- actions
        /// <summary>
        /// ExcelLib.FixScrollPosition runs after each base-view move.
        /// </summary>
        internal void MoveSelection(SelectionMoveDirection direction, bool expand)
        {
            if (excelView == null)
            {
                return;
            }

            excelView.moveSelection((int)direction, expand);
            ExcelLib.FixScrollPosition();
        }

        internal void MoveActiveReference(SelectionMoveDirection direction, bool expand)
        {
            if (excelView == null)
            {
                return;
            }

            excelView.moveActiveReference((int)direction, expand);
            ExcelLib.FixScrollPosition();
        }

        /// <summary>
        /// Unlike MoveSelection, no FixScrollPosition call follows.
        /// </summary>
        internal void MoveActiveCell(SelectionMoveDirection direction)
        {
            if (excelView == null)
            {
                return;
            }

            excelView.moveActiveCell((int)direction);
        }

        /// <summary>
        /// Returns false without a base view or when centering fails. Otherwise the scroll
        /// follow-up is deferred to Loaded priority and compares against the offset captured before
        /// centering.
        /// </summary>
        internal bool GotoSelectedCell()
        {
            var oldOffset = scrollInfo_Offset;

            if (excelView?.centerActiveCell() == true)
            {
                ExcelLib.FixScrollPosition();

                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    PostScrollOffsetChange(oldOffset)
                    ), DispatcherPriority.Loaded);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the filter popup for the active cell only when the library reports a filter index
        /// of 0 or more for it.
        /// </summary>
        internal void OpenDropDown()
        {
            TableSelection table_selection = new TableSelection();

            if (excelView != null && excelView.getSelection(ref table_selection))
            {
                CellAddress cell = table_selection.Active;
                if (ExcelLib.FilterForCell(cell).FilterIndex >= 0)
                {
                    ExcelViewListener_FiltersUIRequested(this, new FiltersUIRequestedEventArgs(default(Point), cell));
                }
            }
        }

        #endregion

        #region libinterface -- misc.

        /// <summary>
        /// Get reads the library's formula text; set writes the value into the active cell.
        /// </summary>
        internal string FormulaText
        {
            get { return ExcelLib.FormulaText; }
            set { ExcelLib.SetActiveCellText(value); }
        }

        #endregion

        #region Bitmap rendering support

        /// <summary>
        /// src and back_buffer refer to the same bitmap once it exists. src stays null until the
        /// first RecreateBitmapCache.
        /// </summary>
        private ImageSource src;
        private WriteableBitmap back_buffer;
        private TextBlock fps_tb;
        /// <summary>
        /// Set by UpdateDisplay. DoRender returns at once while it is false, so a render with no
        /// new reason reuses the existing bitmap.
        /// </summary>
        private bool isDirty = true;

        /// <summary>
        /// On the first render there is no bitmap yet, so a render is queued and nothing is drawn
        /// this time. Once the bitmap exists it is refreshed if dirty and then drawn.
        /// </summary>
        protected void DoRender(DrawingContext dc, bool drawSelected)
        {

            if (src == null)
            {
                /* if we still not have the bitmap then redraw later on */
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                { DoRender(drawSelected); }));
            }

            if (src != null)
            {
                DoRender(drawSelected);
                // src.Width is in device-independent units: 1201 pixels at 144 dpi is 1201 × 96 /
                // 144 ≈ 800.7, just over an 800-wide view.
                dc.DrawImage(src, new Rect(0, 0, src.Width, src.Height));
            }
        }

        /// <summary>
        /// Sizes the bitmap in device pixels with one spare pixel per axis. At 144 dpi the scale is
        /// 1.5, so an 800×600 view needs 1201×901. The bitmap is reallocated only when that size
        /// changes, and src then points at the new one.
        /// </summary>
        protected void RecreateBitmapCache()
        {
            int dpi = UIHelper.GetCurrentDPI();
            double scale = dpi / 96.0;
            int sourceWidth = 1 + (int)(ActualWidth * scale);
            int sourceHeight = 1 + (int)(ActualHeight * scale);

            if (back_buffer == null
                || back_buffer.PixelWidth != sourceWidth
                || back_buffer.PixelHeight != sourceHeight
                )
            {
                back_buffer = null;
                back_buffer = new WriteableBitmap(sourceWidth, sourceHeight, dpi, dpi, PixelFormats.Bgr32, null);
                src = back_buffer;
            }
        }

        /// <summary>
        /// Recomputes the same pixel size as RecreateBitmapCache and has the base view render into
        /// back_buffer, passing the sheet's right-to-left flag and whether selected drawings are
        /// drawn.
        /// </summary>
        protected void UpdateBitmapCache(bool drawSelected)
        {
            int dpi = UIHelper.GetCurrentDPI();
            double scale = dpi / 96.0;
            int sourceWidth = 1 + (int)(ActualWidth * scale);
            int sourceHeight = 1 + (int)(ActualHeight * scale);

            excelView.Render(back_buffer, sourceWidth, sourceHeight, dpi, dpi, ExcelLib.IsActiveSheetRtl, drawSelected);
        }

        /// <summary>
        /// Returns unless the view is dirty and the view model has a library interface. Every
        /// reason, None included, is widened to WindowSizeChanged, which contains TableChanged, so
        /// each dirty render resizes the bitmap if needed and renders it fully. Example:
        /// SelectionChanged (2) &amp; 11 ≠ 0 gives 11, TableChanged is set, and the bitmap is
        /// redrawn. A zero width or height is only logged. Overlay updates put off by scroll or
        /// zoom run afterwards.
        /// </summary>
        protected void DoRender(bool drawSelected)
        {
            DateTime start_time = DateTime.Now;
            ExcelViewModel viewmodel = DataContext as ExcelViewModel;
            if (isDirty == false || viewmodel.excelLibInterface == null)
                return;
            isDirty = false;


            if (src == null || this.renderReason == RenderReason.None ||
                (this.renderReason & ExcelView.RenderReason.WindowSizeChanged) != 0)
                this.renderReason = RenderReason.WindowSizeChanged;
            
            if ((this.renderReason & RenderReason.DrawingObjectChanged) != 0)
                this.renderReason = RenderReason.WindowSizeChanged;

            if ((this.renderReason & RenderReason.ScrollChanged) != 0)
                this.renderReason = RenderReason.WindowSizeChanged;

            if ((this.renderReason & RenderReason.TableChanged) != 0)
            {
                int dpi = UIHelper.GetCurrentDPI();
                if (this.ActualHeight > 0 && this.ActualWidth > 0)
                {
                    // this should only be done when need. Unfortunately, we cannot subscribe
                    // to low-level DPI change events, so keep here for now.
                    RecreateBitmapCache();
                    UpdateBitmapCache(drawSelected);
                }
                else
                {
                    Log.WriteRelease("SheetsRendering", "Error: Zero Height or Width");
                }

                excelView?.UpdateDislpaySource();
            }

            this.renderReason = RenderReason.None;

            if (this.NeedToUpdateOverlayObjectsPositions)
            {
                UpdateOverlayObjectsPositions();
                NeedToUpdateOverlayObjectsPositions = false;
            }

            TimeSpan resultTime = DateTime.Now - start_time;
            if (fps_tb != null)
                fps_tb.Text = (1000 / resultTime.Milliseconds) + " fps";
        }
        #endregion

        /// <summary>
        /// A zero diff does nothing, and the sign picks page right or page left. The base view
        /// returns the new offset, and PostScrollOffsetChange acts only if it moved.
        /// </summary>
        protected void ChangeHorizontalOffsetByPage(double diff)
        {
            if (excelView == null)
            {
                return;
            }

            if (diff != 0)
            {
                ExcelLibInterop.Point oldOffset = scrollInfo_Offset;

                if (diff > 0)
                {
                    scrollInfo_Offset = excelView.scrollPageRight();
                }
                else
                {
                    scrollInfo_Offset = excelView.scrollPageLeft();
                }

                PostScrollOffsetChange(oldOffset);
            }
        }

        /// <summary>
        /// Scrolls by whole columns. diff is truncated toward zero, so 2.9 scrolls 2 columns and
        /// −0.5 scrolls none, though the base view is still called.
        /// </summary>
        public void ChangeHorizontalOffset(double diff)
        {
            if (excelView == null)
            {
                return;
            }

            if (diff != 0)
            {
                ExcelLibInterop.Point oldOffset = scrollInfo_Offset;

                scrollInfo_Offset = excelView.scrollByColumns((int)diff);

                PostScrollOffsetChange(oldOffset);
            }
        }

        /// <summary>
        /// Maps −∞ to 0 and +∞ to the extent width. Other negative positions are ignored, and the
        /// position is truncated to int for the base view.
        /// </summary>
        protected void SetHScrollPos(double pos)
        {
            if (excelView == null)
            {
                return;
            }

            if (pos == double.NegativeInfinity)
            {
                pos = 0;
            }

            if (pos == double.PositiveInfinity)
            {
                pos = scrollInfo_Extent.CX;
            }

            if (pos >= 0)
            {
                ExcelLibInterop.Point oldOffset = scrollInfo_Offset;

                scrollInfo_Offset = excelView.ScrollHorizontallyToPos((int)pos);

                PostScrollOffsetChange(oldOffset);
            }
        }

        protected void SetVScrollPos(double pos)
        {
            if (excelView == null)
            {
                return;
            }

            if (pos == double.NegativeInfinity)
            {
                pos = 0;
            }

            if (pos == double.PositiveInfinity)
            {
                pos = scrollInfo_Extent.CY;
            }

            if (pos >= 0)
            {
                ExcelLibInterop.Point oldOffset = scrollInfo_Offset;

                scrollInfo_Offset = excelView.ScrollVerticallyToPos((int)pos);

                PostScrollOffsetChange(oldOffset);
            }
        }

        /// <summary>
        /// Does nothing unless the offset actually changed. It then refreshes the scroll bars from
        /// cached sizes, queues a scroll redraw, refreshes hover with a replayed mouse move, places
        /// the comment, marks overlays for the next render, and announces a selection change with
        /// (false, true).
        /// </summary>
        private void PostScrollOffsetChange(ExcelLibInterop.Point oldOffset)
        {
            if (excelView == null)
            {
                return;
            }

            if (oldOffset.X != scrollInfo_Offset.X || oldOffset.Y != scrollInfo_Offset.Y)
            {
                if (ScrollOwner != null)
                {
                    UpdateScrollBars(use_cached_sizes: true);
                }

                UpdateDisplay(RenderReason.ScrollChanged);

                DoMouseMove(Mouse.GetPosition(this), Mouse.LeftButton);
                RepositionComment(Mouse.GetPosition(this));
                NeedToUpdateOverlayObjectsPositions = true;
                GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(false, true));
            }
        }

        /// <summary>
        /// Row counterpart of ChangeHorizontalOffset: diff is truncated to whole rows.
        /// </summary>
        protected void ChangeVerticalOffset(double diff)
        {
            if (excelView == null)
            {
                return;
            }

            if (diff != 0)
            {
                ExcelLibInterop.Point oldOffset = scrollInfo_Offset;

                scrollInfo_Offset = excelView.scrollByRows((int)diff);

                PostScrollOffsetChange(oldOffset);
            }
        }

        protected void ChangeVerticalOffsetByPage(double diff)
        {
            if (excelView == null)
            {
                return;
            }

            if (diff != 0)
            {
                ExcelLibInterop.Point oldOffset = scrollInfo_Offset;

                if (diff > 0)
                {
                    scrollInfo_Offset = excelView.scrollPageDown();
                }
                else
                {
                    scrollInfo_Offset = excelView.scrollPageUp();
                }

                PostScrollOffsetChange(oldOffset);
            }

        }

        #region events

        private void OnObjectSelected(object sender, IntEventArgs args)
        {
            if (args.Value != 2147483646)
            {
                UpdateDisplay(ExcelView.RenderReason.TableChanged);
            }
        }

        /// <summary>
        /// Starts auto-fill in the library and, if it accepts, shows the fill cursor. The anchor is
        /// the selection's bottom-right corner, where a press is simulated. Mouse capture and focus
        /// are taken only when the event argument is not null.
        /// </summary>
        private void OnAutoFillStarted(object sender, EventArgs args)
        {
            if (excelView == null)
            {
                return;
            }

            inAutoFill = ExcelLib.StartAutoFill();
            if (inAutoFill)
            {
                this.currentCursor = ExcelCursors.AutoFillCursor;
            }

            Point pt = ExcelLibInterface.SelectionBoundingBox.BottomRight;
            autoFillStartPoint.X = pt.X;
            autoFillStartPoint.Y = pt.Y;

            if (args != null)
            {
                Mouse.Capture(this);
                TakeInputFocus();
            }

            excelView.handleLeftMouseButtonDown(pt.X, pt.Y, ExcelLibInterop.KeyboardFlags.KeyboardFlag_None);
        }

        /// <summary>
        /// Starts dragging a reference border by simulating a press on it. The box is shrunk by 3
        /// pixels so the point lies inside, then moved to the clicked side or corner while the
        /// other coordinate follows the pointer. Example: box (100, 50, 80, 40) becomes (103, 53,
        /// 74, 34), and clicking the left side with the pointer at y 70 presses at (103, 70).
        /// </summary>
        private void OnReferenceBorderClicked(object sender, ReferernceBorderClickedEventArgs args)
        {
            if (excelView == null)
            {
                return;
            }

            Rect rc = args.BoundingBox;
            rc.Inflate(-3, -3);

            Point pt = Mouse.GetPosition(this);

            switch (args.Side)
            {
                case (int)Spreadsheet.ViewModels.ReferenceProperties.Sides.Left:
                    pt.X = rc.Left;
                    break;
                case (int)Spreadsheet.ViewModels.ReferenceProperties.Sides.Top:
                    pt.Y = rc.Top;
                    break;
                case (int)Spreadsheet.ViewModels.ReferenceProperties.Sides.Right:
                    pt.X = rc.Right;
                    break;
                case (int)Spreadsheet.ViewModels.ReferenceProperties.Sides.Bottom:
                    pt.Y = rc.Bottom;
                    break;

                case (int)Spreadsheet.ViewModels.ReferenceProperties.Sides.TopLeft:
                    pt = rc.TopLeft;
                    break;
                case (int)Spreadsheet.ViewModels.ReferenceProperties.Sides.TopRight:
                    pt = rc.TopRight;
                    break;
                case (int)Spreadsheet.ViewModels.ReferenceProperties.Sides.BottomLeft:
                    pt = rc.BottomLeft;
                    break;
                case (int)Spreadsheet.ViewModels.ReferenceProperties.Sides.BottomRight:
                    pt = rc.BottomRight;
                    break;
            }

            // _Busy is true only around the capture, so BaseViewListener_SelectionWillChange skips
            // any call made during it.
            _Busy = true;
            Mouse.Capture(this);
            _Busy = false;

            excelView.handleLeftMouseButtonDown(pt.X, pt.Y, ExcelLibInterop.KeyboardFlags.KeyboardFlag_None);
        }

        private void OnExcelSharedSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(ExcelSharedSettings.KeyEnterDirection)))
            {
                enterKeyDirection.Key = ExcelSharedSettings.KeyEnterDirection.Key;
            }
        }

        /// <summary>
        /// Clears the flag first, applies the fill with the document's fill options only on commit,
        /// and always tells the library to stop.
        /// </summary>
        private void StopAutoFill(bool commit)
        {
            if (inAutoFill)
            {
                inAutoFill = false;
                if (commit)
                {
                    ExcelLib.AutoFill(ViewModelsFactory.DocumentViewModel.fillOptions);
                }

                ExcelLib.StopAutoFill();
            }
        }

        #endregion

        #region contextmenue

        /// <summary>
        /// A whole-column selection wins over a whole-row one when both hold.
        /// </summary>
        private Tuple<string, string> contextMenuOnCellHit()
        {
            if (ExcelLib.ActiveRange.IsEntireColumn)
            {
                return new Tuple<string, string>("ColumnContextMenu", "GridContextToolbar");
            }
            if (ExcelLib.ActiveRange.IsEntireRow)
            {
                return new Tuple<string, string>("RowContextMenu", "GridContextToolbar");
            }

            return new Tuple<string, string>("CellContextMenu", "GridContextToolbar");
        }

        #endregion

        /// <summary>
        /// Moves a logical rectangle into view coordinates by subtracting the scroll offset and
        /// converting the point and size through the base view, with coordinates truncated to int.
        /// Any exception, or a missing base view, gives Rect.Empty.
        /// </summary>
        internal Rect LogicalRectToScreen(Rect rect)
        {
            if (excelView == null)
            {
                return Rect.Empty;
            }

            try
            {
                LOID.Point offset = excelView.getScrollOffset();

                LOID.Point ptLeftTop = new LOID.Point((int)rect.Left - offset.X, (int)rect.Top - offset.Y);
                LOID.Size size = new LOID.Size((int)rect.Width, (int)rect.Height);

                ptLeftTop = excelView.clientPtToScreen(ptLeftTop);
                size = excelView.clientSizeToScreen(size);
                return new Rect(ptLeftTop.X, ptLeftTop.Y, size.CX, size.CY);
            }
            catch
            {
                return Rect.Empty;
            }
        }

        /// <summary>
        /// Both read from the library's current base view and return null when there is none.
        /// </summary>
        internal List<Rect> AutoFilterRects()
        {
            return ExcelLib.baseView?.AutoFilterRects;
        }

        internal List<Rect> ShapesRects()
        {
            return ExcelLib.baseView?.ShapesRects;
        }
    }
}
