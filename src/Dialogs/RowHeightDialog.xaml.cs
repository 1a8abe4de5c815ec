using Spreadsheet.Controls;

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

        /// <summary>
        /// A true DialogResult closes the window; the caller reads the entered height after
        /// ShowDialog returns.
        /// </summary>
        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }

    }
}
