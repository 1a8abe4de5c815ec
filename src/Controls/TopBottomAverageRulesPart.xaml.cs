using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for TopBottomAverageRulesPart.xaml
    /// </summary>
    public partial class TopBottomAverageRulesPart : UserControl
    {
        /// <summary>
        /// The rule choice and its rank, bound to TopBottomAverageRulesViewModel; no behaviour beyond loading its XAML.
        /// </summary>
        public TopBottomAverageRulesPart()
        {
            InitializeComponent();
        }
    }
}
