/*
 * Code-behind that only builds the control's XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls.Chart
{
    public partial class GridlinesOptions : UserControl
    {
        public GridlinesOptions()
        {
            InitializeComponent();
        }
    }
}
