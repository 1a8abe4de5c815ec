/*
 * Loads the control's XAML-defined content in its constructor. The mouse enter, leave, down and up
 * handlers named for the selection border do no work, so the control adds no behaviour of its own
 * to those events.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ExcelLibInterop;
using MobiSystems.Wpf;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for MultipleSelectionControl.xaml
    /// </summary>
    public partial class MultipleSelectionControl : UserControl
    {
        public MultipleSelectionControl()
        {
            InitializeComponent();
        }

        private void OnEnter(object sender, MouseEventArgs e)
        {
        }

        private void Leave(object sender, MouseEventArgs e)
        {
        }

        private void SelectionBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void SelectionBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
