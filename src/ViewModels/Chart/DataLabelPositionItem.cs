/*
 * Pairs the text shown in the view with the data label position or separator string it stands for.
 */
using DocumentLibrary;

namespace Spreadsheet.ViewModels.Chart
{
    public class DataLabelPositionItem
    {
        public string DisplayText { get; set; }
        internal DataLabelPosition Position { get; set; }
    }

    public class DataLabelSeparatorItem
    {
        public string DisplayText { get; set; }
        internal string Text { get; set; }
    }
}
