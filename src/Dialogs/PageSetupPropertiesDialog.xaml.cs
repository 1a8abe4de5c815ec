/*
 * Page setup dialog whose OK and Preview buttons both close it with a true result; Preview then
 * also runs the shared print command.
 */
using MSAppNS.ResourceManagement;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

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

        /// <summary>
        /// Pushes the focused text box's pending text into its binding source before closing, since
        /// a text box binding normally commits only when focus is lost.
        /// </summary>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            this.DialogResult = true;
        }

        private void previewButton_Click(object sender, RoutedEventArgs e)
        {
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            this.DialogResult = true;
            // Runs after the result is set and the focused edit is committed, with both parameter
            // and target null.
            OfficeCommandsBase.FileMenuPrint.Execute(null, null);
        }
    }
}
