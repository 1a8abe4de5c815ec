/*
 * Paste special dialog window; only the OK button needs code, and it closes the modal dialog with
 * a true DialogResult.
 */
using MobiSystems.Wpf.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for PasteSpecialDialog.xaml
    /// </summary>
    public partial class PasteSpecialDialog : DialogWindow
    {
        public PasteSpecialDialog()
        {
            this.InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
