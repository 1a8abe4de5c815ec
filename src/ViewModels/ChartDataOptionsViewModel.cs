/*
 * Tracks the data settings of the currently selected chart and writes user edits back to it. The
 * constructor obtains a shapes editor and its chart editor, which every later read and write goes
 * through. UpdateOnObjectChanged reloads series, orientation, data range and horizontal labels
 * from those editors and ExcelLib whenever selection, chart type, sheet names or the data range
 * change. Each editing setter validates through ChartFormulaValidator when one is set, records
 * through the format view model's recorder, writes the change, broadcasts ChartRefsChanged and
 * then reloads. SeriesInfo carries one series' position and name; ChartTypeDescription pairs a
 * chart type with localized text and an image.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DocumentLibrary;
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Chart;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Index is the zero-based series position passed back to chart editor calls. Only DisplayName
    /// raises change notifications.
    /// </summary>
    public class SeriesInfo : INotifyPropertyChanged
    {
        private string _displayName;

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public uint Index { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ChartDataOptionsViewModel : INotifyPropertyChanged
    {
        private ChartSeriesDataViewModel _chartSeriesDataViewModel;

        public ChartSeriesDataViewModel ChartSeriesDataViewModel
        {
            get
            {
                return _chartSeriesDataViewModel;
            }
            set
            {
                if (value != this.ChartSeriesDataViewModel)
                {
                    _chartSeriesDataViewModel = value;
                    RaisePropertyChanged("ChartSeriesDataViewModel");
                }
            }
        }

        private int _formatPageIndex = 1;

        public int FormatPageIndex
        {
            get
            {
                return _formatPageIndex;
            }
            set
            {
                if (value != _formatPageIndex)
                {
                    _formatPageIndex = value;
                    RaisePropertyChanged("FormatPageIndex");
                }
            }
        }

        private ChartTypeDescription _selectedChartTypeItem;
        /// <summary>
        /// Stores the description without the compatibility check or the ChangeChartType call made
        /// by the property setter. It suits reflecting a type the chart already has; it notifies
        /// only when the reference differs.
        /// </summary>
        public void setSelectedChartTypeItem(ChartTypeDescription desc)
        {
            if (desc != _selectedChartTypeItem)
            {
                _selectedChartTypeItem = desc;
                RaisePropertyChanged("SelectedChartTypeItem");
            }
        }

        public ChartTypeDescription SelectedChartTypeItem
        {
            get
            {
                return _selectedChartTypeItem;
            }
            // Descriptions are compared by ChartType, and null maps to the enum's zero value. The
            // first assignment, while the field is null, is stored without consulting the chart
            // editor. Later changes ask canChangeChartType first. If the editor refuses, a message
            // is shown and the old item is kept.
            set
            {
                if (value != _selectedChartTypeItem)
                {
                    InsertType oldType = _selectedChartTypeItem != null ? (InsertType)_selectedChartTypeItem.ChartType : default(InsertType);

                    InsertType newType = value != null ? (InsertType)value.ChartType : default(InsertType);

                    // Two different description instances with the same ChartType do not replace
                    // the stored instance and raise no notification.
                    if (oldType != newType)
                    {
                        if (_selectedChartTypeItem != null)
                        {
                            if (_chartEditor.canChangeChartType(newType))
                                ViewModelsFactory.ChartTypesViewModel.ChangeChartType(newType);
                            else
                            {
                                MSMessageBox.Show(LocalizersRegistry.Localize("Err_ChangeChartType"),LocalizersRegistry.Localize("SheetsApplicationName"));
                                //inform user operation is not allowerd
                                RaisePropertyChanged("SelectedChartTypeItem");
                                return;
                            }
                        }

                        _selectedChartTypeItem = value;
                        RaisePropertyChanged("SelectedChartTypeItem");
                    }
                }
            }
        }

        private bool _isActive;
        public bool IsActive
        {
            get
            {
                // Also requires viewer mode to be disabled. That part is evaluated on read only,
                // so a viewer-mode change alone raises no "IsActive" notification.
                return _isActive && ViewModelsFactory.DocumentViewModel.IsViewerModeDisabled;
            }
            set
            {
                if (value != _isActive)
                {
                    _isActive = value;
                    RaisePropertyChanged("IsActive");
                }
            }
        }

        private bool _canActivate;
        public bool CanActivate
        {
            get
            {
                return _canActivate;
            }
            set
            {
                if (value != _canActivate)
                {
                    _canActivate = value;
                    RaisePropertyChanged("CanActivate");
                }
            }
        }

        /// <summary>
        /// Cached by UpdateOnObjectChanged and used for enablement rules and analytics, so it can
        /// lag the chart until the next reload.
        /// </summary>
        private InsertType _chartType;

        /// <summary>
        /// Replaced with a new collection on each reload rather than updated in place; bindings
        /// rely on the "Series" notification.
        /// </summary>
        private ObservableCollection<SeriesInfo> _series;

        private DocumentLibrary.IChartEditor _chartEditor;
        private DocumentLibrary.ShapesSheetEditor _shapeEditor;

        public ObservableCollection<SeriesInfo> Series
        {
            get
            {
                return _series;
            }
        }

        private SeriesInfo _selectedChartSeries;
        public SeriesInfo SelectedChartSeries
        {
            get
            {
                return _selectedChartSeries;
            }
            set
            {
                // Each non-null selection builds a fresh ChartSeriesDataViewModel over the shared
                // shapes editor, then gives it the same validator source. Clearing the selection
                // drops the series data view model.
                if (value != SelectedChartSeries)
                {
                    _selectedChartSeries = value;
                    RaisePropertyChanged("SelectedChartSeries");

                    if (value != null)
                    {
                        this.ChartSeriesDataViewModel = new ChartSeriesDataViewModel(_shapeEditor, value, false);
                        ChartSeriesDataViewModel.ChartFormulaValidator = ViewModelsFactory.ChartFormatViewModel;
                    }
                    else
                        this.ChartSeriesDataViewModel = null;
                }
            }
        }

        private bool _seriesInColumns = true;
        private ChartJsonRecorder Recorder
        {
            get
            {
                // May yield null; every use goes through ?. so recording is simply skipped.
                return ViewModelsFactory.ChartFormatViewModel.Recorder;
            }
        }


        public bool IsSeriesInColumns
        {
            get
            {
                return _seriesInColumns;
            }
            set
            {
                // The change is applied in this order: store, log, record, push the orientation to
                // ExcelLib, notify both orientation properties, broadcast, then reload. The reload
                // re-reads the orientation from ExcelLib, so the library's value wins.
                if (value != _seriesInColumns)
                {
                    _seriesInColumns = value;
                    ChartAnalytics.LogAction(ChartOps.EditDataOrientation, _chartEditor.getChartType());
                    this.Recorder?.SetSeriesInColumns(_seriesInColumns);

                    ExcelLib.SetChartSeriesOrientaion(_seriesInColumns);
                    RaisePropertyChanged("IsSeriesInColumns");
                    RaisePropertyChanged("IsSeriesInRows");
                    GlobalControlEvents.OnChartRefsChanged(this, EventArgs.Empty);
                    UpdateOnObjectChanged();
                }
            }
        }

        public bool IsSeriesInRows
        {
            get
            {
                return !IsSeriesInColumns;
            }
            set
            {
                // Routes through IsSeriesInColumns, whose setter notifies both names, so this
                // setter needs no notification of its own.
                this.IsSeriesInColumns = !value;
            }
        }

        public bool IsSeriesInColumnsEnabled
        {
            get
            {
                // Disabled when no data range is known or the chart is a sunburst or treemap. For
                // example, an empty _chartDataRange disables it whatever the chart type.
                return !string.IsNullOrEmpty(_chartDataRange) &&
                       _chartType != InsertType.insertChartSunburst &&
                       _chartType != InsertType.insertChartTreeMap;
            }
        }

        public bool HasHorizontalLabels
        {
            get
            {
                return _chartType != InsertType.insertChartBoxWhisker &&
                       _chartType != InsertType.insertChartHistogram;
            }
        }

        private string _chartDataRange = string.Empty;
        private string _horizontalDataLabels = string.Empty;
        public string HorizontalLabels
        {
            get
            {
                return _horizontalDataLabels;
            }
            set
            {
                if (value != _horizontalDataLabels)
                {
                    // With no validator the null-coalescing falls to true and any text is
                    // accepted. The formula is written inside a begin/commit pair, and a failed
                    // commit is cancelled so no partial change stays open.
                    if (ChartFormulaValidator?.IsValidChartHorizontalLabels(value, true) ?? true)
                    {
                        _horizontalDataLabels = value;
                        ChartAnalytics.LogAction(ChartOps.EditDataRange, _chartType);
                        Recorder?.SetChartHorizontalDataLabels(_horizontalDataLabels);
                        SerieFormula serieFormula = ChartSeriesDataViewModel.MakeFormula(value);
                        _shapeEditor.beginChanges();
                        _chartEditor.setCategoryAxisLabelsFormula(serieFormula);

                        if (!_shapeEditor.commitChanges())
                            _shapeEditor.cancelChanges();
                    }

                    // This runs even when validation fails. The reload then rebuilds
                    // _horizontalDataLabels from the chart and re-notifies, so the bound text box
                    // reverts to the chart's value.
                    GlobalControlEvents.OnChartRefsChanged(this, EventArgs.Empty);
                    UpdateOnObjectChanged();
                }
            }
        }

        public ICommand SwitchRowsColumns
        {
            get
            {
                // Each read returns a new command instance that flips the series orientation
                // through IsSeriesInRows.
                return new DelegateCommand(
                    (arg) =>
                    {
                        this.IsSeriesInRows = !this.IsSeriesInRows;
                    });
            }
        }

        public string ChartDataRange
        {
            get
            {
                return _chartDataRange;
            }
            set
            {
                if (value != _chartDataRange)
                {
                    // Rejected text is never stored. The broadcast and reload still run, and the
                    // reload overwrites _chartDataRange from ExcelLib so the UI shows the
                    // library's range again.
                    if (ChartFormulaValidator?.IsValidChartDataRange(value, true) ?? true)
                    {
                        ChartAnalytics.LogAction(ChartOps.EditDataRange, _chartType);
                        _chartDataRange = value;
                        Recorder?.SetChartDataRange(_chartDataRange);
                        ExcelLib.SetChartDataRange(_chartDataRange);
                    }
                    GlobalControlEvents.OnChartRefsChanged(this, EventArgs.Empty);
                    UpdateOnObjectChanged();
                }
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The editors must exist before UpdateOnObjectChanged, which calls the chart editor
        /// unguarded. The validator is taken from ViewModelsFactory as it stands at construction
        /// time.
        /// </summary>
        public ChartDataOptionsViewModel()
        {
            IntPtr ptr = ExcelLib.getSheetsShapesEditor();
            _shapeEditor = new DocumentLibrary.ShapesSheetEditor(ptr, false);
            _chartEditor = _shapeEditor.getChartEditor();
            this.ChartFormulaValidator = ViewModelsFactory.ChartFormatViewModel;
            UpdateOnObjectChanged();
        }

        /// <summary>
        /// Subscriptions stay active until Shutdown, which removes the same handlers. Removing with
        /// a new delegate works because delegates compare equal by target and method.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.ObjectSelected += new ObjectSelectedEventHandler(GlobalControlEvents_ObjectSelected);
            GlobalControlEvents.ObjectRemoved += new ObjectRemovedEventHandler(GlobalControlEvents_ObjectRemoved);
            GlobalControlEvents.SelectedChartTypeChanged += GlobalControlEvents_SelectedChartTypeChanged;
            GlobalControlEvents.SheetRenamed += GlobalControlEvents_SheetRenamed;
            GlobalControlEvents.ChartDataRangeChanged += GlobalControlEvents_ChartDataRangeChanged;
        }

        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.ObjectSelected -= new ObjectSelectedEventHandler(GlobalControlEvents_ObjectSelected);
            GlobalControlEvents.ObjectRemoved -= new ObjectRemovedEventHandler(GlobalControlEvents_ObjectRemoved);
            GlobalControlEvents.SelectedChartTypeChanged -= GlobalControlEvents_SelectedChartTypeChanged;
            GlobalControlEvents.SheetRenamed -= GlobalControlEvents_SheetRenamed;
            GlobalControlEvents.ChartDataRangeChanged -= GlobalControlEvents_ChartDataRangeChanged;
        }

        public IChartFormulaValidator ChartFormulaValidator { get; set; }

        /// <summary>
        /// Only the flags are cleared; the series list and the data fields keep their last values
        /// until the next reload.
        /// </summary>
        private void GlobalControlEvents_ObjectRemoved(object sender, IntEventArgs args)
        {
            IsActive = false;
            CanActivate = false;
        }

        /// <summary>
        /// With a chart selected, the method rebuilds the series list, selects the first series,
        /// and reloads type, orientation, range and labels before notifying. Horizontal labels are
        /// shown only when every series shares series 0's X formula; for example, formulas A, A, B
        /// yield an empty string. Without a chart selection, the method only clears the two flags.
        /// </summary>
        private void UpdateOnObjectChanged()
        {
            if (_chartEditor.hasChartSelection())
            {
                IsActive = true; //always visible on ribbon
                CanActivate = true;

                var serieCount = _chartEditor?.getSeriesCount();
                _series = new ObservableCollection<SeriesInfo>();
                for (uint i = 0; i < serieCount; ++i)
                    _series.Add(new SeriesInfo
                    {
                        DisplayName = _chartEditor?.getSerieDisplayName(i),
                        Index = i
                    });
                RaisePropertyChanged("Series");

                // With zero series, only the data view model is cleared; SelectedChartSeries keeps
                // its previous value.
                if (serieCount > 0)
                {
                    // The collection was just rebuilt, so Series[0] is always a new instance and
                    // the setter builds a fresh data view model.
                    this.SelectedChartSeries = this.Series[0];
                }
                else
                {
                    ChartSeriesDataViewModel = null;
                }

                // The waterfall fallback applies only when the chart editor reference is null.
                _chartType = _chartEditor?.getChartType() ?? InsertType.insertChartWaterFall;
                _seriesInColumns = ExcelLib.GetChartSeriesOrientaion();

                _chartDataRange = ExcelLib.GetChartDataRange();

                _horizontalDataLabels = string.Empty;
                if (serieCount > 0)
                    _horizontalDataLabels = _chartEditor.getXFormula(0).getValue();

                // Loops from 1 because series 0 supplied the reference value; the first mismatch
                // clears the labels and stops.
                for (uint i = 1; i < serieCount; ++i)
                {
                    if (_horizontalDataLabels != _chartEditor.getXFormula(i).getValue())
                    {
                        _horizontalDataLabels = string.Empty;
                        break;
                    }
                }

                // Resolution happens after comparison, so raw formulas are what must match between
                // series.
                _horizontalDataLabels = ExcelLib.ResolveChartFormula(_horizontalDataLabels);

                // The property notifications come last, so bindings read fully reloaded fields.
                RaisePropertyChanged("IsSeriesInColumns");
                RaisePropertyChanged("IsSeriesInRows");

                RaisePropertyChanged("IsSeriesInColumnsEnabled");
                RaisePropertyChanged("ChartDataRange");
                RaisePropertyChanged("HorizontalLabels");
            }
            else
            {
                IsActive = false;
                CanActivate = false;
            }
        }

        private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            UpdateOnObjectChanged();
        }

        private void GlobalControlEvents_SelectedChartTypeChanged(object sender, EventArgs e)
        {
            UpdateOnObjectChanged();
        }

        private void GlobalControlEvents_SheetRenamed(object sender)
        {
            UpdateOnObjectChanged();
        }

        private void GlobalControlEvents_ChartDataRangeChanged(object sender, EventArgs e)
        {
            UpdateOnObjectChanged();
        }
    }

    public class ChartTypeDescription
    {
        /// <summary>
        /// The group key is localized. The image and the description are both looked up by the
        /// chart type's enum name, which AutomationId also returns.
        /// </summary>
        public ChartTypeDescription(string grp, InsertType chartType)
        {
            this.ChartType = chartType;
            this.Group = LocalizersRegistry.Localize(grp);
            this.Image = System.Windows.Application.Current.Resources.Image(chartType.ToString());
            this.Desription = LocalizersRegistry.Localize(chartType.ToString());
        }

        public InsertType ChartType { get; set; }
        public string Group { get; set; }
        public string Desription { get; set; }
        public BitmapImage Image { get; set; }

        public string AutomationId { get { return ChartType.ToString(); } }
    }
}
