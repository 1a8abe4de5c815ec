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
        /// The markup holds only an empty Grid, so this control shows nothing beyond its own
        /// surface.
        /// </summary>
        public FormatChartSidebarControl()
        {
            InitializeComponent();
        }
    }
}
