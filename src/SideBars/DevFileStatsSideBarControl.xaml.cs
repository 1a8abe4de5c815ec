/*
 * Shows the JSON file statistics returned by ExcelLib.GetFileStatsAsJson in StatsWindow. The text
 * is filled when the control loads, and the button refreshes it on demand.
 */
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for DevFileStatsSideBarControl.xaml
    /// </summary>
    public partial class DevFileStatsSideBarControl : UserControl
    {
        public DevFileStatsSideBarControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            StatsWindow.Text = ExcelLib.GetFileStatsAsJson();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StatsWindow.Text = ExcelLib.GetFileStatsAsJson();
        }
    }
}
