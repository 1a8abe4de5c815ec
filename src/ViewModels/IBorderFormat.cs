/*
 * One border's style, weight and color with change notification; Set and IsSame accept either
 * another IBorderFormat or a Border.
 */
using System.ComponentModel;

using ExcelLibInterop;

using Color = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels;

public interface IBorderFormat : INotifyPropertyChanged
{
	EBorderStyle Style { get; set; }

	EBorderWeight Weight { get; set; }

	Color Color { get; set; }

	void Set(IBorderFormat data);

	void Set(Border data);

	bool IsSame(IBorderFormat other);

	bool IsSame(Border other);
}
