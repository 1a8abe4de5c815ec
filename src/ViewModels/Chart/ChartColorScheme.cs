/*
 * Holds six accent colors and a numeric id that together describe one chart color palette.
 */
using System.Windows.Media;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartColorScheme
    {
        public Color Accent1 { get; set; }
        public Color Accent2 { get; set; }
        public Color Accent3 { get; set; }
        public Color Accent4 { get; set; }
        public Color Accent5 { get; set; }
        public Color Accent6 { get; set; }
        public uint Id;
    }
}
