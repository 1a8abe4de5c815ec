/*
 * Declares a color entry that pairs a brush with an automation id, and the fill-format user
 * control, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    public class ColorItem
    {
        public System.Windows.Media.SolidColorBrush Brush { get; set; }
        public string AutomationId { get; set; }
    }

    public partial class FillFormatDialog : UserControl
    {
        public FillFormatDialog()
        {
            InitializeComponent();
        }
    }
}
