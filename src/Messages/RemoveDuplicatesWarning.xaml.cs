/*
 * Dialog code-behind that reports the choice in Result. OK gives 1 when expandSelection is checked
 * and 2 otherwise, with an indeterminate box counted as unchecked. Cancel gives 0.
 */
using MobiSystems.Wpf.Dialogs;
using System.Windows;

namespace Spreadsheet.Messages
{
    public partial class RemoveDuplicatesWarning : DialogWindow
    {
        public int Result { get; set; }

        public RemoveDuplicatesWarning()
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
