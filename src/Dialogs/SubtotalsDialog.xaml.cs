/*
 * Subtotals dialog where OK closes with a true result. The other handled button first runs its own
 * bound command with a null parameter, then closes with a false result.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for SubtotalsDialog.xaml
    public partial class SubtotalsDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public SubtotalsDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).Command.Execute(null);

            this.DialogResult = false;
        }
    }
}
