using ExcelLibInterop;
using Spreadsheet.ViewModels.Dialogs;
using Xunit;

namespace Spreadsheet.Tests
{
    // The highlight dialog's OK runs ApplyChanges even when its click keeps the dialog open on a missing value.
    public class ConditionalRuleTests
    {
        [Fact]
        public void HighlightOkAppliesTheRuleOnlyOnceItsValuesAreThere()
        {
            ExcelLib.New(null, null, false, false);
            ExcelLib.ActiveRange = new ExcelRange("B2:D5");
            var model = new HighlightCellRulesDialogViewModel { Value1Text = "1" };

            model.ApplyChanges.Execute(null);
            Assert.Empty(ExcelLib.GetAllConditionalFormatsIds(false));

            model.Value2Text = "5";
            model.ApplyChanges.Execute(null);
            var rule = ExcelLib.GetConditionalFormatData(Assert.Single(ExcelLib.GetAllConditionalFormatsIds(false)));
            Assert.Equal((int)ERuleEntryOpType.BetweenOp, rule.OperatorType);
            Assert.Equal("5", rule.Value2);
        }

        [Fact]
        public void HighlightSpecificTextKeepsAChangedOperatorAfterThePreviewRead()
        {
            var model = new HighlightCellRulesDialogViewModel(new ConditionalFormatData { RuleType = (int)ERuleEntryType.ContainedInTextTest });
            Assert.Equal((int)ERuleEntryType.ContainedInTextTest, model.CFData.RuleType);

            model.SelectedRankItem = model.RankItems[2];
            Assert.Equal((int)ERuleEntryType.BeginsWithTest, model.CFData.RuleType);
        }
    }
}
