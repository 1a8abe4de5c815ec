/*
 * Replays a list of recorded chart-editor calls against the application's shared chart view models
 * and the spreadsheet library. A macro parser reads the calls from a file, and Load must succeed
 * before any method that runs or lists calls. Each call pairs a call-kind enum with an ordered
 * list of (parameter enum, value) pairs, and Exec(int) reads those values by position, not by
 * name. The stepping methods share the instruction pointer _ip. Exec() and ExecTo queue one call
 * per dispatcher turn at ApplicationIdle priority, so each step runs only after higher-priority
 * work queued by the step before it.
 */
using DocumentLibrary;
using ExcelApp;
using ExcelLibInterop;
using Spreadsheet.ViewModels.SideBars;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels.Chart
{
    class ChartJsonExecutor
    {
        /// <summary>
        /// Position in _calls shared by all stepping methods. After Exec() or ExecNext it is the
        /// index of the next call to run; ExecTo advances it before running, so there it ends on
        /// the last call that ran.
        /// </summary>
        private int _ip;
        /// <summary>
        /// Created in the constructor and used only by Load to produce the call list.
        /// </summary>
        private ChartJsonMacroParser _macroParser;
        /// <summary>
        /// Null until Load succeeds; each entry is a call kind plus its parameters, whose values
        /// are unboxed by Exec(int) and so must hold the type each case casts to.
        /// </summary>
        private List<Tuple<Enum, List<Tuple<Enum, object>>>> _calls;

        /// <summary>
        /// Translates editor label positions into library positions. None maps to the raw value -1
        /// rather than to a named member, and a position missing from this table makes the lookup
        /// in Exec(int) throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ChartEditorDataLabelPos, DocumentLibrary.DataLabelPosition> _dlRemap = new Dictionary<ChartEditorDataLabelPos, DocumentLibrary.DataLabelPosition>()
        {
            { ChartEditorDataLabelPos.None,        (DocumentLibrary.DataLabelPosition)(-1) },
            { ChartEditorDataLabelPos.BestFit,     DocumentLibrary.DataLabelPosition.BestFit },
            { ChartEditorDataLabelPos.Bottom,      DocumentLibrary.DataLabelPosition.ChartEditorLabelBottom },
            { ChartEditorDataLabelPos.Center,      DocumentLibrary.DataLabelPosition.ChartEditorLabelCenter },
            { ChartEditorDataLabelPos.InsideBase,  DocumentLibrary.DataLabelPosition.ChartEditorLabelInBase },
            { ChartEditorDataLabelPos.InsideEnd,   DocumentLibrary.DataLabelPosition.ChartEditorLabelInEnd },
            { ChartEditorDataLabelPos.Left,        DocumentLibrary.DataLabelPosition.ChartEditorLabelLeft },
            { ChartEditorDataLabelPos.OutSideEnd,  DocumentLibrary.DataLabelPosition.ChartEditorLabelOutEnd },
            { ChartEditorDataLabelPos.Right,       DocumentLibrary.DataLabelPosition.ChartEditorLabelRight },
            { ChartEditorDataLabelPos.Top,         DocumentLibrary.DataLabelPosition.ChartEditorLabelTop }
        };

        /// <summary>
        /// Only stores the parser; the file is not read until Load.
        /// </summary>
        internal ChartJsonExecutor(string fileName)
        {
            _macroParser = new ChartJsonMacroParser(fileName);
        }

        /// <summary>
        /// Replaces the call list on every call but leaves _ip unchanged, and returns false when
        /// the parser yields no list.
        /// </summary>
        internal bool Load()
        {
            _calls = _macroParser.Load();
            return _calls != null;
        }

        /// <summary>
        /// Runs the single call at the given index; an index outside the list throws. Call kinds
        /// not handled here fall to the default case and do nothing.
        /// </summary>
        private void Exec(int ip)
        {
            var chartFormat = Spreadsheet.ViewModels.ViewModelsFactory.ChartFormatViewModel;
            var msg = _calls[ip];
            switch ((ChartEditorCall)msg.Item1)
            {
                case ChartEditorCall.SetLegendPos:
                    chartFormat.LegendViewModel.LegendPosition = LegendPosToInt((ChartLegendPos)msg.Item2[0].Item2);
                    break;
                // Handled the same way as SetLegendPos: only the position from the first parameter
                // is written.
                case ChartEditorCall.AddLegend:
                    chartFormat.LegendViewModel.LegendPosition = LegendPosToInt((ChartLegendPos)msg.Item2[0].Item2);
                    break;
                case ChartEditorCall.RemoveLegend:
                    chartFormat.LegendViewModel.HasChartLegend = false;
                    break;
                case ChartEditorCall.SetLayout:
                    // The first parameter indexes the predefined layouts list, so a value outside
                    // that list throws.
                    chartFormat.ChartLayoutViewModel.SelectedChartLayout = chartFormat.ChartLayoutViewModel.PredefinedChartLayouts[(int)msg.Item2[0].Item2];
                    break;
                case ChartEditorCall.SetStyle:
                    chartFormat.StylesViewModel.SetStyleId((int)msg.Item2[0].Item2);
                    break;
                case ChartEditorCall.SetDataLabelPos:
                    DataLabelPosition dataLabelPosition = _dlRemap[(ChartEditorDataLabelPos)msg.Item2[0].Item2];
                    chartFormat.ChartDataLabelsViewModel.DataLabelSelectedPosition = chartFormat.ChartDataLabelsViewModel.DataLabelPositionToItem(dataLabelPosition);
                    break;
                case ChartEditorCall.ShowGridlines:
                    // Parameters are axis type, axis position, gridline kind and a flag; a kind
                    // that is neither Major nor Minor changes nothing.
                    ChartAxisViewModel axisForGrid = GetAxisViewModel((ChartEditorAxisType)msg.Item2[0].Item2, (ChartEditorAxisPos)msg.Item2[1].Item2);
                    ChartEditorGridlinesKind gridlineKind = (ChartEditorGridlinesKind)msg.Item2[2].Item2;
                    if (gridlineKind == ChartEditorGridlinesKind.Major)
                    {

                        axisForGrid.HasMajorGridLines = (bool)msg.Item2[3].Item2;
                    }

                    if (gridlineKind == ChartEditorGridlinesKind.Minor)
                    {
                        axisForGrid.HasMinorGridLines = (bool)msg.Item2[3].Item2;
                    }
                    break;
                case ChartEditorCall.ToggleAxis:
                    var axisToActivateTag = GetAxisViewModel((ChartEditorAxisType)msg.Item2[0].Item2, (ChartEditorAxisPos)msg.Item2[1].Item2);
                    // The flag means "show", so true clears IsDeleted and false sets it.
                    axisToActivateTag.IsDeleted = !((bool)msg.Item2[2].Item2);
                    break;
                case ChartEditorCall.ShowAxisLine:
                    var axisToActivateLine = GetAxisViewModel((ChartEditorAxisType)msg.Item2[0].Item2, (ChartEditorAxisPos)msg.Item2[1].Item2);
                    axisToActivateLine.ShowAxisLine = (bool)msg.Item2[2].Item2;
                    break;
                case ChartEditorCall.SetMajorTickmarks:
                    var axisToActivateMajorTick = GetAxisViewModel((ChartEditorAxisType)msg.Item2[0].Item2, (ChartEditorAxisPos)msg.Item2[1].Item2);
                    // The enum is converted through TickMarkPosToInt, so an unrecognised position
                    // is written as -1.
                    axisToActivateMajorTick.MajorTickMarks = TickMarkPosToInt((ChartEditorTickmarkPos)msg.Item2[2].Item2);

                    break;
                case ChartEditorCall.SetLogBase:
                    var axisToSetLog = GetAxisViewModel((ChartEditorAxisType)msg.Item2[0].Item2, (ChartEditorAxisPos)msg.Item2[1].Item2);
                    // The log base is passed on as text, exactly as recorded.
                    axisToSetLog.LogBaseText = (string)msg.Item2[2].Item2;
                    break;
                case ChartEditorCall.RemoveLogBase:
                    var axisToRemoveLog = GetAxisViewModel((ChartEditorAxisType)msg.Item2[0].Item2, (ChartEditorAxisPos)msg.Item2[1].Item2);
                    axisToRemoveLog.IsLogAxis = false;
                    break;
                case ChartEditorCall.SetMinorTickmarks:
                    var axisToActivateMinorTick = GetAxisViewModel((ChartEditorAxisType)msg.Item2[0].Item2, (ChartEditorAxisPos)msg.Item2[1].Item2);
                    axisToActivateMinorTick.MinorTickMarks = TickMarkPosToInt((ChartEditorTickmarkPos)msg.Item2[2].Item2);
                    break;
                case ChartEditorCall.InsertChart:
                    // Parameters are chart type, target range and the cell data. The data is split
                    // into rows on '~' and into cells on '|', and is written before the chart is
                    // made. For a two-row, two-column range, "x|1~y|2" writes x and 1 into the
                    // first row and y and 2 into the second. Fewer pieces than the range has rows
                    // or columns throws IndexOutOfRangeException.
                    DocumentLibrary.InsertType chartType = (DocumentLibrary.InsertType)msg.Item2[0].Item2;
                    string range = msg.Item2[1].Item2 as string;
                    var dataOptions = msg.Item2[2].Item2 as string;
                    var rangeData = ExcelLib.CellAddressData(range);

                    // One address object is reused and mutated for every cell written.
                    var cellAddress = new CellAddress();
                    int rowNo = 0;
                    var rows = dataOptions.Split('~');
                    for (int row = rangeData.StartRow; row <= rangeData.EndRow; row++)
                    {
                        cellAddress.Row = row;
                        var rowCols = rows[rowNo++].Split('|');
                        for (int col = rangeData.StartCol; col <= rangeData.EndCol; col++)
                        {
                            cellAddress.Col = col;
                            // The column offset from the range start picks the matching piece of
                            // the split row.
                            ExcelLib.SetCellText(cellAddress, rowCols[col - rangeData.StartCol]);
                        }
                    }

                    // The sheet is recalculated and the range is selected before the insert
                    // command runs on that active range. The view argument becomes null when no
                    // shape editor is present.
                    ExcelLib.Recalculate(null);
                    ExcelLib.ActiveRange = new ExcelRange(range);
                    ExcelCommands.InsertChart.Execute(new ChartTypeDescription("", chartType), ViewModelsFactory.SelectionViewModel.ExcelShapeEditor?.ExcelView);
                    break;
                case ChartEditorCall.ChangeChartType:
                    // Applies the recorded chart type through the chart types view model's apply
                    // command.
                    ViewModelsFactory.ChartTypesViewModel.ApplyCommand.Execute(new ChartTypeDescription("", (DocumentLibrary.InsertType)msg.Item2[0].Item2));
                    break;
                case ChartEditorCall.RemoveTitle:
                    ViewModelsFactory.ChartFormatViewModel.TitleViewModel.SetChartTitleNone.Execute(null);
                    break;
                case ChartEditorCall.SetTitle:
                    ViewModelsFactory.ChartFormatViewModel.TitleViewModel.ChartTitle = (string)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetColors:
                    var csvm = ViewModelsFactory.ChartFormatViewModel.ColorSchemeViewModel;
                    // Ids are compared as integers; when none matches, Find returns null and that
                    // becomes the selected scheme.
                    csvm.SelectedChartColorScheme = csvm.ColorSchemes.Find((arg) => ((int)arg.Id == (int)msg.Item2[0].Item2));
                    break;
                case ChartEditorCall.SetSeriesInColumns:
                    ViewModelsFactory.ChartDataOptionsViewModel.IsSeriesInColumns = (bool)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetChartHorizontalDataLabels:
                    ViewModelsFactory.ChartDataOptionsViewModel.HorizontalLabels = (string)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetSerieTitle:
                    var viewModelSerieTitle = ViewModelsFactory.ChartDataOptionsViewModel;
                    // The series at the index in the first parameter is selected before the name
                    // is written through ChartSeriesDataViewModel; the index must be within
                    // Series.
                    viewModelSerieTitle.SelectedChartSeries = viewModelSerieTitle.Series[(int)msg.Item2[0].Item2];
                    viewModelSerieTitle.ChartSeriesDataViewModel.SelectedSeriesName = (string)msg.Item2[1].Item2;
                    break;
                case ChartEditorCall.SetSerieXValues:
                    var viewModelserieX = ViewModelsFactory.ChartDataOptionsViewModel;
                    viewModelserieX.SelectedChartSeries = viewModelserieX.Series[(int)msg.Item2[0].Item2];
                    // The X values come from the third parameter (index 2); the second parameter
                    // is not read. The Y and Z cases below follow the same layout.
                    viewModelserieX.ChartSeriesDataViewModel.SelectedSeriesXValues = (string)msg.Item2[2].Item2;
                    break;
                case ChartEditorCall.SetSerieYValues:
                    var viewModelserieY = ViewModelsFactory.ChartDataOptionsViewModel;
                    viewModelserieY.SelectedChartSeries = viewModelserieY.Series[(int)msg.Item2[0].Item2];
                    viewModelserieY.ChartSeriesDataViewModel.SelectedSeriesYValues = (string)msg.Item2[2].Item2;
                    break;
                case ChartEditorCall.SetSerieZValues:
                    var viewModelserieZ = ViewModelsFactory.ChartDataOptionsViewModel;
                    viewModelserieZ.SelectedChartSeries = viewModelserieZ.Series[(int)msg.Item2[0].Item2];
                    viewModelserieZ.ChartSeriesDataViewModel.SelectedSeriesZValues = (string)msg.Item2[2].Item2;
                    break;
                case ChartEditorCall.SetChartDataRange:
                    ViewModelsFactory.ChartDataOptionsViewModel.ChartDataRange = (string)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetShowPercent:
                    ViewModelsFactory.ChartFormatViewModel.ChartDataLabelsViewModel.HasDataLabelPercent = (bool)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetShowBubbleSize:
                    ViewModelsFactory.ChartFormatViewModel.ChartDataLabelsViewModel.HasDataLabelBubbleSize = (bool)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetShowValue:
                    ViewModelsFactory.ChartFormatViewModel.ChartDataLabelsViewModel.HasDataLabelValue = (bool)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetShowCategoryName:
                    ViewModelsFactory.ChartFormatViewModel.ChartDataLabelsViewModel.HasDataLabelCat = (bool)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetShowSeriesName:
                    ViewModelsFactory.ChartFormatViewModel.ChartDataLabelsViewModel.HasDataLabelSeries = (bool)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.SetSeparator:
                    ViewModelsFactory.ChartFormatViewModel.ChartDataLabelsViewModel.DataLabelSeparator = (string)msg.Item2[0].Item2;
                    break;
                case ChartEditorCall.RemoveDataLabels:
                    ViewModelsFactory.ChartFormatViewModel.ChartDataLabelsViewModel.RemoveDataLabelsCommand.Execute(null);
                    break;
                // Unrecognised call kinds are skipped without error.
                default:
                    break;
            }
        }

        /// <summary>
        /// Converts a tick mark position to the integer the axis view model expects: Cross 0, In 1,
        /// Out 2, None 3, and -1 for anything else.
        /// </summary>
        private int TickMarkPosToInt(ChartEditorTickmarkPos tickMarkPos)
        {
            switch (tickMarkPos)
            {                
                case ChartEditorTickmarkPos.Cross:
                    return 0;
                case ChartEditorTickmarkPos.In:
                    return 1;
                case ChartEditorTickmarkPos.None:
                    return 3;
                case ChartEditorTickmarkPos.Out:
                    return 2;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Converts a legend position to the integer the legend view model takes: Top 0, Bottom 1,
        /// Left 2, Right 3, TopRight 4. None and any other value give -1.
        /// </summary>
        private int LegendPosToInt(ChartLegendPos legendPos)
        {
            switch(legendPos)
            {
                case ChartLegendPos.Bottom:
                    return 1;
                case ChartLegendPos.None:
                    return -1;
                case ChartLegendPos.Top:
                    return 0;
                case ChartLegendPos.Left:
                    return 2;
                case ChartLegendPos.Right:
                    return 3;
                case ChartLegendPos.TopRight:
                    return 4;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Returns the horizontal axis only when its axis info matches both the type and the
        /// position, compared as integers. Every other pair, including a missing horizontal axis,
        /// gets the vertical axis without checking it against the pair.
        /// </summary>
        private ChartAxisViewModel GetAxisViewModel(ChartEditorAxisType item1, ChartEditorAxisPos item2)
        {
            var hAxis = ViewModelsFactory.ChartFormatViewModel.HorizontalAxisViewModel;
            var info = hAxis?.GetAxisInfo();
            if (info != null && (int)info._type == (int)item1 && (int)info._pos == (int)item2)
            {
                return hAxis;
            }
            return ViewModelsFactory.ChartFormatViewModel.VerticalAxisViewModel;
        }

        /// <summary>
        /// Queues one call per dispatcher turn rather than recursing on the stack. Each callback
        /// runs the call at _ip, advances it, then queues the next, and the chain stops once _ip
        /// reaches the end. An exception thrown by a call ends the chain at that call.
        /// </summary>
        private void ExecuteRecursive()
        {
            if (_ip >= _calls.Count)
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
            {
                Exec(_ip++);
                ExecuteRecursive();
            }));
        }

        /// <summary>
        /// Restarts from the first call and returns at once; the calls run later on the dispatcher.
        /// </summary>
        internal void Exec()
        {
            _ip = 0;
            ExecuteRecursive();
        }

        /// <summary>
        /// Advances before running, so the call at the current _ip is skipped and the calls after
        /// it up to the target run. With _ip at 0 and a target of 3, it runs calls 1, 2 and 3 and
        /// leaves _ip at 3. A target beyond the list stops at the last index.
        /// </summary>
        internal void ExecTo(int call)
        {
            if (_ip >= _calls.Count - 1 || _ip >= call)
            {
                return;
            }
            _ip++;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
            {
                Exec(_ip);
                ExecTo(call);
            }));
        }
        /// <summary>
        /// Runs the current call synchronously and advances, with no bounds check; the result is
        /// always true.
        /// </summary>
        internal bool ExecNext()
        {
            Exec(_ip++);
            return true;
        }

        /// <summary>
        /// With nothing loaded the count falls back to -1, so a non-negative _ip reports finished.
        /// </summary>
        internal bool IsFinished()
        {
            return _ip >= (_calls?.Count ?? -1);
        }

        /// <summary>
        /// Returns the index of the next call to run, or after ExecTo the last call that ran.
        /// </summary>
        internal int Ip()
        {
            return _ip;
        }

        /// <summary>
        /// Builds one readable line per call in the form Kind(Name : value, Name : value). Each
        /// value's ToString is called, so a null parameter value throws NullReferenceException.
        /// </summary>
        internal List<string> GetCommands()
        {
            List<string> res = new List<string>();
            foreach (var call in _calls)
            {
                string msg = call.Item1.ToString() + "(";
                bool first = true;
                foreach (var parameter in call.Item2)
                {
                    if (!first)
                    {
                        msg += ", ";
                    }
                    msg += parameter.Item1.ToString() + " : " + parameter.Item2.ToString();
                    first = false;
                }
                msg += ")";
                res.Add(msg);
            }
            return res;
        }

        /// <summary>
        /// Sets the pointer without a bounds check. ExecNext then runs this index, while ExecTo
        /// starts from the one after it.
        /// </summary>
        internal void GoTo(int call)
        {
            _ip = call;
        }
    }
}
