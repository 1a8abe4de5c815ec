/*
 * Read-only selection bounds, address, active range and merge flag, plus a settable Enabled
 * switch.
 */
using System.Windows;

using ExcelLibInterop;

namespace Spreadsheet.ViewModels;

public interface ISelectionViewModel : IBaseViewModel
{
	bool Enabled { get; set; }

	Rect BoundingBox { get; }

	Rect ActiveCellBoundingBox { get; }

	string SelectionAddress { get; }

	ExcelRange ActiveRange { get; }

	bool HasMerged { get; }
}
