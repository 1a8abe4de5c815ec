/*
 * Constructor only calls InitializeComponent to build the control from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    public partial class CustomSortControl
    {
        public CustomSortControl()
        {
            InitializeComponent();
        }
    }
}
