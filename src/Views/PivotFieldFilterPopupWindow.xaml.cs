/*
 * Popup window for filtering a pivot field. Its apply, cancel and clear commands each act on
 * MainModel.PivotFieldFilterViewModel, set that model to null and close the window. The menu's
 * highlighted items are also kept in step with keyboard focus.
 */
using ExcelApp;
using MobiSystems.Wpf;
using MSAppNS.Controls;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for PivotFieldFilterPopupWindow.xaml
    /// </summary>
    public partial class PivotFieldFilterPopupWindow : ResizablePopupWindow
    {
        public PivotFieldFilterPopupWindow()
        {
            InitializeComponent();
            InitInputBindings();
        }

        private void InitInputBindings()
        {
            // Binding here lets the filter commands raised inside the window reach the handlers
            // below.
            CommandBindings.Add(new CommandBinding(ExcelCommands.ApplyFilterChanges, ApplyFilterChanges));
            CommandBindings.Add(new CommandBinding(ExcelCommands.CancelFilterChanges, CancelFilterChanges));
            CommandBindings.Add(new CommandBinding(ExcelCommands.PivotFieldClearFilters, PivotFieldClearFilters));
        }

        private void CancelFilterChanges(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Cancel discards the view model without running any filter command.
            ViewModelsFactory.MainModel.PivotFieldFilterViewModel = null;
            this.Close();
        }

        private void ApplyFilterChanges(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The command must run before the model is set to null, since it is reached through
            // that same property.
            ViewModelsFactory.MainModel.PivotFieldFilterViewModel.ApplyMultiChoiceFilter.Execute(null);
            ViewModelsFactory.MainModel.PivotFieldFilterViewModel = null;
            this.Close();
        }

        private void PivotFieldClearFilters(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Clearing follows the same order as apply: run the command, drop the model, then
            // close.
            ViewModelsFactory.MainModel.PivotFieldFilterViewModel.ClearPivotFieldFilterCommand.Execute(null);
            ViewModelsFactory.MainModel.PivotFieldFilterViewModel = null;
            this.Close();
        }

        private void Menu_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When focus leaves the menu, highlighted items go back to Normal; when it enters, the
            // focused MenuItem is shown Highlighted. Every menu item must be a MenuItem, or the
            // loop's cast throws.
            if (!(bool)e.NewValue)
            {
                foreach (MenuItem lm in Menu.Items)
                {
                    if (lm.IsHighlighted)
                    {
                        VisualStateManager.GoToState(lm, "Normal", false);
                    }
                }
            }
            else
            {
                MenuItem m = Keyboard.FocusedElement as MenuItem;

                if (m != null)
                {
                    VisualStateManager.GoToState(m, "Highlighted", false);
                }

            }
        }
    }
}
