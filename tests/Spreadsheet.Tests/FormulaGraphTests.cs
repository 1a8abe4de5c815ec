using ExcelLibInterop;
using Spreadsheet.SideBars;
using Xunit;

namespace Spreadsheet.Tests
{
    // Drawing the graph needs WPF: not run here.
    public class FormulaGraphTests
    {
        [Fact]
        public void AnUpperCasedSheetFindsTheFormulaAndReloadReadsItAgain()
        {
            ExcelLib.New(null, null, false, false);
            ExcelLib.SetCellText(new CellAddress(0, 0), "=B1*2");
            var graph = new FormulaGraph();

            var node = graph.GetFormulaNode("SHEET1!A1");
            Assert.NotNull(node);
            Assert.Equal("Sheet1!B1", Assert.Single(node.Precedents).Address);

            graph.Reload();
            Assert.Equal(1, graph.GetNumberOfFormulas());
            Assert.Equal(1, graph.GetNumberOfDeps());
        }
    }
}
