/*
 * Renders a nested collection as a table: row 0 of ItemsSource supplies the header cells in
 * GridHeader, and each later row becomes a row of content cells in GridBody. Setting ItemsSource,
 * or adding, removing or replacing rows in it, runs RebuildGrid, which sizes both scroll bars and
 * then rebuilds the header and then the body. Each template, style and brush property reruns a
 * single narrower step instead. Header and body columns are Auto-sized and paired by
 * SharedSizeGroup names, and the scroll handlers shift the grids by the summed widths or heights
 * of the columns or rows scrolled past. Pressing a header cell sets SelectedColumn, which places a
 * tinted overlay Border over that body column.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Spreadsheet.Controls
{
    public partial class SimpleDataGrid : UserControl
    {
        /// <summary>
        /// Each inner collection is one row. The first row supplies the header values and the
        /// number of columns, and every later row is a data row shown below it.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource", 
                typeof(ObservableCollection<ObservableCollection<object>>), 
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(default(ObservableCollection<ObservableCollection<object>>),
                                              ItemsSourcePropertyChanged));

        [Bindable(true)]
        public ObservableCollection<ObservableCollection<object>> ItemsSource
        {
            get { return (ObservableCollection<ObservableCollection<object>>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty HeaderCellTemplateProperty =
            DependencyProperty.Register(
                "HeaderCellTemplate", 
                typeof(DataTemplate), 
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(default(DataTemplate),
                                              HeaderCellTemplatePropertyChanged));

        [Bindable(true)]
        public DataTemplate HeaderCellTemplate
        {
            get { return (DataTemplate)GetValue(HeaderCellTemplateProperty); }
            set { SetValue(HeaderCellTemplateProperty, value); }
        }

        public static readonly DependencyProperty HeaderCellStyleProperty =
            DependencyProperty.Register(
                "HeaderCellStyle", 
                typeof(Style), 
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(default(Style),
                                              HeaderCellStylePropertyChanged));

        [Bindable(true)]
        public Style HeaderCellStyle
        {
            get { return (Style)GetValue(HeaderCellStyleProperty); }
            set { SetValue(HeaderCellStyleProperty, value); }
        }

        public static readonly DependencyProperty ContentCellTemplateProperty =
            DependencyProperty.Register(
                "ContentCellTemplate",
                typeof(DataTemplate),
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(default(DataTemplate),
                                              ContentCellTemplatePropertyChanged));

        [Bindable(true)]
        public DataTemplate ContentCellTemplate
        {
            get { return (DataTemplate)GetValue(ContentCellTemplateProperty); }
            set { SetValue(ContentCellTemplateProperty, value); }
        }

        public static readonly DependencyProperty ContentCellStyleProperty =
            DependencyProperty.Register(
                "ContentCellStyle",
                typeof(Style),
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(default(Style),
                                              ContentCellStylePropertyChanged));

        [Bindable(true)]
        public Style ContentCellStyle
        {
            get { return (Style)GetValue(ContentCellStyleProperty); }
            set { SetValue(ContentCellStyleProperty, value); }
        }

        public static readonly DependencyProperty HeaderCellBorderStyleProperty =
            DependencyProperty.Register(
                "HeaderCellBorderStyle",
                typeof(Style),
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(default(Style),
                                              HeaderCellBorderStylePropertyChanged));

        [Bindable(true)]
        public Style HeaderCellBorderStyle
        {
            get { return (Style)GetValue(HeaderCellBorderStyleProperty); }
            set { SetValue(HeaderCellBorderStyleProperty, value); }
        }

        public static readonly DependencyProperty ColumnsBorderBrushProperty =
            DependencyProperty.Register(
                "ColumnsBorderBrush",
                typeof(Brush),
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(default(Brush),
                                              ColumnsBorderBrushPropertyChanged));

        [Bindable(true)]
        public Brush ColumnsBorderBrush
        {
            get { return (Brush)GetValue(ColumnsBorderBrushProperty); }
            set { SetValue(ColumnsBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedColumnFillProperty =
            DependencyProperty.Register(
                "SelectedColumnFill",
                typeof(Brush),
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(default(Brush),
                                              SelectedColumnFillPropertyChanged));

        [Bindable(true)]
        public Brush SelectedColumnFill
        {
            get { return (Brush)GetValue(SelectedColumnFillProperty); }
            set { SetValue(SelectedColumnFillProperty, value); }
        }

        /// <summary>
        /// The default of -1 means no column is selected. Any other value is a zero-based column
        /// index, as counted by Border_MouseDown.
        /// </summary>
        public static readonly DependencyProperty SelectedColumnProperty =
            DependencyProperty.Register(
                "SelectedColumn",
                typeof(int),
                typeof(SimpleDataGrid),
                new FrameworkPropertyMetadata(-1,
                                              SelectedColumnPropertyChanged));

        [Bindable(true)]
        public int SelectedColumn
        {
            get { return (int)GetValue(SelectedColumnProperty); }
            set { SetValue(SelectedColumnProperty, value); }
        }

        /// <summary>
        /// The tinted overlay laid over the selected body column. It stays null until Loaded, so
        /// any rebuild that runs earlier skips it.
        /// </summary>
        private Border selection_border;

        /// <summary>
        /// Incremented by each RebuildContent. AddContentCell captures the current value, so cells
        /// queued before a later rebuild are discarded.
        /// </summary>
        private int content_generation;

        
        public SimpleDataGrid()
        {
            InitializeComponent();

            // Creating the overlay and doing the first full build both wait for Loaded.
            Loaded += SimpleDataGrid_Loaded;
        }

        private void SimpleDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            selection_border = new Border();
            // An alpha of 14 out of 255 gives a faint default tint. RebuildSelection replaces it
            // with SelectedColumnFill whenever that property is set.
            selection_border.Background = new SolidColorBrush(Color.FromArgb(14, 14, 222, 112));
            selection_border.IsHitTestVisible = false;
            selection_border.Visibility = Visibility.Collapsed;

            RebuildGrid();

            // The selection overlay is added here unless RebuildContent, run inside RebuildGrid,
            // has already added it.
            if (!GridBody.Children.Contains(selection_border))
                GridBody.Children.Add(selection_border);
        }

        /// <summary>
        /// Builds the header cell for column index: a Border styled by HeaderCellBorderStyle that
        /// wraps a ContentPresenter using HeaderCellTemplate. A mouse press anywhere inside the
        /// Border selects the column.
        /// </summary>
        void AddHeaderCell(object obj, int index)
        {
            ContentPresenter presenter = new ContentPresenter();

            Border border = new Border();
            border.Style = HeaderCellBorderStyle;
            border.PreviewMouseDown += new MouseButtonEventHandler(Border_MouseDown);
            Grid.SetColumn(border, index);

            border.Child = presenter;

            presenter.ContentTemplate = HeaderCellTemplate;

            presenter.Content = obj;
            // The template has to be applied first, so that its root element exists as the
            // presenter's first visual child and can then take HeaderCellStyle.
            presenter.ApplyTemplate();
            (VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement).Style = HeaderCellStyle;

            GridHeader.Children.Add(border);
        }

        /// <summary>
        /// Finds the pressed header's column by counting only the Border children up to the sender,
        /// which skips the GridSplitters between them. Example: with children B0, S0, B1, S1, B2
        /// and B2 pressed, the count runs 0, 1, 2 and SelectedColumn becomes 2.
        /// </summary>
        void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int selIndex = -1;
            for (int i = 0; i < GridHeader.Children.Count; i++)
            {
                if (GridHeader.Children[i] is Border)
                {
                    selIndex++;
                    if (GridHeader.Children[i] == sender)
                        break;
                }
            }
            this.SelectedColumn = selIndex;
        }

        /// <summary>
        /// col and row are positions in the body grid. row is already shifted up by one, because
        /// the header row lives in GridHeader and not in GridBody.
        /// </summary>
        void AddContentCell(object obj, int col, int row)
        {
            // Cells are queued on the dispatcher rather than added at once, so they reach GridBody
            // after the synchronous part of RebuildContent, including after selection_border is
            // added. Cells queued by an earlier pass are dropped once a later pass has cleared the
            // children.
            int generation = content_generation;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() =>
            {
                if (generation != content_generation)
                    return;

                ContentPresenter presenter = new ContentPresenter();

                presenter.ContentTemplate = ContentCellTemplate;

                presenter.Content = obj;
                Grid.SetColumn(presenter, col);
                Grid.SetRow(presenter, row);

                // Unlike header cells, the template root is restyled only when ContentCellStyle is
                // set. A null style leaves the template's own styling in place.
                if (ContentCellStyle != null)
                {
                    presenter.ApplyTemplate();
                    (VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement).Style = ContentCellStyle;
                }

                GridBody.Children.Add(presenter);
            }));
        }

        /// <summary>
        /// The splitter shares its column with that column's header Border. CurrentAndNext means
        /// dragging it resizes this column together with the one to its right.
        /// </summary>
        void AddHeaderResizer(int index)
        {
            GridSplitter splitter = new GridSplitter();
            splitter.ResizeDirection = GridResizeDirection.Columns;
            splitter.ResizeBehavior = GridResizeBehavior.CurrentAndNext;
            splitter.Background = Brushes.Transparent;
            splitter.Width = 2;
            Grid.SetColumn(splitter, index);
            GridHeader.Children.Add(splitter);
        }

        /// <summary>
        /// Auto width sizes each column to its content. Header and body columns with the same index
        /// get the same group name (col1, col2, ...), so within a shared size scope both take the
        /// wider of the two widths and stay lined up.
        /// </summary>
        void AddColumnDefinition(Grid grid, int index)
        {
            ColumnDefinition colDef = new ColumnDefinition();
            Binding colBinding = new Binding();
            colBinding.Path = new PropertyPath(ActualWidthProperty);
            colBinding.ElementName = "gridCol" + (index + 1).ToString();
            colDef.Width = new GridLength(0, GridUnitType.Auto);
            colDef.SharedSizeGroup = "col" + (index + 1).ToString();

            grid.ColumnDefinitions.Add(colDef);
        }

        void AddRowDefinition(Grid grid, int index)
        {
            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(1, GridUnitType.Auto);
            grid.RowDefinitions.Add(rowDef);
        }

        /// <summary>
        /// Rebuilds GridHeader from ItemsSource[0]. A null or empty source leaves the header with
        /// no columns and no children.
        /// </summary>
        void RebuildHeaders()
        {
           
            GridHeader.ColumnDefinitions.Clear();
            GridHeader.Children.Clear();

            if (ItemsSource == null || ItemsSource.Count == 0)
                return;
            
            var header = ItemsSource[0];
            for (int i = 0; i < header.Count; i++)
            {
                AddColumnDefinition(GridHeader, i);
                AddHeaderCell(header[i], i);
                // Each column adds its header Border before its splitter. Border_MouseDown depends
                // on this order when it counts Borders.
                AddHeaderResizer(i);
            }

            //adding spacer column
            var colDef = new ColumnDefinition();
            // A fixed 10000-pixel trailing column fills the space to the right of the last data
            // column.
            colDef.Width = new GridLength(10000);
            GridHeader.ColumnDefinitions.Add(colDef);

            var border = new Border();
            border.BorderThickness = new Thickness(0, 1, 1, 1);
            border.BorderBrush = BorderBrush;
            // This Border has no MouseDown handler and is not hit-testable, so it can never be
            // selected. It is still a Border, so RebuildBorders recolours it.
            border.IsHitTestVisible = false;
            Grid.SetColumn(border, header.Count);
            GridHeader.Children.Add(border);
        }

        /// <summary>
        /// Recolours every Border in both grids with ColumnsBorderBrush. That includes header
        /// cells, the spacer, the column dividers and the selection overlay. A local BorderBrush
        /// outranks a style setter, so this colour wins over HeaderCellBorderStyle. Borders created
        /// by later rebuilds start again from BorderBrush.
        /// </summary>
        void RebuildBorders()
        {
            foreach (var element in GridBody.Children)
            {
                if (element is Border)
                {
                    (element as Border).BorderBrush = ColumnsBorderBrush;
                }
            }

            foreach (var element in GridHeader.Children)
            {
                if (element is Border)
                {
                    (element as Border).BorderBrush = ColumnsBorderBrush;
                }
            }
        }

        /// <summary>
        /// Rebuilds GridBody with one Auto row per data row plus a final star row that takes the
        /// leftover height. Example: 4 source rows give 3 Auto rows and 1 star row.
        /// </summary>
        void RebuildContent()
        {
            GridBody.ColumnDefinitions.Clear();
            GridBody.RowDefinitions.Clear();
            GridBody.Children.Clear();
            // The counter is bumped after clearing but before the empty check. Even a rebuild that
            // leaves the body empty therefore cancels cells still queued from an earlier pass.
            content_generation++;

            if (ItemsSource == null || ItemsSource.Count == 0)
                return;
            
            //adding columns
            for (int i = 0; i < ItemsSource[0].Count; i++)
            { 
                AddColumnDefinition(GridBody, i);
            }

            //adding rows definition
            for (int i = 0; i < ItemsSource.Count - 1; i++)
            {
                AddRowDefinition(GridBody, i);
            }

            // The star row fills whatever height the data rows leave, so the column dividers and
            // overlay reach the bottom.
            var rowDef = new RowDefinition();
            rowDef.Height = new GridLength(1, GridUnitType.Star);
            GridBody.RowDefinitions.Add(rowDef);

            //adding borders
            for (int colIndex = 0; colIndex < ItemsSource[0].Count; colIndex++)
            {
                // Each divider draws only its right edge. It spans ItemsSource.Count rows, which
                // equals the number of row definitions, star row included.
                Border border = new Border();
                border.BorderThickness = new Thickness(0, 0, 1, 0);
                border.BorderBrush = BorderBrush;
                Grid.SetRowSpan(border, ItemsSource.Count);
                Grid.SetColumn(border, colIndex);
                GridBody.Children.Add(border);
            }

            //adding content
            for (int rowIndex = 1; rowIndex < ItemsSource.Count; rowIndex++)
            {
                // The loop uses each row's own Count, so a row shorter than the header leaves its
                // trailing cells empty.
                for (int colIndex = 0; colIndex < ItemsSource[rowIndex].Count; colIndex++)
                {
                    AddContentCell(ItemsSource[rowIndex][colIndex], colIndex, rowIndex - 1);
                }
            }

            // The overlay is added before the queued cells arrive. Later children draw on top, so
            // the cells appear above the tint.
            if(selection_border != null)
                GridBody.Children.Add(selection_border);

            RebuildSelection();
        }

        /// <summary>
        /// A null SelectedColumnFill keeps the current background. A SelectedColumn of -1 only
        /// collapses the overlay and leaves its last column and span unchanged.
        /// </summary>
        void RebuildSelection()
        {
            if (selection_border != null)
            {
                if (SelectedColumnFill != null)
                    selection_border.Background = SelectedColumnFill;

                if (SelectedColumn != -1)
                {
                    Grid.SetColumn(selection_border, SelectedColumn);
                    // The span matches the row-definition count built by RebuildContent, or 1 when
                    // there is no source.
                    Grid.SetRowSpan(selection_border, ItemsSource?.Count ?? 1);
                }

                selection_border.Visibility = (SelectedColumn > -1) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Scroll bar values count whole columns and rows, not pixels.
        /// </summary>
        void RebuildGrid()
        {
            // Once there is at least one data row, the horizontal maximum is the header column
            // count minus one; otherwise it is 0. Example: 5 columns and 3 rows give 4. Each bar
            // is shown only when its maximum is above 1, so with two columns the horizontal bar
            // stays hidden.
            HScrollBar.Maximum = (ItemsSource?.Count ?? 0) > 1 ? (ItemsSource?[0]?.Count ?? 1) - 1 : 0;
            HScrollBar.Visibility = (HScrollBar.Maximum > 1) ? Visibility.Visible : Visibility.Collapsed;

            // The vertical maximum is the number of data rows. Example: 10 source rows give 9.
            VScrollBar.Maximum = (ItemsSource?.Count ?? 1) - 1;
            VScrollBar.Visibility = (VScrollBar.Maximum > 1) ? Visibility.Visible : Visibility.Collapsed;

            RebuildHeaders();
            RebuildContent();
        }

        /// <summary>
        /// Turns the scroll value, the index of the first column to show, into a pixel offset by
        /// summing the header column widths to its left. It moves both grids by that offset so
        /// header and body stay lined up. Example: widths 80, 120 and 60 with NewValue 2 give left
        /// = 200.
        /// </summary>
        void OnHScroll(object sender, ScrollEventArgs e)
        {
            double left = 0;
            // The limit is capped at the last body column index. Because max is a double, a
            // fractional value also counts the next column: a value of 2.4 sums columns 0, 1 and
            // 2.
            double max = Math.Min(e.NewValue, GridBody.ColumnDefinitions.Count - 1);
            for (int i = 0; i < max; i++)
            {
                left += GridHeader.ColumnDefinitions[i].ActualWidth;
            }

            Canvas.SetLeft(GridBody, -left);
            Canvas.SetLeft(GridHeader, -left);
        }

        /// <summary>
        /// Works the same way for rows, summing body row heights, but only GridBody moves, so the
        /// header stays in place.
        /// </summary>
        void OnVScroll(object sender, ScrollEventArgs e)
        {
            double top = 0;
            double max = Math.Min(e.NewValue, GridBody.RowDefinitions.Count - 1);
            for (int i = 0; i < max; i++)
            {
                top += GridBody.RowDefinitions[i].ActualHeight;
            }

            Canvas.SetTop(GridBody, -top);
        }

        /// <summary>
        /// Only the outer collection is subscribed. Adding, removing or replacing rows triggers a
        /// full rebuild, but edits inside a row's own collection trigger nothing here.
        /// </summary>
        void ItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildGrid();
        }


        #region Dependency properties
        /// <summary>
        /// Rebuilds for the new source first, then moves the CollectionChanged handler from the old
        /// collection to the new one, so the old collection no longer rebuilds this grid.
        /// </summary>
        static void ItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildGrid();

            if (e.OldValue != null)
                (e.OldValue as ObservableCollection<ObservableCollection<object>>).CollectionChanged -= (d as SimpleDataGrid).ItemsSourceChanged;

            if (e.NewValue != null)
                (e.NewValue as ObservableCollection<ObservableCollection<object>>).CollectionChanged += (d as SimpleDataGrid).ItemsSourceChanged;
        }

        static void HeaderCellTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildHeaders();
        }

        static void HeaderCellStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildHeaders();
        }

        static void ContentCellTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildContent();
        }

        static void ContentCellStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildContent();
        }

        static void HeaderCellBorderStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildContent();
        }

        /// <summary>
        /// A brush change only recolours the Borders that exist now; nothing is rebuilt.
        /// </summary>
        static void ColumnsBorderBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildBorders();
        }

        static void SelectedColumnFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildSelection();
        }

        /// <summary>
        /// Changing the selection moves or hides the overlay without rebuilding any cells.
        /// </summary>
        static void SelectedColumnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SimpleDataGrid).RebuildSelection();
        }
        #endregion
    }
}
