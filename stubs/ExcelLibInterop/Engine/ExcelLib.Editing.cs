// Stand-in for the spreadsheet engine interop (ExcelLibInterop): editing commands on the in-memory sheet; no undo history is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelLibInterop.WpfPort;

namespace ExcelLibInterop
{
    public static partial class ExcelLib
    {
        static (int, int, int, int) SelKey => (ActiveRange.TopLeft.Row, ActiveRange.TopLeft.Col, ActiveRange.BottomRight.Row, ActiveRange.BottomRight.Col);
        // Whole rows, columns or the sheet reach only as far as the used cells.
        static ExcelRange Used(ExcelRange r) => new ExcelRange(r.TopLeft.Row, r.TopLeft.Col,
            r.IsEntireColumn ? Math.Max(r.TopLeft.Row, Act.Cells.Keys.Select(k => k.Item1).DefaultIfEmpty(0).Max()) : r.BottomRight.Row,
            r.IsEntireRow ? Math.Max(r.TopLeft.Col, Act.Cells.Keys.Select(k => k.Item2).DefaultIfEmpty(0).Max()) : r.BottomRight.Col);
        // A single cell stands for its current region, as the engine takes it for sorting and filtering.
        static ExcelRange DataRange(ExcelRange r) => r.RowsCount * r.ColumnsCount == 1 ? CurrentRegion(r.TopLeft) : Used(r);
        static IEnumerable<(int, int)> SelectedKeys<T>(Dictionary<(int, int), T> map, ExcelRange r = null) => map.Keys.Where(k => (r ?? ActiveRange).Contains(k.Item1, k.Item2)).ToList();
        static Format painterFormat;
        static (Sheet, ExcelRange)? copied;

        public static bool CanUndo() => false;
        public static bool CanRedo() => false;
        public static void Redo() { }
        public static bool CanRepeat() => false;
        public static void Repeat() { }
        public static void RemoveSubtotals() { }

        // A merged area that holds the active cell counts as merged; merging or unmerging first drops the merged areas the selection meets.
        public static bool IsSelectionMerged() => Act.Merged.Any(m => m.Item1 <= ActiveRange.ActiveCell.Row && ActiveRange.ActiveCell.Row <= m.Item3 && m.Item2 <= ActiveRange.ActiveCell.Col && ActiveRange.ActiveCell.Col <= m.Item4);
        public static void MergeCells(bool merge)
        {
            var s = SelKey;
            Act.Merged.RemoveWhere(m => m.Item1 <= s.Item3 && s.Item1 <= m.Item3 && m.Item2 <= s.Item4 && s.Item2 <= m.Item4);
            if (merge) Act.Merged.Add(s);
            Modified();
        }
        // Text is not measured: a column fits its longest text in characters, a row takes the one-line default height.
        public static void AutoFitColumns()
        {
            foreach (var col in Act.Cells.Where(kv => ActiveRange.Contains(kv.Key.Item1, kv.Key.Item2)).GroupBy(kv => kv.Key.Item2))
                Act.ColumnWidths[col.Key] = col.Max(kv => kv.Value.Length) + 1;
            Modified();
        }
        public static void AutoFitRows() => SetSizes(Act.RowHeights, Act.HiddenRows, ActiveRange.TopLeft.Row, ActiveRange.BottomRight.Row, null);
        // Hidden rows and columns are kept apart from their sizes, which come back on unhiding.
        public static void HideRows(bool hide) => Hide(Act.HiddenRows, ActiveRange.TopLeft.Row, ActiveRange.BottomRight.Row, hide);
        public static void HideColumns(bool hide) => Hide(Act.HiddenColumns, ActiveRange.TopLeft.Col, ActiveRange.BottomRight.Col, hide);
        static void Hide(HashSet<int> hidden, int from, int to, bool hide)
        {
            if (hide) for (int i = from; i <= to; i++) hidden.Add(i);
            else hidden.RemoveWhere(i => i >= from && i <= to);
            Modified();
        }
        static double RowHeight(int row) => Act.HiddenRows.Contains(row) ? 0 : Act.RowHeights.TryGetValue(row, out var h) ? h : 15;
        static double ColumnWidth(int col) => Act.HiddenColumns.Contains(col) ? 0 : Act.ColumnWidths.TryGetValue(col, out var w) ? w : 8.43;
        public static double GetSelectionRowHeight() => RowHeight(ActiveRange.TopLeft.Row);
        public static void SetSelectionRowHeight(double height) => SetSizes(Act.RowHeights, Act.HiddenRows, ActiveRange.TopLeft.Row, ActiveRange.BottomRight.Row, height);
        public static double GetSelectionColumnWidth() => ColumnWidth(ActiveRange.TopLeft.Col);
        public static void SetSelectionColumnWidth(double width) => SetSizes(Act.ColumnWidths, Act.HiddenColumns, ActiveRange.TopLeft.Col, ActiveRange.BottomRight.Col, width);
        // A size above 0 shows a hidden row or column again.
        static void SetSizes(Dictionary<int, double> sizes, HashSet<int> hidden, int from, int to, double? size)
        {
            for (int i = from; i <= to; i++)
            {
                if (size.HasValue) sizes[i] = size.Value; else sizes.Remove(i);
                if (size > 0) hidden.Remove(i);
            }
            Modified();
        }

