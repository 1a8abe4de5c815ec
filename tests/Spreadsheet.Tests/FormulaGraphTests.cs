/*
 * Builds a FormulaGraph over the process-wide ExcelLib sheet and checks its node lookup and its
 * counts. The graph reads the sheet's formulas when built, and again only on Reload.
 */
using ExcelLibInterop;
using Spreadsheet.SideBars;
using Xunit;

namespace Spreadsheet.Tests
{
    // Drawing the graph needs WPF: not run here.
    public class FormulaGraphTests
    {
        [Fact]
        public void EveryFormulaOfTheSheetIsReadAndAnUpperCasedSheetFindsIt()
        {
            ExcelLib.New(null, null, false, false);
            // CellAddress is (row, column): A1 is =B1*2 and C1 is =B1+1, so B1 has two dependents.
            ExcelLib.SetCellText(new CellAddress(0, 0), "=B1*2");
            ExcelLib.SetCellText(new CellAddress(0, 2), "=B1+1");
            var graph = new FormulaGraph();

            Assert.Equal(2, graph.GetFormulaNode("Sheet1!B1").Dependents.Count);
            var node = graph.GetFormulaNode("SHEET1!A1");
            Assert.NotNull(node);
            Assert.Equal("Sheet1!B1", Assert.Single(node.Precedents).Address);

            // A2 becomes =A1+C1. After Reload there are 3 formulas and 4 links: A1→B1, C1→B1,
            // A2→A1 and A2→C1.
            ExcelLib.SetCellText(new CellAddress(1, 0), "=A1+C1");
            graph.Reload();
            Assert.Equal(3, graph.GetNumberOfFormulas());
            Assert.Equal(4, graph.GetNumberOfDeps());
        }
    }
}
