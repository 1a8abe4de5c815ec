/*
 * Text-import dialog with two load buttons that differ only in ImportWithOptions. Each calls
 * dataControl.UpdateSource and then closes with a true result, so callers read the flag after a
 * successful close.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Controls;


using System.Windows;
using System.Windows.Controls;
using MSAppNS.Controls.Dialogs;

namespace Spreadsheet.Dialogs
{
    public partial class ImportTextDataDialog : PreviewContentDialog
    {
  

        /// <summary>
        /// Creates a new ImportTextDataDialog
        /// </summary>
        public ImportTextDataDialog()
        {
            InitializeComponent();
        }

        #region "Properties"


        /// <summary>
        /// True only after LoadButtonIn_Click and false after LoadButton_Click; it is meaningful
        /// only once DialogResult is true.
        /// </summary>
        public bool ImportWithOptions { get; private set; }

        #endregion

        #region Dialog result events

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            // UpdateSource runs before DialogResult is set, so it happens before the window
            // closes.
            dataControl.UpdateSource();
            this.ImportWithOptions = false;
            this.DialogResult = true;
        }

        private void LoadButtonIn_Click(object sender, RoutedEventArgs e)
        {
            dataControl.UpdateSource();
            this.ImportWithOptions = true;
            this.DialogResult = true;
        }

        #endregion
    }
}
