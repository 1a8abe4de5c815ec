/*
 * Code-behind for the print settings file menu, which only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PrintSettingsFileMenu.xaml
    /// </summary>
    public partial class PrintSettingsFileMenu : UserControl
    {
        public PrintSettingsFileMenu()
        {
            InitializeComponent();
        }
    }
}
