/*
 * Keeps an in-memory log of chart-editing actions and writes the whole log to a JSON file. Each
 * action is an enum with an optional list of named parameter values. The helper methods turn
 * editor values such as data-label positions, tick marks, axes and chart types into the recorder's
 * own enums, then pass them to a Record overload. That overload appends the entry and, for every
 * overload except the one taking a ready list, calls Store. Store rewrites the file from the full
 * list, so after each such call the file holds every action recorded so far, in call order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using DocumentLibrary;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartJsonRecorder
    {
        /// <summary>
        /// Target path; Store overwrites this file on every call and never appends to it.
        /// </summary>
        string _fileName;
        /// <summary>
        /// Ordered history of recorded actions: Item1 is the action and Item2 its (name, value)
        /// parameters, or null for actions without any. Store serializes all of it each time.
        /// </summary>
        List<Tuple<Enum, List<Tuple<Enum,object>>>> _calls = new List<Tuple<Enum, List<Tuple<Enum, object>>>>();
        /// <summary>
        /// Translates a DataLabelPosition into the recorder's own position enum; the indexer in
        /// SetDataLabelsPosition throws KeyNotFoundException for any position not listed here.
        /// </summary>
        readonly Dictionary<DataLabelPosition, ChartEditorDataLabelPos> _dlRemap = new Dictionary<DataLabelPosition, ChartEditorDataLabelPos>{
            {DataLabelPosition.dlpNone, ChartEditorDataLabelPos.None},
            {DataLabelPosition.dlpBestFit, ChartEditorDataLabelPos.BestFit},
            {DataLabelPosition.dlpBottom, ChartEditorDataLabelPos.Bottom},
            {DataLabelPosition.dlpCenter, ChartEditorDataLabelPos.Center},
            {DataLabelPosition.dlpInsideBase, ChartEditorDataLabelPos.InsideBase},
            {DataLabelPosition.dlpInsideEnd, ChartEditorDataLabelPos.InsideEnd},
            {DataLabelPosition.dlpLeft, ChartEditorDataLabelPos.Left},
            {DataLabelPosition.dlpOutSideEnd, ChartEditorDataLabelPos.OutSideEnd},
            {DataLabelPosition.dlpRight, ChartEditorDataLabelPos.Right},
            {DataLabelPosition.dlpTop, ChartEditorDataLabelPos.Top}
        };

        internal ChartJsonRecorder(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Appends the given list as is, without calling Store, so the entry reaches the file only
        /// when a later call writes the log. The list is held by reference, so any changes the
        /// caller makes to it before then also show in the file.
        /// </summary>
        internal void Record(ChartEditorCall call, List<Tuple<Enum, object>> param)
        {
            _calls.Add(new Tuple<Enum, List<Tuple<Enum,object>>>(call, param)); 
        }
        /// <summary>
        /// Records an action with no parameters; Store writes it with an empty "params" object.
        /// </summary>
        internal void Record(ChartEditorCall call)
        {
            _calls.Add(new Tuple<Enum, List<Tuple<Enum, object>>>(call, null));
            Store();
        }
        /// <summary>
        /// These fixed-arity overloads keep the parameters in argument order, which is the order
        /// their keys appear in the JSON.
        /// </summary>
        internal void Record(ChartEditorCall call, Enum pn1, object pv1)
        {
            _calls.Add(new Tuple<Enum, List<Tuple<Enum, object>>>(call, new List<Tuple<Enum, object>> { new Tuple<Enum, object>(pn1, pv1) }));
            Store();
        }
        internal void Record(ChartEditorCall call, Enum pn1, object pv1, Enum pn2, object pv2)
        {
            _calls.Add(new Tuple<Enum, List<Tuple<Enum, object>>>(call, new List<Tuple<Enum, object>> { new Tuple<Enum, object>(pn1, pv1), new Tuple<Enum, object>(pn2, pv2) }));
            Store();
        }
        internal void Record(ChartEditorCall call, Enum pn1, object pv1, Enum pn2, object pv2, Enum pn3, object pv3)
        {
            _calls.Add(new Tuple<Enum, List<Tuple<Enum, object>>>(call,
                new List<Tuple<Enum, object>> { new Tuple<Enum, object>(pn1, pv1), new Tuple<Enum, object>(pn2, pv2), new Tuple<Enum, object>(pn3, pv3) }));
            Store();
        }
        internal void Record(ChartEditorCall call, Enum pn1, object pv1, Enum pn2, object pv2, Enum pn3, object pv3, Enum pn4, object pv4)
        {
            _calls.Add(new Tuple<Enum, List<Tuple<Enum, object>>>(call,
                new List<Tuple<Enum, object>> { new Tuple<Enum, object>(pn1, pv1), new Tuple<Enum, object>(pn2, pv2),
                new Tuple<Enum, object>(pn3, pv3), new Tuple<Enum, object>(pn4, pv4) }));
            Store();
        }
        /// <summary>
        /// Throws if pos has no entry in _dlRemap, before anything is recorded.
        /// </summary>
        internal void SetDataLabelsPosition(DataLabelPosition pos)
        {
            Record(ChartEditorCall.SetDataLabelPos,
                ChartEditorParam.LabelPos, _dlRemap[pos]);
        }

        /// <summary>
        /// The int is cast to uint before recording; in an unchecked context a negative v is
        /// written as its unsigned wrap, for example -1 as 4294967295.
        /// </summary>
        internal void SetStyle(int v)
        {
            Record(ChartEditorCall.SetStyle,
                ChartEditorParam.Index, (uint)v);            
        }

        internal void SetLayout(uint index)
        {
            Record(ChartEditorCall.SetLayout,
                ChartEditorParam.Index, index);
        }

        /// <summary>
        /// Serializes the whole log into a single-line JSON array and replaces the file's contents.
        /// For example, a log holding SetStyle with Index 3 and then RemoveTitle is written as
        /// [{"action":"SetStyle","params":{"Index":"3"}},{"action":"RemoveTitle","params":{}}].
        /// </summary>
        internal void Store()
        {
            JsonWriterOptions wopts = new()
            {
                Indented = false
            };

            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter jsonWriter = new Utf8JsonWriter(ms, wopts))
                {
                    jsonWriter.WriteStartArray();
                    foreach(var action in _calls)
                    {
                        jsonWriter.WriteStartObject();
                        // Action and parameter names are written as enum member names and every
                        // value as its ToString text, so numbers and booleans appear as strings
                        // such as "3" or "True". Each value must be non-null for ToString to
                        // succeed.
                        jsonWriter.WriteString("action", action.Item1.ToString());                      
                        jsonWriter.WriteStartObject("params");
                        if (action.Item2 != null)
                        {
                            foreach (var p in action.Item2)
                            {
                                jsonWriter.WriteString(p.Item1.ToString(), p.Item2.ToString());
                            }
                        }
                        jsonWriter.WriteEndObject();
                        jsonWriter.WriteEndObject();
                    }
                    jsonWriter.WriteEndArray();
                    // Utf8JsonWriter buffers its output; without Flush the MemoryStream could
                    // still be empty or partial when its bytes are read below.
                    jsonWriter.Flush();

                    // The bytes are decoded back to text and written with File.WriteAllText, which
                    // creates the file or overwrites it.
                    File.WriteAllText(_fileName, 
                        System.Text.Encoding.UTF8.GetString(ms.ToArray()));
                }
            }
        }

        /// <summary>
        /// Besides the chart type and the range text, records a snapshot of the range's cell
        /// contents at the time of the call.
        /// </summary>
        internal void InsertChart(InsertType chartType, string dataRange)
        {
            // Rows and columns are walked inclusively from start to end. One CellAddress is
            // reused, with Row and Col overwritten at each step.
            ExcelRangeData rd = ExcelLib.CellAddressData(dataRange);
            CellAddress ca = new CellAddress();
            List<string> rows = new List<string>();
            for (int r = rd.StartRow; r <= rd.EndRow; r++)
            {
                ca.Row = r;
                List<string> cols = new List<string>();
                for (int c = rd.StartCol; c <= rd.EndCol; c++)
                {
                    ca.Col = c;
                    cols.Add(ExcelLib.GetCellFormulaValue(ca));
                }
                // Cells in a row are joined with "|" and rows with "~", so a two-row range holding
                // 1, 2 and 3, 4 becomes "1|2~3|4".
                rows.Add(string.Join("|", cols));
            }
            // The InsertType is cast straight to ChartEditorInsertType, so the conversion relies
            // on both enums giving the same member the same underlying value.
            Record(ChartEditorCall.InsertChart, ChartEditorParam.ChartType, (ChartEditorInsertType)chartType, 
                ChartEditorParam.DataRange, dataRange, 
                ChartEditorParam.DataRangeValues, string.Join("~", rows));
        }

        internal void ChangeChartType(InsertType chartType)
        {
            Record(ChartEditorCall.ChangeChartType, 
                ChartEditorParam.ChartType, (ChartEditorInsertType)chartType);
        }

        internal void RemoveTitle()
        {
            Record(ChartEditorCall.RemoveTitle);
        }

        /// <summary>
        /// The SerieFormula object itself is stored; its text in the file is whatever its ToString
        /// returns when Store runs.
        /// </summary>
        internal void SetTitle(SerieFormula title)
        {
            Record(ChartEditorCall.SetTitle,
                ChartEditorParam.TitleText, title);
        }

        internal void SetColors(int id)
        {
            Record(ChartEditorCall.SetColors,
                ChartEditorParam.ColorsIndex, id);
        }

        internal void SetSeriesInColumns(bool seriesInColumns)
        {
            Record(ChartEditorCall.SetSeriesInColumns,
                ChartEditorParam.InColumns, seriesInColumns);
        }

        internal void SetChartHorizontalDataLabels(string horizontalDataLabels)
        {
            Record(ChartEditorCall.SetChartHorizontalDataLabels,
                ChartEditorParam.Value, horizontalDataLabels);
        }

        internal void SetSerieTitle(uint seriesIndex, string value)
        {
            Record(ChartEditorCall.SetSerieTitle,
                ChartEditorParam.SeriesIndex, seriesIndex,
                ChartEditorParam.Value, value);
        }

        /// <summary>
        /// IsFormula is true only when the formula's status is FS_ok; the value text is recorded
        /// either way.
        /// </summary>
        internal void SetSerieXValues(uint seriesIndex, SerieFormula value)
        {
            Record(ChartEditorCall.SetSerieXValues,
                ChartEditorParam.SeriesIndex, seriesIndex, 
                ChartEditorParam.IsFormula, value.getStatus() == FormulaStatus.FS_ok,
                ChartEditorParam.Value, value.getValue());
        }

        /// <summary>
        /// Same shape as SetSerieXValues, applied to the Y values.
        /// </summary>
        internal void SetSerieYValues(uint seriesIndex, SerieFormula fmla)
        {
            Record(ChartEditorCall.SetSerieYValues,
                ChartEditorParam.SeriesIndex, seriesIndex,
                ChartEditorParam.IsFormula, fmla.getStatus() == FormulaStatus.FS_ok,
                ChartEditorParam.Value, fmla.getValue());
        }

        internal void SetSerieZValues(uint seriesIndex, SerieFormula fmla)
        {
            Record(ChartEditorCall.SetSerieZValues,
                ChartEditorParam.SeriesIndex, seriesIndex,
                ChartEditorParam.IsFormula, fmla.getStatus() == FormulaStatus.FS_ok,
                ChartEditorParam.Value, fmla.getValue());        
        }

        internal void SetChartDataRange(string chartDataRange)
        {
            Record(ChartEditorCall.SetChartDataRange,
                ChartEditorParam.Value, chartDataRange);
        }

        internal void SetShowPercent(bool value)
        {
            Record(ChartEditorCall.SetShowPercent,
                ChartEditorParam.On, value);
        }

        internal void RemoveDataLabels()
        {
            Record(ChartEditorCall.RemoveDataLabels);
        }

        internal void SetSeparator(string text)
        {
            Record(ChartEditorCall.SetSeparator,
                ChartEditorParam.Value, text);
        }

        internal void SetShowBubbleSize(bool value)
        {
            Record(ChartEditorCall.SetShowBubbleSize,
                ChartEditorParam.On, value);
        }

        internal void SetShowValue(bool value)
        {
            Record(ChartEditorCall.SetShowValue,
                ChartEditorParam.On, value);
        }

        internal void SetShowCategoryName(bool value)
        {
            Record(ChartEditorCall.SetShowCategoryName,
                ChartEditorParam.On, value);
        }

        internal void SetShowSeriesName(bool value)
        {
            Record(ChartEditorCall.SetShowSeriesName,
                ChartEditorParam.On, value);
        }

        /// <summary>
        /// The axis calls name the axis by type and position, as the replay looks it up; the
        /// recorded flag of ToggleAxis means "shown". Nothing is recorded without an axis.
        /// </summary>
        internal void RemoveAxis(EditorAxisInfo axis, bool removed) => RecordAxis(ChartEditorCall.ToggleAxis, axis, ChartEditorParam.On, !removed);

        internal void HasAxisLine(EditorAxisInfo axis, bool value) => RecordAxis(ChartEditorCall.ShowAxisLine, axis, ChartEditorParam.On, value);

        /// <summary>
        /// Tick marks go through TickmarkPos before recording.
        /// </summary>
        internal void SetMajorTickMarks(EditorAxisInfo axis, TickMark mark) => RecordAxis(ChartEditorCall.SetMajorTickmarks, axis, ChartEditorParam.TickmarkPos, TickmarkPos(mark));

        internal void SetMinorTickMarks(EditorAxisInfo axis, TickMark mark) => RecordAxis(ChartEditorCall.SetMinorTickmarks, axis, ChartEditorParam.TickmarkPos, TickmarkPos(mark));

        /// <summary>
        /// The base is kept as the text the axis panel shows for it.
        /// </summary>
        internal void SetLogBase(EditorAxisInfo axis, double logBase) => RecordAxis(ChartEditorCall.SetLogBase, axis, ChartEditorParam.Value, logBase.ToString());

        /// <summary>
        /// Follows the same null-axis rule as RecordAxis, but records only the two axis parameters.
        /// </summary>
        internal void RemoveLogScale(EditorAxisInfo axis)
        {
            if (axis != null)
                Record(ChartEditorCall.RemoveLogBase, ChartEditorParam.AxisType, AxisType(axis), ChartEditorParam.AxisPos, AxisPos(axis));
        }

        internal void ShowMajorGridlines(EditorAxisInfo axis, bool value) => RecordGridlines(axis, ChartEditorGridlinesKind.Major, value);

        internal void ShowMinorGridlines(EditorAxisInfo axis, bool value) => RecordGridlines(axis, ChartEditorGridlinesKind.Minor, value);

        /// <summary>
        /// Puts the axis type and position ahead of the action's own parameter, giving three
        /// parameters in that order.
        /// </summary>
        void RecordAxis(ChartEditorCall call, EditorAxisInfo axis, ChartEditorParam name, object value)
        {
            if (axis != null)
                Record(call, ChartEditorParam.AxisType, AxisType(axis), ChartEditorParam.AxisPos, AxisPos(axis), name, value);
        }

        /// <summary>
        /// Records a four-parameter ShowGridlines action: axis type, axis position, which
        /// gridlines, and whether they are shown.
        /// </summary>
        void RecordGridlines(EditorAxisInfo axis, ChartEditorGridlinesKind kind, bool value)
        {
            if (axis != null)
                Record(ChartEditorCall.ShowGridlines, ChartEditorParam.AxisType, AxisType(axis), ChartEditorParam.AxisPos, AxisPos(axis),
                    ChartEditorParam.GridlinesKind, kind, ChartEditorParam.On, value);
        }

        /// <summary>
        /// Casts through int, so the editor's axis type and position enums must share underlying
        /// values with the recorder's enums.
        /// </summary>
        static ChartEditorAxisType AxisType(EditorAxisInfo axis) => (ChartEditorAxisType)(int)axis._type;

        static ChartEditorAxisPos AxisPos(EditorAxisInfo axis) => (ChartEditorAxisPos)(int)axis._pos;

        /// <summary>
        /// inside maps to In, outside to Out and unknown to None. Every other TickMark value is
        /// recorded as Cross.
        /// </summary>
        static ChartEditorTickmarkPos TickmarkPos(TickMark mark)
        {
            switch (mark)
            {
                case TickMark.inside:
                    return ChartEditorTickmarkPos.In;
                case TickMark.outside:
                    return ChartEditorTickmarkPos.Out;
                case TickMark.unknown:
                    return ChartEditorTickmarkPos.None;
                default:
                    return ChartEditorTickmarkPos.Cross;
            }
        }
    } 
}
