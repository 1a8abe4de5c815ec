/*
 * Formula text, in-place edit visibility, and cancel and apply editing operations.
 */
namespace Spreadsheet.ViewModels;

public interface IFormulaBoxViewModel : IBaseViewModel
{
	string FormulaText { get; set; }

	bool InPlaceEditVisible { get; }

	void CancelEditing();

	void ApplyEditing();
}
