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
            var options = new TextImportOptions { DecimalSeparator = ",.", ThousandsSeparator = " ", NegativeInBrackets = true };
            var model = new ImportTextDataAdvancedOptionsViewModel(options);

            Assert.Equal(",", model.DecimalSeparator);
            model.DecimalSeparator = ".";
            model.ThousandSeparator = ",";
            model.TrailingMinus = true;
            Assert.Equal(",.", options.DecimalSeparator);

            model.ApplyCommand.Execute(null);

            // The stored brackets-as-negative flag, left alone in the dialog, stays set.
            Assert.Equal((".", ",", true, true), (options.DecimalSeparator, options.ThousandsSeparator, options.TrailingMinus, options.NegativeInBrackets));
        }
    }
}
