/*
 * Code-behind with keyboard handlers for reference text fields and combo boxes, plus a button
 * handler that delegates to ChartFormatViewModel.SelectEveryShape. Unlike the chart data section,
 * it keeps no browse state and calls ExcelLib.QuitSelectRefMode directly on each Enter or Escape.
 */
using System.Windows;
using System.Windows.Controls;
using ExcelLibInterop;
using MobiSystems;
using Spreadsheet.ViewModels;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    public partial class ChartElementsControl
    {
        public ChartElementsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Return pushes the field's text to its bound source and Escape restores it from the
        /// source; either way select-ref mode is left and keyboard focus cleared.
        /// </summary>
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as EditWithBrowseCells;

            if (tb != null)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                        ExcelLib.QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;

                    case Key.Escape:
                        tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateTarget();
                        ExcelLib.QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }

        public void SaveLayout_Click(object sender, RoutedEventArgs e)
        {
            ViewModelsFactory.ChartFormatViewModel.SelectEveryShape();
        }

        /// <summary>
        /// Same Return and Escape handling as OnTextBoxKeyDown, applied to the combo box's Text
        /// binding.
        /// </summary>
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            var cb = sender as ComboBox;

            if (cb != null)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        cb.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
                        ExcelLib.QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;

                    case Key.Escape:
                        cb.GetBindingExpression(ComboBox.TextProperty).UpdateTarget();
                        ExcelLib.QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }
    }
}
