/*
 * Code-behind for the reference link tab; the constructor only loads the XAML, and no other logic
 * is defined here.
 */
using System.Windows.Controls;
using System.Windows;
using ExcelLibInterop;
using Spreadsheet.Views;
using Spreadsheet.Utils;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ReferenceLinkTabControl.xaml
    /// </summary>
    public partial class ReferenceLinkTabControl : UserControl
    {
        public ReferenceLinkTabControl()
        {
            InitializeComponent();
        }
    }
}
