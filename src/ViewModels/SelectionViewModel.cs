/*
 * Exposes the spreadsheet's current selection to bindings. Geometry, address, merge state and
 * comment state are read from ExcelLib and ExcelLibInterface on every get, so nothing is cached
 * and bindings refresh only when a property change is raised. Initialize hooks six
 * GlobalControlEvents handlers, and Shutdown must remove the same six. A selection event rebuilds
 * Selections, looks up the defined name and re-raises each live property, while object and
 * document events reset or re-raise the shape editor chain. That chain is built lazily:
 * ShapesSheetEditor once a document exists, then ExcelShapeEditorViewModel on top of it, which
 * HandOnShapeEditorViewModel passes to the registered ExcelShapeEditor control.
 * FingerHandlesVisibility depends on SelectionVisibility, which depends on ShapeEditorVisible, so
 * a change to Enabled, SelectionByFinger or the shape selection raises all three through
 * UpdateSelectionByFingerVisibility.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using DocumentLibrary;
using ExcelLibInterop;
using MSAppNS.Controls;
using MobiSystems.Wpf.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Chart;
using Spreadsheet.ViewModels.Ribbon;
using Spreadsheet.ViewModels.SideBars;
using MediaColor = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The current cell selection and the selected shapes: geometry from the library's view,
    /// touch state from the overlay, and the command handlers that act on the selection
    /// (SelectionViewModel.Commands.cs). The main model initializes and shuts it down.
    /// </summary>
    public partial class SelectionViewModel : ISelectionViewModel
    {
        /// <summary>
        /// Starts true, so the selection shows as soon as a document is loaded.
        /// </summary>
        bool enabled = true;
        bool selectionByFinger;
        /// <summary>
        /// Set only through HideFingerHandlesTemporary and read only by FingerHandlesVisibility.
        /// </summary>
        bool fingerHandlesHidden;
        bool isInFillTapMode;
        string selectedDefinedName;
        SCROLLTIP_VIS internalPasteVisible;
        /// <summary>
        /// Null until the control registers itself, so each call on it here goes through ?.
        /// </summary>
        ExcelShapeEditor excelShapeEditor;
        /// <summary>
        /// Cached per document; ResetShapes clears both this and the view model below so the
        /// getters rebuild them for the next document.
        /// </summary>
        ShapesSheetEditor shapesSheetEditor;
        ExcelShapeEditorViewModel excelShapeEditorViewModel;
        /// <summary>
        /// Released and nulled by DoClearClipboardObject on shutdown and on each document load.
        /// </summary>
        ExcelCopyObject copyObject;
        string copyAddress;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Enabled
        {
            get => enabled;
            set
            {
                // An equal value returns early, with no notification and no visibility refresh.
                if (enabled != value)
                {
                    enabled = value;
                    OnPropertyChanged(nameof(Enabled));
                    // SelectionVisibility reads Enabled, and FingerHandlesVisibility reads
                    // SelectionVisibility, so both must be raised again.
                    UpdateSelectionByFingerVisibility();
                }
            }
        }

        /// <summary>
        /// Read live from the library's view on every get; OnSelectionChanged raises the change
        /// that makes bindings read it again.
        /// </summary>
        public System.Windows.Rect BoundingBox => ExcelLibInterface.SelectionBoundingBox;

        public System.Windows.Rect ActiveCellBoundingBox => ExcelLibInterface.ActiveCellBoundingBox;

        /// <summary>
        /// Without a document ActiveRange is not touched and the address is empty.
        /// </summary>
        public string SelectionAddress => ExcelLib.HasDocument ? ExcelLib.ActiveRange.Address : string.Empty;

        public ExcelRange ActiveRange => ExcelLib.ActiveRange;

        public bool HasMerged => ExcelLib.IsSelectionMerged();

        /// <summary>
        /// With a null box list the comparison is null &gt; 1, which is false; so no list or one
        /// box gives false, and two or more boxes give true.
        /// </summary>
        public bool HasMultipleSelection => ExcelLibInterface.SelectionBoundingBoxes?.Count > 1;

        /// <summary>
        /// One box per selected area, rebuilt on every selection change; null before the first.
        /// </summary>
        public ObservableCollection<ReferenceProperties> Selections { get; private set; }

        public bool HasActiveCellComment
        {
            get
            {
                // Asks the library for the active cell's comment on every read; a comment with an
                // author but an empty body still counts, since either part being non-empty gives
                // true.
                ExcelLib.GetComment(out string body, out string author);
                return !string.IsNullOrEmpty(body) || !string.IsNullOrEmpty(author);
            }
        }

        /// <summary>
        /// The defined name that covers the selection, shown in the name box.
        /// </summary>
        public string SelectedDefinedName
        {
            get => selectedDefinedName;
            set
            {
                if (selectedDefinedName != value)
                {
                    selectedDefinedName = value;
                    OnPropertyChanged(nameof(SelectedDefinedName));
                }
            }
        }

        public SCROLLTIP_VIS InternalPasteVisible
        {
            get => internalPasteVisible;
            internal set
            {
                // Compared with Equals, so setting the same value raises nothing.
                if (!internalPasteVisible.Equals(value))
                {
                    internalPasteVisible = value;
                    OnPropertyChanged(nameof(InternalPasteVisible));
                }
            }
        }

        /// <summary>
        /// Set while the overlay moves the selection itself, so its own changes are not fed back.
        /// </summary>
        public bool SelectionChanging { get; set; }

        public bool SelectionByFinger
        {
            get => selectionByFinger;
            set
            {
                if (selectionByFinger != value)
                {
                    selectionByFinger = value;
                    OnPropertyChanged(nameof(SelectionByFinger));
                    // FingerHandlesVisibility reads SelectionByFinger, so the visibilities are
                    // raised again.
                    UpdateSelectionByFingerVisibility();
                }
            }
        }

        public bool IsInFillTapMode
        {
            get => isInFillTapMode;
            set
            {
                if (isInFillTapMode != value)
                {
                    isInFillTapMode = value;
                    OnPropertyChanged(nameof(IsInFillTapMode));
                }
            }
        }

        /// <summary>
        /// A selected drawing index above -1 shows the shape editor; -1 collapses it.
        /// </summary>
        public Visibility ShapeEditorVisible => ExcelLib.getSelectedDrawingIndex() > -1 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// When disabled, without a document, or while a shape is selected, the cell selection
        /// collapses.
        /// </summary>
        public Visibility SelectionVisibility =>
            Enabled && ExcelLib.HasDocument && ShapeEditorVisible != Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The touch handles show for a selection made by finger, except while hidden for a
        /// gesture.
        /// </summary>
        public Visibility FingerHandlesVisibility =>
            SelectionByFinger && !fingerHandlesHidden && SelectionVisibility == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The shape editor control registers itself here when it is built.
        /// </summary>
        public ExcelShapeEditor ExcelShapeEditor
        {
            get => excelShapeEditor;
            set
            {
                // There is no equality check, so every assignment, even of the same control, hands
                // it the current view model again.
                excelShapeEditor = value;
                HandOnShapeEditorViewModel();
            }
        }

        /// <summary>
        /// The library's shapes editor for the loaded document; null without a document.
        /// </summary>
        public ShapesSheetEditor ShapesSheetEditor
        {
            get
            {
                // Built on the first read once a document exists; without one it stays null and is
                // tried again on the next read.
                if (shapesSheetEditor == null && ExcelLib.HasDocument)
                    shapesSheetEditor = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);
                return shapesSheetEditor;
            }
        }

        public ExcelShapeEditorViewModel ExcelShapeEditorViewModel
        {
            get
            {
                // Reading ShapesSheetEditor here may itself create the sheet editor. The field is
                // set before HandOnShapeEditorViewModel runs, so that method's read of this getter
                // finds the cached model instead of building another.
                if (excelShapeEditorViewModel == null && ShapesSheetEditor != null)
                {
                    excelShapeEditorViewModel = new ExcelShapeEditorViewModel(ShapesSheetEditor);
                    HandOnShapeEditorViewModel();
                }
                return excelShapeEditorViewModel;
            }
        }

        /// <summary>
        /// Same instance under a second name; UpdatePropertiesOnObjectSelected raises both names.
        /// </summary>
        public ExcelShapeEditorViewModel ShapeEditorViewModel => ExcelShapeEditorViewModel;

        public ThemeColorsViewModel ThemeColorsViewModel { get; } = new ThemeColorsViewModel();

        /// <summary>
        /// These forward to ViewModelsFactory, so the first read creates and initializes the model
        /// there.
        /// </summary>
        public PivotTableSideBarViewModel PivotsViewModel => ViewModelsFactory.PivotTableSideBarViewModel;

        public BordersFormatRibbonViewModel BordersViewModel => ViewModelsFactory.BordersViewModel;

        public NumberFormatRibbonViewModel NumFormat => ViewModelsFactory.NumberFormatRibbonViewModel;

        public ProtectionFormatRibbonViewModel ProtectionViewModel => ViewModelsFactory.ProtectionViewModel;

        public ChartFormatViewModel ChartFormatViewModel => ViewModelsFactory.ChartFormatViewModel;

        public static MediaColor ToWindowsColor(DrawMLColor color)
        {
            // Resolves the DrawML color with getColor and converts the result to a WPF color.
            return color.getColor().AsMediaColor();
        }

        public void Initialize(ExcelViewModel parent)
        {
            // Both selection events reach the same handler, which ignores events whose args report
            // neither a change nor an update.
            GlobalControlEvents.SelectionChanged += OnSelectionChanged;
            GlobalControlEvents.SelectionDidChange += OnSelectionChanged;
            GlobalControlEvents.ObjectSelected += OnObjectChanged;
            GlobalControlEvents.ObjectRemoved += OnObjectChanged;
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
            GlobalControlEvents.CancelModeRequested += OnCancelModeRequested;
        }

        public void Shutdown(ExcelViewModel parent)
        {
            // Removes exactly the handlers added in Initialize; a handler left attached would keep
            // calling this instance after shutdown.
            GlobalControlEvents.SelectionChanged -= OnSelectionChanged;
            GlobalControlEvents.SelectionDidChange -= OnSelectionChanged;
            GlobalControlEvents.ObjectSelected -= OnObjectChanged;
            GlobalControlEvents.ObjectRemoved -= OnObjectChanged;
            GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
            GlobalControlEvents.CancelModeRequested -= OnCancelModeRequested;
            // The copy marquee and the cached shape editors belong to the document, so they are
            // dropped as well.
            DoClearClipboardObject();
            ResetShapes();
        }

        /// <summary>
        /// Re-announces everything; a WPF binding reads an empty name as "all properties".
        /// </summary>
        public void NotifyAllPropertiesChanged()
        {
            // Selections is rebuilt first, so the broadcast below finds the current boxes.
            UpdateSelections();
            OnPropertyChanged(string.Empty);
        }

        public void UpdateSelectionByFingerVisibility()
        {
            OnPropertyChanged(nameof(ShapeEditorVisible));
            OnPropertyChanged(nameof(SelectionVisibility));
            OnPropertyChanged(nameof(FingerHandlesVisibility));
        }

        public void HideFingerHandlesTemporary(bool hide)
        {
            // Only FingerHandlesVisibility reads this flag, so only it is raised.
            fingerHandlesHidden = hide;
            OnPropertyChanged(nameof(FingerHandlesVisibility));
        }

        public bool CanFormatShape()
        {
            // Returns false while no editor control is registered.
            return excelShapeEditor?.CanFormatShape() ?? false;
        }

        public void InsertShapeSelected(DocumentLibrary.ShapeType type, DocumentLibrary.LineEndType head, DocumentLibrary.LineEndType tail)
        {
            // Does nothing while no editor control is registered.
            excelShapeEditor?.InsertShapeSelected(type, head, tail);
        }

        /// <summary>
        /// Called when the shape selection turns empty or non-empty.
        /// </summary>
        public void UpdatePropertiesOnObjectSelected()
        {
            OnPropertyChanged(nameof(ExcelShapeEditorViewModel));
            OnPropertyChanged(nameof(ShapeEditorViewModel));
            UpdateSelectionByFingerVisibility();
        }

        public void actionCommitChanges()
        {
            // Does nothing until the editor view model has been built.
            excelShapeEditorViewModel?.CommitChanges();
        }

        /// <summary>
        /// Drops the copy marquee and, while the clipboard still holds it, the copied data.
        /// </summary>
        public void DoClearClipboardObject()
        {
            // A second call finds the field already null and does nothing.
            copyObject?.clear();
            copyObject = null;
        }

        /// <summary>
        /// A filter was set or cleared: rows were hidden or shown under the selection.
        /// </summary>
        public void filterChanged()
        {
            GlobalControlEvents.OnFiltersChanged(this);
            // Both flags are true, which passes the guard in OnSelectionChanged, so the boxes and
            // address are rebuilt after rows were hidden or shown.
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
        }

        /// <summary>
        /// The shape editor relies on a view model whenever a document is open, so it is built here
        /// if it is not yet.
        /// </summary>
        void HandOnShapeEditorViewModel()
        {
            // The getter may build the model, and it yields null without a document, in which case
            // nothing is assigned; the control is set only when it holds a different model.
            if (excelShapeEditor != null && ExcelShapeEditorViewModel is ExcelShapeEditorViewModel model && excelShapeEditor.EditorViewModel != model)
                excelShapeEditor.EditorViewModel = model;
        }

        void ResetShapes()
        {
            // Only the caches are cleared here; the raises below make bindings read the lazy
            // getters again, which rebuild for whatever document is loaded at that point.
            shapesSheetEditor = null;
            excelShapeEditorViewModel = null;
            OnPropertyChanged(nameof(ShapesSheetEditor));
            UpdatePropertiesOnObjectSelected();
        }

        void UpdateSelections()
        {
            var boxes = ExcelLibInterface.SelectionBoundingBoxes;
            // A new collection is built each time, so bindings get a new reference when Selections
            // is raised rather than a series of item changes.
            var selections = new ObservableCollection<ReferenceProperties>();
            if (boxes != null)
            {
                for (int i = 0; i < boxes.Count; i++)
                    selections.Add(new ReferenceProperties(i, SystemColors.HighlightColor, boxes[i], 0, 0, i == boxes.Count - 1));
            }
            Selections = selections;
            OnPropertyChanged(nameof(Selections));
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events with neither flag set are ignored.
            if (!e.Changed && !e.Updated)
                return;

            UpdateSelections();
            if (ExcelLib.HasDocument)
            {
                var range = ExcelLib.ActiveRange;
                var document = ViewModelsFactory.DocumentViewModel;
                // The lookup tries AbsoluteFullAddress first and falls back to AbsoluteAddress;
                // when neither matches a name, SelectedDefinedName becomes null. Without a
                // document the previous name is kept.
                SelectedDefinedName = document.GetNameForAddress(range.AbsoluteFullAddress) ?? document.GetNameForAddress(range.AbsoluteAddress);
            }
            // Each of these reads the library live, so all of them are raised after the selection
            // moves.
            OnPropertyChanged(nameof(BoundingBox));
            OnPropertyChanged(nameof(ActiveCellBoundingBox));
            OnPropertyChanged(nameof(SelectionAddress));
            OnPropertyChanged(nameof(ActiveRange));
            OnPropertyChanged(nameof(HasMerged));
            OnPropertyChanged(nameof(HasMultipleSelection));
            OnPropertyChanged(nameof(HasActiveCellComment));
        }

        void OnObjectChanged(object sender, IntEventArgs args)
        {
            // The event's integer is not used; any object selection or removal refreshes the
            // editor bindings.
            UpdatePropertiesOnObjectSelected();
        }

        void OnDocumentLoaded(object sender, EventArgs e)
        {
            // The order matters: the previous document's copy marquee and shape editors are
            // dropped, the new view model is built and handed to the control, and then everything
            // is re-announced so bindings read the new state.
            DoClearClipboardObject();
            ResetShapes();
            HandOnShapeEditorViewModel();
            NotifyAllPropertiesChanged();
        }

        void OnCancelModeRequested(object sender, ModeEventArgs args)
        {
            // Only the format painter mode is handled, and it is stopped only when the library
            // reports that it is active.
            if (args.mode == CurrentMode.FormatPainter && ExcelLib.IsInFormatPainterMode())
                ExcelLib.StopFormatPainter();
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
