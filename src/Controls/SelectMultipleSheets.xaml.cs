using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for SelectMultipleSheets.xaml
    /// </summary>
    public partial class SelectMultipleSheets : UserControl
    {
        /// <summary>
        /// The sheet check list of the print and unhide dialogs; it shows the SheetEntries of the
        /// dialog's view model, and the constructor only loads the XAML.
        /// </summary>
        public SelectMultipleSheets()
        {
            InitializeComponent();
        }

    }
}
