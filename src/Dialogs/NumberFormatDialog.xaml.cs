/*
 * User control that edits a number format through a BindableNumberFormatBase view model, set as
 * its DataContext. Callers must pick one of two setups first: InitModal builds a fresh view model
 * from the main model, while InitModeless shares the ribbon's view model.
 */
using ExcelLibInterop;
using MobiSystems.Wpf;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Bindables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for NumberFormatDialog.xaml
	/// </summary>
	public partial class NumberFormatDialog : UserControl
	{
		BindableNumberFormatBase ViewModel;
		public NumberFormatDialog()
		{
			this.InitializeComponent();
		}

		public bool IsModified 
		{
			get 
			{
				// Before either Init call the view model is null, and this reports false rather
				// than throwing.
				return ViewModel?.IsModified == true;
			}
		}

		public NumberFormat NumberFormat
		{
			get => ViewModel.NumberFormat;
			set 
			{
				ViewModel.NumberFormat = value;
				// Assigning a format from code clears IsModified, so only later user edits mark
				// the control as modified.
				ViewModel.IsModified = false;
			}
		}

		public void InitModal()
		{
			this.ViewModel = new BindableNumberFormatBase();
			this.ViewModel.Initialize(ViewModelsFactory.MainModel);
			this.DataContext = ViewModel;
		}

		public void InitModeless()
		{
			this.ViewModel = ViewModelsFactory.NumberFormatRibbonViewModel;
			this.DataContext = ViewModel;
		}

		internal void ResetCachedLocales(EFormatTypes type)
		{
			ViewModel.ResetCachedLocales(type);
		}

		private void NegativeNumbers_GotFocus(object sender, RoutedEventArgs e)
		{
			var focusobject = Keyboard.FocusedElement;
		}
	}
}
