using System.Collections.Generic;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The pivot table features of the document that the editor cannot change, one text each.
    /// </summary>
    internal class UnsupportedPivotFeaturesDialogViewModel
    {
        public List<string> UnsupportedFeatures { get; set; }
    }
}
