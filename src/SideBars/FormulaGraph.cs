using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using ExcelLibInterop;
using Border = System.Windows.Controls.Border;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// A cell or range of the formula dependency graph, keyed by its sheet-qualified address.
    /// </summary>
    public class FormulaNode
    {
        public FormulaNode(string address)
        {
            Address = address;
        }

        public string Address { get; }
        public string Formula { get; internal set; }
        public List<FormulaNode> Precedents { get; } = new List<FormulaNode>();
        public List<FormulaNode> Dependents { get; } = new List<FormulaNode>();
    }

    /// <summary>
    /// A node drawn on the graph canvas. Left and Top are its canvas position.
    /// </summary>
    public class GraphNode : Control
    {
        public static readonly DependencyProperty NodeTextProperty =
            DependencyProperty.Register(nameof(NodeText), typeof(string), typeof(GraphNode));

        private static readonly ControlTemplate NodeTemplate = CreateTemplate();

        public GraphNode()
        {
            Template = NodeTemplate;
        }

        public string NodeText
        {
            get { return (string)GetValue(NodeTextProperty); }
            set { SetValue(NodeTextProperty, value); }
        }

        public double Left
        {
            get { return Canvas.GetLeft(this); }
            set { Canvas.SetLeft(this, value); }
        }

        public double Top
        {
            get { return Canvas.GetTop(this); }
            set { Canvas.SetTop(this, value); }
        }

        /// <summary>
        /// A border around the text; the text takes no hits, so a click lands on the border.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(NodeTextProperty));
            text.SetValue(IsHitTestVisibleProperty, false);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.White);
            border.SetValue(Border.BorderBrushProperty, Brushes.SteelBlue);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.PaddingProperty, new Thickness(4, 2, 4, 2));
            border.AppendChild(text);

            return new ControlTemplate(typeof(GraphNode)) { VisualTree = border };
        }
    }

    /// <summary>
    /// Dependency graph of the formulas on the active sheet. Every formula of the sheet's used range
    /// is read on first use and on Reload, and the cells it refers to are read in turn; a node's
    /// dependents are the formulas that refer to it. Sheet names match in any case.
    /// </summary>
    public class FormulaGraph
    {
        private const double ColumnWidth = 160, RowHeight = 36;

        private static readonly Regex Strings = new Regex("\"[^\"]*\"");
        private static readonly Regex References = new Regex(
            @"(?<![\w.$'])(?:(?:'(?<sheet>[^']+)'|(?<sheet>[A-Za-z_][\w.]*))!)?\$?(?<c1>[A-Za-z]{1,3})\$?(?<r1>\d+)(?::\$?(?<c2>[A-Za-z]{1,3})\$?(?<r2>\d+))?(?![\w(])");

        private readonly Dictionary<string, FormulaNode> nodes = new Dictionary<string, FormulaNode>(StringComparer.OrdinalIgnoreCase);

        private bool loaded;

        public void Reload()
        {
            nodes.Clear();
            loaded = true;
            var used = ExcelLib.GetUsedRange();
            if (used == null)
                return;
            string sheet = ActiveSheet();
            for (int row = used.TopLeft.Row; row < used.TopLeft.Row + used.RowsCount; row++)
            {
                for (int col = used.TopLeft.Col; col < used.TopLeft.Col + used.ColumnsCount; col++)
                {
                    var cell = new CellAddress(row, col);
                    if (ExcelLib.GetCellFormulaValue(cell).StartsWith("="))
                        Load(Normalize(new ExcelRange(cell).Address, sheet));
                }
            }
        }

        public int GetNumberOfFormulas()
        {
            EnsureLoaded();
            return nodes.Values.Count(n => !string.IsNullOrEmpty(n.Formula));
        }

        public int GetNumberOfDeps()
        {
            EnsureLoaded();
            return nodes.Values.Sum(n => n.Precedents.Count);
        }

        private void EnsureLoaded()
        {
            if (!loaded)
                Reload();
        }

        /// <summary>
        /// The node of a sheet-qualified address such as Sheet1!A1, or null when that cell holds
        /// no formula and no read formula refers to it.
        /// </summary>
        public FormulaNode GetFormulaNode(string address)
        {
            var node = GetOrCreate(address);
            return node.Formula == null && node.Dependents.Count == 0 ? null : node;
        }

        public void ClearVisualization(Canvas canvas)
        {
            canvas.Children.Clear();
        }

        public void VisualizePrecedents(Canvas canvas, string address)
        {
            Draw(canvas, GetOrCreate(address), true, false);
        }

        public void VisualizeDependents(Canvas canvas, string address)
        {
            Draw(canvas, GetOrCreate(address), false, true);
        }

        public void VisualizeChain(Canvas canvas, string address)
        {
            Draw(canvas, GetOrCreate(address), true, true);
        }

        /// <summary>
        /// Draws the first chain of precedents that leads back to the cell, or the cell alone when
        /// it is not on a cycle.
        /// </summary>
        public void VisualizeCycle(Canvas canvas, string address)
        {
            var start = GetOrCreate(address);
            var path = FindCycle(start, start, new List<FormulaNode>(), new HashSet<FormulaNode>()) ?? new List<FormulaNode> { start };
            Show(canvas, path.Select((node, i) => (node, i)).ToDictionary(p => p.node, p => p.i));
        }

        private FormulaNode GetOrCreate(string address)
        {
            EnsureLoaded();
            return Load(Normalize(address, ActiveSheet()));
        }

        private static List<FormulaNode> FindCycle(FormulaNode start, FormulaNode node, List<FormulaNode> path, HashSet<FormulaNode> seen)
        {
            path.Add(node);
            seen.Add(node);
            foreach (var precedent in node.Precedents)
            {
                if (precedent == start || (seen.Add(precedent) && FindCycle(start, precedent, path, seen) != null))
                    return path;
            }
            path.RemoveAt(path.Count - 1);
            return null;
        }

        /// <summary>
        /// Precedents go in columns to the right of the cell and dependents to the left, one column
        /// per step away from it.
        /// </summary>
        private static void Draw(Canvas canvas, FormulaNode root, bool precedents, bool dependents)
        {
            var columns = new Dictionary<FormulaNode, int> { [root] = 0 };
            if (precedents)
                Walk(root, n => n.Precedents, 1, columns);
            if (dependents)
                Walk(root, n => n.Dependents, -1, columns);
            Show(canvas, columns);
        }

        private static void Walk(FormulaNode root, Func<FormulaNode, List<FormulaNode>> next, int step, Dictionary<FormulaNode, int> columns)
        {
            var level = new List<FormulaNode> { root };
            for (int column = step; level.Count > 0; column += step)
            {
                level = level.SelectMany(next).Where(n => !columns.ContainsKey(n)).Distinct().ToList();
                level.ForEach(n => columns[n] = column);
            }
        }

        private static void Show(Canvas canvas, Dictionary<FormulaNode, int> columns)
        {
            canvas.Children.Clear();
            int first = columns.Values.Min();
            var rows = new Dictionary<int, int>();
            var shapes = new Dictionary<FormulaNode, GraphNode>();
            foreach (var pair in columns)
            {
                rows.TryGetValue(pair.Value, out int row);
                rows[pair.Value] = row + 1;
                shapes[pair.Key] = AddNode(canvas, pair.Key, (pair.Value - first) * ColumnWidth, row * RowHeight);
            }
            foreach (var pair in shapes)
            {
                foreach (var precedent in pair.Key.Precedents)
                {
                    if (shapes.TryGetValue(precedent, out var shape))
                        AddEdge(canvas, pair.Value, shape);
                }
            }
        }

        private static GraphNode AddNode(Canvas canvas, FormulaNode node, double left, double top)
        {
            var shape = new GraphNode { NodeText = node.Address, ToolTip = node.Formula, Left = left, Top = top };
            Panel.SetZIndex(shape, 1);
            canvas.Children.Add(shape);
            return shape;
        }

        /// <summary>
        /// The line is bound to both nodes' positions, so it follows them when they are dragged.
        /// </summary>
        private static void AddEdge(Canvas canvas, GraphNode from, GraphNode to)
        {
            var line = new Line { Stroke = Brushes.Gray, StrokeThickness = 1, RenderTransform = new TranslateTransform(0, RowHeight / 4) };
            line.SetBinding(Line.X1Property, new Binding { Source = from, Path = new PropertyPath(Canvas.LeftProperty) });
            line.SetBinding(Line.Y1Property, new Binding { Source = from, Path = new PropertyPath(Canvas.TopProperty) });
            line.SetBinding(Line.X2Property, new Binding { Source = to, Path = new PropertyPath(Canvas.LeftProperty) });
            line.SetBinding(Line.Y2Property, new Binding { Source = to, Path = new PropertyPath(Canvas.TopProperty) });
            canvas.Children.Add(line);
        }

        /// <summary>
        /// Reads the formula of a single cell on the active sheet and, once per node, links it to
        /// the cells and ranges it refers to.
        /// </summary>
        private FormulaNode Load(string key)
        {
            if (nodes.TryGetValue(key, out var node))
                return node;

            node = new FormulaNode(key);
            nodes[key] = node;

            var sheet = ActiveSheet();
            int bang = key.LastIndexOf('!');
            string cell = key.Substring(bang + 1);
            if (!string.Equals(key.Substring(0, Math.Max(bang, 0)), sheet, StringComparison.OrdinalIgnoreCase) || cell.Contains(':'))
                return node;

            string text = ExcelLib.GetCellFormulaValue(new ExcelRange(cell).TopLeft);
            if (string.IsNullOrEmpty(text) || !text.StartsWith("="))
                return node;

            node.Formula = text;
            foreach (Match m in References.Matches(Strings.Replace(text, "")))
            {
                string refSheet = m.Groups["sheet"].Success ? m.Groups["sheet"].Value : sheet;
                string reference = m.Groups["c1"].Value + m.Groups["r1"].Value +
                    (m.Groups["c2"].Success ? ":" + m.Groups["c2"].Value + m.Groups["r2"].Value : "");
                var precedent = Load(refSheet + "!" + reference.ToUpperInvariant());
                if (!node.Precedents.Contains(precedent))
                {
                    node.Precedents.Add(precedent);
                    precedent.Dependents.Add(node);
                }
            }
            return node;
        }

        private static string ActiveSheet()
        {
            string address = ExcelLib.ActiveRange.FullAddress;
            int bang = address.LastIndexOf('!');
            return bang < 0 ? string.Empty : address.Substring(0, bang).Trim('\'');
        }

        /// <summary>
        /// Sheet!A1 with quotes and $ signs removed and the cell part upper-cased; an address
        /// without a sheet gets the given one.
        /// </summary>
        private static string Normalize(string address, string sheet)
        {
            address = address.Trim();
            int bang = address.LastIndexOf('!');
            if (bang >= 0)
            {
                sheet = address.Substring(0, bang).Trim('\'');
                address = address.Substring(bang + 1);
            }
            return sheet + "!" + address.Replace("$", "").ToUpperInvariant();
        }
    }
}
