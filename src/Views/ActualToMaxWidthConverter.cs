/*
 * Turns a bound width into a maximum width for FormulaBar content by subtracting the enclosing
 * FormulaBar's splitter and border widths; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Spreadsheet.Views
{
    public class ActualToMaxWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FormulaBar formulaBar = (parameter as UIElement).FindParent<FormulaBar>();
            double splitterWidth = formulaBar.Splitter.ActualWidth;
            double borderWidth = formulaBar.Border.ActualWidth;
            // E.g. 300 - 5 (splitter) - 20 (border) - 4 = 271; a negative result is clamped to 0.
            double result = (double)value - splitterWidth - borderWidth - 4;

            return result < 0 ? 0 : result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Can not convert back!");
        }
    }
}
