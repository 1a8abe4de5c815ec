/*
 * ICommand wrapper around ExcelLib's cell format. Availability comes from
 * ExcelLib.CanApplyCellFormat, and Execute passes the parameter as a Format, or null when it is
 * not one.
 */
using System;
using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.Commands
{
	/// <summary>
	/// Implements the Cell Format command. 
	/// </summary>
	internal class ApplyFormatsToSelectionCommand : ICommand
	{
		#region ICommand members

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return ExcelLib.CanApplyCellFormat();
		}

		public void Execute(object parameter)
		{
			ExcelLib.ApplySelectionFormat(parameter as Format);
		}

		/// <summary>
		/// Raises CanExecuteChanged with a null sender so bound controls query CanExecute again.
		/// </summary>
		public void OnCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(null, EventArgs.Empty);
		}

		#endregion
	}
}
