/*
 * The constructor only loads the XAML for the undo dump view.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.SideBars
{
    public partial class UndoDump : UserControl
    {
        public UndoDump()
        {
            InitializeComponent();
        }
    }
}
