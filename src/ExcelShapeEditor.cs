/*
 * Lays a WPF layer over an Excel sheet view that hit-tests, selects, drags, text-edits and inserts
 * drawing shapes, handing model-space work to the editor view model and to ExcelLib. Mouse
 * handlers take one of two paths. InsertShapeSelected arms a shape type, then press, move and
 * release begin, resize and end the insert. Otherwise the same events drive selection, dragging
 * and text editing. Global events for load, sheet, zoom, RTL, selection, removal and redraw
 * rebuild the UI-to-model transform through SetDocumentViewPort and resync the selection. Pending
 * text edits are committed before closing, saving or starting an insert.
 */
namespace Spreadsheet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ExcelApp;
    using ExcelLibInterop;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using DocumentLibrary;
    using MSAppNS;
    using MSAppNS.Utils;
    using MSAppNS.ResourceManagement;
    using Spreadsheet.EventSources;
    using Spreadsheet.ViewModels;
    using Spreadsheet.Views;
    using Spreadsheet.Views.AutomationPeers;
    using TextEditing;
    using MobiSystems.Wpf;
    using System.Windows.Automation.Peers;
    using MobiSystems.Wpf.Enums;
    using Point = System.Windows.Point;

    public class ExcelShapeEditor : ShapeEditor
    {
        /// <summary>
        /// Keys that block typing from starting a text edit. OnEditorKeyDown asks
        /// Keyboard.IsKeyDown for each key rather than looking at e.Key, so holding Shift while
        /// pressing a letter also keeps editing from starting.
        /// </summary>
        private static readonly Key[] IGNORE_KEYS = { Key.LeftAlt, Key.LeftCtrl, Key.LeftShift, Key.RightAlt, Key.RightCtrl, Key.RightShift, Key.Left, Key.Right, Key.Up, Key.Down, Key.Back, Key.Delete, Key.Apps, Key.Tab, Key.Escape };
        /// <summary>
        /// Uniform scale appended last to the UI-to-model transform: at 100% zoom with no scroll,
        /// UI point (100, 40) maps to model point (75, 30).
        /// </summary>
        public static readonly double PPT_TO_WPF = 0.75;

        /// <summary>
        /// Registered with a default of true.
        /// </summary>
        public static readonly DependencyProperty RenderSelectedProperty = DependencyProperty.Register("RenderSelected", typeof(bool), typeof(ExcelShapeEditor), new PropertyMetadata(true));
      
        /// <summary>
        /// Id of an unselected hyperlinked shape pressed with no modifier keys. OnLeftMouseUp
        /// follows the link only if the release hits the same id, then clears the field.
        /// </summary>
        private uint? clickOnHiperlinkShapeId = null;
        /// <summary>
        /// UI-to-model transform. SetDocumentViewPort replaces the whole object and UIToModel
        /// exposes it.
        /// </summary>
        private TransformGroup _excelTransormation;
        /// <summary>
        /// Whether this editor last saw a text edit active. selectionChanged uses it to keep the
        /// text selection and, when set, to commit changes through actionCommitChanges.
        /// </summary>
        private bool _textEditInProgress = false;
        /// <summary>
        /// Set only while OnLeftMouseDown raises ObjectSelected, so OnObjectSelected skips the
        /// resync and text-edit start for the event this editor raised itself.
        /// </summary>
        private bool _changingInternal = false;
        /// <summary>
        /// Armed shape type. INVALID means no insert is pending; HasShapeToInsert and
        /// InsertShapeInProgress both derive from it.
        /// </summary>
        private ShapeType _shapeType = ShapeType.INVALID;
        /// <summary>
        /// Becomes true once the insert pointer moves more than 3 model units on either axis.
        /// EndInsertShape uses it to choose between finishing the drawn shape and inserting an auto
        /// shape at the start point.
        /// </summary>
        private bool _shapeDragged = false;
        private ExcelViewROIAutomationPeer _automationPeer = null;
        
        /// <summary>
        /// Line-end kinds passed to both ExcelLib insert paths along with the shape type.
        /// </summary>
        private LineEndType _shapeHead = LineEndType.NONE;
        private LineEndType _shapeTail = LineEndType.NONE;
        /// <summary>
        /// Model-space start of the insert drag. X = -1 means armed but not yet pressed, which is
        /// how InsertShapeInProgress tells arming apart from drawing.
        /// </summary>
        public Point _startInsertShapePoint = new Point(-1, -1);

        public ExcelView ExcelView { get; set; }

        public bool RenderSelected
        {
            get { return (bool)this.GetValue(RenderSelectedProperty); }
            set { this.SetValue(RenderSelectedProperty, value); }
        }
      

        /// <summary>
        /// Wires mouse and key handlers, subscribes to global document events, registers with the
        /// selection view model, binds clipboard commands to the editor view model and adds Ctrl+D
        /// for DuplicateShape.
        /// </summary>
        public ExcelShapeEditor()
        {
            this.Background = Brushes.Transparent;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.MouseLeftButtonDown += OnLeftMouseDown;
            this.MouseMove += OnMouseMove;
            this.MouseLeftButtonUp += OnLeftMouseUp;
            this.KeyUp += OnEditorKey;
            this.KeyDown += OnEditorKeyDown;
            this.IsVisibleChanged += OnVisibleChanged;

            // An empty TransformGroup maps points unchanged until SetDocumentViewPort builds the
            // real transform.
            _excelTransormation = new TransformGroup();
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
            GlobalControlEvents.ActiveSheetChanged += OnActiveSheetChanged;

            // Zoom and RTL changes only need the transform and flow direction rebuilt, so they
            // reuse SetDocumentViewPort directly.
            GlobalControlEvents.ZoomChanged += SetDocumentViewPort;
            
            GlobalControlEvents.ActiveSheetRtlChanged += SetDocumentViewPort;

            GlobalControlEvents.ObjectSelected += OnObjectSelected;
            GlobalControlEvents.ObjectRemoved += OnObjectRemoved;
            GlobalControlEvents.SelectedObjectNeedsRedraw += OnSelectedObjectNeedsRedraw;
            GlobalControlEvents.WindowIsClosing += OnWindowIsClosing;
            GlobalControlEvents.StartSaveFile += OnStartSaveFile;

            // Gives the selection view model a reference to this editor.
            ViewModelsFactory.SelectionViewModel.ExcelShapeEditor = this;
            // Cut, Copy and Paste run on ExcelShapeEditorViewModel, and their CanExecute mirrors
            // its CanCut, CanCopy and CanPaste flags.
            AddTextCommandBinding(ApplicationCommands.Cut,
                (s, e) => ((ExcelShapeEditorViewModel)EditorViewModel).DoCut(s, e),
                (s, e) => e.CanExecute = ((ExcelShapeEditorViewModel)EditorViewModel).CanCut);
            AddTextCommandBinding(ApplicationCommands.Copy,
                (s, e) => ((ExcelShapeEditorViewModel)EditorViewModel).DoCopy(s, e),
                (s, e) => e.CanExecute = ((ExcelShapeEditorViewModel)EditorViewModel).CanCopy);
            AddTextCommandBinding(ApplicationCommands.Paste,
                (s, e) => ((ExcelShapeEditorViewModel)EditorViewModel).DoPaste(s, e),
                (s, e) => e.CanExecute = ((ExcelShapeEditorViewModel)EditorViewModel).CanPaste);
            InputBindings.Add(new KeyBinding(OfficeCommandsBase.DuplicateShape, Key.D, ModifierKeys.Control));

            ViewModelsFactory.ShapeFormatViewModel.LoadThemeColors();
        }

        /// <summary>
        /// Redraws the hover image and selection adorners whenever the view model reports a text
        /// selection change.
        /// </summary>
        public void OnTextSelected(object sender, EventArgs args)
        {
            Draw();
        }

        /// <summary>
        /// Each time the view model is replaced, OnTextSelected is attached to the new one.
        /// </summary>
        protected override void EditorViewModelChanged()
        {
            base.EditorViewModelChanged();
            ((TextEditorViewModel)EditorViewModel).TextSelected += OnTextSelected;
        }


        /// <summary>
        /// Text commands are enabled only while a shape's text is being edited and the base also
        /// allows them.
        /// </summary>
        protected override bool CanExecuteTextCommand
        {
            get
            {
                return ((TextEditorViewModel)EditorViewModel).IsEditingText && base.CanExecuteTextCommand;
            }
        }

        /// <summary>
        /// Theme colors are reloaded for the newly loaded document before the transform is rebuilt
        /// for its active sheet.
        /// </summary>
        public void OnDocumentLoaded(object sender, EventArgs args)
        {
            ViewModelsFactory.ShapeFormatViewModel.LoadThemeColors();
            SetDocumentViewPort(sender, args);
        }

        /// <summary>
        /// On a sheet switch, an armed insert is cancelled and disarmed if ExcelLib reports that
        /// shapes can't be inserted on the new sheet.
        /// </summary>
        public void OnActiveSheetChanged(object sender, EventArgs args)
        {
            if (_shapeType != ShapeType.INVALID && !ExcelLib.CanInsertShape())
            {
                if (HasShapeToInsert)
                    CancelInsertShape();
                _shapeType = ShapeType.INVALID;
            }
            SetDocumentViewPort(sender, args);
        }

        /// <summary>
        /// Stops any active text edit. _textEditInProgress then records whether editing actually
        /// ended.
        /// </summary>
        private void checkForAndApplyChanges()
        {
            if (((TextEditorViewModel)EditorViewModel).IsEditingText)
            {
                ((TextEditorViewModel)EditorViewModel).StopTextEditing();
                _textEditInProgress = ((TextEditorViewModel)EditorViewModel).IsEditingText;
            }
        }

        private void OnWindowIsClosing(object sender, EventArgs e)
        {
            checkForAndApplyChanges();
        }

        private void OnStartSaveFile(object sender, EventArgs e)
        {
            checkForAndApplyChanges();
        }

        /// <summary>
        /// Builds the transform as: translate by the zoom-scaled scroll offset, undo the zoom, then
        /// apply PPT_TO_WPF. Example at zoom 200 with scroll (10, 20): UI (0, 0) becomes (20, 40),
        /// then (10, 20), then (7.5, 15). Flow direction follows the active sheet's RTL flag.
        /// </summary>
        public void SetDocumentViewPort(object sender, EventArgs args)
        {
            ExcelLibInterop.Point viewportOrigin = ExcelLib.baseView.getScrollOffset();
            UInt32 rap = ExcelLib.GetActiveSheetZoomScale();
            // A zero zoom is treated as 100%, which keeps 100.0 / rap finite.
            if (rap == 0)
                rap = 100;

            _excelTransormation = new TransformGroup();
            if (ExcelLib.IsActiveSheetRtl == false)
                FlowDirection = FlowDirection.LeftToRight;
            else
                FlowDirection = FlowDirection.RightToLeft;

            _excelTransormation.Children.Add(new TranslateTransform(viewportOrigin.X * rap / 100, viewportOrigin.Y * rap / 100));
            // At 100% this scale would be 1, so it is left out.
            if (rap != 100)
                _excelTransormation.Children.Add(new ScaleTransform(100.0/rap, 100.0/rap));
            _excelTransormation.Children.Add(new ScaleTransform(PPT_TO_WPF, PPT_TO_WPF));
        }

        public override GeneralTransform UIToModel
        {
            get
            {
                return _excelTransormation;
            }
        }

        /// <summary>
        /// Hit-tests true only where a sheet shape lies under the current model point with
        /// non-negative coordinates. Elsewhere the editor returns no hit, so clicks reach the
        /// elements below.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            Point pt = ModelPoint;
            if (pt.X >= 0 && pt.Y >= 0 && EditorViewModel.SheetHitShape(pt) != null)
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            return null;
        }

        /// <summary>
        /// The right-button release goes to ExcelView when one is set.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            ExcelView?.mouseRightButtonUp(e);
        }

        /// <summary>
        /// An armed insert starts drawing at the press point. A plain press on an unselected
        /// hyperlinked shape is deferred to the release. Any other press updates the selection,
        /// handles double-clicks, announces the selection and captures the mouse.
        /// </summary>
        public void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (HasShapeToInsert && !InsertShapeInProgress)
            {
                BeginInsertShape(this.PointToScreen(e.GetPosition(this)));
                return;
            }

            Point pt = ModelPoint;
            clickOnHiperlinkShapeId = null;
            if (pt.X >= 0 && pt.Y >= 0)
            {
                // The drag origin that OnMouseMove compares against through OffsetInModel.
                // OnLeftMouseUp clears it.
                DragStart = UIPoint;

                // Focus is taken only when no text edit is active.
                if (!((TextEditorViewModel)EditorViewModel).IsEditingText)
                    this.Focus();
                Shape shape = EditorViewModel.SheetHitShape(ModelPoint);
                // A link press takes no selection and no capture and is marked handled, so the
                // link opens on release rather than on the press.
                if (!(ShapeEditor.CtrlDown || ShapeEditor.ShiftDown || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                    && shape != null
                    && shape.hasHyperlink()
                    && !ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.isSelected(shape.getShapeId(), ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.getSelectedSheetIndex()))
                {
                    e.Handled = true;
                    DragStart = null;
                    clickOnHiperlinkShapeId = shape.getShapeId().getValue();
                    return;
                }

                // Used below to tell a double-click that left the selection count unchanged.
                int lastSelectionCount = Selections.Count;

                // Any running text edit is stopped before the selection is updated.
                if (((TextEditorViewModel)EditorViewModel).IsEditingText)
                {
                    ((TextEditorViewModel)EditorViewModel).StopTextEditing();
                    _textEditInProgress = ((TextEditorViewModel)EditorViewModel).IsEditingText;
                }

                AddShapeSelection(e.ClickCount);

                // A modifier-free double-click that keeps the selection count tries text editing
                // at the end first, then the chart format side bar, then the shape format side
                // bar, taking the first that can run.
                if (e.ClickCount == 2
                    && !((TextEditorViewModel)EditorViewModel).IsEditingText
                    && !ShapeEditor.CtrlDown && !ShapeEditor.ShiftDown
                    && lastSelectionCount == Selections.Count)
                {
                    if (((TextEditorViewModel)EditorViewModel).CanEditText)
                    {
                        ((TextEditorViewModel)EditorViewModel).StartTextEditingAtEnd();
                    }
                    else if (ExcelCommands.FormatChartSideBar.CanExecute(null, null))
                    {
                        ExcelCommands.FormatChartSideBar.Execute(null, null);
                    }
                    else if (ExcelCommands.FormatShapeSideBar.CanExecute(null, null))
                    {
                        ExcelCommands.FormatShapeSideBar.Execute(null, null);
                    }
                }

                _textEditInProgress = ((TextEditorViewModel)EditorViewModel).IsEditingText;


                // The value int.MaxValue - 1 reaches other subscribers. _changingInternal makes
                // this editor's own OnObjectSelected skip its resync.
                _changingInternal = true;
                GlobalControlEvents.OnObjectSelected(this, int.MaxValue - 1);
                _changingInternal = false;

                // Capture makes the move and release events arrive even when the pointer leaves
                // the editor.
                this.CaptureMouse();
            }
        }

        /// <summary>
        /// While drawing, the insert shape is resized. While armed, only the insert cursor is
        /// shown. During a drag, the handler selects by area, extends the text selection, or moves
        /// the selected shapes. After that, the cursor is chosen from what lies under the pointer.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (InsertShapeInProgress)
            {
                ResizeInsertShape(this.PointToScreen(e.GetPosition(this)));
                return;
            }

            if (HasShapeToInsert)
            {
                this.Cursor = ExcelCursors.InsertShapeCursor;
                return;
            }

            if (DragStart != null)
            {
                // A zero offset means the pointer has not moved in model space since DragStart, so
                // nothing is changed.
                Point p = OffsetInModel;
                if (p.X != 0 || p.Y != 0)
                {
                    if (!((TextEditorViewModel)EditorViewModel).HasSelectedShape)
                    {
                        DoShapeSelection();
                    }
                    else if (((TextEditorViewModel)EditorViewModel).IsEditingText)
                    {
                        ((TextEditorViewModel)EditorViewModel).ExtendSelection(ModelPoint);
                    }
                    else
                    {
                        // BeginChangingShape runs once per drag; later moves reuse the open change
                        // until OnLeftMouseUp commits it.
                        if (!((TextEditorViewModel)EditorViewModel).IsPerformingChanges)
                        {
                            BeginChangingShape();
                        }
                        EditorViewModel.ChangeSelectedShapePosition(p);
                    }
                }
            }

            // Cursor selection also runs after drag handling: IBeam over text, Arrow over empty
            // sheet, SizeAll over a plain shape.
            if (EditorViewModel.IsOverText(ModelPoint))
            {
                this.Cursor = Cursors.IBeam;
                return;
            }

            Shape MouseShape = EditorViewModel.SheetHitShape(ModelPoint);
            if (MouseShape == null)
            {
                this.Cursor = Cursors.Arrow;
                return;
            }
            else if (!(MouseShape.hasHyperlink()))
            {
                this.Cursor = Cursors.SizeAll;
                // Leaving a hyperlinked shape for a plain one hides the link display.
                ExcelView.DisplayHyperlink(false, new Point(0, 0));
                return;
            }

            // A selected hyperlinked shape shows the move cursor; an unselected one shows Hand,
            // since a click on it follows the link.
            if (ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.isSelected(MouseShape.getShapeId(), ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.getSelectedSheetIndex()))
            {
                this.Cursor = Cursors.SizeAll;
            }
            else
            {
                this.Cursor = Cursors.Hand;
            }

            // The link display is placed at the pointer, converted from this editor to ExcelView
            // coordinates through screen space.
            ExcelView.DisplayHyperlink(true,
                    ExcelView.PointFromScreen(this.PointToScreen(e.GetPosition(this))));
        }

        private void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release during drawing only completes the insert.
            if (InsertShapeInProgress)
            {
                EndInsertShape();
                return;
            }
            Shape mouseShape = EditorViewModel.SheetHitShape(ModelPoint);

            bool multiSelectShape = ShapeEditor.CtrlDown
                                        || ShapeEditor.ShiftDown
                                        || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);

            // The link opens only when the release lands on the same shape as the press. The event
            // is marked handled either way.
            if (clickOnHiperlinkShapeId != null)
            {
                if(mouseShape != null && clickOnHiperlinkShapeId == mouseShape.getShapeId().getValue())
                    ExcelView.followHiperLink((int)clickOnHiperlinkShapeId.Value);
                e.Handled = true;
                clickOnHiperlinkShapeId = null;
            }
            if (DragStart != null)
            {
                // A press and release at the same UI point on a shape group re-runs the sheet hit
                // with click count 1. Otherwise the handler clears an empty selection, commits a
                // pending shape change, or ends a text selection drag.
                if(ClickOnShapeGroup && DragStart.Value.X == UIPoint.X && DragStart.Value.Y == UIPoint.Y)
                    EditorViewModel.SheetHit(ModelPoint, 1, MultiSelection);
                else if (!((TextEditorViewModel)EditorViewModel).HasSelectedShape)
                    RemoveShapeSelection();
                else if (((TextEditorViewModel)EditorViewModel).IsPerformingChanges && !((TextEditorViewModel)EditorViewModel).IsEditingText)
                    CommitChangingShape();
                else if(((TextEditorViewModel)EditorViewModel).IsEditingText)
                    ((TextEditorViewModel)EditorViewModel).StopSelection();

                // Drag state and capture are reset after any drag that began on the sheet.
                TouchUIPoint = null;
                DragStart = null;
                this.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Starts editing the selected shape's text on a key press when it holds no text edit yet,
        /// accepts text, none of IGNORE_KEYS is down and no mouse drag is active.
        /// </summary>
        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (Visibility != Visibility.Visible)
                return;

            if (((TextEditorViewModel)EditorViewModel).HasSelectedShape && !((TextEditorViewModel)EditorViewModel).IsEditingText && ((TextEditorViewModel)EditorViewModel).CanEditText)
            {
                if (!IGNORE_KEYS.Any(Keyboard.IsKeyDown)) //start typing only for alpha-numeric key
                {
                    if (!DragStart.HasValue)
                    {
                        ((TextEditorViewModel)EditorViewModel).StartTextEditingAtEnd();
                        _textEditInProgress = ((TextEditorViewModel)EditorViewModel).IsEditingText;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on key release. Escape first ends a text edit; a second Escape cancels any armed
        /// insert, clears the selection and broadcasts -1. Backspace without modifiers acts as
        /// Delete.
        /// </summary>
        private void OnEditorKey(object sender, KeyEventArgs e)
        {
            if (Visibility != Visibility.Visible)
                return;
            switch (e.Key)
            {
                case Key.Escape:
                    if (((TextEditorViewModel)EditorViewModel).IsEditingText)
                    {
                        _textEditInProgress = false;
                        ((TextEditorViewModel)EditorViewModel).StopTextEditing();
                        return;
                    }

                    if (HasShapeToInsert)
                        CancelInsertShape();
                    
                    RemoveShapeSelection();
                    GlobalControlEvents.OnObjectSelected(this, -1);
                    return;

                case Key.Back:
                    if (ShapeEditor.CtrlDown || ShapeEditor.ShiftDown || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                        break;
                    goto case Key.Delete;

                case Key.Delete:
                    // Delete removes the selected shapes only outside text editing, so in text
                    // mode it edits the text instead.
                    if (!((TextEditorViewModel)EditorViewModel).IsEditingText
                        && EditingCommands.Delete.CanExecute(null, this))
                    {
                        EditingCommands.Delete.Execute(null, this);
                        e.Handled = true;
                        return;
                    }
                    break;
            }
        }

        protected override void DrawSelections()
        {
            base.DrawSelections();
        }

        /// <summary>
        /// While drawing, previews the new shape. Otherwise, if a shape is selected, renders the
        /// selected shapes and then the adorners. Both pass the render size, the visible model
        /// rectangle and the previous image.
        /// </summary>
        protected override void Draw()
        {
            if (InsertShapeInProgress)
            {
                // The visible model rectangle is the editor's own bounds from (0, 0) to
                // RenderSize, mapped through UIToModel.
                HoverShape.Source = ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.DrawInsertedShape(RenderSize, UIToModel.TransformBounds(new Rect(new Point(), RenderSize))
                                        , false, HoverShape.Source);
                return;
            }

            if (!((TextEditorViewModel)EditorViewModel).HasSelectedShape)
                return; // dont draw a lot of selection stuff

            HoverShape.Source = EditorViewModel.DrawSelectedShapes(RenderSize, UIToModel.TransformBounds(new Rect(new Point(), RenderSize))
                     , HoverShape.Source);
            DrawSelections();

        }

        /// <summary>
        /// Pushes the current Selections ids to the view model. It clears the text selection unless
        /// an edit is tracked, and commits a tracked edit while removing the hover image.
        /// Properties refresh only when the selection goes from empty to non-empty or back.
        /// </summary>
        private void selectionChanged()
        {
            if (!_textEditInProgress && IsVisible)
            {
                (EditorViewModel as ExcelShapeEditorViewModel)?.unselectText();
            }

            List<ShapeIdType> selectedShapeIds = new List<ShapeIdType>();
            foreach (ShapeSelection selection in Selections)
            {
                selectedShapeIds.Add(selection.ShapeId);
            }
            bool hadSelectedShapesBefore = Selections.Count > 0;
            // ids are pushed only once the selection view model has a sheet editor.
            if (ViewModelsFactory.SelectionViewModel.ShapesSheetEditor != null)
                EditorViewModel.ModifyShapeSelection(() => { }, selectedShapeIds);

            if (_textEditInProgress)
            {
                _textEditInProgress = false;
                Children.Remove(HoverShape);
                ViewModelsFactory.SelectionViewModel.actionCommitChanges();
            }

            bool hasSelectedShapesNow = Selections.Count > 0;
            if (hadSelectedShapesBefore != hasSelectedShapesNow)
            {
                ViewModelsFactory.SelectionViewModel.UpdatePropertiesOnObjectSelected();
            }
        }

        /// <summary>
        /// For selections made elsewhere, rebuilds the transform and resyncs. A single editable
        /// text box selected outside a drag goes straight into text editing unless the event value
        /// is int.MaxValue.
        /// </summary>
        private void OnObjectSelected(object sender, IntEventArgs args)
        {
            if (!_changingInternal)
            {
                SetDocumentViewPort(sender, args);
                selectionChanged();

                if (Visibility == Visibility.Visible && 1 == Selections.Count)
                {
                    if (!DragStart.HasValue && ((TextEditorViewModel)EditorViewModel).HasSelectedShape && !((TextEditorViewModel)EditorViewModel).IsEditingText && ((TextEditorViewModel)EditorViewModel).CanEditText
                        && EditorViewModel.IsSelectedShapeTextBox)
                    {
                        if (args.Value != int.MaxValue)
                        {
                            ((TextEditorViewModel)EditorViewModel).StartTextEditingAtEnd();
                        }
                        _textEditInProgress = ((TextEditorViewModel)EditorViewModel).IsEditingText;
                    }
                }
            }

            // The automation peer's rectangle follows every selection event, including this
            // editor's own, and is skipped while the bounding box is empty.
            if (_automationPeer != null)
            {
                Rect roi = (Rect)ExcelLib.SelectedDrawingBoundingBox(true);
                if (roi.Width > 0 && roi.Height > 0)
                    _automationPeer.setRect(roi);
            }
        }

        /// <summary>
        /// Resyncs after a removal and broadcasts -1 once no shape remains selected.
        /// </summary>
        private void OnObjectRemoved(object sender, IntEventArgs args)
        {
            SetDocumentViewPort(sender, args);
            selectionChanged();

            if (!((TextEditorViewModel)EditorViewModel).HasSelectedShape)
                GlobalControlEvents.OnObjectSelected(this, -1);
        }

        private void OnSelectedObjectNeedsRedraw(object sender, IntEventArgs args)
        {
            SetDocumentViewPort(sender, args);

            // A value of -1 also resyncs the selection before the adorners are redrawn.
            if (args.Value == -1)
            {
                selectionChanged();
            }

            DrawSelections();
        }

        /// <summary>
        /// Focus on becoming visible lets the key handlers receive keystrokes.
        /// </summary>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
                this.Focus();
        }

        /// <summary>
        /// A peer is created only when the editor is visible, shapes are selected, automation mode
        /// is Full and the selected drawing has a non-empty bounding box. It is kept so
        /// OnObjectSelected can move its rectangle.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (IsVisible && 0 < Selections.Count && (AutomationMode.Full == AppConfiguration.AutomationMode))
            {
                Rect roi = (Rect)ExcelLib.SelectedDrawingBoundingBox(true);
                if (roi.Width > 0 && roi.Height > 0)
                {
                    _automationPeer = new ExcelViewROIAutomationPeer(AutomationControlType.Button, "ShapeEditor", "SelectedShape", ExcelView, roi);
                    return _automationPeer;
                }
            }
            return null;
        }

        public bool HasShapeToInsert
        {
            get
            {
                return _shapeType != ShapeType.INVALID;
            }
        }

        /// <summary>
        /// True from the press that begins drawing until the insert ends or is cancelled.
        /// </summary>
        public bool InsertShapeInProgress
        {
            get
            {
                return HasShapeToInsert && _startInsertShapePoint.X >= 0;
            }
        }

        /// <summary>
        /// Commits any text edit, maps the press to model space and asks ExcelLib to start the
        /// insert, disarming if it refuses. It then adds a half-transparent, non-hit-testable
        /// preview image, sizes it to the press point and captures the mouse.
        /// </summary>
        public void BeginInsertShape(Point screenPoint)
        {
            checkForAndApplyChanges();

            Point clickOn = this.PointFromScreen(screenPoint);

            _shapeDragged = false;
            _startInsertShapePoint = (this as TextEditor).UIToModel.Transform(clickOn);

            if(!ExcelLib.InsertShapeBegin(_startInsertShapePoint, (int)_shapeType, (int)_shapeHead, (int)_shapeTail))
            {
                _shapeType = ShapeType.INVALID;
                return;
            }

            HoverShape = new Image() { IsHitTestVisible = false, Opacity = 0.5 };
            Children.Add(HoverShape);

            ResizeInsertShape(screenPoint);
            this.Cursor = ExcelCursors.InsertShapeDragCursor;
            
            Draw();
            this.Focus();
            this.CaptureMouse();

        }

        /// <summary>
        /// Example: start (10, 10) and pointer (12, 14) give |dy| = 4 &gt; 3, so the insert counts
        /// as dragged from then on. Shift state is passed to InsertShapeResize on every move.
        /// </summary>
        public void ResizeInsertShape(Point screenPoint)
        {
            Point clickOn = (this as TextEditor).UIToModel.Transform(this.PointFromScreen(screenPoint));

            _shapeDragged = _shapeDragged || ((Math.Abs(_startInsertShapePoint.X - clickOn.X) > 3) || (Math.Abs(_startInsertShapePoint.Y - clickOn.Y) > 3));
            this.Cursor = ExcelCursors.InsertShapeDragCursor;

            ExcelLib.InsertShapeResize(clickOn, Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            Draw();
        }

        /// <summary>
        /// Removes the preview and capture, and disarms before deciding. The armed type is saved
        /// first, since the click-only path still needs it.
        /// </summary>
        public void EndInsertShape()
        {
            ReleaseMouseCapture();
            Children.Remove(HoverShape);
            HoverShape = null;
            var tempShapeType = _shapeType;
            _shapeType = ShapeType.INVALID;
            if (_shapeDragged)
            {
                ExcelLib.InsertShapeEnd();
                return;
            }

            // With no drag, the half-built insert is dropped and an auto shape is inserted at the
            // press point.
            ExcelLib.InsertShapeCancel();
            ExcelLib.InsertAutoShape(_startInsertShapePoint, (int)tempShapeType, (int)_shapeHead, (int)_shapeTail);        
        }

        /// <summary>
        /// Arms an insert. X = -1 makes the next press begin a new draw, and the transform is
        /// refreshed so that press maps correctly.
        /// </summary>
        public void InsertShapeSelected(ShapeType shapeType, LineEndType shapeHead, LineEndType shapeTail)
        {
            SetDocumentViewPort(this, null);
            this.Focus();
            _startInsertShapePoint.X = -1;
            _shapeType = shapeType;
            _shapeHead = shapeHead;
            _shapeTail = shapeTail;
            this.Cursor = ExcelCursors.InsertShapeCursor;
        }

        public void CancelInsertShape()
        {
            // Only a draw in progress has a hover image, capture and pending library insert to
            // undo; an armed type with no press is simply disarmed.
            if (InsertShapeInProgress)
            {
                _shapeType = ShapeType.INVALID;
                this.ReleaseMouseCapture();
                Children.Remove(HoverShape);
                HoverShape = null;
                ExcelLib.InsertShapeCancel();
            }
            _shapeType = ShapeType.INVALID;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Formatting needs at least one selected shape and no armed insert.
        /// </summary>
        public bool CanFormatShape()
        {
            return !HasShapeToInsert && Selections.Count >= 1;
        }

        protected override void WillDisplayContextMenu()
        {
            // Before showing the menu for a selected chart, the chart format view model is
            // refreshed, but only if ChartFormatViewModelOrNull is non-null.
            if((int)SHAPE_DRAG_TYPE.SHAPE_CHART == ExcelLib.SelectedDrawingType() && ViewModelsFactory.ChartFormatViewModelOrNull != null)
                ViewModelsFactory.ChartFormatViewModel.UpdateOnObjectSelected(true);
        }

        /// <summary>
        /// ExcelView's first context item drives the menu properties; both items are returned as a
        /// tuple.
        /// </summary>
        protected override (string item1, string item2) ContextHit()
        {
            Tuple<string, string> actionType = ExcelView.SelectionContextControls();
            ViewModelsFactory.ContextMenuViewModel.EvaluateContextMenuProperties(actionType.Item1);
            return (actionType.Item1, actionType.Item2);
        }

        /// <summary>
        /// Outside text editing, the menu opens at the first selection's top-left, or (0, 0) when
        /// nothing is selected. During editing it opens at the editor's TopLeft.
        /// </summary>
        protected override Point KeyboardContextMenuPosition
        {
            get
            {
                return ((TextEditorViewModel)EditorViewModel).IsEditingText == false  ?
                    Selections.Count > 0 ? Selections[0].TopLeft : new Point() :
                    TopLeft;
            }
        }

    }
}
