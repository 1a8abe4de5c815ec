/*
 * Hosts the editing and dragging tools that sit over the sheet: the in-place cell editor, the row
 * and column resizers, the page break mover, the print area resizer and the touch selection
 * handles. On construction it subscribes to global requests for cell editing, row or column
 * resizing, page break moves and print area resizing, then announces itself as active; Shutdown
 * detaches handlers and announces it inactive. Drags of the touch handles are turned into tap or
 * mouse selections on MainExcelView. The shared SelectionViewModel.SelectionChanging flag stops a
 * selection change from being forwarded while another is still in progress.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.ViewModels;
using Spreadsheet.EventSources;
using Spreadsheet.Controls;
using ExcelLibInterop;
using Spreadsheet.Views.FormulaBoxImpl;
using ExcelApp;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for Overlay.xaml
    /// </summary>
    public partial class Overlay : UserControl
    {
        /// <summary>
        /// Sheet view that selections are forwarded to and that the page break mover and print area
        /// resizer scroll with; the selection handlers do nothing while it is null.
        /// </summary>
        internal ExcelView MainExcelView;

        public Overlay()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it subscribes to events of named XAML
            // elements, which exist only once the markup is loaded.
            Initialize();
        }

        private void OnRequestResizeRowColumn(object sender, RequestRowColumnResizeArg args)
        {
            // While the selection is being driven by a finger, no resize tool is shown.
            if (ViewModelsFactory.SelectionViewModel.SelectionByFinger)
                return;
            RowColumnResizer resizer = null;

            // Rows are resized along Y and columns along X, so the start coordinate is taken from
            // the matching axis and the matching resizer is positioned there.
            if (args.IsRow)
            {
                resizer = RowResizer;
                resizer.InitialPos = args.StartPoint.Y;
                Canvas.SetTop(resizer, args.StartPoint.Y);
            }
            else
            {
                resizer = ColumnResizer;
                resizer.InitialPos = args.StartPoint.X;
                Canvas.SetLeft(resizer, args.StartPoint.X);
            }

            resizer.MaxPos = args.MaximalPosition;
            resizer.Index = args.ItemPosition;
            // CurrentPos starts equal to InitialPos, so a release with no movement gives a zero
            // change from the starting position.
            resizer.CurrentPos = resizer.InitialPos;
            resizer.MinPos = args.MinimalPosition;
            resizer.Visibility = Visibility.Visible;
            resizer.Offset = args.Offset;
            
            // Capturing the mouse sends later moves and the button release to the resizer even
            // when the pointer leaves it.
            Mouse.Capture(resizer);
        }

        private void OnRequestCellEditing(object sender, RequestCellEditingEventArgs e)
        {
            // Clears the formula box undo history so a new edit session does not inherit steps
            // from the previous one.
            FormulaBoxUndoManager.ResetUndo();

            var initialText = e.InitialText;
            // Editing is started only when the in-place editor does not already have keyboard
            // focus; a request that arrives while it is focused changes nothing.
            bool noType = !InplaceEdit.IsKeyboardFocused;
            if (noType)
            {
                InplaceEdit.StartEditing(e.EditMode);

                // With no initial text the cell's current content is loaded; undo is switched off
                // around the load so setting the text is not recorded as an undo step.
                if (string.IsNullOrEmpty(initialText))
                {
                    FormulaBoxUndoManager.EnableUndo(false);
                    double value;
                    // In a percent-formatted cell the stored number is a fraction, so it is
                    // multiplied by 100 and given a percent sign; for example 0.25 becomes "25%",
                    // and the caret is placed after the sign.
                    if (ViewModelsFactory.NumberFormatRibbonViewModel.Type == EFormatTypes.FORMAT_PERCENT &&
                        Double.TryParse(ExcelLib.FormulaText, out value))
                    {
                        string strVal;
                        //convert back the value
                        double val = value * 100;
                        strVal = val.ToString() + "%";
                        InplaceEdit.TextWithFormat = TextWithFormat.Create(strVal, ExcelLib.GetActiveCellTextFormatting());
                        InplaceEdit.Select(strVal.Length, 0);
                    }
                    else
                    {
                        // Any other cell is loaded with its text for editing, keeping the cell's
                        // formatting runs, with the caret at the end.
                        var formula = ExcelLib.FormulaTextForEditing;
                        InplaceEdit.TextWithFormat = TextWithFormat.Create(formula,
                            ExcelLib.GetActiveCellTextFormatting());
                        InplaceEdit.Select(formula.Length, 0);
                    }

                    FormulaBoxUndoManager.EnableUndo(true);
                }
                else
                {
                    // BeginChange and EndChange group the text, selection and autocomplete changes
                    // below into one change.
                    InplaceEdit.BeginChange();
                    double value;
                    // A number typed into a percent cell gets a percent sign appended but the
                    // caret stays before it; typing "5" gives "5%" with the caret at index 1, so
                    // further digits land before the sign.
                    if (ViewModelsFactory.NumberFormatRibbonViewModel.Type == EFormatTypes.FORMAT_PERCENT &&
                        Double.TryParse(initialText, out value))
                    {
                        string strVal = initialText + '%';
                        InplaceEdit.TextWithFormat = TextWithFormat.Create(strVal, ExcelLib.GetActiveCellTextFormatting());
                        InplaceEdit.Select(initialText.Length, 0);
                        InplaceEdit.IsModified = true;
                    }
                    else
                    {
                        // EditMode true keeps all of the active cell's formatting runs for the
                        // initial text.
                        if (e.EditMode == true)
                        {
                            InplaceEdit.TextWithFormat = TextWithFormat.Create(initialText, ExcelLib.GetActiveCellTextFormatting());
                        }
                        else
                        {
                            // Otherwise the formatting is collapsed to one run: the first run, or
                            // the second if it also starts at position 0. The list must hold at
                            // least one run, or indexing it throws.
                            var inputFormatRuns = ExcelLib.GetActiveCellTextFormatting();
                            FontRun fr = inputFormatRuns[0];
                            if (inputFormatRuns.Count > 1 && inputFormatRuns[1].Pos == 0)
                            {
                                fr = inputFormatRuns[1];
                            }
                            inputFormatRuns.Clear();
                            inputFormatRuns.Add(fr);
                            // The backspace character starts the edit with empty text, and the
                            // kept run's Pos is set to -1.
                            if (initialText == "\u0008")
                            {
                                initialText = String.Empty;
                                inputFormatRuns[0].Pos = -1;
                            }
                            InplaceEdit.TextWithFormat = TextWithFormat.Create(initialText, inputFormatRuns);
                            InplaceEdit.IsModified = true;
                        }
                        // The caret goes to the end of the typed text before autocomplete is
                        // offered for it.
                        InplaceEdit.Select(initialText.Length, 0);

                        InplaceEdit.AutoComplete(initialText);
                    }
                    InplaceEdit.EndChange();
                }
                
                // Moving keyboard focus into the editor makes later keystrokes go to it, and also
                // makes the check above skip any further start requests until focus leaves.
                Keyboard.Focus(InplaceEdit);
            }
        }

        private void Initialize()
        {
            GlobalControlEvents.RequestCellEditing += OnRequestCellEditing;
            GlobalControlEvents.RequestResizeRowColumn += OnRequestResizeRowColumn;
            GlobalControlEvents.RequestMovePageBreak += OnRequestMovePageBreak;
            GlobalControlEvents.RequestResizePrintArea += OnRequestResizePrintArea;
            // Tells listeners that the overlay is now active; Shutdown sends the matching false.
            GlobalControlEvents.OnOverlayStateChanged(this, new BooleanEventArgs(true));

            xTouchSelectionBox.SelectionBoxChanged += TouchSelectionBox_SelectionChanged;
            xTouchSelectionManipulatorsAutoFill.SelectionBoxChanged += TouchSelectionManipulatorsAutoFill_SelectionBoxChanged;
        }

        void TouchSelectionBox_SelectionChanged(SelectionBoxChangeArg arg)
        {
            // The argument's Original is replaced by the position of the dragged handle, start or
            // end, so the forwarding code works from where that handle sits.
            if (arg.IsStartEdge)
                arg.Original = xTouchSelectionBox.StartThumbHandle;
            else
                arg.Original = xTouchSelectionBox.EndThumbHandle;
            TapSelectionChange(arg);
        }

        /// <summary>
        /// Same path as the touch box, but the selection is forwarded as a mouse selection.
        /// </summary>
        void ReferenceLayerControl_SelectionBoxChanged(SelectionBoxChangeArg arg)
        {
            TapToMouseSelectionChange(arg);
        }

        void TapSelectionChange(SelectionBoxChangeArg arg)
        {
            // Changes that arrive while SelectionChanging is set are dropped, which stops a
            // selection update from feeding back into itself. Once the flag is set below, every
            // exit path must clear it again, including the NaN return.
            if (ViewModelsFactory.SelectionViewModel.SelectionChanging)
                return;

            if (!arg.Original.HasValue)
                return;
            ViewModelsFactory.SelectionViewModel.SelectionChanging = true;
            if (arg.IsStartEdge)
            {
                if (MainExcelView != null)
                {
                    // A starting drag selects at the handle's own point with the start flag set;
                    // later moves add Direction and pass on whether the drag is completed.
                    if (arg.TextSelectionStarted)
                    {
                        Point origin = arg.Original.Value;
                        MainExcelView.SelectWithTap(origin, true, false);
                    }
                    else if (arg.Original.HasValue)
                    {
                        Point origin = arg.Original.Value;
                        // A NaN handle position gives no usable point, so the change is abandoned
                        // after clearing the flag.
                        if (double.IsNaN(origin.X) || double.IsNaN(origin.Y))
                        {
                            ViewModelsFactory.SelectionViewModel.SelectionChanging = false;
                            return;
                        }
                        // Direction is added only when both parts are numbers; for example, a
                        // handle at (100, 40) moved by (20, 0) selects at (120, 40), while a NaN
                        // direction selects at the handle itself.
                        if (!double.IsNaN(arg.Direction.X) && !double.IsNaN(arg.Direction.Y))
                            origin = origin + arg.Direction;
                        MainExcelView.SelectWithTap(origin, false, arg.TextSelectionCompleted);
                    }
                }
            }
            else
            {
                if (MainExcelView != null)
                {
                    if (arg.TextSelectionStarted)
                    {
                        Point origin = arg.Original.Value;
                        MainExcelView.SelectWithTap(origin, true, false);
                    }
                    else if (arg.Original.HasValue)
                    {
                        Point origin = arg.Original.Value;
                        if (double.IsNaN(origin.X) || double.IsNaN(origin.Y))
                        {
                            ViewModelsFactory.SelectionViewModel.SelectionChanging = false;
                            return;
                        }
                        if (!double.IsNaN(arg.Direction.X) && !double.IsNaN(arg.Direction.Y))
                            origin = origin + arg.Direction;
                        MainExcelView.SelectWithTap(origin, false, arg.TextSelectionCompleted);
                    }
                }
            }

            ViewModelsFactory.SelectionViewModel.SelectionChanging = false;
        }

        void TapToMouseSelectionChange(SelectionBoxChangeArg arg)
        {
            // Mirrors TapSelectionChange with SelectWithMouse, except that Direction is added
            // without checking it or the origin for NaN.
            if (ViewModelsFactory.SelectionViewModel.SelectionChanging)
                return;

            if (!arg.Original.HasValue)
                return;
            ViewModelsFactory.SelectionViewModel.SelectionChanging = true;
            if (arg.IsStartEdge)
            {
                if (MainExcelView != null)
                {
                    if (arg.TextSelectionStarted)
                    {
                        Point origin = arg.Original.Value;
                        MainExcelView.SelectWithMouse(origin, true, false);
                    }
                    else
                    {
                        Point origin = arg.Original.Value + arg.Direction;
                        MainExcelView.SelectWithMouse(origin, false, arg.TextSelectionCompleted);
                    }
                }
            }
            else
            {
                if (MainExcelView != null)
                {
                    if (arg.TextSelectionStarted)
                    {
                        Point origin = arg.Original.Value;
                        MainExcelView.SelectWithMouse(origin, true, false);
                    }
                    else
                    {
                        Point origin = arg.Original.Value + arg.Direction;
                        MainExcelView.SelectWithMouse(origin, false, arg.TextSelectionCompleted);
                    }
                }
            }

            ViewModelsFactory.SelectionViewModel.SelectionChanging = false;
        }

        void TouchSelectionManipulatorsAutoFill_SelectionBoxChanged(SelectionBoxChangeArg arg)
        {
            // Autofill handle moves are handled only in fill tap mode and are guarded by the same
            // SelectionChanging flag.
            if (!ViewModelsFactory.SelectionViewModel.IsInFillTapMode)
                return;

            if (ViewModelsFactory.SelectionViewModel.SelectionChanging)
                return;

            ViewModelsFactory.SelectionViewModel.SelectionChanging = true;
            var origin = xTouchSelectionManipulatorsAutoFill.StartThumbHandle;

            if (MainExcelView != null)
            {
                Point point;
                if (arg.TextSelectionStarted)
                {
                    point = xTouchSelectionManipulatorsAutoFill.EndThumbHandle;
                    MainExcelView.SelectWithTap(point, true, false);
                }
                else
                {
                    // Both edges start from the end handle: a start-edge drag moves only
                    // vertically and an end-edge drag only horizontally. With the end handle at
                    // (200, 80) and a direction of (15, 30), the start edge gives (200, 110) and
                    // the end edge gives (215, 80).
                    if (arg.IsStartEdge)
                        point = xTouchSelectionManipulatorsAutoFill.EndThumbHandle + new Vector(0, arg.Direction.Y);
                    else
                        point = xTouchSelectionManipulatorsAutoFill.EndThumbHandle + new Vector(arg.Direction.X, 0);

                    MainExcelView.SelectWithTap(point, false, arg.TextSelectionCompleted);
                }

                // A completed autofill drag leaves fill tap mode, so later handle moves are
                // ignored until the mode is entered again.
                if (arg.TextSelectionCompleted)
                    ViewModelsFactory.SelectionViewModel.IsInFillTapMode = false;
            }
            ViewModelsFactory.SelectionViewModel.SelectionChanging = false;
        }

        /// <summary>
        /// Undoes the subscriptions made in Initialize and announces the overlay inactive.
        /// </summary>
        void Shutdown()
        {
            GlobalControlEvents.RequestCellEditing -= OnRequestCellEditing;
            GlobalControlEvents.RequestResizeRowColumn -= OnRequestResizeRowColumn;
            GlobalControlEvents.RequestMovePageBreak -= OnRequestMovePageBreak;
            GlobalControlEvents.OnOverlayStateChanged(this, new BooleanEventArgs(false));
        }

        private void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.DeleteSelectedDrawing();
        }

        private void ShapeEditorView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The edit command runs only when CanExecute allows it for this element.
            if (ExcelCommands.EditObject.CanExecute(null, this))
                ExcelCommands.EditObject.Execute(null, this);
        }

        private void TouchSelectionManipulators_SelectionBoxChanged(SelectionBoxChangeArg arg)
        {
            // Incremental moves are ignored when the editor has no selection start or end, or when
            // the horizontal movement is under 0.01; a completed drag always goes through.
            if (!arg.TextSelectionCompleted &&
                (!InplaceEdit.SelectionStartPosition.HasValue || 
                !InplaceEdit.SelectionEndPosition.HasValue || 
                Math.Abs(arg.Direction.X) < .01))
                    return;

            InplaceEdit.MoveSelection(arg.Direction, arg.IsStartEdge, arg.TextSelectionCompleted);
        }

        private void TouchSelectionRowManipulator_RowPositionChanged(PositionChangeArg arg)
        {
            // Only a completed drag changes the sheet. Direction.Y is in screen pixels and is
            // divided by the zoom, so 60 pixels at zoom 1.5 sends 40 to ResizeRow for the active
            // cell's row.
            if (arg.ChangeCompleted)
            {
                int row = ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell.Row;
                double height = arg.Direction.Y / ViewModelsFactory.ZoomViewModel.Zoom;
                ExcelLib.ResizeRow(row, height);
            }
        }

        private void TouchSelectionColumnManipulator_ColumnPositionChanged(PositionChangeArg arg)
        {
            if (arg.ChangeCompleted)
            {
                // Same as the row case, with Direction.X and the active cell's column.
                int col = ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell.Col;
                double width = arg.Direction.X / ViewModelsFactory.ZoomViewModel.Zoom;
                ExcelLib.ResizeColumn(col, width);
            }
        }

        private void OnRequestMovePageBreak(Object sender, RequestMovePageBreakArg args)
        {
            if (ViewModelsFactory.SelectionViewModel.SelectionByFinger)
                return;

            PageBreakMover PageBreakMover = this.PageBreakMover;

            // ExcelView must be assigned before setup, because setup calls PrepareForScrolling on
            // it; setup also captures the mouse, and the mover hides itself when capture is lost.
            PageBreakMover.ExcelView = MainExcelView;
            PageBreakMover.MinRC = args.MinRC;
            PageBreakMover.MaxRC = args.MaxRC;
            PageBreakMover.Visibility = Visibility.Visible;

            PageBreakMover.setup(
                args.startMousePoint,
                args.IsVertical, 
                args.startCell,
                args.MinPos, args.MaxPos, args.StartPos);

        }
        private void OnRequestResizePrintArea(Object sender, RequestResizePrintAreaArg args)
        {
            if (ViewModelsFactory.SelectionViewModel.SelectionByFinger)
                return;

            // As with the page break mover, the view is assigned before setup so the resizer has
            // it from the start of the drag.
            PrintAreaResizer PrintAreaResizer = this.PrintAreaResizer;

            PrintAreaResizer.Visibility = Visibility.Visible;
            PrintAreaResizer.ExcelView = MainExcelView;
            PrintAreaResizer.setup(args);
        }
    }
}
