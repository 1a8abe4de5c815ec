using ExcelLibInterop;
using Spreadsheet.ViewModels.Dialogs;
using Xunit;

namespace Spreadsheet.Tests
{
    // Applying a name (Dispatcher, message box) and the scope list (sheet tabs view model) need WPF: not run here.
    public class NameDialogTests
    {
        [Fact]
        public void ANewNameRefersToTheSelectionAndATableNameKeepsItsReference()
        {
            ExcelLib.New(null, null, false, false);
            ExcelLib.ActiveRange = new ExcelRange("B2:C3");

            var newName = new NameDialogViewModel();
            var tableName = new NameDialogViewModel(new NameData { Name = "Table1", Range = "Sheet1!$A$1:$B$4", IsTableName = true });

            Assert.Equal("=Sheet1!$B$2:$C$3", newName.Reference);
            Assert.True(newName.IsReffernceModeEnabled);
            Assert.Equal("Sheet1!$A$1:$B$4", tableName.Reference);
            Assert.False(tableName.IsReffernceModeEnabled);
        }
    }
}
