/*
 * Supplies the save extension key by returning the last stored extension, which is empty until one
 * is set.
 */
using MSAppNS.Controls.FileMenuWindow.SaveAs.ViewModels;

namespace Spreadsheet.ViewModels.FileMenu.SaveAs
{
    public class SheetsSaveExtensionKey : ISaveExtensionKey
    {
        public string Key()
        {
            return LastSaveExtension;
        }

        public string LastSaveExtension { get; set; } = string.Empty;
    }
}
