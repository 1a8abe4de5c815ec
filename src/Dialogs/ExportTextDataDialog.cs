/*
 * Shows a preview-content dialog for exporting text data, whose OK handler closes it by setting
 * DialogResult to true.
 */
using MSAppNS.Controls.Dialogs;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    public partial class ExportTextDataDialog : PreviewContentDialog
    {
        public ExportTextDataDialog()
        {
            InitializeComponent();
        }

        void OkClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
