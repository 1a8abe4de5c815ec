/*
 * Code-behind for a XAML-defined user control; the constructor only loads the markup and adds no
 * behavior.
 */
using OfficeSuite.Localization;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NumberFormatSymbolControl.xaml
    /// </summary>
    public partial class NumberFormatSymbolControl : UserControl
    {
        public NumberFormatSymbolControl()
        {
            InitializeComponent();
        }
    }
}
