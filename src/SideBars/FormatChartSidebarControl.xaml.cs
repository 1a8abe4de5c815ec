using DocumentLibrary;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Chart;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Spreadsheet.SideBars
{
    public partial class FormatChartSidebarControl : UserControl
    {
        /// <summary>
        /// The markup holds the chart sections (layout and style, data, elements) in tabs.
        /// </summary>
        public FormatChartSidebarControl()
        {
            InitializeComponent();
        }
    }
}
