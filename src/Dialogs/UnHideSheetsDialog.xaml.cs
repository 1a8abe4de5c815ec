/*
 * Dialog code-behind that loads its XAML content and, on OK, sets DialogResult to true, closing a
 * modally shown window.
 */
namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for UnHideSheetsDialog.xaml
    public partial class UnHideSheetsDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public UnHideSheetsDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = true;
        }
    }
}
