/*
 * Converts a document-library color into a WPF media color by copying its alpha, red, green and
 * blue channels, each cast to a byte.
 */
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Chart
{
    using ChartObjects = DocumentLibrary.Color;
    using MediaColor = System.Windows.Media.Color;

    public static class ChartExtensions
    {
        public static MediaColor AsMediaColor(this ChartObjects color)
        {
            return MediaColor.FromArgb(
                (byte)color.getAlpha(),
                (byte)color.getRed(),
                (byte)color.getGreen(),
                (byte)color.getBlue());
        }

    }
}
