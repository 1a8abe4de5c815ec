/*
 * Checks the custom sort dialog view model against a fresh workbook with B2:D5 selected. The tests
 * cover its initial sort level, adding and deleting levels up to three, switching to sorting by
 * rows, and naming keys from a header row. ExcelLib holds the workbook and selection as static
 * state that the view model reads when it is built.
 */
using System.Linq;
using ExcelLibInterop;
using Spreadsheet.ViewModels.Dialogs;
using Xunit;

namespace Spreadsheet.Tests
{
    // No localizer is registered, so localized texts read as their keys. ValidateData shows a WPF message box: not run here.
    public class SortDialogTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test starts from a new workbook and
        /// the same selection.
        /// </summary>
        public SortDialogTests()
        {
            ExcelLib.New(null, null, false, false);
            ExcelLib.ActiveRange = new ExcelRange("B2:D5") { ActiveCell = new CellAddress(2, 2) };
        }

        [Fact]
        public void TheFirstLevelSortsAscendingByTheActiveColumn()
        {
            var model = new CustomSortDialogViewModel();

            // Without headers, keys are named by the columns of the selection.
            Assert.Equal(new[] { "B", "C", "D" }, model.SortItems.Select(k => k.DisplayText));
            var level = Assert.Single(model.Items);
            Assert.Equal("SortByLabel", level.Label);
            Assert.Equal(1, level.SelectedItem.Index);
            // True stands for ascending order.
            Assert.True(level.SelectedOrderItem.Order);
        }

        [Fact]
        public void LevelsGoUpToThreeAndTheFirstLabelPassesToTheNext()
        {
            var model = new CustomSortDialogViewModel();
            // Two additions reach the three-level limit, after which AddCriterion can no longer
            // execute.
            model.AddCriterion.Execute(null);
            model.AddCriterion.Execute(null);

            Assert.Equal(new[] { "SortByLabel", "ThenByLabel", "ThenByLabel" }, model.Items.Select(i => i.Label));
            Assert.Same(model.Items[1], model.SelectedCriterionItem);
            Assert.False(model.AddCriterion.CanExecute(null));

            model.SelectedCriterionItem = model.Items[0];
            // After the first level is deleted, the level that moves into first place takes the
            // "SortByLabel" label.
            model.DeleteCriterion.Execute(null);

            Assert.Equal(new[] { "SortByLabel", "ThenByLabel" }, model.Items.Select(i => i.Label));
            Assert.Same(model.Items[0], model.SelectedCriterionItem);

            model.SelectedCriterionItem = model.Items[1];
            // When only one level is left, that level becomes the selection.
            model.DeleteCriterion.Execute(null);
            Assert.Same(model.Items.Single(), model.SelectedCriterionItem);
        }

        [Fact]
        public void SortingByRowsOffersTheRowsAndResetsTheKeys()
        {
            var twoLevels = new CustomSortDialogViewModel();
            twoLevels.AddCriterion.Execute(null);
            // Switching orientation clears the key chosen on every existing level.
            twoLevels.SetByRows(true);
            Assert.All(twoLevels.Items, level => Assert.Null(level.SelectedItem));

            var model = new CustomSortDialogViewModel();
            model.SetByRows(true);

            Assert.True(model.IsByRows());
            Assert.Equal("RowLabel", model.FirstColumnHeader);
            // Keys become the selection's row numbers, 2 to 5.
            Assert.Equal(new[] { "2", "3", "4", "5" }, model.SortItems.Select(k => k.DisplayText));
            Assert.Same(model.SortItems[0], model.Items[0].SelectedItem);
        }

        [Fact]
        public void WithHeadersTheKeysAreNamedByTheirFirstCell()
        {
            // The text sits in the selection's first row, which acts as the header when HasHeaders
            // is set.
            ExcelLib.SetCellText(new CellAddress(1, 2), "Price");
            var model = new CustomSortDialogViewModel { HasHeaders = true };

            Assert.Equal("Price", model.SortItems[1].DisplayText);
            // Each level shares the model's own list of keys, not a copy.
            Assert.Same(model.SortItems, model.Items[0].SortItems);
        }
    }
}
