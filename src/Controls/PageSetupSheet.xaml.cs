/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    public partial class PageSetupSheet : UserControl
    {
        public PageSetupSheet()
        {
            InitializeComponent();
        }
    }
}
