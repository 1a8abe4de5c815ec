using System;
using System.Windows.Data;
using ExcelLibInterop;

namespace Spreadsheet.ValueConverters;

/// <summary>
/// Line thickness, in pixels, for a border weight: 3 for thick, 2 for medium, 1 for the rest.
/// </summary>
public class BorderWeightToThicnessConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is EBorderWeight weight)
        {
            if (weight == EBorderWeight.xlThick || weight == EBorderWeight.Thick || weight == EBorderWeight.eWeightThick)
                return 3.0;
            if (weight == EBorderWeight.xlMedium)
                return 2.0;
        }
        return 1.0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
