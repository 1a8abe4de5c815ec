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

        /// <summary>
        /// Closes the dialog with a false result; the button then runs its bound command.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
