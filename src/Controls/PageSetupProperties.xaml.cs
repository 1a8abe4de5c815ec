/*
 * Code-behind for a XAML-defined page setup panel; the constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PageSetupProperties.xaml
    /// </summary>
    public partial class PageSetupProperties : UserControl
    {
        public PageSetupProperties()
        {
            InitializeComponent();
        }
    }
}
