using ExcelLibInterop;
using Spreadsheet.ViewModels.Dialogs;
using Xunit;

namespace Spreadsheet.Tests
{
    // The advanced options of the text import, whose OK runs ApplyCommand.
    public class ImportTextOptionsTests
    {
        [Fact]
        public void TheSeparatorsReachTheImportOptionsOnlyOnOk()
        {
            var options = new TextImportOptions { DecimalSeparator = ",.", ThousandsSeparator = " " };
            var model = new ImportTextDataAdvancedOptionsViewModel(options);

            Assert.Equal(",", model.DecimalSeparator);
            model.DecimalSeparator = ".";
            model.ThousandSeparator = ",";
            model.TrailingMinus = true;
            Assert.Equal(",.", options.DecimalSeparator);

            model.ApplyCommand.Execute(null);

            Assert.Equal((".", ",", true), (options.DecimalSeparator, options.ThousandsSeparator, options.TrailingMinus));
        }
    }
}
