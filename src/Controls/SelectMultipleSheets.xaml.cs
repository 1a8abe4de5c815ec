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
        /// Empty panel; the constructor only loads the XAML.
        /// </summary>
        public SelectMultipleSheets()
        {
            InitializeComponent();
        }

    }
}
