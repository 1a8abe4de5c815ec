/*
 * Reads a JSON file of chart-editor macro steps and turns each step into an enum-tagged call with
 * a list of typed parameters. The file's root must be an array of objects, each with an "action"
 * string and a "params" object. Action names, parameter names and enum-valued parameter values are
 * lowercased and looked up in the dictionaries below, whose keys are the enum member names
 * lowercased, so matching ignores case. A caller constructs the parser with a file path and then
 * calls Load, which reads the file and returns the steps in file order, with LoadParams converting
 * each step's params.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.IO;

namespace Spreadsheet.ViewModels.Chart
{
    internal class ChartJsonMacroParser
    {
        /// <summary>
        /// Set only by the constructor and read by Load, which reads the file again on every call.
        /// </summary>
        string _fileName;
        /// <summary>
        /// Result of the last Load: each entry pairs a ChartEditorCall with its parameters, and
        /// each parameter pairs a ChartEditorParam with a value that is an enum, an int, a bool or
        /// a string. Load assigns a new list at its start, so a list returned by an earlier call is
        /// not cleared by a later one.
        /// </summary>
        List<Tuple<Enum, List<Tuple<Enum, Object>>>> _calls = new List<Tuple<Enum, List<Tuple<Enum, Object>>>>();
        /// <summary>
        /// Chart type lookup for the ChartType parameter. Keys keep their underscores, so
        /// COLUMN_CLUSTERED is matched by "column_clustered" or "Column_Clustered", but not by
        /// "columnclustered".
        /// </summary>
        readonly Dictionary<string, ChartEditorInsertType> _ctMap = new Dictionary<string, ChartEditorInsertType>()
        {
            { ChartEditorInsertType.COLUMN_CLUSTERED.ToString().ToLower(), ChartEditorInsertType.COLUMN_CLUSTERED },
            { ChartEditorInsertType.COLUMN_STACKED.ToString().ToLower(), ChartEditorInsertType.COLUMN_STACKED },
            { ChartEditorInsertType.COLUMN_STACKED_PERCENT.ToString().ToLower(), ChartEditorInsertType.COLUMN_STACKED_PERCENT },
            { ChartEditorInsertType.COLUMN_CLUSTERED_3D.ToString().ToLower(), ChartEditorInsertType.COLUMN_CLUSTERED_3D },
            { ChartEditorInsertType.COLUMN_STACKED_3D.ToString().ToLower(), ChartEditorInsertType.COLUMN_STACKED_3D },
            { ChartEditorInsertType.COLUMN_STACKED_PERCENT_3D.ToString().ToLower(), ChartEditorInsertType.COLUMN_STACKED_PERCENT_3D },
            { ChartEditorInsertType.COLUMN_3D.ToString().ToLower(), ChartEditorInsertType.COLUMN_3D },
            { ChartEditorInsertType.LINE.ToString().ToLower(), ChartEditorInsertType.LINE },
            { ChartEditorInsertType.LINE_STACKED.ToString().ToLower(), ChartEditorInsertType.LINE_STACKED },
            { ChartEditorInsertType.LINE_STACKED_PERCENT.ToString().ToLower(), ChartEditorInsertType.LINE_STACKED_PERCENT },
            { ChartEditorInsertType.LINE_MARKERS.ToString().ToLower(), ChartEditorInsertType.LINE_MARKERS },
            { ChartEditorInsertType.LINE_STACKED_MARKERS.ToString().ToLower(), ChartEditorInsertType.LINE_STACKED_MARKERS },
            { ChartEditorInsertType.LINE_STACKED_PERCENT_MARKERS.ToString().ToLower(), ChartEditorInsertType.LINE_STACKED_PERCENT_MARKERS },
            { ChartEditorInsertType.LINE_3D.ToString().ToLower(), ChartEditorInsertType.LINE_3D },
            { ChartEditorInsertType.PIE.ToString().ToLower(), ChartEditorInsertType.PIE },
            { ChartEditorInsertType.PIE_3D.ToString().ToLower(), ChartEditorInsertType.PIE_3D },
            { ChartEditorInsertType.PIE_PIE_OF.ToString().ToLower(), ChartEditorInsertType.PIE_PIE_OF },
            { ChartEditorInsertType.PIE_BAR_OF.ToString().ToLower(), ChartEditorInsertType.PIE_BAR_OF },
            { ChartEditorInsertType.DOUGHNUT.ToString().ToLower(), ChartEditorInsertType.DOUGHNUT },
            { ChartEditorInsertType.BAR_CLUSTERED.ToString().ToLower(), ChartEditorInsertType.BAR_CLUSTERED },
            { ChartEditorInsertType.BAR_STACKED.ToString().ToLower(), ChartEditorInsertType.BAR_STACKED },
            { ChartEditorInsertType.BAR_STACKED_PERCENT.ToString().ToLower(), ChartEditorInsertType.BAR_STACKED_PERCENT },
            { ChartEditorInsertType.BAR_CLUSTERED_3D.ToString().ToLower(), ChartEditorInsertType.BAR_CLUSTERED_3D },
            { ChartEditorInsertType.BAR_STACKED_3D.ToString().ToLower(), ChartEditorInsertType.BAR_STACKED_3D },
            { ChartEditorInsertType.BAR_STACKED_PERCENT_3D.ToString().ToLower(), ChartEditorInsertType.BAR_STACKED_PERCENT_3D },
            { ChartEditorInsertType.AREA.ToString().ToLower(), ChartEditorInsertType.AREA },
            { ChartEditorInsertType.AREA_STACKED.ToString().ToLower(), ChartEditorInsertType.AREA_STACKED },
            { ChartEditorInsertType.AREA_STACKED_PERCENT.ToString().ToLower(), ChartEditorInsertType.AREA_STACKED_PERCENT },
            { ChartEditorInsertType.AREA_3D.ToString().ToLower(), ChartEditorInsertType.AREA_3D },
            { ChartEditorInsertType.AREA_STACKED_3D.ToString().ToLower(), ChartEditorInsertType.AREA_STACKED_3D },
            { ChartEditorInsertType.AREA_STACKED_PERCENT_3D.ToString().ToLower(), ChartEditorInsertType.AREA_STACKED_PERCENT_3D },
            { ChartEditorInsertType.SCATTER.ToString().ToLower(), ChartEditorInsertType.SCATTER },
            { ChartEditorInsertType.SCATTER_LINE_SMOOTH_MARKERS.ToString().ToLower(), ChartEditorInsertType.SCATTER_LINE_SMOOTH_MARKERS },
            { ChartEditorInsertType.SCATTER_LINE_SMOOTH.ToString().ToLower(), ChartEditorInsertType.SCATTER_LINE_SMOOTH },
            { ChartEditorInsertType.SCATTER_LINE_STRAIGHT_MARKERS.ToString().ToLower(), ChartEditorInsertType.SCATTER_LINE_STRAIGHT_MARKERS },
            { ChartEditorInsertType.SCATTER_LINE_STRAIGHT.ToString().ToLower(), ChartEditorInsertType.SCATTER_LINE_STRAIGHT },
            { ChartEditorInsertType.BUBBLE.ToString().ToLower(), ChartEditorInsertType.BUBBLE },
            { ChartEditorInsertType.BUBBLE_3D.ToString().ToLower(), ChartEditorInsertType.BUBBLE_3D },
            { ChartEditorInsertType.STOCK_HLC.ToString().ToLower(), ChartEditorInsertType.STOCK_HLC },
            { ChartEditorInsertType.STOCK_OHLC.ToString().ToLower(), ChartEditorInsertType.STOCK_OHLC },
            { ChartEditorInsertType.STOCK_VHLC.ToString().ToLower(), ChartEditorInsertType.STOCK_VHLC },
            { ChartEditorInsertType.STOCK_VOHLC.ToString().ToLower(), ChartEditorInsertType.STOCK_VOHLC },
            { ChartEditorInsertType.SURFACE_3D.ToString().ToLower(), ChartEditorInsertType.SURFACE_3D },
            { ChartEditorInsertType.SURFACE_WIREFRAME_3D.ToString().ToLower(), ChartEditorInsertType.SURFACE_WIREFRAME_3D },
            { ChartEditorInsertType.SURFACE_CONTOUR.ToString().ToLower(), ChartEditorInsertType.SURFACE_CONTOUR },
            { ChartEditorInsertType.SURFACE_WIREFRAME_CONTOUR.ToString().ToLower(), ChartEditorInsertType.SURFACE_WIREFRAME_CONTOUR },
            { ChartEditorInsertType.RADAR.ToString().ToLower(), ChartEditorInsertType.RADAR },
            { ChartEditorInsertType.RADAR_MARKER.ToString().ToLower(), ChartEditorInsertType.RADAR_MARKER },
            { ChartEditorInsertType.RADAR_FILLED.ToString().ToLower(), ChartEditorInsertType.RADAR_FILLED },
            { ChartEditorInsertType.MAP.ToString().ToLower(), ChartEditorInsertType.MAP },
            { ChartEditorInsertType.TREEMAP.ToString().ToLower(), ChartEditorInsertType.TREEMAP },
            { ChartEditorInsertType.SUNBURST.ToString().ToLower(), ChartEditorInsertType.SUNBURST },
            { ChartEditorInsertType.HISTOGRAM.ToString().ToLower(), ChartEditorInsertType.HISTOGRAM },
            { ChartEditorInsertType.PARETO.ToString().ToLower(), ChartEditorInsertType.PARETO },
            { ChartEditorInsertType.BOX_AND_WHISKER.ToString().ToLower(), ChartEditorInsertType.BOX_AND_WHISKER },
            { ChartEditorInsertType.WATERFALL.ToString().ToLower(), ChartEditorInsertType.WATERFALL },
            { ChartEditorInsertType.FUNNEL.ToString().ToLower(), ChartEditorInsertType.FUNNEL },
            { ChartEditorInsertType.COMBO.ToString().ToLower(), ChartEditorInsertType.COMBO },
            { ChartEditorInsertType.CUSTOM.ToString().ToLower(), ChartEditorInsertType.CUSTOM }
        };

        /// <summary>
        /// Action lookup used by Load. A step whose "action" text is not a key here is dropped,
        /// e.g. "SetLegendPos" lowercases to "setlegendpos" and matches, while "set legend pos" is
        /// skipped.
        /// </summary>
        readonly private Dictionary<string, ChartEditorCall> _callMap = new Dictionary<string, ChartEditorCall>()
        {
            { ChartEditorCall.SetLayout.ToString().ToLower(), ChartEditorCall.SetLayout },
            { ChartEditorCall.RemoveLegend.ToString().ToLower(), ChartEditorCall.RemoveLegend },
            { ChartEditorCall.SetLegendPos.ToString().ToLower(), ChartEditorCall.SetLegendPos },
            { ChartEditorCall.AddLegend.ToString().ToLower(), ChartEditorCall.AddLegend },
            { ChartEditorCall.SetStyle.ToString().ToLower(), ChartEditorCall.SetStyle },
            { ChartEditorCall.SetDataLabelPos.ToString().ToLower(), ChartEditorCall.SetDataLabelPos },
            { ChartEditorCall.ShowGridlines.ToString().ToLower(), ChartEditorCall.ShowGridlines },
            { ChartEditorCall.ToggleAxis.ToString().ToLower(), ChartEditorCall.ToggleAxis },
            { ChartEditorCall.ShowAxisLine.ToString().ToLower(), ChartEditorCall.ShowAxisLine },
            { ChartEditorCall.SetMajorTickmarks.ToString().ToLower(), ChartEditorCall.SetMajorTickmarks },
            { ChartEditorCall.SetMinorTickmarks.ToString().ToLower(), ChartEditorCall.SetMinorTickmarks },
            { ChartEditorCall.InsertChart.ToString().ToLower(), ChartEditorCall.InsertChart },
            { ChartEditorCall.ChangeChartType.ToString().ToLower(), ChartEditorCall.ChangeChartType },
            { ChartEditorCall.RemoveTitle.ToString().ToLower(), ChartEditorCall.RemoveTitle },
            { ChartEditorCall.SetTitle.ToString().ToLower(), ChartEditorCall.SetTitle },
            { ChartEditorCall.SetColors.ToString().ToLower(), ChartEditorCall.SetColors },
            { ChartEditorCall.SetSeriesInColumns.ToString().ToLower(), ChartEditorCall.SetSeriesInColumns },
            { ChartEditorCall.SetChartHorizontalDataLabels.ToString().ToLower(), ChartEditorCall.SetChartHorizontalDataLabels },
            { ChartEditorCall.SetSerieTitle.ToString().ToLower(), ChartEditorCall.SetSerieTitle },
            { ChartEditorCall.SetSerieXValues.ToString().ToLower(), ChartEditorCall.SetSerieXValues },
            { ChartEditorCall.SetSerieYValues.ToString().ToLower(), ChartEditorCall.SetSerieYValues },
            { ChartEditorCall.SetSerieZValues.ToString().ToLower(), ChartEditorCall.SetSerieZValues },
            { ChartEditorCall.SetLogBase.ToString().ToLower(), ChartEditorCall.SetLogBase },
            { ChartEditorCall.RemoveLogBase.ToString().ToLower(), ChartEditorCall.RemoveLogBase },
            { ChartEditorCall.SetChartDataRange.ToString().ToLower(), ChartEditorCall.SetChartDataRange },
            { ChartEditorCall.SetShowPercent.ToString().ToLower(), ChartEditorCall.SetShowPercent },
            { ChartEditorCall.RemoveDataLabels.ToString().ToLower(), ChartEditorCall.RemoveDataLabels },
            { ChartEditorCall.SetSeparator.ToString().ToLower(), ChartEditorCall.SetSeparator },
            { ChartEditorCall.SetShowBubbleSize.ToString().ToLower(), ChartEditorCall.SetShowBubbleSize },
            { ChartEditorCall.SetShowValue.ToString().ToLower(), ChartEditorCall.SetShowValue },
            { ChartEditorCall.SetShowCategoryName.ToString().ToLower(), ChartEditorCall.SetShowCategoryName },
            { ChartEditorCall.SetShowSeriesName.ToString().ToLower(), ChartEditorCall.SetShowSeriesName  }
        };

        /// <summary>
        /// Parameter-name lookup used by LoadParams. A property inside "params" whose name is not a
        /// key here is ignored. Every member listed here has its own case in the switch in
        /// LoadParams.
        /// </summary>
        readonly private Dictionary<string, ChartEditorParam> _paramMap = new Dictionary<string, ChartEditorParam>()
        {
            { ChartEditorParam.LegendPos.ToString().ToLower(), ChartEditorParam.LegendPos },
            { ChartEditorParam.Index.ToString().ToLower(), ChartEditorParam.Index },
            { ChartEditorParam.LabelPos.ToString().ToLower(), ChartEditorParam.LabelPos },
            { ChartEditorParam.GridlinesKind.ToString().ToLower(), ChartEditorParam.GridlinesKind },
            { ChartEditorParam.On.ToString().ToLower(), ChartEditorParam.On },
            { ChartEditorParam.AxisType.ToString().ToLower(), ChartEditorParam.AxisType },
            { ChartEditorParam.AxisPos.ToString().ToLower(), ChartEditorParam.AxisPos },
            { ChartEditorParam.GridlinesType.ToString().ToLower(), ChartEditorParam.GridlinesType },
            { ChartEditorParam.TickmarkPos.ToString().ToLower(), ChartEditorParam.TickmarkPos },
            { ChartEditorParam.ChartType.ToString().ToLower(), ChartEditorParam.ChartType },
            { ChartEditorParam.DataRange.ToString().ToLower(), ChartEditorParam.DataRange },
            { ChartEditorParam.DataRangeValues.ToString().ToLower(), ChartEditorParam.DataRangeValues },
            { ChartEditorParam.TitleText.ToString().ToLower(), ChartEditorParam.TitleText },
            { ChartEditorParam.ColorsIndex.ToString().ToLower(), ChartEditorParam.ColorsIndex },
            { ChartEditorParam.InColumns.ToString().ToLower(), ChartEditorParam.InColumns },
            { ChartEditorParam.Value.ToString().ToLower(), ChartEditorParam.Value },
            { ChartEditorParam.IsFormula.ToString().ToLower(), ChartEditorParam.IsFormula },
            { ChartEditorParam.SeriesIndex.ToString().ToLower(), ChartEditorParam.SeriesIndex }
        };

        /// <summary>
        /// Shared by the GridlinesKind and GridlinesType parameters, so both accept only "major" or
        /// "minor" and both store a ChartEditorGridlinesKind.
        /// </summary>
        readonly private Dictionary<string, ChartEditorGridlinesKind> _glkMap = new Dictionary<string, ChartEditorGridlinesKind>()
        {
            { ChartEditorGridlinesKind.Major.ToString().ToLower(), ChartEditorGridlinesKind.Major },
            { ChartEditorGridlinesKind.Minor.ToString().ToLower(), ChartEditorGridlinesKind.Minor }
        };

        /// <summary>
        /// Values of the AxisType parameter: "category", "value" or "depth".
        /// </summary>
        readonly private Dictionary<string, ChartEditorAxisType> _eatMap = new Dictionary<string, ChartEditorAxisType>()
        {
            { ChartEditorAxisType.Category.ToString().ToLower(), ChartEditorAxisType.Category },
            { ChartEditorAxisType.Value.ToString().ToLower(), ChartEditorAxisType.Value },
            { ChartEditorAxisType.Depth.ToString().ToLower(), ChartEditorAxisType.Depth }
        };

        /// <summary>
        /// Values of the TickmarkPos parameter: "cross", "in", "out" or "none".
        /// </summary>
        readonly private Dictionary<string, ChartEditorTickmarkPos> _etpMap = new Dictionary<string, ChartEditorTickmarkPos>()
        {
            { ChartEditorTickmarkPos.Cross.ToString().ToLower(), ChartEditorTickmarkPos.Cross },
            { ChartEditorTickmarkPos.In.ToString().ToLower(), ChartEditorTickmarkPos.In },
            { ChartEditorTickmarkPos.Out.ToString().ToLower(), ChartEditorTickmarkPos.Out },
            { ChartEditorTickmarkPos.None.ToString().ToLower(), ChartEditorTickmarkPos.None }
        };

        /// <summary>
        /// Values of the AxisPos parameter: "horizontal", "vertical" or "depth".
        /// </summary>
        readonly private Dictionary<string, ChartEditorAxisPos> _eapMap = new Dictionary<string, ChartEditorAxisPos>()
        {
            { ChartEditorAxisPos.Horizontal.ToString().ToLower(), ChartEditorAxisPos.Horizontal },
            { ChartEditorAxisPos.Vertical.ToString().ToLower(), ChartEditorAxisPos.Vertical },
            { ChartEditorAxisPos.Depth.ToString().ToLower(), ChartEditorAxisPos.Depth }
        };

        /// <summary>
        /// Values of the LegendPos parameter. The key for TopRight is "topright", so a space or
        /// underscore inside the text does not match.
        /// </summary>
        readonly private Dictionary<string, ChartLegendPos> _lPosMap = new Dictionary<string, ChartLegendPos>()
        {
            { ChartLegendPos.Bottom.ToString().ToLower(), ChartLegendPos.Bottom },
            { ChartLegendPos.None.ToString().ToLower(), ChartLegendPos.None },
            { ChartLegendPos.Top.ToString().ToLower(), ChartLegendPos.Top },
            { ChartLegendPos.Left.ToString().ToLower(), ChartLegendPos.Left },
            { ChartLegendPos.Right.ToString().ToLower(), ChartLegendPos.Right },
            { ChartLegendPos.TopRight.ToString().ToLower(), ChartLegendPos.TopRight }
        };

        /// <summary>
        /// Values of the LabelPos parameter. The key for OutSideEnd is "outsideend" and the key for
        /// InsideBase is "insidebase".
        /// </summary>
        readonly private Dictionary<string, ChartEditorDataLabelPos> _dlRemap = new Dictionary<string, ChartEditorDataLabelPos>()
        {
            { ChartEditorDataLabelPos.None.ToString().ToLower(), ChartEditorDataLabelPos.None },
            { ChartEditorDataLabelPos.BestFit.ToString().ToLower(), ChartEditorDataLabelPos.BestFit },
            { ChartEditorDataLabelPos.Bottom.ToString().ToLower(), ChartEditorDataLabelPos.Bottom },
            { ChartEditorDataLabelPos.Center.ToString().ToLower(), ChartEditorDataLabelPos.Center },
            { ChartEditorDataLabelPos.InsideBase.ToString().ToLower(), ChartEditorDataLabelPos.InsideBase },
            { ChartEditorDataLabelPos.InsideEnd.ToString().ToLower(), ChartEditorDataLabelPos.InsideEnd },
            { ChartEditorDataLabelPos.Left.ToString().ToLower(), ChartEditorDataLabelPos.Left },
            { ChartEditorDataLabelPos.OutSideEnd.ToString().ToLower(), ChartEditorDataLabelPos.OutSideEnd },
            { ChartEditorDataLabelPos.Right.ToString().ToLower(), ChartEditorDataLabelPos.Right },
            { ChartEditorDataLabelPos.Top.ToString().ToLower(), ChartEditorDataLabelPos.Top },
            { ChartEditorDataLabelPos.Callout.ToString().ToLower(), ChartEditorDataLabelPos.Callout }
        };

        /// <summary>
        /// Only stores the path, and nothing is read here, so a missing or malformed file fails
        /// later, inside Load.
        /// </summary>
        internal ChartJsonMacroParser(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Converts one "params" object into typed parameters, kept in the order its properties
        /// appear, and a repeated name gives repeated entries. el must be a JSON object, or
        /// EnumerateObject throws. Every value is read with GetString, so each value must be a JSON
        /// string: "index": "2" works while "index": 2 throws InvalidOperationException, and that
        /// exception ends the whole Load.
        /// </summary>
        private bool LoadParams(JsonElement el, out List<Tuple<Enum, Object>> parameters)
        {
            parameters = new List<Tuple<Enum, Object>>();
            foreach (JsonProperty prop in el.EnumerateObject())
            {
                // Lowercasing the name lets "LegendPos", "legendPos" and "legendpos" all select
                // ChartEditorParam.LegendPos.
                string propName = prop.Name.ToLower();
                ChartEditorParam param;
                if (!_paramMap.TryGetValue(propName, out param))
                {
                    // Unknown property names are skipped without any error, so a misspelled name
                    // simply drops that parameter.
                    continue;
                }

                // Enum-valued parameters are added only when their text is found in the matching
                // map, and are otherwise dropped silently. Int and bool parameters are parsed
                // strictly, so bad text throws instead.
                switch (param)
                {
                    case ChartEditorParam.LegendPos:
                        {
                            ChartLegendPos legendPos;
                            // Example: "TopRight" lowercases to "topright" and adds
                            // ChartLegendPos.TopRight, while "upper" adds nothing. A JSON null
                            // makes GetString return null, and ToLower then throws
                            // NullReferenceException.
                            if (_lPosMap.TryGetValue(prop.Value.GetString().ToLower(), out legendPos))
                            {
                                parameters.Add(new Tuple<Enum, object>(param, legendPos));
                            }
                            break;
                        }

                    case ChartEditorParam.Index:
                        // Int32.Parse accepts "3" or "-1", but "1.5" or "" throws FormatException,
                        // and text beyond the int range throws OverflowException.
                        parameters.Add(new Tuple<Enum, object>(param, Int32.Parse(prop.Value.GetString())));
                        break;

                    case ChartEditorParam.LabelPos:
                        {
                            ChartEditorDataLabelPos dataLablelPos;
                            // Example: "OutSideEnd" or "outsideend" gives
                            // ChartEditorDataLabelPos.OutSideEnd.
                            if (_dlRemap.TryGetValue(prop.Value.GetString().ToLower(), out dataLablelPos))
                            {
                                parameters.Add(new Tuple<Enum, object>(param, dataLablelPos));
                            }
                            break;
                        }

                    case ChartEditorParam.GridlinesKind:
                        {
                            ChartEditorGridlinesKind gridlinesKind;
                            if (_glkMap.TryGetValue(prop.Value.GetString().ToLower(), out gridlinesKind))
                            {
                                parameters.Add(new Tuple<Enum, object>(param, gridlinesKind));
                            }
                            break;
                        }

                    case ChartEditorParam.On:
                        // Boolean.Parse accepts "true" or "False" in any case, with surrounding
                        // whitespace, but "1" or "yes" throws FormatException.
                        parameters.Add(new Tuple<Enum, object>(param, Boolean.Parse(prop.Value.GetString())));
                        break;

                    case ChartEditorParam.AxisType:
                        {
                            ChartEditorAxisType axisType;
                            if (_eatMap.TryGetValue(prop.Value.GetString().ToLower(), out axisType))
                            {
                                parameters.Add(new Tuple<Enum, object>(param, axisType));
                            }
                            break;
                        }

                    case ChartEditorParam.AxisPos:
                        {
                            ChartEditorAxisPos axisPos;
                            if (_eapMap.TryGetValue(prop.Value.GetString().ToLower(), out axisPos))
                            {
                                parameters.Add(new Tuple<Enum, object>(param, axisPos));
                            }
                            break;
                        }

                    // Parsed with the same map as GridlinesKind, but stored under the
                    // GridlinesType key, so a consumer tells the two apart by the key and not by
                    // the value's type.
                    case ChartEditorParam.GridlinesType:
                        {
                            ChartEditorGridlinesKind gridlinesType;
                            if (_glkMap.TryGetValue(prop.Value.GetString().ToLower(), out gridlinesType))
                            {
                                parameters.Add(new Tuple<Enum, object>(param, gridlinesType));
                            }
                            break;
                        }

                    case ChartEditorParam.TickmarkPos:
                        {
                            ChartEditorTickmarkPos tickmarkPos;
                            if (_etpMap.TryGetValue(prop.Value.GetString().ToLower(), out tickmarkPos))
                            {
                                parameters.Add(new Tuple<Enum, object>(param, tickmarkPos));
                            }
                            break;
                        }

                    case ChartEditorParam.ChartType:
                        {
                            ChartEditorInsertType chartTye;
                            // Example: "Pie_3D" lowercases to "pie_3d" and gives
                            // ChartEditorInsertType.PIE_3D.
                            if (_ctMap.TryGetValue(prop.Value.GetString().ToLower(), out chartTye))
                            {
                                parameters.Add(new Tuple<Enum, object>(param, chartTye));
                            }
                            break;
                        }

                    case ChartEditorParam.DataRange:
                        // The range text is kept raw and is not checked here. A JSON null is
                        // stored as a null value rather than rejected.
                        parameters.Add(new Tuple<Enum, object>(param, prop.Value.GetString()));
                        break;

                    case ChartEditorParam.DataRangeValues:
                        // Stored unparsed, like DataRange.
                        parameters.Add(new Tuple<Enum, object>(param, prop.Value.GetString()));
                        break;

                    case ChartEditorParam.TitleText:
                        // Title text keeps its original case, because only the property name is
                        // lowercased.
                        parameters.Add(new Tuple<Enum, object>(param, prop.Value.GetString()));
                        break;

                    case ChartEditorParam.ColorsIndex:
                        // Parsed like Index, so the same rules on format and range apply.
                        parameters.Add(new Tuple<Enum, object>(param, Int32.Parse(prop.Value.GetString())));
                        break;

                    case ChartEditorParam.IsFormula:
                        // Parsed like On, so only "true" or "false" in any case is accepted.
                        parameters.Add(new Tuple<Enum, object>(param, Boolean.Parse(prop.Value.GetString())));
                        break;

                    case ChartEditorParam.InColumns:
                        // Same strict Boolean.Parse rule as On and IsFormula.
                        parameters.Add(new Tuple<Enum, object>(param, Boolean.Parse(prop.Value.GetString())));
                        break;

                    case ChartEditorParam.Value:
                        // Kept as a raw string with its original case, and its meaning is left to
                        // whoever consumes the call.
                        parameters.Add(new Tuple<Enum, object>(param, prop.Value.GetString()));
                        break;

                    case ChartEditorParam.SeriesIndex:
                        // Parsed like Index, so the same rules on format and range apply.
                        parameters.Add(new Tuple<Enum, object>(param, Int32.Parse(prop.Value.GetString())));
                        break;
                    // Not reached for names taken from _paramMap today. A member added to that map
                    // without its own case lands here and is dropped.
                    default:
                        break;
                }
            }

            // Always true, so the check in Load never filters anything. Bad input shows up as an
            // exception thrown above instead.
            return true;
        }

        /// <summary>
        /// Parses the whole file and keeps, in order, each step that has an "action" whose text is
        /// in _callMap and also a "params" property. Example:
        /// [{"action":"SetLegendPos","params":{"legendPos":"top"}}] gives one entry, (SetLegendPos,
        /// [(LegendPos, Top)]). A step without "params" is dropped even when its action needs no
        /// parameters, so a RemoveLegend step must carry "params": {} to be kept.
        /// </summary>
        internal List<Tuple<Enum, List<Tuple<Enum, Object>>>> Load()
        {
            // Disposing the document at the end is harmless to the result, because the stored
            // values are strings, enums, ints and bools, never JsonElements.
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(_fileName)))
            {
                // Replaced on every call, so running Load twice gives the file's contents once,
                // not twice.
                _calls = new List<Tuple<Enum, List<Tuple<Enum, object>>>>();

                JsonElement node = doc.RootElement;
                // The root must be a JSON array, or EnumerateArray throws
                // InvalidOperationException. An empty array gives an empty list.
                foreach (JsonElement el in node.EnumerateArray())
                {
                    JsonElement call;
                    ChartEditorCall chartEditorCall;
                    // TryGetProperty matches "action" by exact case, unlike the action's value,
                    // which is lowercased. An element that is not an object throws, and an action
                    // that is not a string throws inside GetString.
                    if (el.TryGetProperty("action", out call)
                        && _callMap.TryGetValue(call.GetString().ToLower(), out chartEditorCall))
                    {
                        JsonElement paramsProperty;
                        // The "params" name is also matched by exact case, so "Params" is not
                        // found and the step is skipped.
                        if (el.TryGetProperty("params", out paramsProperty))
                        {
                            List<Tuple<Enum, Object>> parameters;

                            // LoadParams always returns true, so every recognised step with params
                            // is added, even when none of its parameters were recognised.
                            if (LoadParams(paramsProperty, out parameters))
                            {
                                _calls.Add(new Tuple<Enum, List<Tuple<Enum, Object>>>(chartEditorCall, parameters));
                            }
                        }
                    }
                }
                // Returns the same list instance held in _calls, so changes a caller makes to it
                // are seen through the field until the next Load.
                return _calls;
            }

        }
    }
}
