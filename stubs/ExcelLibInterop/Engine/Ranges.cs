// Stand-in for the spreadsheet engine interop (ExcelLibInterop): cells, ranges and selections in A1 notation (rows and columns count from 0).
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace ExcelLibInterop
{
    public class CellAddress
    {
        public int Row { get; set; }
        public int Col { get; set; }
        public CellAddress() { }
        public CellAddress(int row, int col) { Row = row; Col = col; }
        public bool IsEqual(CellAddress other) => other != null && other.Row == Row && other.Col == Col;
        internal CellAddress Copy() => new CellAddress(Row, Col);
    }

    public class TableSelection
    {
        public CellAddress Active { get; set; } = new CellAddress();
        internal CellAddress TopLeft { get; set; } = new CellAddress();
        internal CellAddress BottomRight { get; set; } = new CellAddress();
        internal string Sheet { get; set; }
        public override string ToString() => new ExcelRange(this).Address;
    }

    public class TableSelectionSingle : TableSelection { }

    public class SelectionPosAndVisibility
    {
        public Rect Rect { get; set; } = Rect.Empty;
        public bool LeftVisible { get; set; }
        public bool TopVisible { get; set; }
        public bool RightVisible { get; set; }
        public bool BottomVisible { get; set; }
    }

    public class ExcelRangeData
    {
        public string StartSheet { get; set; }
        public int StartRow { get; set; }
        public int StartCol { get; set; }
        public int EndRow { get; set; }
        public int EndCol { get; set; }
        public string Text { get; set; }
    }

    public class ExcelRange
    {
        internal const int MaxRow = 1048575, MaxCol = 16383;
        static readonly Regex A1 = new Regex(@"^(?:(?:'(?<s>(?:[^']|'')+)'|(?<s>[^!':]+))!)?(?<r1>\$?[A-Za-z]{1,3}\$?\d+|\$?[A-Za-z]{1,3}|\$?\d+)(?::(?<r2>\$?[A-Za-z]{1,3}\$?\d+|\$?[A-Za-z]{1,3}|\$?\d+))?$");

        internal string Sheet { get; set; }
        public CellAddress TopLeft { get; set; } = new CellAddress();
        internal CellAddress BottomRight { get; set; } = new CellAddress();
        public CellAddress ActiveCell { get; set; } = new CellAddress();

        public ExcelRange() { }
        public ExcelRange(CellAddress cell) : this(cell.Row, cell.Col, cell.Row, cell.Col) { }
        public ExcelRange(TableSelection sel) : this(sel.TopLeft.Row, sel.TopLeft.Col, sel.BottomRight.Row, sel.BottomRight.Col)
        {
            Sheet = sel.Sheet;
            ActiveCell = sel.Active.Copy();
        }
        public ExcelRange(string address) { Parse(address, this); }
        internal ExcelRange(int r1, int c1, int r2, int c2)
        {
            TopLeft = new CellAddress(Math.Min(r1, r2), Math.Min(c1, c2));
            BottomRight = new CellAddress(Math.Max(r1, r2), Math.Max(c1, c2));
            ActiveCell = TopLeft.Copy();
        }

        public int RowsCount => BottomRight.Row - TopLeft.Row + 1;
        public int ColumnsCount => BottomRight.Col - TopLeft.Col + 1;
        public bool IsEntireRow => TopLeft.Col == 0 && BottomRight.Col == MaxCol;
        public bool IsEntireColumn => TopLeft.Row == 0 && BottomRight.Row == MaxRow;
        public bool IsEntireTable => IsEntireRow && IsEntireColumn;
        public string Address => Format(false, false);
        public string AbsoluteAddress => Format(true, false);
        public string FullAddress => Format(false, true);
        public string AbsoluteFullAddress => Format(true, true);

        public bool HasActiveCellHyperlink => ExcelLib.GetHyperlink(ActiveCell, out _);
        public bool IsValidAddress(string address) => Parse(address, new ExcelRange());
        public ExcelRange Offset(CellAddress by) => new ExcelRange(TopLeft.Row + by.Row, TopLeft.Col + by.Col, BottomRight.Row + by.Row, BottomRight.Col + by.Col) { Sheet = Sheet };
        public Rect ToScreenRect() => ExcelLib.baseView?.RangeRect(this) ?? Rect.Empty;

        internal TableSelection ToSelection() => new TableSelection { TopLeft = TopLeft.Copy(), BottomRight = BottomRight.Copy(), Active = ActiveCell.Copy(), Sheet = Sheet };
        internal bool Contains(int row, int col) => row >= TopLeft.Row && row <= BottomRight.Row && col >= TopLeft.Col && col <= BottomRight.Col;

        internal static string ColumnName(int col)
        {
            string s = "";
            for (col++; col > 0; col = (col - 1) / 26) s = (char)('A' + (col - 1) % 26) + s;
            return s;
        }

        static string Cell(int row, int col, bool abs) => (abs ? "$" : "") + ColumnName(col) + (abs ? "$" : "") + (row + 1);

        string Format(bool abs, bool full)
        {
            string d = abs ? "$" : "", a;
            if (IsEntireColumn && !IsEntireRow) a = d + ColumnName(TopLeft.Col) + ":" + d + ColumnName(BottomRight.Col);
            else if (IsEntireRow && !IsEntireColumn) a = d + (TopLeft.Row + 1) + ":" + d + (BottomRight.Row + 1);
            else
            {
                a = Cell(TopLeft.Row, TopLeft.Col, abs);
                if (RowsCount > 1 || ColumnsCount > 1) a += ":" + Cell(BottomRight.Row, BottomRight.Col, abs);
            }
            if (!full) return a;
            var sheet = Sheet ?? ExcelLib.ActiveSheetName;
            return (Regex.IsMatch(sheet, @"^\w+$") ? sheet : "'" + sheet.Replace("'", "''") + "'") + "!" + a;
        }

        // Reads "A1", "$A$1:B2", "A:C", "2:5" with an optional sheet prefix ("Sheet1!", "'My sheet'!").
        static bool Parse(string address, ExcelRange into)
        {
            var m = A1.Match((address ?? "").Trim().TrimStart('='));
            if (!m.Success) return false;
            if (!Part(m.Groups["r1"].Value, out int r1, out int c1, out bool noRow1, out bool noCol1)) return false;
            int r2 = r1, c2 = c1;
            bool noRow2 = noRow1, noCol2 = noCol1;
            if (m.Groups["r2"].Success && !Part(m.Groups["r2"].Value, out r2, out c2, out noRow2, out noCol2)) return false;
            if (noRow1 != noRow2 || noCol1 != noCol2) return false;
            if (noRow1) { r1 = 0; r2 = MaxRow; }
            if (noCol1) { c1 = 0; c2 = MaxCol; }
            if ((noRow1 || noCol1) && !m.Groups["r2"].Success) return false;
            var r = new ExcelRange(r1, c1, r2, c2);
            into.TopLeft = r.TopLeft;
            into.BottomRight = r.BottomRight;
            into.ActiveCell = r.ActiveCell;
            into.Sheet = m.Groups["s"].Success ? m.Groups["s"].Value.Replace("''", "'") : null;
            return true;
        }

        static bool Part(string p, out int row, out int col, out bool noRow, out bool noCol)
        {
            p = p.Replace("$", "").ToUpperInvariant();
            int i = 0;
            col = 0;
            while (i < p.Length && char.IsLetter(p[i])) col = col * 26 + (p[i++] - 'A' + 1);
            noCol = i == 0;
            noRow = i == p.Length;
            row = noRow ? 0 : int.Parse(p.Substring(i)) - 1;
            col = noCol ? 0 : col - 1;
            return row >= 0 && row <= MaxRow && col <= MaxCol;
        }

        internal static ExcelRangeData Data(string address)
        {
            var r = new ExcelRange();
            if (!Parse(address, r)) return null;
            return new ExcelRangeData { StartSheet = r.Sheet, StartRow = r.TopLeft.Row, StartCol = r.TopLeft.Col, EndRow = r.BottomRight.Row, EndCol = r.BottomRight.Col, Text = address };
        }
    }
}
