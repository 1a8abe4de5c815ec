/*
 * Fill pattern type with foreground and background colors, plus IBaseViewModel lifecycle methods.
 */
using ExcelLibInterop;

using Color = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels
{
	public interface IPatternFormat : IBaseViewModel
	{
		EPatternType Type { get; set; }
		Color ForeColor { get; set; }
		Color BackColor { get; set; }
	}
}
