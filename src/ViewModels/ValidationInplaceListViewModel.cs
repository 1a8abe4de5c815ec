/*
 * Builds the choice list for a cell's list validation once, at construction, from the validation's
 * first value. ReadValues strips surrounding spaces and leading '=' marks. It then reads the text
 * as a quoted list, a cell reference, or else a bare comma list; for example, ="a, b" gives "a"
 * and "b". A missing validation or an empty source yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The values offered by a cell's list validation. The source is a quoted literal list
    /// ("a,b,c") or a reference whose cells give the values, as they are displayed.
    /// </summary>
    public class ValidationInplaceListViewModel
    {
        public ValidationInplaceListViewModel(CellAddress cell)
        {
            ValidationValues = ReadValues(ExcelLib.GetDataValidation(cell)?.Value1);
        }

        public List<string> ValidationValues { get; }

        static List<string> ReadValues(string source)
        {
            var values = new List<string>();
            source = source?.Trim().TrimStart('=');
            if (string.IsNullOrEmpty(source))
                return values;

            // A length above 1 keeps a lone quote mark from being read as an empty quoted list.
            if (source.Length > 1 && source[0] == '"' && source[source.Length - 1] == '"')
            {
                values.AddRange(source.Substring(1, source.Length - 2).Split(',').Select(v => v.Trim()));
                return values;
            }

            ExcelRangeData range = ExcelLib.CellAddressData(source);
            // A source the library cannot resolve as a range is split on commas as it stands.
            if (range == null)
            {
                values.AddRange(source.Split(',').Select(v => v.Trim()));
                return values;
            }

            CellAddress cell = new CellAddress();
            // One address is reused and filled row by row, so a two-by-two range yields the first
            // row's two cells, then the second row's two.
            for (int row = range.StartRow; row <= range.EndRow; row++)
            {
                cell.Row = row;
                for (int col = range.StartCol; col <= range.EndCol; col++)
                {
                    cell.Col = col;
                    values.Add(ExcelLib.GetCellTextDisplayValue(cell));
                }
            }
            return values;
        }
    }
}
