/*
 * Converts between character positions on a ruler and screen coordinates, using the width of a "0"
 * in the configured font as the unit. RulerCoordMapper does the arithmetic.
 * RulerCharPosToScreenConverter builds one mapper lazily from its Font and FontSize and routes
 * binding values through it, either as a coordinate centred on the character or as a plain size.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Spreadsheet.ValueConverters;

public class RulerCoordMapper
{
    public string FontName { get; set; }
    public double FontSize { get; set; }

    /// <summary>
    /// Reverses AsCoord. With unit 8, x = 20 gives (20 - 4) / 8 = 2. Positions left of the first
    /// half unit clamp to 0, and halfway values round to even under Math.Round's default.
    /// </summary>
    public int AsCharPos(double x)
    {
        double unit = Unit;
        double b = x - unit / 2;
        double a = Math.Max(0, b / unit);
        double r = Math.Round(a);
        double v = Math.Round(r);

        return (int)v;
    }

    public double AsCoord(int charPos)
    {
        double unit = Unit;
        return charPos * unit + unit / 2;
    }

    public double AsSize(int charPos)
    {
        double unit = Unit;
        return charPos * unit;
    }

    public double Unit
    {
        // Recomputed on every access by measuring "0" in the given font and size at the main
        // window's DPI. This means Application.Current.MainWindow must exist when the unit is
        // read.
        get
        {
            var typeface = new Typeface(FontName);
            var cultureInfo = CultureInfo.GetCultureInfo("en-us");
            var oneChar = new FormattedText("0", cultureInfo, FlowDirection.LeftToRight,
                typeface, FontSize, Brushes.Black,
                VisualTreeHelper.GetDpi(Application.Current.MainWindow).DpiScaleX);
            return oneChar.Width;
        }
    }
}

public class RulerCharPosToScreenConverter : IValueConverter
{
    RulerCoordMapper mapper;

    /// <summary>
    /// If true, convert char pos to coordinate, i.e. account for half char on the left; if, false, convert to size, simple multiplication
    /// </summary>
    public bool UseOffset { get; set; } = true;

    public string Font { get; set; }
    public double FontSize { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        EnsureMapper();
        if (!UseOffset)
            return mapper.AsSize((int)value);
        else
            return mapper.AsCoord((int)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        EnsureMapper();
        return mapper.AsCharPos((double)value);
    }

    /// <summary>
    /// The mapper is created on first use and keeps the Font and FontSize values read at that
    /// moment. Later changes to those properties don't reach it.
    /// </summary>
    private void EnsureMapper()
    {
        if (mapper == null)
        {
            mapper = new RulerCoordMapper() { FontName = Font, FontSize = FontSize };
        }
    }
}
