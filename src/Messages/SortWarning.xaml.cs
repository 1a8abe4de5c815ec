/*
 * Follows the same pattern as the duplicates warning. OK sets Result to 1 when expandSelection is
 * checked, otherwise 2, and sets DialogResult to true. Cancel only sets Result to 0.
 */
using MobiSystems.Wpf.Dialogs;
using System.Windows;

namespace Spreadsheet.Messages
{

    public partial class SortWarning : DialogWindow
    {
        public int Result { get; set; }

        public SortWarning()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            Result = expandSelection.IsChecked.GetValueOrDefault(false) ? 1 : 2;
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Result = 0;
        }
    }
}