        // Inserting moves the cells at and after the selection away by its size; deleting drops the selected cells and moves the rest back.
        public static void InsertRows() => Shift(true, true, true);
        public static void InsertColumns() => Shift(false, true, true);
        public static void DeleteRows() => Shift(true, false, true);
        public static void DeleteColumns() => Shift(false, false, true);
        public static void InsertCells(bool shiftDown) => Shift(shiftDown, true, false);
        public static void DeleteCells(bool shiftUp) => Shift(shiftUp, false, false);
        static void Shift(bool rows, bool insert, bool whole)
        {
            var r = ActiveRange;
            int start = rows ? r.TopLeft.Row : r.TopLeft.Col, count = rows ? r.RowsCount : r.ColumnsCount;
            var moved = new Dictionary<(int, int), string>();
            foreach (var (key, value) in Act.Cells)
            {
                int along = rows ? key.Item1 : key.Item2, across = rows ? key.Item2 : key.Item1;
                bool inBand = whole || (rows ? r.TopLeft.Col <= across && across <= r.BottomRight.Col : r.TopLeft.Row <= across && across <= r.BottomRight.Row);
                if (inBand && along >= start)
                {
                    if (!insert && along < start + count) continue;
                    along += insert ? count : -count;
                }
                moved[rows ? (along, across) : (across, along)] = value;
            }
            Act.Cells.Clear();
            foreach (var kv in moved) Act.Cells[kv.Key] = kv.Value;
            Modified();
        }

        public static void ClearContents() { foreach (var k in SelectedKeys(Act.Cells)) Act.Cells.Remove(k); Modified(); }
        public static void ClearFormats() { Act.Formats.RemoveAll(f => ActiveRange.Contains(f.Range.TopLeft.Row, f.Range.TopLeft.Col) && ActiveRange.Contains(f.Range.BottomRight.Row, f.Range.BottomRight.Col)); Modified(); }
        public static void ClearHyperlinks() { foreach (var k in SelectedKeys(Act.Links)) Act.Links.Remove(k); Modified(); }
        public static void ClearComments() { foreach (var k in SelectedKeys(Act.Comments)) Act.Comments.Remove(k); Modified(); }

