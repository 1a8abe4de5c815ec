/*
 * Code-behind for the text-import options view. A button opens the advanced-options dialog modally
 * and gives it this control's DataContext, so both edit the same view model. Text boxes wired to
 * the key handler commit on Return and revert on Escape, dropping keyboard focus either way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.Dialogs;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ImportTextDataControl.xaml
    /// </summary>
    public partial class ImportTextDataControl : UserControl
    {
        public ImportTextDataControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ImportTextDataAdvancedOptionsDialog dialog = new ImportTextDataAdvancedOptionsDialog();
            dialog.DataContext = this.DataContext;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Commits the delimiter and split-position boxes, whose bindings otherwise update only on
        /// Return, before the dialog loads.
        /// </summary>
        internal void UpdateSource()
        {
            customDelimiters.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            splitPositions.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Return pushes the typed text into the bound source, while Escape below reloads
                // the source value into the box and discards the edit.
                Keyboard.ClearFocus();
                (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }

            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Keyboard.ClearFocus();
                (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }
        }
    }
}
