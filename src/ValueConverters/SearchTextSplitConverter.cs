/*
 * Splits a string around a search term. The converter parameter picks the part before the match
 * (0), the upper-cased term itself (1) or the part after the match (2). For example, the text
 * "XABY" with the term "ab" yields "X", "AB" and "Y".
 */
using Spreadsheet.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Spreadsheet.ValueConverters
{
    class SearchTextSplitConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Needs exactly two bound values, the text and then the term. Any other count yields
            // an empty string.
            if (values.Length != 2)
            {
                return string.Empty;
            }

            var s = values[0] as string;
            var f = values[1] as string;
            // The parameter must be a numeric string. Null or other text makes int.Parse throw.
            var index = int.Parse(parameter as string);

            // With no term, the whole text comes back whatever the index.
            if (string.IsNullOrEmpty(f))
            {
                return s;
            }

            string splitted = s;
            // Only the term is upper-cased and the comparisons are case-sensitive, so "ab" matches
            // in "XABY" but not in "xaby". An index other than 0, 1 or 2 returns the text
            // unchanged.
            f = f.ToUpper();
            string[] sep = new string[] { f };
            
            switch (index)
            {
                case 0:
                    if (s.StartsWith(f))
                    {
                        splitted = string.Empty;
                    }
                    else
                    {
                        // Empty pieces are dropped, so this gives the text before the first match,
                        // or the whole text when the term is absent.
                        splitted = s.Split(sep, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    }
                    break;

                case 1:
                    // Returned even when the text doesn't contain the term.
                    splitted = f;
                    break;

                case 2:
                    if (s.EndsWith(f))
                    {
                        splitted = string.Empty;
                    }
                    else
                    {
                        // Gives the text after the last match, or the whole text when the term is
                        // absent.
                        splitted = s.Split(sep, StringSplitOptions.RemoveEmptyEntries).Last();
                    }
                    break;
            }

            return splitted;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
