using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for FontControl.xaml
    /// </summary>
    public partial class FontControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Font name, size and colour pickers with a preview text.
        /// </summary>
        public FontControl()
        {
            InitializeComponent();
        }

        private void RadRibbonComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The size is taken when the box loses focus; Enter takes it before the default button reads it.
            if (e.Key == Key.Enter)
                xSizeComboBox.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
        }
    }
}
