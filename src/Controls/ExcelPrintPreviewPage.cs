/*
 * Draws the print preview by asking the print-settings view model in DataContext for an image of
 * the requested pixel size and viewport; any other DataContext yields null.
 */
using MSAppNS;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Media;

namespace Spreadsheet.Controls
{
    class ExcelPrintPreviewPage : CommonPrintPreviewPage
    {
        protected override ImageSource Draw(Size pixelSize, Rect documentViewPort)
        {
            return ViewModel?.DoUpdatePreviewImage(pixelSize.Width, pixelSize.Height, documentViewPort);
        }

        private SpreadsheetPrintSettingsFileMenuViewModel ViewModel { get => this.DataContext as SpreadsheetPrintSettingsFileMenuViewModel; }
    }
}
