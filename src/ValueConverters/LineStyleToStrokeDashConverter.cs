/*
 * Turns a packed border code into a WPF dash pattern. The hundreds part of the code is the border
 * weight and the remainder is the border style. Each listed style picks a fixed list of dash and
 * gap lengths, with longer segments at thick weight. The remaining styles and any unlisted codes
 * give null. Conversion only runs one way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using ExcelLibInterop;

namespace Spreadsheet.ValueConverters;

public class LineStyleToStrokeDashConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        DoubleCollection stroke = null;

        if (value != null)
        {
            // For example, 203 gives weight 2 and style 3, each cast to its enum, and a code under
            // 100 gives weight 0. A boxed value that isn't an int throws on the cast.
            EBorderWeight weight = (EBorderWeight)((int)value / 100);
            EBorderStyle style = (EBorderStyle)((int)value % 100);

            switch (style)
            {
                // These styles leave stroke null, the same result as any unlisted style.
                case EBorderStyle.None:
                case EBorderStyle.Hair:
                    break;
                case EBorderStyle.Thin:
                    // Thin style is dashed only at thin weight. At other weights it stays null.
                    if (weight == EBorderWeight.Thin)
                    {
                        // The capacity argument only presizes the collection. The values added
                        // below alternate dash length and gap length, measured in stroke
                        // thicknesses.
                        stroke = new DoubleCollection(2);
                        stroke.Add(1.1);
                        stroke.Add(1.1);
                    }
                    break;
                case EBorderStyle.Medium:
                    stroke = new DoubleCollection(2);
                    stroke.Add(3);
                    stroke.Add(2);
                    break;
                case EBorderStyle.Thick:
                    stroke = new DoubleCollection(2);
                    stroke.Add(2);
                    stroke.Add(2);
                    break;
                case EBorderStyle.MediumDashed:
                case EBorderStyle.SlantDashDot:
                    // The four entries are a long dash, a gap, a short dash and a gap. Thick
                    // weight scales 4-2-2-2 up to 9-3-3-3.
                    stroke = new DoubleCollection(4);
                    if (weight == EBorderWeight.Thick)
                    {
                        stroke.Add(9);
                        stroke.Add(3);
                        stroke.Add(3);
                        stroke.Add(3);
                    }
                    else
                    {
                        stroke.Add(4);
                        stroke.Add(2);
                        stroke.Add(2);
                        stroke.Add(2);
                    }
                    break;

                case EBorderStyle.MediumDashDot:
                    // The six entries are one long dash and gap followed by two short dash and gap
                    // pairs, with the same split between thick and other weights.
                    stroke = new DoubleCollection(6);
                    if (weight == EBorderWeight.Thick)
                    {
                        stroke.Add(9);
                        stroke.Add(3);
                        stroke.Add(3);
                        stroke.Add(3);
                        stroke.Add(3);
                        stroke.Add(3);
                    }
                    else
                    {
                        stroke.Add(4);
                        stroke.Add(2);
                        stroke.Add(2);
                        stroke.Add(2);
                        stroke.Add(2);
                        stroke.Add(2);
                    }
                    break;
                default:
                    break;
            }
        }

        return stroke;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Throws, so any binding that uses this converter must be one-way.
        throw new System.NotImplementedException();
    }
}
