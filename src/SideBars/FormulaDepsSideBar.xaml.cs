/*
 * Shows a formula dependency graph on the canvas c. The graph data comes from a FormulaGraph,
 * which the buttons reload, draw as precedents, dependents, chain or cycle, clear, or zoom through
 * a fixed list of scales. Workbook selection events copy the active address into the ed box.
 * Clicking a node goes to its cell and shows its precedent and dependent counts. Nodes can be
 * dragged: the preview press records the node and captures the mouse, a move past the system drag
 * distance starts the drag, and release ends it, all sharing the drag fields.
 */
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.SideBars
{
    public partial class FormulaDepsSideBar : UserControl
    {
        private FormulaGraph graph;
        /// <summary>
        /// Set on a press over a GraphNode and cleared on release; without it, mouse moves are
        /// ignored.
        /// </summary>
        private bool _isDown;
        private Point _startPoint;
        private GraphNode _originalElement;
        /// <summary>
        /// Becomes true only once the pointer has moved past the system drag distance.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Canvas position at drag start, used to put the node back if a drag is cancelled.
        /// </summary>
        private double _originalLeft;
        private double _originalTop;
        /// <summary>
        /// Index into GetZooms; 4 selects 1.0, the unscaled view.
        /// </summary>
        private int zoomIndex = 4;

        public FormulaDepsSideBar()
        {
            InitializeComponent();

            graph = new FormulaGraph();

            c.PreviewMouseLeftButtonDown += C_PreviewMouseDown;
            c.PreviewMouseMove += C_PreviewMouseMove;
            c.PreviewMouseLeftButtonUp += C_PreviewMouseLeftButtonUp;
            c.MouseLeftButtonDown += C_MouseLeftButtonDown;
            GlobalControlEvents.SelectionChanged += GlobalControlEvents_SelectionChanged;
            GlobalControlEvents.SelectionDidChange += GlobalControlEvents_SelectionDidChange;
        }

        /// <summary>
        /// Quoted sheet names are unwrapped: "'Sheet 1'!A1" becomes "'Sheet 1!A1" after the Replace
        /// and "Sheet 1!A1" after Substring(1). Counts show 0 when the address has no graph node.
        /// </summary>
        private void GlobalControlEvents_SelectionDidChange(object sender, EventSources.SelectionChangedEventArgs e)
        {
            var addr = ExcelLibInterop.ExcelLib.ActiveRange.FullAddress;
            if (addr.StartsWith("'"))
            {
                addr = addr.Replace("'!", "!").Substring(1);
            }
            ed.Text = addr;

            var node = graph.GetFormulaNode(addr);
            StatusText.Text = $"Precedents = {node?.Precedents?.Count ?? 0}, Dependents = {node?.Dependents?.Count ?? 0}";
        }

        /// <summary>
        /// Uses the same address normalisation as SelectionDidChange, without updating the status
        /// line.
        /// </summary>
        private void GlobalControlEvents_SelectionChanged(object sender, EventSources.SelectionChangedEventArgs e)
        {
            var addr = ExcelLibInterop.ExcelLib.ActiveRange.FullAddress;
            if (addr.StartsWith("'"))
            {
                addr = addr.Replace("'!", "!").Substring(1);
            }
            ed.Text = addr;
        }

        /// <summary>
        /// The hit test returns the Border inside a node's template; its TemplatedParent is the
        /// GraphNode itself. The status line changes only if the graph knows that node.
        /// </summary>
        private void C_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(c);
            if (c.InputHitTest(point) is Border b)
            {
                if (b.TemplatedParent is GraphNode n)
                {
                    ed.Text = n.NodeText;
                    ExcelLibInterop.ExcelLib.Goto(ed.Text);
                    FormulaNode node = graph.GetFormulaNode(n.NodeText);
                    if (node != null)
                    {
                        StatusText.Text = $"Precedents = {node.Precedents?.Count ?? 0}, Dependents = {node.Dependents?.Count ?? 0}";
                    }
                }
            }
        }

        private void C_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDown)
            {
                DragFinished(false);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Releases the mouse capture taken in C_PreviewMouseDown. Node positions are restored only
        /// for a cancelled drag that had actually started.
        /// </summary>
        private void DragFinished(bool cancelled)
        {
            Mouse.Capture(null);
            if (_isDragging)
            {
                if (cancelled)
                {
                    _originalElement.Top = _originalTop;
                    _originalElement.Left = _originalLeft;
                }
            }
            _isDragging = false;
            _isDown = false;
        }

        /// <summary>
        /// For example, with a horizontal threshold of 4, a 5-pixel move sideways calls DragStarted
        /// once; every later move calls DragMoved.
        /// </summary>
        private void C_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isDown)
            {
                if ((_isDragging == false) &&
                    ((Math.Abs(e.GetPosition(c).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    (Math.Abs(e.GetPosition(c).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)))
                    DragStarted();

                if (_isDragging)
                {
                    DragMoved();
                }
            }
        }

        /// <summary>
        /// Only presses on a GraphNode start tracking. Capturing on c keeps later move and release
        /// events coming here even outside the canvas.
        /// </summary>
        private void C_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source != c && e.Source is GraphNode)
            {
                // Remember the current point
                _isDown = true;
                _startPoint = e.GetPosition(c);

                _originalElement = e.Source as GraphNode;

                c.CaptureMouse();
            }
        }

        private void DragStarted()
        {
            _isDragging = true;
            _originalLeft = Canvas.GetLeft(_originalElement);
            _originalTop = Canvas.GetTop(_originalElement);
        }

        /// <summary>
        /// The node's Left and Top are set to the pointer position, so its top-left corner follows
        /// the cursor rather than keeping the offset from the grab point.
        /// </summary>
        private void DragMoved()
        {
            Point currentPosition = System.Windows.Input.Mouse.GetPosition(c);

            _originalElement.Left = currentPosition.X;
            _originalElement.Top = currentPosition.Y;
        }

        /// <summary>
        /// The canvas is cleared before reloading, and the status line returns to the totals.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            graph.ClearVisualization(c);
            graph.Reload();
            SetDefaultStatusText();
        }

        /// <summary>
        /// Precedent and dependent lookups get the address upper-cased; chain and cycle lookups
        /// below receive ed.Text as typed.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            graph.VisualizePrecedents(c, ed.Text.ToUpper());
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            graph.VisualizeDependents(c, ed.Text.ToUpper());
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            graph.VisualizeChain(c, ed.Text);
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            graph.VisualizeCycle(c, ed.Text);
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            graph.ClearVisualization(c);
        }

        /// <summary>
        /// Zooming out stops at index 0 (0.1); each step replaces the canvas RenderTransform.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            if (zoomIndex > 0)
            {
                zoomIndex -= 1;
                c.RenderTransform = new ScaleTransform() { ScaleX = GetZooms()[zoomIndex], ScaleY = GetZooms()[zoomIndex] };
            }
        }

        /// <summary>
        /// Zooming in stops at the last entry (2.0); from the default 1.0 one step gives 1.25.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            if (zoomIndex < GetZooms().Count - 1)
            {
                zoomIndex += 1;
                c.RenderTransform = new ScaleTransform() { ScaleX = GetZooms()[zoomIndex], ScaleY = GetZooms()[zoomIndex] };
            }
        }

        private List<double> zooms = null;
        /// <summary>
        /// The scale list is built on first use and reused afterwards.
        /// </summary>
        private List<double> GetZooms()
        {
            if (zooms == null)
            {
                zooms = new List<double>()
                {
                    0.1, 0.25, 0.5, 0.75, 1.0, 1.25, 1.50, 2.0
                };
            }
            return zooms;
        }


        private void SetDefaultStatusText()
        {
            StatusText.Text = $"Total Formulas = {graph.GetNumberOfFormulas()}, Total Deps = {graph.GetNumberOfDeps()}";
        }
    }
}
