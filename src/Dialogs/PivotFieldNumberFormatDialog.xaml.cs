/*
 * Edits a pivot field number format in a modal number-format control and returns the outcome
 * through Data. Data starts as the format passed in and is replaced on OK only when the user
 * changed the format.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for PivotFieldNumberFormatDialog.xaml
    /// </summary>
    public partial class PivotFieldNumberFormatDialog : DialogWindow
    {
        NumberFormat data = null;

        public PivotFieldNumberFormatDialog(NumberFormat nf)
        {
            this.InitializeComponent();

            this.data = nf;

            NumberFormatDialog.InitModal();

            // With null, nothing is loaded into the control, and Data stays null unless the user
            // modifies the format before OK.
            if (this.data != null)
            {
                NumberFormatDialog.NumberFormat = data;
            }
        }

        public NumberFormat Data
        {
            get
            {
                return data;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Example: opening with a format and pressing OK without changes returns that same
            // instance from Data.
            if (NumberFormatDialog.IsModified)
            {
                data = NumberFormatDialog.NumberFormat;
            }

            this.DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
