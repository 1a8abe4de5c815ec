/*
 * Dialog code-behind that loads its XAML content and, on OK, sets DialogResult to true, which
 * closes a modally shown window.
 */
namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for TopBottomAverageRulesDialog.xaml
    public partial class TopBottomAverageRulesDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public TopBottomAverageRulesDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = true;
        }
    }
}
