using ExcelLibInterop;
using MobiSystems.Wpf.Controls;


using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    public partial class ImportTextDataAdvancedOptionsDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        public ImportTextDataAdvancedOptionsDialog()
        {
            InitializeComponent();
        }

        void OkClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

        }
        /// <summary>
        /// Keeps a single character in the combo box text (e.g. after a paste) and selects it
        /// </summary>
        private void combo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both editable combo boxes share this handler, so sender is a ComboBox.
            ComboBox combo = sender as ComboBox;
            // Example: typing "b" after "a" gives "ab", which becomes "b". Setting Text raises
            // TextChanged again, but the length is then 1, so it stops.
            if (combo.Text.Length > 1)
            {
                //leave only the most recently added character, acting on the principle of most recently added
                //is most likely to be what the user wants us to preserve
                combo.Text = combo.Text.Substring(combo.Text.Length - 1, 1);
            }

            (e.OriginalSource as TextBox).SelectAll();
        }
    }
}
