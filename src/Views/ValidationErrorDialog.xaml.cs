using MobiSystems.Wpf.Dialogs;
using System.Windows;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Shows a data validation error; the buttons run the view model's Accept or Cancel, which set
    /// its result, and then close the dialog.
    /// </summary>
    public partial class ValidationErrorDialog : DialogWindow
    {
        public ValidationErrorDialog()
        {
            InitializeComponent();
        }

        private void AcceptClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
