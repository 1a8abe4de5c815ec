using MSAppNS.ResourceManagement;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.ViewModels;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for PageSetupPropertiesDialog.xaml
    /// </summary>
    public partial class PageSetupPropertiesDialog : DialogWindow
    {
        public PageSetupPropertiesDialog()
        {
            this.InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Closes the dialog with a positive result first, so the settings are applied before
        /// printing starts.
        /// </summary>
        private void previewButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            OfficeCommandsBase.FileMenuPrint.Execute(null, null);
        }
    }
}
