using System.Collections.Generic;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    // Reference modes for DialogService.BrowseForArgsMode: 1 picks absolute references with the sheet
    // name, 2 absolute references on the same sheet, 0 relative ones.
    internal enum CommonArgsMode { Formula = 1 }

    internal static class CommonBrowseForRefsMode
    {
        internal const int MODE_SINGLE_CELL = 2;
    }

    // Used internally to preserve the invoking dialog state 
    internal class CommonBrowseForRefsState
    {
        // Saved rectangle of the invoking dialog
        internal Rect WindowRect;

        // Invoking dialog may store some info
        internal Dictionary<string, object> PrivateData = new Dictionary<string, object>();

        // Saved title of the dialog and text of the browse field
        internal string Title, FieldText;

        // Saved data context of the invoking dialog
        internal object DataContext;
    }
}
