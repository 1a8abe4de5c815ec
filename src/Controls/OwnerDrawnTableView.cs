/*
 * A scrollable grid that paints its own text cells instead of using child elements, and acts as
 * its own IScrollInfo inside a ScrollViewer. Cells supplies the text by row and column, Headers
 * supplies the column objects whose Width, IsSelected and IsSkipped drive layout and painting, and
 * RowSizes holds row heights in pixels. Assigning Cells or CellMargins recomputes row heights and
 * column widths from the text, then repaints. Scroll offsets are indices of the first drawn column
 * and row rather than pixels, and each render rebuilds the list of columns it reached and raises
 * VisibleColumnsChanged.
 */
using MSAppNS.Utils;
using Spreadsheet.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Spreadsheet.Controls
{
    public partial class OwnerDrawnTableView : Control, IScrollInfo
    {
        /// <summary>
        /// Assigning a new list triggers a full remeasure of rows and columns; edits inside the
        /// existing list do not, because the callback fires only when the property value itself
        /// changes.
        /// </summary>
        public static readonly DependencyProperty CellsProperty =
            DependencyProperty.Register("Cells", typeof(List<List<string>>), typeof(OwnerDrawnTableView),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(CellsPropertyChanged)));

        /// <summary>
        /// Shares the Cells callback, so a new margin also resizes every row and column; Left plus
        /// Right and Top plus Bottom are taken out of each cell's text area when drawing.
        /// </summary>
        public static readonly DependencyProperty CellMarginsProperty =
            DependencyProperty.Register("CellMargins", typeof(Thickness), typeof(OwnerDrawnTableView),
            new FrameworkPropertyMetadata(new Thickness(0), new PropertyChangedCallback(CellsPropertyChanged)));

        public bool CanVerticallyScroll { get; set; } = true;

        public bool CanHorizontallyScroll { get; set; } = true;
        public List<List<string>> Cells
        {
            get =>
                (List<List<string>>)GetValue(CellsProperty);
            set =>
                SetValue(CellsProperty, value);
        }

        public Thickness CellMargins
        {
            get => (Thickness)GetValue(CellMarginsProperty);
            set => SetValue(CellMarginsProperty, value);
        }

        /// <summary>
        /// Setting this directly only refreshes the scroll bars; ChangeHeaders also moves the
        /// change listeners and recomputes widths.
        /// </summary>
        public List<Column> Headers
        {
            get => _columns;
            set
            {
                _columns = value;
                _owner?.InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Pixel height per row, indexed like Cells; the row count used for rendering and scrolling
        /// comes from this list, not from Cells.
        /// </summary>
        public List<int> RowSizes
        {
            get => _rows;
            set
            {
                _rows = value;
                _owner?.InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Columns reached by the most recent render, in display order, including a partly visible
        /// last one.
        /// </summary>
        public List<Column> VisibleColumns
        {
            get => _visible_columns;
        }

        public ScrollViewer ScrollOwner
        {
            get => _owner;
            set
            {
                _owner = value;
                _owner?.InvalidateScrollInfo();
            }
        }

        public event VisibleColumnsChangedHandler VisibleColumnsChanged;

        /// <summary>
        /// Line and wheel moves shift by one row or column and page moves by ten; all of them go
        /// through ChangeScroll.
        /// </summary>
        public void LineDown()
        {
            ChangeScroll(0, 1);
        }

        public void LineLeft()
        {
            ChangeScroll(-1, 0);
        }

        public void LineRight()
        {
            ChangeScroll(1, 0);
        }

        public void LineUp()
        {
            ChangeScroll(0, -1);
        }

        /// <summary>
        /// Returns the rectangle unchanged and does not scroll, so requests to bring a child into
        /// view never move the grid.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        public void MouseWheelDown()
        {
            ChangeScroll(0, 1);
        }

        public void MouseWheelLeft()
        {
            ChangeScroll(-1, 0);
        }

        public void MouseWheelRight()
        {
            ChangeScroll(1, 0);
        }

        public void MouseWheelUp()
        {
            ChangeScroll(0, -1);
        }

        public void PageDown()
        {
            ChangeScroll(0, 10);
        }

        public void PageLeft()
        {
            ChangeScroll(-10, 0);
        }

        public void PageRight()
        {
            ChangeScroll(10, 0);
        }

        public void PageUp()
        {
            ChangeScroll(0, -10);
        }

        /// <summary>
        /// The offset is a column index: fractions are truncated and negatives become 0.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            _xPos = (int)Math.Max(0, offset);
            InvalidateVisual();
            ScrollOwner?.InvalidateScrollInfo();
        }

        public void SetVerticalOffset(double offset)
        {
            _yPos = (int)Math.Max(0, offset);
            InvalidateVisual();
            ScrollOwner?.InvalidateScrollInfo();
        }

        /// <summary>
        /// Cleared and refilled on every render; VisibleColumns hands out this same instance, so
        /// callers see it change in place.
        /// </summary>
        private System.Collections.Generic.List<Column> _visible_columns = new();
    }

    public partial class OwnerDrawnTableView
    {
        private void OnVisibleColumnschanged(object sender)
        {
            VisibleColumnsChanged?.Invoke(sender);
        }

        public delegate void VisibleColumnsChangedHandler(object sender);

        /// <summary>
        /// Extent is counted in columns, not pixels: if the summed column widths exceed the
        /// control's width the extent is the column count, otherwise 1. With the viewport fixed at
        /// 1, scrolling is offered only when columns overflow; for example, 5 columns of 120 in a
        /// 400-wide control give an extent of 5 against a viewport of 1.
        /// </summary>
        public double ExtentWidth
        {
            get
            {
                int totalWidth = _columns?.Count ?? 0;
                double result = 0;

                for (int i = 0; i < totalWidth; i++)
                {
                    result += _columns[i].Width;
                }

                if (result > ActualWidth)
                {
                    return totalWidth;
                }

                return 1;
            }
        }

        /// <summary>
        /// Same rule in rows: summed RowSizes above ActualHeight gives the row count, otherwise 1.
        /// </summary>
        public double ExtentHeight
        {
            get
            {
                int totalWidth = _rows?.Count ?? 0;
                double result = 0;

                for (int i = 0; i < totalWidth; i++)
                {
                    result += _rows[i];
                }

                if (result > ActualHeight)
                {
                    return totalWidth;
                }

                return 1;
            }
        }

        /// <summary>
        /// One column or row per viewport, matching the index-based offsets and extents.
        /// </summary>
        public double ViewportWidth
        {
            get => 1;
        }

        public double ViewportHeight
        {
            get => 1;
        }

        public double HorizontalOffset
        {
            get => _xPos;
        }

        public double VerticalOffset
        {
            get => _yPos;
        }

        private System.Windows.Controls.ScrollViewer _owner;
        /// <summary>
        /// _yPos and _xPos are the first drawn row and column; both are kept at 0 or above, but no
        /// upper bound is applied.
        /// </summary>
        private int _yPos = 0;
        private int _xPos = 0;
        private List<Column> _columns;
        private List<int> _rows;

        public OwnerDrawnTableView()
        {
            // Extents compare content size with ActualWidth and ActualHeight, so a resize must
            // refresh the scroll bars.
            SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
        }

        public void CalcRowSizes()
        {

        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScrollOwner?.InvalidateScrollInfo();
        }

        /// <summary>
        /// Paints column by column starting at _xPos and each column top-down from _yPos, advancing
        /// by the column Width and the RowSizes entries and stopping once past the right or bottom
        /// edge.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            var t = new Typeface(FontFamily.Source);
            // Clips to the control so cells that straddle its edge are cut off; this clip is
            // popped after the column loop.
            dc.PushClip(new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight)));
            var current = new Point(0, 0);
            _visible_columns.Clear();

            for (int c = _xPos; c < _columns?.Count; c++)
            {
                _visible_columns.Add(_columns[c]);

                // A selected column gets a light blue band over its full height, at least as wide
                // as the two horizontal margins together.
                if (_columns[c].IsSelected)
                {
                    dc.DrawRectangle(
                        System.Windows.Media.Brushes.LightBlue,
                        null,
                        new Rect(current.X, current.Y,
                        Math.Max(CellMargins.Right + CellMargins.Left, _columns[c].Width), ActualHeight));
                }

                // A null RowSizes list skips this loop, because the lifted comparison against null
                // is false.
                for (int r = _yPos; _rows?.Count > r; r++)
                {
                    // Ignore null and empty cells

                    if (Cells.Count > r && Cells[r] != null &&
                        Cells[r].Count > c && !string.IsNullOrEmpty(Cells[r][c]))
                    {
                        // The text area is the cell minus its margins, clamped to zero size when
                        // the margins exceed the cell.
                        var rect = new Rect(
                            current.X + CellMargins.Left,
                            current.Y + CellMargins.Top,
                            Math.Max(0, _columns[c].Width - CellMargins.Right - CellMargins.Left),
                            Math.Max(0, _rows[r] - CellMargins.Bottom - CellMargins.Top));

                        // Skipped columns draw in light gray; pixels per device-independent unit
                        // is the current DPI divided by 96.
                        var t_cell = new FormattedText(Cells[r][c],
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight, t, FontSize,
                            _columns[c].IsSkipped ? System.Windows.Media.Brushes.LightGray : Foreground,
                            UIHelper.GetCurrentDPI() / 96);

                        t_cell.TextAlignment = FlowDirection == FlowDirection.LeftToRight ? TextAlignment.Left : TextAlignment.Right;
                        dc.PushClip(new RectangleGeometry(rect));

                        // In right-to-left flow the x axis is flipped, anchored at the cell's left
                        // edge; the two Pops below undo this transform and then the cell clip.
                        var matrix = new MatrixTransform(FlowDirection == FlowDirection.RightToLeft ? -1 : 1, 0, 0, 1, rect.Left, rect.Top);

                        dc.PushTransform(matrix);
                        dc.DrawText(t_cell, new Point(0, 0));
                        dc.Pop();
                        dc.Pop();
                    }

                    // The row advances even when the cell was empty, so later rows stay aligned.
                    current.Y += _rows[r];
                    if (current.Y > ActualHeight)
                    {
                        break;
                    }
                }

                current.X += _columns[c].Width;
                current.Y = 0;
                if (current.X > ActualWidth)
                {
                    break;
                }
            }
            dc.Pop();
            // Raised on every render, not only when the set of columns actually changes.
            OnVisibleColumnschanged(this);
        }

        /// <summary>
        /// Moves PropertyChanged subscriptions from the old column list to the new one so only
        /// current columns trigger repaints, then clears VisibleColumns, notifies listeners and
        /// resizes the columns to the text.
        /// </summary>
        internal void ChangeHeaders(List<Column> list)
        {
            if (Headers != null)
            {
                foreach (Column c in Headers)
                {
                    c.PropertyChanged -= HeaderPropertyChanged;
                }
            }
            Headers = list;

            if (Headers != null)
            {
                foreach (Column c in Headers)
                {
                    c.PropertyChanged += HeaderPropertyChanged;
                }
            }

            VisibleColumns.Clear();
            OnVisibleColumnschanged(this);
            AutoCalcColSizes();
        }

        /// <summary>
        /// Only selection and skip state affect painting; other column changes are ignored here.
        /// </summary>
        private void HeaderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Column.IsSelected) ||
                e.PropertyName == nameof(Column.IsSkipped))
            {
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Applies a move in columns and rows, clamping each at 0; for example, PageUp from row 4
        /// lands on row 0, not -6.
        /// </summary>
        private void ChangeScroll(int dx, int dy)
        {
            _xPos += dx;
            _xPos = Math.Max(0, _xPos);

            _yPos += dy;
            _yPos = Math.Max(0, _yPos);

            ScrollOwner?.InvalidateScrollInfo();
            InvalidateVisual();
        }

        /// <summary>
        /// Row height is the largest line count among the row's cells times one text line height,
        /// plus the top and bottom margins. With a 16-pixel line, a row whose tallest cell is
        /// "a\nb\nc" gets 3 × 16 = 48, and margins of 2 and 2 make 52. A null or empty row gets
        /// only the margins, while an empty or null cell still counts as one line.
        /// </summary>
        public void AutoCalcRowSizes()
        {
            // With no Cells the row list is emptied, leaving nothing to draw or scroll vertically.
            if (Cells is null)
            {
                _rows = new System.Collections.Generic.List<int>();
                return;
            }

            var t = new Typeface(FontFamily.Source);
            // "Aj" has both a tall letter and a descender, so its measured height serves as one
            // full line height.
            var t_info = new FormattedText("Aj", System.Globalization.CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight, t, FontSize, Foreground, UIHelper.GetCurrentDPI() / 96);
            var height = (int)Math.Round(t_info.Height);
            _rows = new System.Collections.Generic.List<int>();

            foreach (System.Collections.Generic.List<string> c in Cells)
            {
                int new_h = 0;

                foreach (string i in c ?? new System.Collections.Generic.List<string>())
                {
                    int lines = 1;
                    foreach (var ch in i ?? string.Empty)
                    {
                        if (ch == '\n')
                        {
                            lines++;
                        }
                    }
                    new_h = Math.Max(new_h, lines * height);
                }

                _rows.Add((int)(new_h + CellMargins.Top + CellMargins.Bottom));
            }

            _owner?.InvalidateScrollInfo();
        }

        /// <summary>
        /// For each column index, picks the row whose cell has the most characters on a single
        /// line, measures that whole cell's text and sets the header's Width to that width plus the
        /// left and right margins. Columns beyond Headers.Count are measured but not applied, and
        /// headers beyond the data keep their width.
        /// </summary>
        public void AutoCalcColSizes()
        {
            if (Cells is null || Headers is null)
            {
                return;
            }

            var t = new Typeface(FontFamily.Source);
            // Per column, Item1 is the chosen row and Item2 its longest line length in characters;
            // ties keep the earlier row.
            var data_to_use = new List<Tuple<int, int>>();

            for (int r = 0; r < Cells.Count; r++)
            {
                var row_data = Cells[r];

                if (row_data is not null)
                {
                    for (int c = 0; c < row_data.Count; c++)
                    {
                        int col_max_for_cell = 0;
                        int col_len_for_cell = 0;

                        // Each newline is counted as the first character of the next line, so
                        // "ab\ncde" yields 4 rather than 3.
                        foreach (var ch in row_data[c] ?? string.Empty)
                        {
                            if (ch == '\n')
                            {
                                col_max_for_cell = Math.Max(col_max_for_cell, col_len_for_cell);
                                col_len_for_cell = 0;
                            }
                            col_len_for_cell++;
                        }

                        col_max_for_cell = Math.Max(col_max_for_cell, col_len_for_cell);

                        // Each row is scanned from column 0, so new columns are always met in
                        // index order and appending here keeps data_to_use indexed by column.
                        if (data_to_use.Count == c)
                        {
                            data_to_use.Add(new Tuple<int, int>(r, 0));
                        }

                        if (data_to_use[c].Item2 < col_max_for_cell)
                        {
                            data_to_use[c] = new Tuple<int, int>(r, col_max_for_cell);
                        }
                    }
                }
            }

            for (int i = 0; i < data_to_use.Count; i++)
            {
                // The chosen row is one that has this column, so the index is in range.
                var t_info = new FormattedText(Cells[data_to_use[i].Item1][i] ?? string.Empty,
                    System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    t, FontSize, Foreground, UIHelper.GetCurrentDPI() / 96);

                if (i < Headers.Count)
                {
                    Headers[i].Width = t_info.Width +
                        CellMargins.Left + CellMargins.Right;
                }
            }

            _owner?.InvalidateScrollInfo();
        }

        /// <summary>
        /// Recomputes both dimensions from the current Cells, then refreshes the scroll bars and
        /// repaints.
        /// </summary>
        private void OnCellsChanged()
        {
            AutoCalcRowSizes();
            AutoCalcColSizes();
            _owner?.InvalidateScrollInfo();
            InvalidateVisual();
        }

        private static void CellsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OwnerDrawnTableView).OnCellsChanged();
        }
    }
}