        // Pastes the copied range at the active cell: texts, formats, number formats, comments, validation rules and column widths as the options ask.
        public static void Paste(PasteOptions o)
        {
            if (copied is not (Sheet from, ExcelRange r)) return;
            var at = ActiveRange.ActiveCell;
            CellAddress To(int row, int col) => o.transpose ? new CellAddress(at.Row + col - r.TopLeft.Col, at.Col + row - r.TopLeft.Row) : new CellAddress(at.Row + row - r.TopLeft.Row, at.Col + col - r.TopLeft.Col);
            var end = To(r.BottomRight.Row, r.BottomRight.Col);
            var target = new ExcelRange(at.Row, at.Col, end.Row, end.Col);
            bool all = o.component.HasFlag(EDocComponent.edcAll), formats = all || o.component.HasFlag(EDocComponent.edcFormat);
            var texts = from.Cells.Where(kv => r.Contains(kv.Key.Item1, kv.Key.Item2)).ToList();
            var notes = from.Comments.Where(kv => r.Contains(kv.Key.Item1, kv.Key.Item2)).ToList();
            var fmts = from.Formats.Select(f => (f.Format, Top: Math.Max(f.Range.TopLeft.Row, r.TopLeft.Row), Left: Math.Max(f.Range.TopLeft.Col, r.TopLeft.Col),
                Bottom: Math.Min(f.Range.BottomRight.Row, r.BottomRight.Row), Right: Math.Min(f.Range.BottomRight.Col, r.BottomRight.Col))).Where(f => f.Top <= f.Bottom && f.Left <= f.Right).ToList();
            var checks = from.Validations.Select(v => (v.Rule, Top: Math.Max(v.Range.TopLeft.Row, r.TopLeft.Row), Left: Math.Max(v.Range.TopLeft.Col, r.TopLeft.Col),
                Bottom: Math.Min(v.Range.BottomRight.Row, r.BottomRight.Row), Right: Math.Min(v.Range.BottomRight.Col, r.BottomRight.Col))).Where(v => v.Top <= v.Bottom && v.Left <= v.Right).ToList();
            if (all || (o.component & (EDocComponent.edcFormula | EDocComponent.edcValue)) != 0)
            {
                if (!o.skipBlanks) foreach (var k in SelectedKeys(Act.Cells, target)) Act.Cells.Remove(k);
                foreach (var (k, v) in texts) { var t = To(k.Item1, k.Item2); Act.Cells[(t.Row, t.Col)] = v; }
            }
            if (formats) Act.Formats.RemoveAll(f => target.Contains(f.Range.TopLeft.Row, f.Range.TopLeft.Col) && target.Contains(f.Range.BottomRight.Row, f.Range.BottomRight.Col));
            if (formats || o.component.HasFlag(EDocComponent.edcNumberFormat))
                foreach (var f in fmts.Where(f => formats || f.Format.NumberFormat != null))
                {
                    CellAddress a = To(f.Top, f.Left), b = To(f.Bottom, f.Right);
                    Act.Formats.Add((new ExcelRange(a.Row, a.Col, b.Row, b.Col), formats ? f.Format.Clone() : new Format { NumberFormat = f.Format.NumberFormat.Clone() }));
                }
            if (all || o.component.HasFlag(EDocComponent.edcComment))
                foreach (var (k, v) in notes) { var t = To(k.Item1, k.Item2); Act.Comments[(t.Row, t.Col)] = v; }
            if (all || o.component.HasFlag(EDocComponent.edcValidationRules))
            {
                Act.Validations.RemoveAll(v => target.Contains(v.Range.TopLeft.Row, v.Range.TopLeft.Col) && target.Contains(v.Range.BottomRight.Row, v.Range.BottomRight.Col));
                foreach (var v in checks)
                {
                    CellAddress a = To(v.Top, v.Left), b = To(v.Bottom, v.Right);
                    Act.Validations.Add((new ExcelRange(a.Row, a.Col, b.Row, b.Col), v.Rule.Clone()));
                }
            }
            if (o.component.HasFlag(EDocComponent.edcColWidth))
                foreach (var (col, w) in from.ColumnWidths.Where(kv => kv.Key >= r.TopLeft.Col && kv.Key <= r.BottomRight.Col).ToList()) Act.ColumnWidths[at.Col + col - r.TopLeft.Col] = w;
            Modified();
        }
        // Plain text data is pasted from the active cell on: one row a line, one cell a tab-separated field.
        public static void PasteData(string format, string data)
        {
            var at = ActiveRange.ActiveCell;
            var lines = (data ?? "").Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                var fields = lines[i].Split('\t');
                for (int j = 0; j < fields.Length; j++)
                    SetCellText(new CellAddress(at.Row + i, at.Col + j), fields[j]);
            }
        }

        // The filter range is the selection, or a single cell's current region; toggling again drops it.
        public static void ToggleAutoFilter() { Act.AutoFilter = Act.AutoFilter == null ? DataRange(ActiveRange) : null; Modified(); }

        // Sorts the rows (or columns) of the selection by the text of the criteria's columns (or rows) in the culture's order, keeping
        // the order of ties; numbers compare as numbers, blank cells go last either way.
        public static void Sort(SortStoreOptionsNET options)
        {
            var r = DataRange(options.Selection ?? ActiveRange);
            bool byRows = options.IsRow;
            int first = (byRows ? r.TopLeft.Col : r.TopLeft.Row) + (options.HasHeaders ? 1 : 0), last = byRows ? r.BottomRight.Col : r.BottomRight.Row;
            int from = byRows ? r.TopLeft.Row : r.TopLeft.Col, to = byRows ? r.BottomRight.Row : r.BottomRight.Col;
            string Get(int line, int key) => Act.Cells.TryGetValue(byRows ? (key, line) : (line, key), out var t) ? t : null;
            var lines = Enumerable.Range(first, Math.Max(0, last - first + 1)).Select(l => Enumerable.Range(from, to - from + 1).ToDictionary(k => k, k => Get(l, k))).ToList();
            var cmp = options.CaseSensitive ? StringComparer.CurrentCulture : StringComparer.CurrentCultureIgnoreCase;
            int Compare(string a, string b, bool ascending) => a == null ? (b == null ? 0 : 1) : b == null ? -1
                : (ascending ? 1 : -1) * (double.TryParse(a, out var x) && double.TryParse(b, out var y) ? x.CompareTo(y) : cmp.Compare(a, b));
            lines = lines.OrderBy(l => l, Comparer<Dictionary<int, string>>.Create((a, b) =>
            {
                foreach (var c in options.criteria)
                {
                    int d = Compare(a.GetValueOrDefault(c.Index), b.GetValueOrDefault(c.Index), c.IsAscending);
                    if (d != 0) return d;
                }
                return 0;
            })).ToList();
            for (int i = 0; i < lines.Count; i++)
                foreach (var (key, text) in lines[i])
                {
                    var cell = byRows ? (key, first + i) : (first + i, key);
                    if (text == null) Act.Cells.Remove(cell); else Act.Cells[cell] = text;
                }
            Modified();
        }

