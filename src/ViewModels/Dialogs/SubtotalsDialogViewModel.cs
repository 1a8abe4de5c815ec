using System.Windows.Input;
using ExcelLibInterop;
using MSAppNS;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The subtotal settings the dialog edits; the caller inserts them when it closes with OK.
    /// RemoveAll takes the existing subtotals out of the selection instead.
    /// </summary>
    internal class SubtotalsDialogViewModel
    {
        ICommand removeAll;

        public SubtotalUIData Data { get; set; }

        public ICommand RemoveAll => removeAll ??= new DelegateCommand(arg => ExcelLib.RemoveSubtotals());
    }
}
