/*
 * Maps a boolean binding value to an italic or normal font style and back. A null or non-bool
 * value throws on the unboxing cast.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ExcelLibInterop;

namespace Spreadsheet.ValueConverters;

public class BooleanToFontStyleConverter : DependencyObject, IValueConverter
{

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return ((bool)value) ? FontStyles.Italic : FontStyles.Normal;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any style other than Italic, Oblique included, converts back to false.
        return ((FontStyle)value) == FontStyles.Italic ? true : false;
    }
}
