/*
 * Edits one chart series: its name and its X, Y and Z value formulas, identified by the index of
 * the SeriesInfo it was built with. Getters read the current formula from the chart editor and
 * resolve it to text with ExcelLib. Setters act only when the text changes: they validate it when
 * a validator is set, record it, log it and apply it through changeChart. A value getter returns
 * an empty string when the editor does not support that formula for the series, which the matching
 * visibility flag also reports.
 */
using DocumentLibrary;
using ExcelLibInterop;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartSeriesDataViewModel : ChartBaseViewModel
    {
        /// <summary>
        /// Shared with the caller; the name setter writes DisplayName back into it.
        /// </summary>
        private SeriesInfo _seriesInfo;

        public uint SeriesIndex => _seriesInfo.Index;

        public ChartSeriesDataViewModel(ShapesSheetEditor shapeEditor, SeriesInfo seriesInfo, bool isExpanded = false)
            :base(shapeEditor, isExpanded)
        {
            _seriesInfo = seriesInfo;
        }

        public string SelectedSeriesName
        {
            get
            {
                // With no editor the whole null-conditional chain yields null, and that null is
                // what is passed to ResolveChartFormula.
                return ExcelLib.ResolveChartFormula(chartEditor()?.getSerieName(SeriesIndex).getValue());
            }
            set
            {
                if (value != SelectedSeriesName)
                {
                    // only perform this expensive validation when changing the parameter
                    if (ChartFormulaValidator?.IsValidChartSeriesName(value, true) ?? true)
                    {
                        // Reached when validation passes or no validator is set; the raw text is
                        // recorded here, not the formula built from it.
                        Recorder?.SetSerieTitle(SeriesIndex, value);

                        ChartAnalytics.LogAction(ChartOps.EditSeries, chartEditor()?.getChartType() ?? InsertType.iChart);
                        SerieFormula fmla = MakeFormula(value);
                        if (changeChart(() => chartEditor()?.setSerieName(SeriesIndex, fmla)))
                        {
                            // DisplayName is refreshed only when changeChart returns true, and it
                            // becomes "" when the editor is gone.
                            _seriesInfo.DisplayName = chartEditor()?.getSerieDisplayName(SeriesIndex) ?? "";
                        }
                    }
                    // Raised even when validation rejects the text, so a bound view reads the
                    // getter again and shows the unchanged value.
                    RaisePropertyChanged("SelectedSeriesName");
                }
            }
        }

        public string SelectedSeriesXValues
        {
            get
            {
                // Empty unless the editor supports an X formula for this series.
                return XSeriesDetailsVisibility
                    ? ExcelLib.ResolveChartFormula(chartEditor()?.getXFormula(SeriesIndex).getValue())
                    : string.Empty;
            }
            set
            {
                if (value != SelectedSeriesXValues)
                {
                    // only perform this expensive validation when changing the parameter
                    if (ChartFormulaValidator?.IsValidChartXValues(value, true) ?? true)
                    {
                        SerieFormula fmla = MakeFormula(value);
                        // Unlike the name, the X, Y and Z setters record the built SerieFormula,
                        // so the log also says whether it parsed as a formula.
                        Recorder?.SetSerieXValues(SeriesIndex, fmla);

                        ChartAnalytics.LogAction(ChartOps.EditSeries, chartEditor()?.getChartType() ?? InsertType.iChart);
                        changeChart(() => chartEditor()?.setXFormula(SeriesIndex, fmla));
                    }
                    RaisePropertyChanged("SelectedSeriesXValues");
                }
            }
        }

        public string SelectedSeriesYValues
        {
            get
            {
                return YSeriesDetailsVisibility
                    ? ExcelLib.ResolveChartFormula(chartEditor()?.getYFormula(SeriesIndex).getValue())
                    : string.Empty;
            }
            set
            {
                if (value != SelectedSeriesYValues)
                {
                    // only perform this expensive validation when changing the parameter
                    if (ChartFormulaValidator?.IsValidChartYValues(value, true) ?? true)
                    {
                        SerieFormula fmla = MakeFormula(value);
                        Recorder?.SetSerieYValues(SeriesIndex, fmla);

                        ChartAnalytics.LogAction(ChartOps.EditSeries, chartEditor()?.getChartType() ?? InsertType.iChart);
                        changeChart(() => chartEditor()?.setYFormula(SeriesIndex, fmla));
                    }
                    RaisePropertyChanged("SelectedSeriesYValues");
                }
            }
        }

        public string SelectedSeriesZValues
        {
            get
            {
                return ZSeriesDetailsVisibility
                    ? ExcelLib.ResolveChartFormula(chartEditor()?.getZFormula(SeriesIndex).getValue())
                    : string.Empty;
            }
            set
            {
                if (value != SelectedSeriesZValues)
                {
                    // only perform this expensive validation when changing the parameter
                    if (ChartFormulaValidator?.IsValidChartZValues(value, true) ?? true)
                    {
                        SerieFormula fmla = MakeFormula(value);
                        Recorder?.SetSerieZValues(SeriesIndex, fmla);

                        ChartAnalytics.LogAction(ChartOps.EditSeries, chartEditor()?.getChartType() ?? InsertType.iChart);
                        changeChart(() => chartEditor()?.setZFormula(SeriesIndex, MakeFormula(value)));
                    }
                    RaisePropertyChanged("SelectedSeriesZValues");
                }
            }
        }

        public bool XSeriesDetailsVisibility => chartEditor()?.supportsXFormula(SeriesIndex) ?? false;
        public bool YSeriesDetailsVisibility => chartEditor()?.supportsYFormula(SeriesIndex) ?? false;
        public bool ZSeriesDetailsVisibility => chartEditor()?.supportsZFormula(SeriesIndex) ?? false;

        /// <summary>
        /// Optional; while it is null, every value is accepted without validation.
        /// </summary>
        public IChartFormulaValidator ChartFormulaValidator { get; set; }
    }
}
