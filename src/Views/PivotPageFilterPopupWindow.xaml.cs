/*
 * Popup window for a pivot page filter that binds apply and cancel commands. Both set
 * MainModel.PivotPageFilterViewModel to null and close the window; apply first runs the model's
 * multi-choice filter command.
 */
using ExcelApp;
using MSAppNS.Controls;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for PivotPageFilterPopupWindow.xaml
    /// </summary>
    public partial class PivotPageFilterPopupWindow : ResizablePopupWindow
    {
        public PivotPageFilterPopupWindow()
        {
            InitializeComponent();
            InitInputBindings();
        }

        private void InitInputBindings()
        {
            CommandBindings.Add(new CommandBinding(ExcelCommands.ApplyFilterChanges, ApplyFilterChanges));
            CommandBindings.Add(new CommandBinding(ExcelCommands.CancelFilterChanges, CancelFilterChanges));
        }

        private void CancelFilterChanges(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Cancel drops the view model without applying any change.
            ViewModelsFactory.MainModel.PivotPageFilterViewModel = null;
            this.Close();
        }

        private void ApplyFilterChanges(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The filter command is run before the property is set to null, because the command is
            // reached through it.
            ViewModelsFactory.MainModel.PivotPageFilterViewModel.ApplyMultiChoiceFilter.Execute(null);
            ViewModelsFactory.MainModel.PivotPageFilterViewModel = null;
            this.Close();
        }
    }
}
