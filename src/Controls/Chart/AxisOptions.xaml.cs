/*
 * Lets the axis-option text boxes commit or discard an edit from the keyboard. Return pushes the
 * typed text into the bound source and Escape reloads the text from the source; both then drop
 * keyboard focus.
 */
using System.Windows.Input;
using System.Windows.Controls;

namespace Spreadsheet.Controls.Chart
{
    /// <summary>
    /// Interaction logic for AxisOptions.xaml
    /// </summary>
    public partial class AxisOptions : UserControl
    {
        public AxisOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only Return and Escape are handled. Other keys pass through, and senders that are not
        /// text boxes are ignored.
        /// </summary>
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    Keyboard.ClearFocus();
                    break;

                case Key.Escape:
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                    Keyboard.ClearFocus();
                    break;
            }
        }
    }
}
