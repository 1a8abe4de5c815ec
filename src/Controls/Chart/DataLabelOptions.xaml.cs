/*
 * Code-behind that builds the XAML content and handles keys in a combo box. Return commits the
 * typed text to its binding source, Escape reloads it from the source, and both then clear
 * keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Controls.Chart
{
    public partial class DataLabelOptions : UserControl
    {
        public DataLabelOptions()
        {
            InitializeComponent();
        }

        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is ComboBox cb)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        cb.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
                        Keyboard.ClearFocus();
                        break;
                    case Key.Escape:
                        cb.GetBindingExpression(ComboBox.TextProperty).UpdateTarget();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }
    }
}
