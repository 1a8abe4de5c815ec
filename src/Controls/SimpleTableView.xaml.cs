/*
 * Draws a table's column headers and column-resize handles on the Overlay canvas above odtv, and
 * passes the Cells, Headers and CellMargins values on to odtv. When the visible columns change,
 * Odtv_VisibleColumnsChanged walks odtv.VisibleColumns once. It places a header and a Thumb for
 * each column at a running x offset, then trims the surplus and attaches new elements to the
 * canvas. Dragging a Thumb widens or narrows its Column and shifts every header and handle to its
 * right, then asks odtv to re-read scroll extents and redraw. The two element lists are indexed
 * like VisibleColumns, and their entries are reused across rebuilds.
 */
using Spreadsheet.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for SimpleTableView.xaml
    /// </summary>
    public partial class SimpleTableView : UserControl
    {
        #region dependency properties

        /// <summary>
        /// Its change callback rebuilds the headers, because AddHeader sets a presenter's template
        /// only when it first creates that presenter.
        /// </summary>
        public static readonly DependencyProperty HeaderCellTemplateProperty = DependencyProperty.Register
                    (
                        "HeaderCellTemplate",
                        typeof(DataTemplate),
                        typeof(SimpleTableView),
                        new FrameworkPropertyMetadata(
                                null, HeaderCellTemplatePropertyChanged)
                    );

        /// <summary>
        /// Each change is handed straight on to odtv.Cells; this control does not read the rows
        /// itself.
        /// </summary>
        public static readonly DependencyProperty CellsProperty = DependencyProperty.Register
        (
            "Cells",
            typeof(List<List<string>>),
            typeof(SimpleTableView),
            new FrameworkPropertyMetadata(
                    null, CellsPropertyChanged)
        );

        /// <summary>
        /// Changes go to odtv.ChangeHeaders, not to this control's own header list, which is built
        /// from odtv.VisibleColumns.
        /// </summary>
        public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register
        (
            "Headers",
            typeof(List<Column>),
            typeof(SimpleTableView),
            new FrameworkPropertyMetadata(
                    null, HeadersPropertyChanged)
        );

        /// <summary>
        /// Defaults to zero on every side; the sum of Left and Right is the smallest width a column
        /// can be dragged down to in T_DragDelta.
        /// </summary>
        public static readonly DependencyProperty CellMarginsProperty = DependencyProperty.Register
        (
            "CellMargins",
            typeof(Thickness),
            typeof(SimpleTableView),
            new FrameworkPropertyMetadata(
                    new Thickness(0), CellMarginsPropertyChanged)
        );

        [Bindable(true)]
        public DataTemplate HeaderCellTemplate
        {
            get
            {
                return ((DataTemplate)GetValue(HeaderCellTemplateProperty));
            }
            set
            {
                SetValue(HeaderCellTemplateProperty, value);
            }
        }

        public List<List<string>> Cells
        {
            get { return (List<List<string>>)GetValue(CellsProperty); }
            set
            {
                SetValue(CellsProperty, value);
            }
        }

        public List<Column> Headers
        {
            get { return (List<Column>)GetValue(HeadersProperty); }
            set
            {
                SetValue(HeadersProperty, value);
            }
        }

        public Thickness CellMargins
        {
            get { return (Thickness)GetValue(CellMarginsProperty); }
            set
            {
                SetValue(CellMarginsProperty, value);
            }
        }

        static void CellsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleTableView).odtv.Cells = e.NewValue as List<List<string>>;
        }

        static void HeadersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SimpleTableView self = d as SimpleTableView;
            self.odtv.ChangeHeaders(e.NewValue as List<Column>);
        }
        static void CellMarginsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleTableView).odtv.CellMargins = (Thickness)e.NewValue;
        }

        static void HeaderCellTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleTableView).RebuildHeaders();
        }

        #endregion

        #region lifecycle


        /// <summary>
        /// Parallel lists: entry i is the resize handle or header for the i-th visible column, kept
        /// between rebuilds so that only the surplus is removed.
        /// </summary>
        List<Thumb> columnsResizers = new List<Thumb>();
        List<FrameworkElement> columnHeaders = new List<FrameworkElement>();

        /// <summary>
        /// One light grey brush shared by every resize handle and by the bottom border of each
        /// header.
        /// </summary>
        Brush resizersBrush = new SolidColorBrush(Color.FromArgb(255, 222, 222, 222));

        public SimpleTableView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// creates a single Thumb if needed and places it in the Overlay Canvas at the right edge of the column.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="xPos"></param>
        /// <param name="c"></param>
        void AddResizer(int index, double xPos, Column c)
        {
            // A new Thumb is created only when index equals the list length, so callers must pass
            // indexes in ascending order from 0; otherwise the existing Thumb is reused.
            if (columnsResizers.Count == index)
            {
                columnsResizers.Add(new Thumb());
                columnsResizers[index].Style = null;
                columnsResizers[index].Background = resizersBrush;
                columnsResizers[index].BorderBrush = resizersBrush;
                columnsResizers[index].BorderThickness = new Thickness(1);
                columnsResizers[index].DragDelta += T_DragDelta;
                columnsResizers[index].Width = 1;
                columnsResizers[index].IsHitTestVisible = true;
                columnsResizers[index].Cursor = Cursors.SizeWE;
                // The height is taken from odtv's height when the handle is created;
                // Odtv_SizeChanged keeps it in step afterwards.
                columnsResizers[index].Height = this.odtv.ActualHeight + 24;
            }
            columnsResizers[index].DataContext = c;
            // The handle sits at the column's right edge, so xPos 100 with Width 80 puts it at
            // 180.
            Canvas.SetLeft(columnsResizers[index], xPos + c.Width);
            Canvas.SetTop(columnsResizers[index], 0);
        }

        void AddHeader(int index, double xPos, Column c)
        {
            if (columnHeaders.Count == index)
            {
                ContentPresenter p = new ContentPresenter();
                Border b = new Border();
                b.Child = p;
                // The template is set only here, at creation, so a reused header keeps its old
                // template until RebuildHeaders discards it.
                p.ContentTemplate = HeaderCellTemplate;
                p.ApplyTemplate();
                b.BorderBrush = resizersBrush;
                b.BorderThickness = new Thickness(0, 0, 0, 1);
                columnHeaders.Add(b);
            }
            Canvas.SetLeft(columnHeaders[index], xPos);
            Canvas.SetTop(columnHeaders[index], 0);
            ((columnHeaders[index] as Border).Child as ContentPresenter).Content = c;
            ((columnHeaders[index] as Border).Child as ContentPresenter).ApplyTemplate();
            // With the extra unit, the header reaches over the 1-wide handle at xPos + Width.
            columnHeaders[index].Width = c.Width + 1;
        }

        /// <summary>
        /// after updates to the visibility or width of columns, remove the surplus resizers from the overlay Canvas.
        /// </summary>
        void CleanResizers(int count)
        {
            int i = count;
            // i never changes: each RemoveAt shortens the list, so entries from index count onward
            // are removed until the length equals count.
            while (i < columnsResizers.Count)
            {
                Overlay.Children.Remove(columnsResizers[i]);
                columnsResizers.RemoveAt(i);
            }
        }

        /// <summary>
        /// Same trimming as CleanResizers, applied to headers; with count 0 it empties the list and
        /// detaches every header from Overlay.
        /// </summary>
        void CleanHeaders(int count)
        {
            int i = count;
            while (i < columnHeaders.Count)
            {
                Overlay.Children.Remove(columnHeaders[i]);
                columnHeaders.RemoveAt(i);
            }
        }

        /// <summary>
        /// when the visible columns have changed, made new headers and update xaml
        /// </summary>
        private void Odtv_VisibleColumnsChanged(object sender)
        {
            // Running left edge: widths 100 and 80 put the headers at 0 and 100 and the handles at
            // 100 and 180.
            double xpos = 0;
            int index = 0;
            foreach (var c in this.odtv.VisibleColumns)
            {
                AddResizer(index, xpos, c);
                AddHeader(index, xpos, c);
                index++;
                xpos += c.Width;
            }
            // index now equals the number of visible columns, so any entry beyond it belongs to a
            // column that is no longer shown.
            CleanResizers(index);
            CleanHeaders(index);
            // New elements are not yet children of Overlay; reused ones already are, and the
            // IndexOf check keeps them from being added a second time.
            foreach (var h in columnHeaders)
            {
                if (this.Overlay.Children.IndexOf(h) == -1)
                {
                    this.Overlay.Children.Add(h);
                }
            }
            foreach (var r in columnsResizers)
            {
                if (this.Overlay.Children.IndexOf(r) == -1)
                {
                    this.Overlay.Children.Add(r);
                }
            }
        }

        /// <summary>
        /// Discards every header so that AddHeader recreates each one with the current
        /// HeaderCellTemplate; the resize handles are left as they are.
        /// </summary>
        void RebuildHeaders()
        {
            // clean up headers
            CleanHeaders(0);

            double xpos = 0;
            int index = 0;
            foreach (var c in this.odtv.VisibleColumns)
            {
                AddHeader(index, xpos, c);
                index++;
                xpos += c.Width;
            }
            foreach (var h in columnHeaders)
            {
                // No IndexOf check is needed here, because CleanHeaders(0) detached all the old
                // headers and every header in the list is new.
                this.Overlay.Children.Add(h);
            }
        }

        #endregion

        #region interaction

        private void T_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb t = sender as Thumb;
            Column c = t.DataContext as Column;
            double horizontalChange = e.HorizontalChange;
            // Clamp: with margins 4 and 4, a column of Width 20 dragged by -15 would reach 5, so
            // the change becomes 8 - 20 = -12 and the column stops at 8.
            if (c.Width + e.HorizontalChange < CellMargins.Left + CellMargins.Right)
            {
                horizontalChange = CellMargins.Left + CellMargins.Right - c.Width;
            }
            Canvas.SetLeft(t, Canvas.GetLeft(t) + horizontalChange);
            c.Width += horizontalChange;
            // The column's position in VisibleColumns is also its index in both element lists,
            // which is how its header and the handles to its right are found.
            int index = odtv.VisibleColumns.IndexOf(c);
            columnHeaders[index].Width = columnHeaders[index].Width + horizontalChange;
            // Every handle and header to the right of the dragged column moves by the same amount,
            // keeping their left edges at the running sum of widths.
            for (int i = index + 1; i < columnsResizers.Count; i++)
            {
                Canvas.SetLeft(columnsResizers[i], Canvas.GetLeft(columnsResizers[i]) + horizontalChange);
                Canvas.SetLeft(columnHeaders[i], Canvas.GetLeft(columnHeaders[i]) + horizontalChange);
            }
            // The total width has changed, so the scroll owner re-reads its extents and odtv
            // redraws with the new column width.
            odtv.ScrollOwner.InvalidateScrollInfo();
            odtv.InvalidateVisual();
        }
        #endregion
        private void Odtv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int i;
            // Keeps every handle at odtv's height plus 24, the same value AddResizer used when it
            // created the handle.
            for (i = 0; i < (columnsResizers?.Count ?? 0); i++)
                columnsResizers[i].Height = this.odtv.ActualHeight + 24;
        }
    }
}
