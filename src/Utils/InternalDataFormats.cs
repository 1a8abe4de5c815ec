using System.Windows.Controls;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// Clipboard format names of the drag and drop data that stays inside the application.
    /// </summary>
    public static class InternalDataFormats
    {
        public const string AppId = "Spreadsheet.AppId";
        public const string Sheet = "Spreadsheet.Sheet";
        public const string PivotField = "Spreadsheet.PivotField";
    }

    /// <summary>
    /// What is dragged out of a list: the list, the item container and its index.
    /// </summary>
    public class ListBoxDragSourceInfo
    {
        public ListBox Source { get; set; }
        public ListBoxItem SourceItem { get; set; }
        public int Index { get; set; }
    }
}
