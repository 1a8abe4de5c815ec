/*
 * Font properties with change notification. Some facets appear twice: size as string FontSize and
 * double FontSizeRibbon, underline as an EFontUnderline kind and as Underline and DoubleUnderline
 * flags, color as Color and ColorIndex.
 */
using System.ComponentModel;

using ExcelLibInterop;

using Color = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels;

public interface IFontFormat : INotifyPropertyChanged
{
	string FontName { get; set; }

	string FontSize { get; set; }

	double FontSizeRibbon { get; set; }

	bool Bold { get; set; }

	bool Italic { get; set; }

	EFontUnderline UnderlineKind { get; set; }

	bool Underline { get; set; }

	bool DoubleUnderline { get; set; }

	bool StrikeThrough { get; set; }

	int Weight { get; set; }

	Color Color { get; set; }

	byte ColorIndex { get; set; }

	int Scheme { get; set; }

	byte CharSet { get; set; }

	bool Outline { get; set; }

	bool Shadow { get; set; }

	EFontVertAlign VerticalAlign { get; set; }
}
