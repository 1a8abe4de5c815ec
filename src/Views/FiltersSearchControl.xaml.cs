/*
 * Drives the filter search list: it keeps selection and focus in step with mouse and focus events,
 * and it loads child entries on demand when an entry is expanded, using a path built by getDate.
 */
using ExcelLibInterop;
using MSAppNS.Controls;
using Spreadsheet.ViewModels.Dialogs;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Views
{
    public partial class FiltersSearchControl : UserControl
    {
        public FiltersSearchControl()
        {
            this.InitializeComponent();
        }

        private void Tv_Loaded(object sender, RoutedEventArgs e)
        {
            tv.GetScrollViewer().ScrollToTop();
        }

        private void Item_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Selecting in the preview event marks the entry under the mouse before other handlers
            // see the click.
            TreeViewItem item = (sender as DependencyObject).FindParent<TreeViewItem>();

            if (item != null)
                item.IsSelected = true;
        }

        private void tv_GotFocus(object sender, RoutedEventArgs e)
        {
            tv.Focusable = false;
        }

        private string getDate(MultiChoiceData item)
        {
            MultiChoiceData _parent = item?._parent;

            // Builds a '|' path from the root down: the root Value is used as text and each
            // descendant's Value as an int, so 7, 3 and 15 give "7|3|15".
            if (_parent != null)
                return getDate(_parent) + "|" + ((int)item.Value).ToString();
            else
                return item.Value.ToString();
        }

        private string getDate(TreeViewItem item)
        {
            return getDate((MultiChoiceData)item.DataContext);
        }

        private void Tv_LostFocus(object sender, RoutedEventArgs e)
        {
            tv.Focusable = true;
        }

        private void ItemExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            MultiChoiceData model = item.DataContext as MultiChoiceData;


            // Returns early unless the entry has children whose first child is still a
            // placeholder.
            if (model == null || model.HasChild == false || (model.ChoiceData.Count > 0 && !(model.ChoiceData[0] is MultiChoicerPlaceHolder)))
                return;

            string date = getDate(item);

            MultiChoiceNodeNet res = ExcelLib.expandMultiChoiceFilter(0, model.Level, date);
            ObservableCollection<MultiChoiceData> results = new ObservableCollection<MultiChoiceData>();
            for (int i = 0; i < res.Values.Count; i++)
            {
                // Each child takes the parent's check state when it is set, and the per-value
                // CheckState only when the parent's state is null.
                results.Add(new MultiChoiceData(null, model.IsChecked ?? res.CheckState[i], res.StrValues[i].ToString(), res.IsExpandable[i], res.Values[i], model.Level + 1, model));
            }
            model.InsertRangeMultiChoiceChildren(results);

            // Marking the event handled keeps ancestor entries from processing this expansion.
            e.Handled = true;
        }
    }
}
