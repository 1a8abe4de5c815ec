/*
 * Row-height dialog whose OK first pushes the focused text box's text to its binding source,
 * because TextBox.Text bindings update on lost focus by default, and then closes with a true
 * result.
 */
using Spreadsheet.Controls;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for RowHeightDialog.xaml
    /// </summary>
    public partial class RowHeightDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public RowHeightDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            DialogResult = true;
        }

    }
}