        // Drops the rows of the selection whose texts in the given columns (positions inside the selection) repeat an earlier row's, case aside, moving the rest up.
        public static void RemoveDuplicates(List<int> columns, bool hasHeaders)
        {
            var r = Used(ActiveRange);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int write = r.TopLeft.Row + (hasHeaders ? 1 : 0);
            for (int row = write; row <= r.BottomRight.Row; row++)
            {
                var line = Enumerable.Range(r.TopLeft.Col, r.ColumnsCount).Select(c => Act.Cells.GetValueOrDefault((row, c))).ToList();
                if (!seen.Add(string.Join("\u0001", columns.Select(c => line.ElementAtOrDefault(c)))))
                    continue;
                for (int c = 0; c < line.Count; c++)
                    if (line[c] == null) Act.Cells.Remove((write, r.TopLeft.Col + c)); else Act.Cells[(write, r.TopLeft.Col + c)] = line[c];
                write++;
            }
            for (int row = write; row <= r.BottomRight.Row; row++)
                for (int c = r.TopLeft.Col; c <= r.BottomRight.Col; c++) Act.Cells.Remove((row, c));
            Modified();
        }

        public static void StartFormatPainter() => painterFormat = CellFormat(ActiveRange.ActiveCell);
        public static void ApplyFormatPainter()
        {
            if (painterFormat == null) return;
            Act.Formats.Add((ActiveRange, painterFormat));
            Modified();
        }
        public static void StopFormatPainter() => painterFormat = null;

        static IEnumerable<(int, int)> CommentsInOrder => Act.Comments.Keys.OrderBy(k => k.Item1).ThenBy(k => k.Item2);
        static (int, int)? NextComment(bool next)
        {
            var at = (ActiveRange.ActiveCell.Row, ActiveRange.ActiveCell.Col);
            var found = next ? CommentsInOrder.Where(k => k.CompareTo(at) > 0).Cast<(int, int)?>().FirstOrDefault()
                             : CommentsInOrder.Where(k => k.CompareTo(at) < 0).Cast<(int, int)?>().LastOrDefault();
            return found ?? (next ? CommentsInOrder.Cast<(int, int)?>().FirstOrDefault() : CommentsInOrder.Cast<(int, int)?>().LastOrDefault());
        }
        /// <summary>
        /// The direction is ignored: NextComment wraps around, so either way finds a comment
        /// whenever the sheet has one.
        /// </summary>
        public static bool CanGotoComment(bool next) => Act.Comments.Count > 0;
        public static void GotoComment(bool next)
        {
            if (NextComment(next) is (int row, int col)) ActiveRange = new ExcelRange(new CellAddress(row, col));
        }

        // Selects the block of filled cells around the active cell that empty rows and columns enclose.
        public static void SelectCurrentRegion()
        {
            var at = ActiveRange.ActiveCell;
            var region = CurrentRegion(at);
            region.ActiveCell = at.Copy();
            ActiveRange = region;
        }
        static ExcelRange CurrentRegion(CellAddress at)
        {
            int top = at.Row, left = at.Col, bottom = at.Row, right = at.Col;
            bool grown = true;
            while (grown)
            {
                grown = false;
                foreach (var (row, col) in Act.Cells.Keys)
                    if (row >= top - 1 && row <= bottom + 1 && col >= left - 1 && col <= right + 1 && (row < top || row > bottom || col < left || col > right))
                    {
                        top = Math.Min(top, row); bottom = Math.Max(bottom, row); left = Math.Min(left, col); right = Math.Max(right, col);
                        grown = true;
                    }
            }
            return new ExcelRange(top, left, bottom, right);
        }
    }
}
