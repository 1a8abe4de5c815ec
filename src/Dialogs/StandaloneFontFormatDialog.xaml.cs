/*
 * Font-format dialog code-behind whose OK and Cancel handlers close a modally shown window by
 * setting DialogResult to true or false, so the caller can tell which button was used.
 */
namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for StandaloneFontFormatDialog.xaml
    public partial class StandaloneFontFormatDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public StandaloneFontFormatDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = true;
        }

        private void cancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = false;
        }
    }
}
