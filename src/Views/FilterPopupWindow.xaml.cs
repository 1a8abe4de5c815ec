/*
 * Runs the column filter popup. It routes keys between fsc, its tv list and the Menu, and maps
 * each filter and sort command from ExcelCommands to a handler. Every handler works on the shared
 * ViewModelsFactory.MainModel.SingleFilterViewModel. Custom filters edit the object from
 * ReconstructOldFilter in a modal dialog and apply it only when the dialog returns true. Every
 * command handler ends by closing the popup, and apply and cancel also reset the shared view model
 * to null.
 */
using ExcelApp;
using ExcelLibInterop;
using MobiSystems.Wpf.Controls.MenuItems;
using MSAppNS.Controls;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Views
{
    public partial class FilterPopupWindow : ResizablePopupWindow
    {
        public FilterPopupWindow()
        {
            InitializeComponent();
            InitInputBindings();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // While focus is inside fsc.tv, base preview handling is skipped for most keys and the
            // list handles navigation itself.
            if (fsc.tv.IsKeyboardFocusWithin)
            {
                switch (e.Key)
                {
                    // Down is returned unhandled, so the list receives it.
                    case Key.Down:
                        return;
                    case Key.Up:
                        // Up is passed to base only when the list is empty or its first item is
                        // selected; otherwise the list's own handling receives it.
                        if (fsc.tv.Items.Count > 0 && fsc.tv.SelectedItem != fsc.tv.Items[0])
                        {
                            return;
                        }

                        base.OnPreviewKeyDown(e);

                        break;
                    case Key.Space:

                        // Space flips the selected entry's check state, and a null state counts as
                        // unchecked and becomes checked. The key is marked handled for any
                        // selection.
                        if (fsc.tv.SelectedItem != null)
                        {
                            if (fsc.tv.SelectedItem is MultiChoiceData d)
                                d.IsChecked = !(d.IsChecked ?? false);
                            e.Handled = true;
                        }

                        break;
                    case Key.Left:

                        // Left is always swallowed here, so the list never acts on it.
                        e.Handled = true;

                        break;
                    case Key.Right:
                        // Right reaches the list only when the selected item is a MultiChoiceData
                        // with HasChild true; otherwise, including when nothing is selected, it is
                        // swallowed.
                        if (!((fsc.tv.SelectedItem as MultiChoiceData)?.HasChild ?? false))
                        {
                            e.Handled = true;
                            break;
                        }

                        break;
                }
            }
            else if (fsc.IsKeyboardFocusWithin)
            {
                // Inside fsc but outside the list, keys pressed while Alt is held are swallowed;
                // other keys go to base.
                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                {
                    e.Handled = true;
                }
                else
                {
                    base.OnPreviewKeyDown(e);
                }
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }

            // Return applies the filter from anywhere in the popup unless the cancel button is
            // focused or focus is within the Menu. The handler is called directly with null
            // arguments, which it does not read.
            if (e.Key == Key.Return && fsc.cancelButton.IsFocused == false && !this.Menu.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                ApplyFilterChanges(null, null);
                return;
            }

        }
        private void InitInputBindings()
        {
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.ApplyFilterChanges, ApplyFilterChanges));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.CancelFilterChanges, CancelFilterChanges));


            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.PredefinedTextFilter,
                     PredefinedTextFilter));
            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.PredefinedCompFilter,
                     PredefinedCompFilter));
            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.PredefinedDateFilter,
                     PredefinedDateFilter));


            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.DateComparisonFilter,
                     DateComparisonFilter));

            this.CommandBindings.Add(new CommandBinding(ExcelCommands.AboveAverageFilter, AboveAverageFilter));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.BelowAverageFilter, BelowAverageFilter));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.Top10Filter, Top10Filter));

            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.SortAscending,
                     SortAscending));
            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.SortDescending,
                     SortDescending));
            // The numeric and date sort variants share the two plain sort handlers, so only the
            // direction differs.
            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.SortSmallLarge,
                     SortAscending));
            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.SortLargeSmall,
                     SortDescending));
            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.SortOldNew,
                     SortAscending));
            this.CommandBindings.Add(new CommandBinding(
                     ExcelCommands.SortNewOld,
                     SortDescending));

            // ClearFilter is the only binding with a CanExecute check.
            this.CommandBindings.Add(new CommandBinding(   
                     ExcelCommands.ClearFilter,
                     ClearFilter,
                     CanClearFilter));

        }

        private void CanClearFilter(object sender, CanExecuteRoutedEventArgs e)
        {
            SingleFilterViewModel singleFilterViewModel = ViewModelsFactory.MainModel.SingleFilterViewModel;
            // The command is disabled when there is no SingleFilterViewModel or when its
            // ClearFilter command reports that it cannot run.
            e.CanExecute = singleFilterViewModel?.ClearFilter.CanExecute(null) ?? false;
        }

        private void ClearFilter(object sender, ExecutedRoutedEventArgs e)
        {
            // The null-conditional call still lets the popup close when no filter view model is
            // set.
            ViewModelsFactory.MainModel.SingleFilterViewModel?.ClearFilter.Execute(null);

            Close();
        }

        private void SortDescending(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.MainModel.SingleFilterViewModel?.SortFilterDescending.Execute(null);

            Close();
        }

        private void SortAscending(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.MainModel.SingleFilterViewModel?.SortFilterAscending.Execute(null);

            Close();
        }

        private void PredefinedCompFilter(object sender, ExecutedRoutedEventArgs e)
        {
            SingleFilterViewModel singleFilterModel = ViewModelsFactory.MainModel.SingleFilterViewModel;
            // The dialog works on the object returned by ReconstructOldFilter, and changes are
            // applied only when the dialog returns true.
            SingleFilterViewModel data = singleFilterModel.ReconstructOldFilter();

            int calcOp;
            // The parameter is an Operators value written as an integer, and text that does not
            // parse falls back to 0. The value -1 selects xlNotEqual with xlTop10Items. For
            // example, "-1" gives that pair, while "abc" gives (Operators)0.
            if (int.TryParse(e.Parameter.ToString(), out calcOp) == false)
                calcOp = 0;

            if (calcOp == -1)
            {
                data.SetCalcOperator(Operators.xlNotEqual, Filter10Type.xlTop10Items);
            }
            else
            {
                data.SetCalcOperator((Operators)calcOp);
            }

            CustomAutoFilterDialog dlg = new CustomAutoFilterDialog();
            dlg.DataContext = data;
            bool? dlgResult = DialogService.ShowDialog(dlg, null);
            if (dlgResult == true)
            {
                // This path passes false, as the date path does; the text path passes true.
                data.ApplyCompFilterChanges(false);
            }


            Close();
        }

        private void DateComparisonFilter(object sender, ExecutedRoutedEventArgs e)
        {
            string param = e.Parameter.ToString().Trim();

            // Only these five one-character codes open the dialog; any other parameter just closes
            // the popup.
            if (param == "=" || param == "<" || param == ">" || param == "-" || param == "*")
            {

                SingleFilterViewModel singleFilterModel = ViewModelsFactory.MainModel.SingleFilterViewModel;
                SingleFilterViewModel data = singleFilterModel.ReconstructOldFilter();


                // Every accepted code sets UseDate on the reconstructed filter before it chooses
                // an operator.
                data.UseDate = true;

                switch (param[0])
                {
                    case '*':
                        data.SetCalcOperator(Operators.xlFilterNoFilter);
                        break;
                    case '=':
                        data.SetCalcOperator(Operators.xlEqual);
                        break;
                    case '<':
                        data.SetCalcOperator(Operators.xlLess);
                        break;
                    case '>':
                        data.SetCalcOperator(Operators.xlGreater);
                        break;
                    // '-' maps to the same xlNotEqual with xlTop10Items pair that
                    // PredefinedCompFilter uses for -1.
                    case '-':
                        data.SetCalcOperator(Operators.xlNotEqual, Filter10Type.xlTop10Items);
                        break;
                }


                CustomAutoFilterDialog dlg = new CustomAutoFilterDialog();
                dlg.DataContext = data;
                bool? dlgResult = DialogService.ShowDialog(dlg, null);
                if (dlgResult == true)
                {
                    data.ApplyCompFilterChanges(false);
                }
            }


            Close();
        }

        private void PredefinedDateFilter(object sender, ExecutedRoutedEventArgs e)
        {
            string param = e.Parameter.ToString().Trim();
            if (!string.IsNullOrEmpty(param))
            {
                // The first-character check rejects numeric text such as "3" or "-1", which
                // Enum.TryParse would otherwise accept. IsDefined and the None check then limit
                // the result to named members other than None.
                if (param[0] >= 'A'
                    && Enum.TryParse(param, out PredefinedDateFilterType type)
                    && Enum.IsDefined(typeof(PredefinedDateFilterType), type)
                    && type != PredefinedDateFilterType.None)
                {
                    SingleFilterViewModel singleFilterModel = ViewModelsFactory.MainModel.SingleFilterViewModel;
                    SingleFilterViewModel data = singleFilterModel.ReconstructOldFilter();

                    // If CheckPredefinedDateFilter returns true for this type, the date filter is
                    // cleared; otherwise the type is applied. No dialog is shown in either case.
                    if (data.CheckPredefinedDateFilter(type))
                    {
                        data.ClearDateFilter();
                    }
                    else
                    {
                        data.ApplyDateFilter(type);
                    }
                }
            }

            Close();
        }

        private void PredefinedTextFilter(object sender, ExecutedRoutedEventArgs e)
        {
            SingleFilterViewModel singleFilterModel = ViewModelsFactory.MainModel.SingleFilterViewModel;
            SingleFilterViewModel data = singleFilterModel.ReconstructOldFilter();



            int result;
            // A null, empty or non-numeric parameter becomes xlFilterNoFilter. A numeric one is
            // cast straight to Operators, so any integer is accepted.
            if (string.IsNullOrEmpty(e.Parameter?.ToString()) == false)
            {
                if (!int.TryParse(e.Parameter.ToString(), out result))
                    result = (int)Operators.xlFilterNoFilter;
            }
            else
                result = (int)Operators.xlFilterNoFilter;

            data.SetCalcOperator((Operators)result);

            CustomAutoFilterDialog dlg = new CustomAutoFilterDialog();
            dlg.DataContext = data;
            bool? dlgResult = DialogService.ShowDialog(dlg, null);
            if (dlgResult == true)
            {
                data.ApplyCompFilterChanges(true);
            }


            Close();
        }

        private void CancelFilterChanges(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting the shared view model to null drops the pending choices without applying
            // them.
            ViewModelsFactory.MainModel.SingleFilterViewModel = null;

            Close();
        }

        private void ApplyFilterChanges(object sender, ExecutedRoutedEventArgs e)
        {
            // ApplyMultiChoiceFilter must run before the property is reset, because both lines
            // reach the view model through MainModel.
            ViewModelsFactory.MainModel.SingleFilterViewModel.ApplyMultiChoiceFilter.Execute(null);
            ViewModelsFactory.MainModel.SingleFilterViewModel = null;


            Close();
        }

        private void BelowAverageFilter(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.MainModel.SingleFilterViewModel?.ApplyBelowAverageFilter();


            Close();
        }

        private void AboveAverageFilter(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.MainModel.SingleFilterViewModel?.ApplyAboveAverageFilter();


            Close();
        }

        private void Top10Filter(object sender, ExecutedRoutedEventArgs e)
        {
            SingleFilterViewModel singleFilterModel = ViewModelsFactory.MainModel.SingleFilterViewModel;
            Top10AutoFilterDialog top10dlg = new Top10AutoFilterDialog();
            // The top-10 dialog gets its own view model built from OriginalData and is shown with
            // ShowDialog rather than DialogService. ApplyChanges runs only on a true result.
            Top10AutoFilterDialogViewModel top10ViewModel = new Top10AutoFilterDialogViewModel(singleFilterModel.OriginalData);
            top10dlg.DataContext = top10ViewModel;
            if (top10dlg.ShowDialog() == true)
            {
                top10ViewModel.ApplyChanges();
            }


            Close();
        }

        private void Menu_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Losing keyboard focus returns highlighted items to the Normal visual state. Gaining
            // it puts the focused MenuItem into Highlighted.
            if ((bool)e.NewValue == false)
            {
                foreach (MenuItem menuitem in Menu.Items)
                {
                    if (menuitem.IsHighlighted)
                    {
                        VisualStateManager.GoToState(menuitem, "Normal", false);
                    }
                }
            }
            else
            {
                if (Keyboard.FocusedElement is MenuItem item)
                {
                    VisualStateManager.GoToState(item, "Highlighted", false);
                }
            }
        }
    }
}
