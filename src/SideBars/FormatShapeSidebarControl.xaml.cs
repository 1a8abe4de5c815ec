/*
 * Code-behind for the shape-format side bar; it only builds the content declared in markup and
 * adds no logic of its own.
 */
using DocumentLibrary;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Chart;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for FormatShapeSidebarControl.xaml
    /// </summary>
    public partial class FormatShapeSidebarControl : UserControl
    {
        public FormatShapeSidebarControl()
        {
            InitializeComponent();
        }
    }
}
