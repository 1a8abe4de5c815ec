/*
 * The constructor's only work is InitializeComponent, which builds the XAML-defined content.
 */
using System.Windows.Controls;
using ExcelLibInterop;


namespace Spreadsheet.Controls
{
    public partial class DataValidationErrorAlertControl
    {
        public DataValidationErrorAlertControl()
        {
            InitializeComponent();
        }
    }
}
