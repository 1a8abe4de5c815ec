/*
 * Tests the three-state check marks of the filter's date tree. A change to a child is carried up
 * to its month and year. Setting a group is carried down to every item below it. Expand adds one
 * child per given state, one level below its node and with that node as parent, in a single
 * insert.
 */
using System.Collections.ObjectModel;
using Spreadsheet.ViewModels.Dialogs;
using Xunit;

namespace Spreadsheet.Tests
{
    // The value filter's date tree (years, months, days) as the filter view expands it; SingleFilterViewModel itself needs WPF's CollectionViewSource.
    public class FilterTreeTests
    {
        static void Expand(MultiChoiceData node, params bool?[] states)
        {
            var children = new ObservableCollection<MultiChoiceData>();
            foreach (var state in states)
                children.Add(new MultiChoiceData(null, state, "", false, 0, node.Level + 1, node));
            node.InsertRangeMultiChoiceChildren(children);
        }

        [Fact]
        public void AGroupIsCheckedOnlyWhenAllItsItemsAre()
        {
            var year = new MultiChoiceData(null, null, "2024", true, 2024);
            var january = new MultiChoiceData(null, null, "1", true, 1, 1, year);
            var february = new MultiChoiceData(null, true, "2", false, 2, 1, year);
            year.InsertRangeMultiChoiceChildren(new ObservableCollection<MultiChoiceData> { january, february });
            Expand(january, true, false);

            // Both of January's days are now checked, so January becomes checked. February was
            // already checked, so the year becomes checked too.
            january.Children[1].IsChecked = true;
            Assert.True(january.IsChecked);
            Assert.True(year.IsChecked);

            // One unchecked day makes January mixed (null), and that mixed state reaches the year
            // as well.
            january.Children[0].IsChecked = false;
            Assert.Null(january.IsChecked);
            Assert.Null(year.IsChecked);
        }

        [Fact]
        public void CheckingAGroupSetsEveryItemBelowIt()
        {
            var year = new MultiChoiceData(null, null, "2024", true, 2024);
            var january = new MultiChoiceData(null, null, "1", true, 1, 1, year);
            year.InsertRangeMultiChoiceChildren(new ObservableCollection<MultiChoiceData> { january });
            Expand(january, true, false);

            // Unchecking the year passes through January down to both of its days.
            year.IsChecked = false;

            Assert.False(year.IsChecked);
            Assert.All(january.Children, day => Assert.False(day.IsChecked));
        }
    }
}
