using MobiSystems.Wpf.Dialogs;
using System.Windows;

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
            // Setting DialogResult closes a ShowDialog window and reports true to the caller.
            this.DialogResult = true;
        }
    }
}
