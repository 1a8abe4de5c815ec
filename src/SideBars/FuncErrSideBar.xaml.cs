/*
 * Lists imported formula errors; selecting one selects that formula in the workbook, and
 * double-clicking an item runs the Edit command. Pressing the hosting sidebar's close button makes
 * the formula-errors banderol's buttons visible again.
 */
using Spreadsheet.ViewModels;
using MSAppNS;
using System.Windows;
using System.Windows.Controls;
using MSAppNS.Banderols.UI;
using System.Linq;
using ExcelLibInterop;
using System.Windows.Input;
using MSAppNS.Banderols.UI.FormulaErrorsBanderol;

namespace Spreadsheet.SideBars
{
	public partial class FuncErrSideBar : UserControl
	{
		public FuncErrSideBar()
		{
			InitializeComponent();
			Loaded += FuncErrSideBar_Loaded;
		}
		/// <summary>
		/// Hooked on Loaded, when the control sits in its SideBarBase parent, whose template must
		/// contain PART_CloseButton.
		/// </summary>
		private void FuncErrSideBar_Loaded(object sender, RoutedEventArgs e)
		{
			(Parent as SideBarBase).GetRequiredTemplateChild<FrameworkElement>("PART_CloseButton").PreviewMouseDown += B_PreviewMouseDown;
		}
		private void B_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var formulaErrorsBanderol = ((MSWindow)Application.Current.MainWindow).ViewModel.BanderolsViewModel?.Banderols?.OfType<FormulaErrorsBanderolViewModel>().FirstOrDefault();
			if (formulaErrorsBanderol != null)
				formulaErrorsBanderol.IsButtonsVisible = true;
		}
		public void SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            var formula = WrongFormulas.SelectedItem as ImportedFormulaErrorInfo;
            if (formula != null)
            {
                ExcelLib.SelectWrongFormula(formula.FormulaId);
            }
		}
        /// <summary>
        /// Runs Edit only when the clicked element's DataContext is an error entry, not on empty
        /// list space.
        /// </summary>
        public void DoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (((FrameworkElement)e.OriginalSource).DataContext is ImportedFormulaErrorInfo)
			{
				Edit.Command?.Execute(null);
			}
		}
    }
}
