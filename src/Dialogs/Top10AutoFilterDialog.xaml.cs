/*
 * Top-10 filter dialog whose OK first pushes the focused text box's text to its binding source,
 * because TextBox.Text bindings update on lost focus by default, and then closes with a true
 * result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for Top10AutoFilterDialog.xaml
    public partial class Top10AutoFilterDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public Top10AutoFilterDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            base.DialogResult = true;
        }
    }
}
