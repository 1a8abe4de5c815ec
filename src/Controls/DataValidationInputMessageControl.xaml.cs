/*
 * Code-behind whose constructor only runs InitializeComponent to load the XAML markup.
 */
using System.Windows.Controls;
using ExcelLibInterop;

namespace Spreadsheet.Controls
{
    public partial class DataValidationInputMessageControl
    {
        public DataValidationInputMessageControl()
        {
            InitializeComponent();
        }
    }
}
