/*
 * Empty view model with no state or behavior; its constructor does nothing.
 */
using System.Windows.Controls;

using MSWindowsMedia = System.Windows.Media;
using MSWindowsMediaImaging = System.Windows.Media.Imaging;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class ConditionalFormatCellsdialogViewModel
    {
        public ConditionalFormatCellsdialogViewModel()
        {

        }
    }
}
