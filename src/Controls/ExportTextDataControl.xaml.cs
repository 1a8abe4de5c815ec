/*
 * Code-behind that loads the text-export options markup in its constructor; the combo box's
 * text-changed handler has an empty body.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ExportTextDataControl.xaml
    /// </summary>
    public partial class ExportTextDataControl : UserControl
    {
        public ExportTextDataControl()
        {
            InitializeComponent();
        }

        private void combo_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
