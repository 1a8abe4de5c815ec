/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;
using System.Windows;

namespace Spreadsheet.Controls
{
    public partial class BordersPage : UserControl
    {
        public BordersPage()
        {
            InitializeComponent();
        }
    }
}
