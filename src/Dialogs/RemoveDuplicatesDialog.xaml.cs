/*
 * Dialog code-behind that loads its XAML content and, on OK, sets DialogResult to true, which
 * closes a modally shown window.
 */
namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for RemoveDuplicatesDialog.xaml
    public partial class RemoveDuplicatesDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public RemoveDuplicatesDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = true;
        }
    }
}
