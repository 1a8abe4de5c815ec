/*
 * A view model with no state or behavior beyond its parameterless constructor.
 */
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class FiltersViewModel
    {
        public FiltersViewModel()
        {
        }
    }
}
