/*
 * A column size dialog whose OK button commits any pending edit and closes with a true
 * DialogResult.
 */
using MobiSystems.Wpf.Dialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ColumnSizeDialog.xaml
    /// </summary>
    public partial class ColumnSizeDialog : DialogWindow
    {
        public ColumnSizeDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            this.DialogResult = true;
        }
    }
}
