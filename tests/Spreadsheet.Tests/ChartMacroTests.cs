/*
 * Tests the chart macro round trip: ChartJsonRecorder writes chart editor steps to a file, and
 * ChartJsonExecutor and ChartJsonMacroParser read them back. Each test uses its own temporary
 * file. Parse lets a test feed hand-written JSON to the parser. One test fills cells through
 * ExcelLib, whose workbook is process-wide, and starts a new empty workbook again when it is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentLibrary;
using ExcelLibInterop;
using Spreadsheet.ViewModels.Chart;
using Xunit;

namespace Spreadsheet.Tests
{
    public class ChartMacroTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own fresh
        /// temporary file, and Dispose deletes it afterwards.
        /// </summary>
        readonly string file = Path.GetTempFileName();

        public void Dispose() => File.Delete(file);

        /// <summary>
        /// The parser reads only from a path, so the JSON is written to the temporary file first.
        /// Each loaded step is an action paired with its list of (parameter, value) pairs.
        /// </summary>
        List<Tuple<Enum, List<Tuple<Enum, object>>>> Parse(string json)
        {
            File.WriteAllText(file, json);
            return new ChartJsonMacroParser(file).Load();
        }

        [Fact]
        public void RecordedEditsLoadBackAsReplayableSteps()
        {
            var recorder = new ChartJsonRecorder(file);
            recorder.SetStyle(3);
            recorder.SetSeriesInColumns(true);
            recorder.SetDataLabelsPosition(DataLabelPosition.dlpOutSideEnd);
            recorder.RemoveTitle();

            var executor = new ChartJsonExecutor(file);
            // Before Load there are no steps, so the executor reports finished. Once the four
            // steps are loaded it does not, until GoTo(4) moves it to the end.
            Assert.True(executor.IsFinished());
            Assert.True(executor.Load());

            // The listed commands use the replay names, not the recorder's: SetDataLabelsPosition
            // appears as SetDataLabelPos, and dlpOutSideEnd as OutSideEnd.
            Assert.Equal(new[] { "SetStyle(Index : 3)", "SetSeriesInColumns(InColumns : True)", "SetDataLabelPos(LabelPos : OutSideEnd)", "RemoveTitle()" },
                executor.GetCommands());
            Assert.False(executor.IsFinished());
            executor.GoTo(4);
            Assert.True(executor.IsFinished());
        }

        [Fact]
        public void RecordedChartInsertKeepsTypeRangeAndCellValues()
        {
            // CellAddress takes (row, column), so A1=1, B1=2 and A2=3, and B2 stays empty. The
            // recorded values for A1:B2 are therefore "1|2~3|": cells end with | within a row, and
            // rows are joined by ~.
            ExcelLib.New(null, null, false, false);
            ExcelLib.SetCellText(new CellAddress(0, 0), "1");
            ExcelLib.SetCellText(new CellAddress(0, 1), "2");
            ExcelLib.SetCellText(new CellAddress(1, 0), "3");

            new ChartJsonRecorder(file).InsertChart(InsertType.xlPie, "A1:B2");
            var step = new ChartJsonMacroParser(file).Load().Single();

            Assert.Equal(ChartEditorCall.InsertChart, step.Item1);
            Assert.Equal(new object[] { ChartEditorInsertType.PIE, "A1:B2", "1|2~3|" }, step.Item2.Select(p => p.Item2));
            // This starts an empty workbook again, so the filled cells do not reach later tests
            // that share the engine.
            ExcelLib.New(null, null, false, false);
        }

        [Fact]
        public void AxisEditsRecordTheShownFlagAndTickPositionOnlyForAnAxis()
        {
            var recorder = new ChartJsonRecorder(file);
            var axis = new EditorAxisInfo { _type = EditorAxisInfo.Type.VAL_AXIS, _pos = EditorAxisInfo.Pos.a_horizontal };
            // RemoveAxis with a null axis records no step, so only the two axis steps below are
            // loaded.
            recorder.RemoveAxis(null, true);
            recorder.RemoveAxis(axis, true);
            recorder.SetMajorTickMarks(axis, TickMark.inside);
            recorder.Store();

            var steps = new ChartJsonMacroParser(file).Load();

            Assert.Equal(new Enum[] { ChartEditorCall.ToggleAxis, ChartEditorCall.SetMajorTickmarks }, steps.Select(s => s.Item1));
            // The third parameter holds the axis's shown flag, which is false after a removal, and
            // for the tick mark step the position, where TickMark.inside becomes
            // ChartEditorTickmarkPos.In.
            Assert.Equal(false, steps[0].Item2[2].Item2);
            Assert.Equal(ChartEditorTickmarkPos.In, steps[1].Item2[2].Item2);
        }

        [Fact]
        public void ParserDropsUnknownStepsParametersAndValues()
        {
            // "Explode" and the step keyed "ACTION" are dropped, and RemoveLegend, which has no
            // params object, is not loaded either. SETLEGENDPOS and legendpos still match,
            // regardless of case. "Colour" is dropped, and "Middle", which is no legend position,
            // leaves AddLegend with no parameters.
            var steps = Parse("[{\"action\":\"Explode\",\"params\":{}}, {\"action\":\"RemoveLegend\"}," +
                "{\"ACTION\":\"x\"}, {\"action\":\"SETLEGENDPOS\",\"params\":{\"Colour\":\"red\",\"legendpos\":\"TOP\"}}," +
                "{\"action\":\"AddLegend\",\"params\":{\"LegendPos\":\"Middle\"}}]");

            Assert.Equal(new Enum[] { ChartEditorCall.SetLegendPos, ChartEditorCall.AddLegend }, steps.Select(s => s.Item1));
            Assert.Equal(Tuple.Create<Enum, object>(ChartEditorParam.LegendPos, ChartLegendPos.Top), steps[0].Item2.Single());
            Assert.Empty(steps[1].Item2);
        }

        [Fact]
        public void ANumberThatDoesNotParseAbortsTheLoad()
        {
            // Unlike an unknown enum value, which is dropped, a number that does not parse throws
            // FormatException out of Load.
            Assert.Throws<FormatException>(() => Parse("[{\"action\":\"SetStyle\",\"params\":{\"Index\":\"two\"}}]"));
        }
    }
}
