/*
 * Code-behind for the remove duplicates panel; the constructor only loads the XAML, and no other
 * logic is defined here.
 */
using System.Windows.Controls;
using System.Windows;
using Spreadsheet.EventSources;
using Spreadsheet.Views;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for RemoveDuplicatesControl.xaml
    /// </summary>
    public partial class RemoveDuplicatesControl : UserControl
    {
        public RemoveDuplicatesControl()
        {
            InitializeComponent();
        }
    }
}
