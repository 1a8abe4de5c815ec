using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// When the page break, print area and gridline commands of the page layout ribbon may run.
    /// All of them need the page setup to be changeable (see CanSetPageSetupOptions).
    /// </summary>
    public partial class PageSetupPropertiesViewModel
    {
        internal void CanUsePageBreaks(object sender, CanExecuteRoutedEventArgs e) => CanSetPageSetupOptions(sender, e);

        internal void CanInsertPageBreaks(object sender, CanExecuteRoutedEventArgs e) => CanSetPageSetupOptions(sender, e);

        internal void CanRemovePageBreaks(object sender, CanExecuteRoutedEventArgs e) => CanSetPageSetupOptions(sender, e);

        internal void CanResetPageBreaks(object sender, CanExecuteRoutedEventArgs e) => CanSetPageSetupOptions(sender, e);

        internal void CanToggleViewPageBreaks(object sender, CanExecuteRoutedEventArgs e) => CanSetPageSetupOptions(sender, e);

        internal void CanMenuGridlines(object sender, CanExecuteRoutedEventArgs e) => CanSetPageSetupOptions(sender, e);

        internal void CanUsePrintArea(object sender, CanExecuteRoutedEventArgs e) => CanSetPageSetupOptions(sender, e);

        internal void CanClearPrintArea(object sender, CanExecuteRoutedEventArgs e) => CanSetPageSetupOptions(sender, e);

        /// <summary>
        /// Switching between normal and page break preview also needs the sheet's view mode to be
        /// changeable.
        /// </summary>
        internal void CanPageBreakPreview(object sender, CanExecuteRoutedEventArgs e)
        {
            CanSetPageSetupOptions(sender, e);
            e.CanExecute = e.CanExecute && ViewModelsFactory.DocumentViewModel.CanSetSheetViewMode;
        }

        /// <summary>
        /// A selection that cannot be a print area disables setting and extending it; a single
        /// cell is allowed, since the command asks about it first.
        /// </summary>
        internal void CanSetPrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            CanSetPageSetupOptions(sender, e);
            e.CanExecute = e.CanExecute && ExcelLib.CanSetPrintArea() != SetPrintAreaResult.InvalidArea;
        }

        internal void CanAddToPrintArea(object sender, CanExecuteRoutedEventArgs e) => CanSetPrintArea(sender, e);
    }
}
