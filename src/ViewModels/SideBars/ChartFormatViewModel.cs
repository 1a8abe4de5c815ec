/*
 * Drives the chart formatting side bar by tracking which shape is selected and building sub view
 * models for layout, color scheme, styles, title, legend, data labels, axes and gridlines when
 * that shape is a chart. Initialize subscribes to global selection, chart type and undo/redo
 * events, and Shutdown removes those handlers and detaches the listeners on the layout, styles and
 * color scheme view models, so the two calls must be paired. UpdateOnObjectSelected keeps the last
 * shape id and chart type, skips work when the same shape is reported again unless forced, and
 * then hands off to UpdateElementsPage. UpdateElementsPage recreates the element view models and
 * carries each section's expanded state over. Changes to the selected style or layout run it
 * again. The class also handles the "more options" command, which expands one section and opens
 * the side bar, and it supplies the formula validators passed to the title view model.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DocumentLibrary;
using ExcelLibInterop;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Chart;

namespace Spreadsheet.ViewModels.SideBars
{
    public class ChartFormatViewModel : INotifyPropertyChanged, IChartFormulaValidator
    {
        #region Internal elements
        /// <summary>
        /// Chart type of the last selected chart, used to tell whether a selection is a different
        /// kind of chart; it is reset to I_NoneRange when nothing is selected, so the next chart
        /// selected always counts as new.
        /// </summary>
        private InsertType _chartType = InsertType.I_NoneRange;

        private ChartTitleViewModel _chartTitleViewModel;
        private ChartLegendViewModel _chartLegendViewModel;
        private ChartAxisViewModel _chartHorizontalAxisViewModel;
        private ChartAxisViewModel _chartVerticalAxisViewModel;
        private ChartDataLabelsViewModel _chartDataLabelsViewModel;
        private ChartLayoutViewModel _chartLayoutViewModel;
        private ChartGridlinesViewModel _chartGridlinesViewModel;
        private ChartColorSchemeViewModel _chartColorSchemeViewModel;
        private ChartStylesViewModel _chartStylesViewModel;

        /// <summary>
        /// Id of the shape seen on the last update; it is null after a deselection, so the next
        /// selection never matches it and always triggers a full update.
        /// </summary>
        private ShapeIdType _selectedShapeId = null;
        private bool _isActive = false;
        internal ChartJsonRecorder Recorder { get; set; }
        #endregion

        public bool AreAllSectionsCollapsed
        {
            get { return false; } // forces the off state of the Expand All/Collapse all button at initial display of the page
        }

        public ChartFormatViewModel()
        {

        }

        #region Properties
        /// <summary>
        /// Each section setter raises PropertyChanged only when a different instance is assigned,
        /// so assigning the same view model again does not rebind the UI.
        /// </summary>
        public ChartLayoutViewModel ChartLayoutViewModel
        {
            get => _chartLayoutViewModel;
            set
            {
                if (value != _chartLayoutViewModel)
                {
                    _chartLayoutViewModel = value;
                    RaisePropertyChanged("ChartLayoutViewModel");
                }
            }
        }

        public ChartDataLabelsViewModel ChartDataLabelsViewModel
        {
            get => _chartDataLabelsViewModel;
            set
            {
                if (value != _chartDataLabelsViewModel)
                {
                    _chartDataLabelsViewModel = value;
                    RaisePropertyChanged("ChartDataLabelsViewModel");
                }
            }
        }

        public ChartGridlinesViewModel GridlinesViewModel
        {
            get => _chartGridlinesViewModel;
            set
            {
                if (value != _chartGridlinesViewModel)
                {
                    _chartGridlinesViewModel = value;
                    RaisePropertyChanged("GridlinesViewModel");
                }
            }
        }

        public ChartColorSchemeViewModel ColorSchemeViewModel
        {
            get => _chartColorSchemeViewModel;
            set
            {
                if (value != _chartColorSchemeViewModel)
                {
                    _chartColorSchemeViewModel = value;
                    RaisePropertyChanged("ColorSchemeViewModel");
                }
            }
        }

        public ChartStylesViewModel StylesViewModel
        {
            get => _chartStylesViewModel;
            set
            {
                if (value != _chartStylesViewModel)
                {
                    _chartStylesViewModel = value;
                    RaisePropertyChanged("StylesViewModel");
                }
            }
        }

        public ChartAxisViewModel HorizontalAxisViewModel
        {
            get => _chartHorizontalAxisViewModel;
            set
            {
                if (value != _chartHorizontalAxisViewModel)
                {
                    _chartHorizontalAxisViewModel = value;
                    RaisePropertyChanged("HorizontalAxisViewModel");
                }
            }
        }

        public ChartAxisViewModel VerticalAxisViewModel
        {
            get => _chartVerticalAxisViewModel;
            set
            {
                if (value != _chartVerticalAxisViewModel)
                {
                    _chartVerticalAxisViewModel = value;
                    RaisePropertyChanged("VerticalAxisViewModel");
                }
            }
        }


        public ChartTitleViewModel TitleViewModel
        {
            get => _chartTitleViewModel;
            set
            {
                if (value != _chartTitleViewModel)
                {
                    _chartTitleViewModel = value;
                    RaisePropertyChanged("TitleViewModel");
                }
            }
        }

        public ChartLegendViewModel LegendViewModel
        {
            get => _chartLegendViewModel;
            set
            {
                if (value != _chartLegendViewModel)
                {
                    _chartLegendViewModel = value;
                    RaisePropertyChanged("LegendViewModel");
                }
            }
        }

        /// <summary>
        /// These three come from the shared factory rather than fields; Initialize raises change
        /// notifications for them so bindings pick up the shared instances.
        /// </summary>
        public ChartTypesViewModel ChartTypesViewModel => ViewModelsFactory.ChartTypesViewModel;
        public GraphicsViewModel GraphicsViewModel => ViewModelsFactory.GraphicsViewModel;
        public ChartDataOptionsViewModel ChartDataOptionsViewModel => ViewModelsFactory.ChartDataOptionsViewModel;

        /// <summary>
        /// Hides/Shows the axes section header and Axes Group in the Axes & Gridlines tab
        /// </summary>
        /// <returns>Visible, if should show the section; Collapsed, if shouldn't</returns>
        public Visibility VisibleAxes => _chartHorizontalAxisViewModel != null &&
                                         _chartVerticalAxisViewModel != null &&
                                         _chartVerticalAxisViewModel.CurrentChartType != InsertType.I_Chart_B_Pie ?
                                            Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Checks if the chart has a horizontal axis, which is used to determine if we should show tabs with axes
        /// </summary>
        /// <returns>true, if the horizontal axis exists and is not deleted; false, otherwise</returns>
        public bool HasAnyAxis => _chartHorizontalAxisViewModel?.IsDeleted != false ? false : true;

        /// <summary>
        /// True only while a chart is selected and its drawing type counts as supported; it becomes
        /// false on deselection or when the selection is not a chart.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (value != _isActive)
                {
                    _isActive = value;
                    RaisePropertyChanged("IsActive");
                }
            }
        }

        public bool IsChartSelected
        {
            get
            {
                // A new editor wrapper is built on every read, so the result reflects the current
                // sheet state rather than anything cached here.
                var sse = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);
                var shapedId = sse.getSelectedShapeID(0);
                // A shape id of uint.MaxValue means nothing is selected; no chart editor is
                // requested then, and the property returns false.
                var chartEditor = uint.MaxValue != shapedId.getValue() ? sse.getChartEditor() : null;

                if (chartEditor == null)
                {
                    return false;
                }

                return chartEditor.hasChartSelection();
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Each call adds another handler to the global events, so calling it twice without
        /// Shutdown in between would run every handler twice.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.ObjectSelected += GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.ObjectRemoved += GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedChartTypeChanged += GlobalControlEvents_SelectedChartTypeChanged;
            GlobalControlEvents.UndoRedoFinished += GlobalControlEvents_UndoRedoFinished;

            // Without force, the update is skipped if the selection matches _selectedShapeId; on
            // the first call that field is still null, so a real selection is processed.
            UpdateOnObjectSelected(false);

            RaisePropertyChanged("ChartTypesViewModel");
            RaisePropertyChanged("GraphicsViewModel");
            RaisePropertyChanged("ChartDataOptionsViewModel");
        }

        /// <summary>
        /// Removes the handlers added in Initialize and drops the layout, styles and color scheme
        /// view models, so the next UpdateOnObjectSelected rebuilds them from scratch.
        /// </summary>
        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.ObjectSelected -= GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.ObjectRemoved -= GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedChartTypeChanged -= GlobalControlEvents_SelectedChartTypeChanged;
            GlobalControlEvents.UndoRedoFinished -= GlobalControlEvents_UndoRedoFinished;

            if (ColorSchemeViewModel != null)
            {
                ColorSchemeViewModel.PropertyChanged -= ColorSchemeViewModel_PropertyChanged;
            }
            ColorSchemeViewModel = null;

            if (StylesViewModel != null)
            {
                StylesViewModel.PropertyChanged -= StylesViewModel_PropertyChanged;
            }
            // Pending style previews are stopped before the styles view model is released.
            StylesViewModel?.AbortPreviews();
            StylesViewModel = null;

            if (ChartLayoutViewModel != null)
            {
                ChartLayoutViewModel.PropertyChanged -= ChartLayoutViewModel_PropertyChanged;
            }
            ChartLayoutViewModel = null;
        }

        private void GlobalControlEvents_ObjectRemoved(object sender, IntEventArgs args)
        {

        }

        /// <summary>
        /// Clears the selection, then queues one select call per shape on the dispatcher at
        /// ApplicationIdle, so the shapes become selected only after this method has returned.
        /// </summary>
        public void SelectEveryShape()
        {
            var sheetShapesPtr = ExcelLib.getSheetsShapesEditor();
            var sse = new ShapesSheetEditor(sheetShapesPtr, false);

            sse.clearShapeSelection();

            // select every shape
            foreach (var shape in sse.getShapesInRect(new RectF(0f, 0f, float.MaxValue, float.MaxValue), 0))
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(() =>
                {
                    sse.selectShape(shape.getShapeId(), 0);
                }));
            }
        }

        /// <summary>
        /// Rebuilds the title, legend, data labels, axes and gridlines view models for the current
        /// chart. Each new instance receives the old instance's IsExpanded value, read before the
        /// property is replaced, so open sections stay open across rebuilds.
        /// </summary>
        private void UpdateElementsPage(ShapesSheetEditor she, IChartEditor chartEditor, bool isSupportedChart)
        {
            var haveChartSelection = chartEditor != null && chartEditor.hasChartSelection();

            TitleViewModel = new ChartTitleViewModel(she, TitleViewModel?.IsExpanded ?? false)
            {
                ChartFormulaValidator = this
            };

            LegendViewModel = new ChartLegendViewModel(she, LegendViewModel?.IsExpanded ?? false);

            // Data label positions are only requested when there is a chart selection and the
            // chart is supported. A null or empty list leaves the data labels section null, which
            // hides it.
            var labelPositions = (haveChartSelection && isSupportedChart) ? chartEditor.getAllowedDataLabelPositions() : null;
            if (labelPositions is null || labelPositions.Count == 0)
            {
                ChartDataLabelsViewModel = null;
            }
            else
            {
                ChartDataLabelsViewModel = new ChartDataLabelsViewModel(she, labelPositions, ChartDataLabelsViewModel?.IsExpanded ?? false);
            }

            // The expanded states are captured before the axis properties are set to null, because
            // the new axis view models are created only inside the loop below.
            var horzExpanded = HorizontalAxisViewModel?.IsExpanded ?? false;
            var vertExpanded = VerticalAxisViewModel?.IsExpanded ?? false;
            // Handlers are removed from the old axis view models so that a discarded axis can no
            // longer raise HasAnyAxis.
            if (HorizontalAxisViewModel != null)
            {
                HorizontalAxisViewModel.PropertyChanged -= AxisViewModel_PropertyChanged;
            }
            if (VerticalAxisViewModel != null)
            {
                VerticalAxisViewModel.PropertyChanged -= AxisViewModel_PropertyChanged;
            }
            HorizontalAxisViewModel = null;
            VerticalAxisViewModel = null;

            // Each axis is looked up by index; when there is no chart selection the count is 0 and
            // both axis properties stay null.
            uint chartAxesCount = (uint)(haveChartSelection ? chartEditor.getAxesCount() : 0);
            for (uint i = 0; i < chartAxesCount; ++i)
            {
                // Only horizontal and vertical axes produce view models. If two axes share a
                // position, for example horizontal axes at indexes 0 and 2, the later one replaces
                // the earlier, so index 2 wins.
                switch (chartEditor.getAxisInfo(i)._pos)
                {
                    case EditorAxisInfo.Pos.a_none:
                        // ignore
                        continue;

                    case EditorAxisInfo.Pos.a_horizontal:
                        HorizontalAxisViewModel = new ChartAxisViewModel(she, i, horzExpanded);
                        continue; // go to next axis

                    case EditorAxisInfo.Pos.a_vertical:
                        VerticalAxisViewModel = new ChartAxisViewModel(she, i, vertExpanded);
                        break;
                }
            }

            if (HorizontalAxisViewModel != null)
            {
                HorizontalAxisViewModel.PropertyChanged += AxisViewModel_PropertyChanged;
            }
            if (VerticalAxisViewModel != null)
            {
                VerticalAxisViewModel.PropertyChanged += AxisViewModel_PropertyChanged;
            }

            // Gridlines are created after the axes because they are given the axis view models
            // just built, which may be null.
            GridlinesViewModel = new ChartGridlinesViewModel(she, GridlinesViewModel?.IsExpanded ?? false)
            {
                HorizontalAxisViewModel = HorizontalAxisViewModel,
                VerticalAxisViewModel = VerticalAxisViewModel
            };
        }

        /// <summary>
        /// With force false, nothing happens while the same shape stays selected. Undo/redo passes
        /// true, because the chart may have changed under an unchanged selection.
        /// </summary>
        internal void UpdateOnObjectSelected(bool force = false)
        {
            var seManager = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);
            var shapedId = seManager.getSelectedShapeID(0);

            if (!force && shapedId == _selectedShapeId)
            {
                return;
            }

            _selectedShapeId = shapedId;
            // A selected id of uint.MaxValue means there is no selection, so no chart editor is
            // fetched and the panel becomes inactive.
            var chartEditor = uint.MaxValue != _selectedShapeId.getValue() ? seManager.getChartEditor() : null;

            if (chartEditor != null && chartEditor.hasChartSelection())
            {
                bool isNewChart = (_chartType != chartEditor.getChartType());
                if (isNewChart)
                {
                    _chartType = chartEditor.getChartType();
                }

                var chartFmt = ExcelLib.SelectedDrawingType();
                // A drawing type of 3 marks the selection as unsupported; any other value counts
                // as supported and enables style updates.
                var isSupported = (3 != chartFmt);

                StylesViewModel?.AbortPreviews();

                IsActive = isSupported;

                // The layout view model is recreated only for a different chart type or on first
                // use. Otherwise only its selected layout is cleared, keeping the layout list
                // already built.
                if (isNewChart || ChartLayoutViewModel is null)
                {
                    if (ChartLayoutViewModel is not null)
                    {
                        ChartLayoutViewModel.PropertyChanged -= ChartLayoutViewModel_PropertyChanged;
                    }

                    // The right-hand side reads the old instance's IsExpanded before the
                    // assignment; on first creation it is null, so the section starts expanded.
                    ChartLayoutViewModel = new ChartLayoutViewModel(seManager, ChartLayoutViewModel?.IsExpanded ?? true);
                    ChartLayoutViewModel.PropertyChanged += ChartLayoutViewModel_PropertyChanged;
                }
                else
                {
                    ChartLayoutViewModel.SelectedChartLayout = null;
                }

                if (ColorSchemeViewModel == null)
                {
                    ColorSchemeViewModel = new ChartColorSchemeViewModel(seManager, true);
                    ColorSchemeViewModel.PropertyChanged += ColorSchemeViewModel_PropertyChanged;
                }

                // This must be computed before SetColorScheme below, because it compares the
                // scheme currently shown with the chart's predefined color. After SetColorScheme
                // the two would always match and a color change would go unnoticed.
                bool updateStyles = force || isNewChart || StylesViewModel == null ||
                    _chartColorSchemeViewModel.SelectedChartColorScheme == null ||
                    _chartColorSchemeViewModel.SelectedChartColorScheme.Id != (uint)chartEditor.getPredefinedColor();

                _chartColorSchemeViewModel.SetColorScheme((uint)chartEditor.getPredefinedColor());

                if (StylesViewModel == null)
                {
                    StylesViewModel = new ChartStylesViewModel(seManager, true);
                    StylesViewModel.PropertyChanged += StylesViewModel_PropertyChanged;
                }

                // For an unsupported chart the style list is left untouched. Otherwise a full list
                // rebuild happens only when forced, for a new chart or a changed color scheme; in
                // all other cases only the highlighted style is refreshed.
                if (isSupported)
                {
                    if (updateStyles)
                    {
                        StylesViewModel.UpdateStylesList();
                    }
                    else
                    {
                        StylesViewModel.UpdateSelectedStyle();
                    }
                }

                UpdateElementsPage(seManager, chartEditor, isSupported);

                // VisibleAxes and HasAnyAxis are computed from the axis fields, which
                // UpdateElementsPage has just replaced, so their bindings must be told to re-read
                // them.
                RaisePropertyChanged("VisibleAxes");
                RaisePropertyChanged("HasAnyAxis");
            }
            else
            {
                IsActive = false;
            }
        }

        private void ColorSchemeViewModel_PropertyChanged(
            object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // update previews when color scheme is updated
            _chartStylesViewModel?.UpdatePreviews();
        }

        /// <summary>
        /// Picking a style or a layout can add or remove chart elements, so the elements page is
        /// rebuilt from the current chart editor with the chart treated as supported.
        /// </summary>
        private void StylesViewModel_PropertyChanged(
            object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedChartStyle")
            {
                var seManager = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);
                UpdateElementsPage(seManager, seManager.getChartEditor(), true);
            }
        }

        private void ChartLayoutViewModel_PropertyChanged(
            object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedChartLayout")
            {
                var seManager = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);
                UpdateElementsPage(seManager, seManager.getChartEditor(), true);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// A value of -1 means the selection was cleared. Resetting the shape id and chart type
        /// makes the next chart selection run a full update, including new layouts and styles.
        /// </summary>
        private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            if (args.Value == -1)
            {
                IsActive = false;
                _selectedShapeId = null;
                _chartType = InsertType.I_NoneRange;
            }
            else
            {
                UpdateOnObjectSelected(false);
            }
        }

        #endregion

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// The "more options" command is enabled only when no long operation is running and a
        /// parameter is supplied. DoChartMoreOptions parses that parameter as an integer, so it
        /// must be a numeric string.
        /// </summary>
        internal void CanDoChartMoreOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);

            e.CanExecute = e.CanExecute && (e.Parameter != null);
        }

        /// <summary>
        /// Parameter values map to sections as follows: 0 expands both axes, 1 gridlines, 2 title,
        /// 3 data labels and 4 legend. Any other number skips the switch and only switches the page
        /// and opens the side bar.
        /// </summary>
        internal void DoChartMoreOptions(object sender, ExecutedRoutedEventArgs e)
        {
            switch (int.Parse(e.Parameter as string))
            {
                case 3:
                    // set data labels show
                    if (ChartDataLabelsViewModel != null)
                    {
                        ChartDataLabelsViewModel.SetChartDLabelShow?.Execute(null);
                        ChartDataLabelsViewModel.IsExpanded = true;
                    }
                    break;

                case 0:
                    // axis details
                    if (_chartVerticalAxisViewModel != null)
                        _chartVerticalAxisViewModel.IsExpanded = true;

                    if (_chartHorizontalAxisViewModel != null)
                        _chartHorizontalAxisViewModel.IsExpanded = true;
                    break;

                case 1:
                    // axis gridlines
                    if (GridlinesViewModel != null)
                    {
                        GridlinesViewModel.IsExpanded = true;

                        // if not already showing any gridlines, show horizontal gridlines
                        if (!GridlinesViewModel.HasAnyGridlines && GridlinesViewModel.HorizontalAxisViewModel != null)
                        {
                            // Turning on major gridlines on the horizontal axis makes the expanded
                            // gridlines section show something when the chart had none.
                            GridlinesViewModel.HorizontalAxisViewModel.HasMajorGridLines = true;
                        }
                    }
                    break;

                case 2:
                    // chart title
                    if (TitleViewModel != null)
                    {
                        TitleViewModel.HasChartTitle = true;
                        TitleViewModel.IsExpanded = true;
                    }
                    break;

                case 4:
                    // chart legend
                    if (LegendViewModel != null)
                    {
                        LegendViewModel.HasChartLegend = true;
                        LegendViewModel.IsExpanded = true;
                    }
                    break;
            }

            // select element tab
            ViewModelsFactory.ChartDataOptionsViewModel.FormatPageIndex = 2;

            // run later on the dispatcher, so that the scroll into view will do its job, as the selected styles are re-generated from the previews
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new System.Action(() =>
            {
                // The side bar is shown at SystemIdle, after the page switch and the sections
                // above have been processed by the dispatcher.
                SideBarsService.ShowSideBar("FormatChartSideBar", MSAppNS.SideBarPosition.Right);
            }));
        }

        private void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
        }

        /// <summary>
        /// A chart type change alters the layouts and styles on offer, so both lists are rebuilt; a
        /// view model not yet created is skipped.
        /// </summary>
        private void GlobalControlEvents_SelectedChartTypeChanged(object sender, System.EventArgs e)
        {
            ChartLayoutViewModel?.UpdateLayouts();
            StylesViewModel?.UpdateStylesList();
        }

        private void GlobalControlEvents_UndoRedoFinished(object sender, UndoRedoEventArgs args)
        {
            UpdateOnObjectSelected(true);
        }

        /// <summary>
        /// Any property change on either axis view model can change whether the horizontal axis is
        /// deleted, so HasAnyAxis is re-raised for every change.
        /// </summary>
        private void AxisViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("HasAnyAxis");
        }

        /// <summary>
        /// Each validator asks ExcelLib whether the text is valid. On failure it shows the same
        /// localized chart range error with the application name as caption and returns false; on
        /// success it returns true.
        /// </summary>
        public bool IsValidChartTitle(string value, bool showErrorMessage)
        {
            if (!ExcelLibInterop.ExcelLib.IsValidChartTitle(value))
            {
                MSAppNS.MSMessageBox.Show(
                    OfficeSuite.Localization.LocalizersRegistry.Localize("Err_SelectedChartRange"),
                    OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName"));

                return false;
            }

            return true;
        }

        public bool IsValidChartDataRange(string value, bool showErrorMessage)
        {
            if (!ExcelLibInterop.ExcelLib.IsValidChartDataRange(value))
            {
                MSAppNS.MSMessageBox.Show(
                    OfficeSuite.Localization.LocalizersRegistry.Localize("Err_SelectedChartRange"),
                    OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName"));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Series names are checked with the chart title rule.
        /// </summary>
        public bool IsValidChartSeriesName(string value, bool showErrorMessage)
        {
            if (!ExcelLibInterop.ExcelLib.IsValidChartTitle(value))
            {
                MSAppNS.MSMessageBox.Show(
                    OfficeSuite.Localization.LocalizersRegistry.Localize("Err_SelectedChartRange"),
                    OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName"));

                return false;
            }

            return true;
        }

        public bool IsValidChartXValues(string value, bool showErrorMessage)
        {
            if (!ExcelLibInterop.ExcelLib.IsValidChartHorizontalLabels(value))
            {
                MSAppNS.MSMessageBox.Show(
                    OfficeSuite.Localization.LocalizersRegistry.Localize("Err_SelectedChartRange"),
                    OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName"));

                return false;
            }

            return true;
        }

        public bool IsValidChartYValues(string value, bool showErrorMessage)
        {
            if (!ExcelLibInterop.ExcelLib.IsValidSeriesRange(value))
            {
                MSAppNS.MSMessageBox.Show(
                    OfficeSuite.Localization.LocalizersRegistry.Localize("Err_SelectedChartRange"),
                    OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName"));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Z values use the same series range check as Y values.
        /// </summary>
        public bool IsValidChartZValues(string value, bool showErrorMessage)
        {
            if (!ExcelLibInterop.ExcelLib.IsValidSeriesRange(value))
            {
                MSAppNS.MSMessageBox.Show(
                    OfficeSuite.Localization.LocalizersRegistry.Localize("Err_SelectedChartRange"),
                    OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName"));

                return false;
            }

            return true;
        }

        public bool IsValidChartHorizontalLabels(string value, bool showErrorMessage)
        {
            if (!ExcelLibInterop.ExcelLib.IsValidChartHorizontalLabels(value))
            {
                MSAppNS.MSMessageBox.Show(
                    OfficeSuite.Localization.LocalizersRegistry.Localize("Err_SelectedChartRange"),
                    OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName"));

                return false;
            }

            return true;
        }
    }
}
