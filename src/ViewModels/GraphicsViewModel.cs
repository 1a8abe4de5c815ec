/*
 * Tracks which drawing object the native spreadsheet library has selected. While a chart is
 * selected, it keeps a chart reference-selection mode open, holding the chart's three data ranges
 * locally and editing them through global reference events. Initialize subscribes to the global
 * control events; Shutdown removes them, leaves the mode and clears the selection. Selection,
 * removal, redraw and sheet-selection events decide whether to enter or leave the mode, and the
 * in_select_ref flag makes sure the reference handlers are attached at most once. It also provides
 * the context menu for the selected object type, a deselect command and a one-time setup of auto
 * shapes after a document loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ExcelLibInterop;
using System.Windows;
using DocumentLibrary;
using MSAppNS;
using System.Windows.Input;
using Spreadsheet.EventSources;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels
{
    public class GraphicsViewModel : IBaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The menu and toolbar resources are looked up on first use and then cached in these
        /// fields.
        /// </summary>
        private TwoPartContextMenu _chartContextMenu;
        private TwoPartContextMenu _imageContextMenu;
        private FrameworkElement _chartContextToolbar;
        private bool isImageSelected;
        private bool _autoShapesInitialized = false;

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // INotifyPropertyChanged members

        #region Public Properties

        /// <summary>
        /// Read-only. OnObjectSelected writes the field directly and raises this notification
        /// itself.
        /// </summary>
        public bool IsImageSelected
        {
            get { return isImageSelected; }
        }

        /// <summary>
        /// Returns the image menu when an image is selected and the chart menu otherwise, including
        /// when nothing is selected.
        /// </summary>
        public TwoPartContextMenu ContextMenu
        {
            get
            {
                if (IsImageSelected)
                    return imageContextMenu();

                return chartContextMenu();
            }
        }
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public ICommand DeselectCommand
        {
            get
            {
                return deselectCommand ?? (deselectCommand = new DelegateCommand(DeselectObject));
            }
        }

        public int SelectedObjectId
        {
            get
            {
                return selectedObject;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// -1 means no drawing object is selected, and every check tests for &gt; -1.
        /// </summary>
        private int selectedObject = -1;
        private DelegateCommand deselectCommand;
        private bool in_select_ref = false;
        /// <summary>
        /// Holds the ranges returned by GetChartDataRanges in rotated order: index 0 is the
        /// library's third range, index 1 its first and index 2 its second.
        /// </summary>
        private List<string> chart_ranges = new List<string>(3);
        private bool isInvalidChartSelected;

        #endregion Fields
        public GraphicsViewModel()
        {
            
        }
        /// <summary>
        /// Each subscription here has a matching removal in Shutdown. A newly added event needs
        /// both, or its handler stays attached after Shutdown.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.ObjectSelected += OnObjectSelected;
            GlobalControlEvents.SelectionDidChange += OnSelectionChanged;
            GlobalControlEvents.SelectionChanged += OnSelectionChanged;
            GlobalControlEvents.ObjectRemoved += GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedObjectNeedsRedraw += OnSelectedObjectNeedsRedraw;
            GlobalControlEvents.BrowseForArgStarting += OnBrowseForArgStarting;
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.ChartPreviewRequested += OnChartPreviewRequested;
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
            GlobalControlEvents.ChartRefsChanged += OnChartRefsChanged;
        }


        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.ObjectSelected -= OnObjectSelected;
            GlobalControlEvents.SelectionDidChange -= OnSelectionChanged;
            GlobalControlEvents.SelectionChanged -= OnSelectionChanged;
            GlobalControlEvents.ObjectRemoved -= GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedObjectNeedsRedraw -= OnSelectedObjectNeedsRedraw;
            GlobalControlEvents.BrowseForArgStarting -= OnBrowseForArgStarting;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.ChartPreviewRequested -= OnChartPreviewRequested;
            GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
            GlobalControlEvents.ChartRefsChanged -= OnChartRefsChanged;
            // Leaving the mode also detaches the reference handlers, which only EnterSelectRefMode
            // attaches.
            QuitSelectRefMode();
            this.selectedObject = -1;
        }

        /// <summary>
        /// Disables the bound commands while the document view model reports a long operation.
        /// </summary>
        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// When browsing ends, the object is unlocked and the mode is entered again; re-entry
        /// happens only if an object is still selected.
        /// </summary>
        void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            ExcelLib.LockSelectedObject(false);
            EnterSelectRefMode();
        }

        /// <summary>
        /// While an argument is being browsed, the mode is left and the selected object is locked
        /// in the library.
        /// </summary>
        void OnBrowseForArgStarting(object sender, EventArgs e)
        {
            QuitSelectRefMode();
            ExcelLib.LockSelectedObject(true);
        }

        /// <summary>
        /// Acts only while the mode is active, so repeated calls do nothing further. The reference
        /// view update is posted to the dispatcher and runs after the current handler returns.
        /// </summary>
        private void QuitSelectRefMode()
        {
            if (in_select_ref)
            {
                GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked -= OnReferencePicked;
                GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
                GlobalControlEvents.SelectionBeginsToChange -= OnSelectionBeginsToChange;
                ExcelLib.QuitChartSelectRefMode();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                }));
            }
            in_select_ref = false;
        }

        /// <summary>
        /// Requires an inactive mode and a selected object. If the library returns ranges {A, B,
        /// C}, chart_ranges becomes {C, A, B} and the mode is entered with C, A, B. in_select_ref
        /// is set before the native call so that, if the call fails, QuitSelectRefMode sees an
        /// active mode and detaches the handlers just attached.
        /// </summary>
        private void EnterSelectRefMode()
        {
            if (!in_select_ref && this.selectedObject > -1)
            {
                var ranges = ExcelLibInterop.ExcelLib.GetChartDataRanges();
                chart_ranges = new List<string>() { ranges[2], ranges[0], ranges[1] };
                GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked += OnReferencePicked;
                GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
                GlobalControlEvents.SelectionBeginsToChange += OnSelectionBeginsToChange;
                in_select_ref = true;
                if (!ExcelLib.EnterChartSelectRefMode(chart_ranges[0], chart_ranges[1], chart_ranges[2]))
                {
                    QuitSelectRefMode();
                }
            }
        }

        /// <summary>
        /// Ignores a repeat of the current id. The stored id is read back from the library rather
        /// than taken from args. Only a selected CHART enters the mode; images, invalid charts and
        /// deselection leave it. isImageSelected is written to its field directly, so
        /// IsImageSelected and ContextMenu are notified at the end.
        /// </summary>
        void OnObjectSelected(object sender, IntEventArgs args)
        {
            if (this.selectedObject != args.Value)
            {
                if (this.selectedObject > -1)
                {
                    QuitSelectRefMode();
                }

                this.selectedObject = ExcelLib.getSelectedDrawingIndex();

                // HACK: so that the view is notified that arbitrary ( non or not selected) graphic object have been selected.
                ViewModelsFactory.SelectionViewModel?.UpdateSelectionByFingerVisibility();

                int selected_drawing_type = ExcelLib.SelectedDrawingType();
                this.isImageSelected = this.selectedObject > -1 && selected_drawing_type == ExcelLibInterop.DrawingType.IMAGE;
                this.IsInvalidChartSelected = this.selectedObject > -1 && selected_drawing_type == ExcelLibInterop.DrawingType.INVALIDCHART ;
                if (this.selectedObject > -1 && selected_drawing_type == ExcelLibInterop.DrawingType.CHART)
                {
                    EnterSelectRefMode();

                    // HACK: so that the view is notified a chart objects have been selected.
                    ViewModelsFactory.SelectionViewModel?.UpdateSelectionByFingerVisibility();
                }
                else
                {
                    QuitSelectRefMode();

                    // HACK: so that the view is notified an arbitrary ( non or not selected) graphic object have been selected.
                    ViewModelsFactory.SelectionViewModel?.UpdateSelectionByFingerVisibility();
                }

                OnPropertyChanged("IsImageSelected");
                OnPropertyChanged("ContextMenu");
            }
        }

        /// <summary>
        /// Attached only while the mode is active; it leaves the mode as soon as the sheet
        /// selection starts to change.
        /// </summary>
        void OnSelectionBeginsToChange(object sender, SelectionWillChangeEventArgs e)
        {
            QuitSelectRefMode();

            // HACK: so we can hide the white circles on Phone when a range is pressed. They are shown when selectionDidChange is called.
            // However, it is called when we are in SelectReferences mode, so it short cuts some properties in the library to keep the references and circles.
            ViewModelsFactory.SelectionViewModel?.UpdateSelectionByFingerVisibility();
        }

        /// <summary>
        /// args.pos is one-based into chart_ranges, so pos 1 replaces chart_ranges[0]. A pos or
        /// length of -1 is ignored. The new range is stored as an absolute full address.
        /// </summary>
        void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            if (args.pos != -1 && args.length != -1)
            {
                chart_ranges[args.pos - 1] = new ExcelRange(args.sel).AbsoluteFullAddress;
                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            }
        }

        void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            QuitSelectRefMode();
        }


        /// <summary>
        /// A pos and length of both -1 mark the edit as complete. The ranges are written back in
        /// the library's order (chart_ranges {C, A, B} gives A, B, C), the mode is restarted so it
        /// rereads them, and listeners are told the data range changed. Any other values only
        /// refresh the reference view.
        /// </summary>
        void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            if (args.pos == -1 && args.length == -1)
            {
                ExcelLibInterop.ExcelLib.SetChartDataRanges(chart_ranges[1], chart_ranges[2], chart_ranges[0]);
                QuitSelectRefMode();
                EnterSelectRefMode();
                GlobalControlEvents.OnChartDataRangeChanged(this, EventArgs.Empty);
            }
            else
            {
                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            }
        }

        /// <summary>
        /// Acts only while an object is selected. On an actual change the mode is left, and it is
        /// re-entered, picking up fresh ranges, only when the object is not an image.
        /// </summary>
        void OnSelectionChanged(object arg1, SelectionChangedEventArgs arg2)
        {
            if (this.selectedObject > -1)
            {
                // HACK: so we don't reset the circles on Phone when users drag or release
                // ranges or graphics objects.
                ViewModelsFactory.SelectionViewModel?.UpdateSelectionByFingerVisibility();

                if (arg2.Changed) // when a range is pressed the native draw is fired only when it was modiied not also if it is changed.
                {
                    QuitSelectRefMode();
                    if (!isImageSelected)
                        EnterSelectRefMode();
                }
            }
        }

        /// <summary>
        /// Leaves the mode before the library deselects, so the reference handlers are gone first.
        /// </summary>
        void DeselectObject(object shapeEditor)
        {
            QuitSelectRefMode();
            ExcelLib.DeselectObject();
        }

        /// <summary>
        /// Only removal of the selected object matters. The invalid-chart flag is read from the
        /// library's current selection before the stored id is cleared.
        /// </summary>
        void GlobalControlEvents_ObjectRemoved(object sender, IntEventArgs args)
        {
            if (args.Value == this.selectedObject)
            {
                this.IsInvalidChartSelected = ExcelLibInterop.DrawingType.INVALIDCHART == ExcelLib.SelectedDrawingType();
                this.selectedObject = -1;
                QuitSelectRefMode();
                // HACK: so that the view is notified that arbitrary ( non or not selected) graphic object have been deleted.
                ViewModelsFactory.SelectionViewModel?.UpdateSelectionByFingerVisibility();
            }
        }

        /// <summary>
        /// For an image, the id is first set to -1 so that OnObjectSelected's repeat check passes
        /// and the whole selection is processed again. For other objects, only the reference view
        /// is refreshed.
        /// </summary>
        private void OnSelectedObjectNeedsRedraw(object sender, EventArgs e)
        {
            if (this.selectedObject > -1)
            {
                if (!this.isImageSelected)
                {
                    ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                }
                else
                {
                    int id = this.selectedObject;
                    this.selectedObject = -1;
                    OnObjectSelected(sender, new IntEventArgs(id));
                }
            }
        }

        void OnChartPreviewRequested(object sender, ChartPreviewEventArgs e)
        {
        }
        public void OnDocumentLoaded(object sender, EventArgs args)
        {
            InitShapes();
        }

        /// <summary>
        /// The flag is set only after a non-zero builder is obtained, so a zero builder leaves it
        /// false and the next document load tries again.
        /// </summary>
        public void InitShapes()
        {
            if (!this._autoShapesInitialized)
            {
                IntPtr builder = ExcelLib.getAutoShapesBuilder();

                if (builder != System.IntPtr.Zero)
                {
                    MSAppNS.Controls.AllShapes.AutoShapes = new AutoShapes(builder, false);
                    this._autoShapesInitialized = true;
                }
            }
        }

        private FrameworkElement chartContextToolbar()
        {
            if (this._chartContextToolbar == null)
            {
                this._chartContextToolbar = Application.Current.Resources["ChartContextToolbar"] as FrameworkElement;
            }

            return (this._chartContextToolbar);
        }

        private FrameworkElement imageContextToolbar()
        {
            return null;
        }

        private TwoPartContextMenu chartContextMenu()
        {
            if (this._chartContextMenu == null)
            {
                this._chartContextMenu = Application.Current.Resources["ChartContextMenu"] as TwoPartContextMenu;
            }

            return (this._chartContextMenu);
        }

        /// <summary>
        /// Cached after the first lookup. The image menu's AdditionalPart is assigned from
        /// imageContextToolbar only at that first lookup.
        /// </summary>
        private TwoPartContextMenu imageContextMenu()
        {
            if (this._imageContextMenu == null)
            {
                Object obj = Application.Current.Resources["ImageContexMenu"];
                this._imageContextMenu = (obj as TwoPartContextMenu);
                this._imageContextMenu.AdditionalPart = imageContextToolbar();
            }

            return (this._imageContextMenu);
        }

        /// <summary>
        /// Restarts the mode only when it is active, so that the held ranges are reread from the
        /// library.
        /// </summary>
        private void OnChartRefsChanged(object sender, EventArgs e)
        {
            if (in_select_ref)
            {
                QuitSelectRefMode();
                EnterSelectRefMode();
            }
        }

        /// <summary>
        /// Raises a notification only on a real change. It is written by the selection and removal
        /// handlers.
        /// </summary>
        public bool IsInvalidChartSelected
        {
            get { return isInvalidChartSelected; }
            set { if (value != isInvalidChartSelected) { isInvalidChartSelected = value; OnPropertyChanged("IsInvalidChartSelected"); } }
        }
    }
}
