/*
 * Exposes Locked and FormulaHidden flags with property-change notification.
 */
using System.ComponentModel;

namespace Spreadsheet.ViewModels;

public interface IProtectionFormat : INotifyPropertyChanged
{
	bool Locked { get; set; }

	bool FormulaHidden { get; set; }
}
