/*
 * Dialog code-behind with no handlers; its constructor only loads the XAML-defined content.
 */
namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for UnsupportedPivotFeaturesDialog.xaml
    public partial class UnsupportedPivotFeaturesDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public UnsupportedPivotFeaturesDialog()
        {
            InitializeComponent();
        }
    }
}
