/*
 * Runs the conditional formatting dialog view models against the process-wide ExcelLib engine,
 * which is why the assembly turns off parallel tests. The workbook tests start a new workbook, set
 * the active range, run a dialog's ApplyChanges and read the stored rules back through ExcelLib.
 * The constructor tests build a view model from a ConditionalFormatData and check only what CFData
 * exposes, without touching a workbook.
 */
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
            // A fresh workbook for each test keeps rules from earlier tests out of
            // GetAllConditionalFormatsIds.
            ExcelLib.New(null, null, false, false);
            ExcelLib.ActiveRange = new ExcelRange("B2:D5");
            var model = new HighlightCellRulesDialogViewModel { Value1Text = "1" };

            // Value2Text is still unset, so the between rule has no upper bound and nothing is
            // stored.
            model.ApplyChanges.Execute(null);
            Assert.Empty(ExcelLib.GetAllConditionalFormatsIds(false));

            model.Value2Text = "5";
            model.ApplyChanges.Execute(null);
            // Assert.Single checks that only the second run stored a rule and gives that rule's
            // id.
            var rule = ExcelLib.GetConditionalFormatData(Assert.Single(ExcelLib.GetAllConditionalFormatsIds(false)));
            Assert.Equal((int)ERuleEntryOpType.BetweenOp, rule.OperatorType);
            Assert.Equal("5", rule.Value2);
        }

        [Fact]
        public void RulesManagerMovesFollowTheListShownAfterTheScopeChangesBack()
        {
            ExcelLib.New(null, null, false, false);
            ExcelLib.ActiveRange = new ExcelRange("B2:D5");
            new HighlightCellRulesDialogViewModel { Value1Text = "1", Value2Text = "5" }.ApplyChanges.Execute(null);
            // The second rule goes on F1:F3, which is still the active range when the manager
            // opens.
            ExcelLib.ActiveRange = new ExcelRange("F1:F3");
            new HighlightCellRulesDialogViewModel { Value1Text = "1", Value2Text = "5" }.ApplyChanges.Execute(null);

            var manager = new ConditionalRulesManagerDialogViewModel(true);
            // Entry 1 lists every rule on the sheet, as the count of 2 shows; entry 0 then lists
            // only the rule on F1:F3.
            manager.RulesInSelectedItem = manager.RulesInItems[1];
            Assert.Equal(2, manager.ConditionalFormatRules.Count);
            manager.RulesInSelectedItem = manager.RulesInItems[0];

            // The selection's only rule is second on the worksheet, but first in the list shown.
            manager.SelectedConditionalFormatRule = Assert.Single(manager.ConditionalFormatRules);
            Assert.False(manager.IsMoveRuleUpEnabled);
        }

        [Fact]
        public void HighlightSpecificTextKeepsAChangedOperatorAfterThePreviewRead()
        {
            var model = new HighlightCellRulesDialogViewModel(new ConditionalFormatData { RuleType = (int)ERuleEntryType.ContainedInTextTest });
            Assert.Equal((int)ERuleEntryType.ContainedInTextTest, model.CFData.RuleType);

            // CFData was read just before, yet picking the third rank item still changes RuleType
            // to begins-with.
            model.SelectedRankItem = model.RankItems[2];
            Assert.Equal((int)ERuleEntryType.BeginsWithTest, model.CFData.RuleType);
        }

        [Fact]
        public void EditingAStoredRuleOpensOnItsOperatorOrPreset()
        {
            var highlight = new HighlightCellRulesDialogViewModel(new ConditionalFormatData { RuleType = (int)ERuleEntryType.CellIsTest, OperatorType = (int)ERuleEntryOpType.GreaterThenOp });
            Assert.Equal((int)ERuleEntryOpType.GreaterThenOp, highlight.CFData.OperatorType);

            // A colour scale or data bar that matches no preset keeps its stored rank.
            var scales = new ColorScalesDialogViewModel(new ConditionalFormatData { Rank = 99 });
            Assert.Equal(99, scales.CFData.Rank);
            var bars = new DataBarsDialogViewModel(new ConditionalFormatData { Rank = 99 });
            Assert.Equal(99, bars.CFData.Rank);
        }
    }
}
