/*
 * Declares an empty ribbon helper class that has only a parameterless constructor and holds no
 * state.
 */
namespace Spreadsheet.ViewModels.Ribbon
{
    class NumberFormatHelper
    {
        public NumberFormatHelper()
        {
        }
    }
}
