/*
 * Whole format as five replaceable parts: alignment, font, pattern, borders and protection, with
 * change notification.
 */
using ExcelLibInterop;

using System.ComponentModel;

namespace Spreadsheet.ViewModels.Interfaces
{
	public interface IFormat : INotifyPropertyChanged
	{
		Alignment Alignment { get; set; }
		Font Font { get; set; }
		Pattern Pattern { get; set; }
		Borders Borders { get; set; }
		Protection Protection { get; set; }
	}
}
