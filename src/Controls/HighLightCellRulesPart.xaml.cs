/*
 * Code-behind for the highlight-cell rules view; the constructor's only work is loading the
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for HighlightCellRulesPart.xaml
    /// </summary>
    public partial class HighLightCellRulesPart : System.Windows.Controls.UserControl
    {
        public HighLightCellRulesPart()
        {
            InitializeComponent();
        }
    }
}
