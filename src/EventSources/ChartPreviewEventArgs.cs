/*
 * Holds three optional chart preview indexes, each of which may be null independently.
 */
namespace Spreadsheet.EventSources
{
    class ChartPreviewEventArgs
    {
        public uint? LayoutIndex { get; set; }
        public uint? StyleIndex { get; set; }
        public uint? ColorIndex { get; set; }

    }
}
