/*
 * Draws an interactive preview of a cell or cell range: four outer edges, optional inner
 * horizontal and vertical lines, and two diagonals that are split into up to three segments each.
 * ArrangeOverride picks the layout from HasInnerHBorder and HasInnerVBorder, fetches or drops the
 * matching template lines and rebuilds the hit rectangles. The mouse handlers map a point to a
 * border index through those rectangles. Hovering previews BorderToApply on that line, and a click
 * toggles the border in the OutsideBorders, InnerHBorder or InnerVBorder model. Every model change
 * flows back through SetBorder and BorderToLine to restyle the lines, and borders that are not set
 * are drawn as grey dashed guides.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using Spreadsheet.ValueConverters;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Named parts the control template has to provide: twelve lines, four text cells and the inner
    /// grid. They are looked up by name with a plain cast, so a missing part comes back as null.
    /// </summary>
    [TemplatePart (Name = "PART_TopBorder", Type = typeof (Line))]
    [TemplatePart (Name = "PART_BottomBorder", Type = typeof (Line))]
    [TemplatePart (Name = "PART_MiddleHBorder", Type = typeof (Line))]
    [TemplatePart (Name = "PART_LeftBorder", Type = typeof (Line))]
    [TemplatePart (Name = "PART_MiddleVBorder", Type = typeof (Line))]
    [TemplatePart (Name = "PART_RightBorder", Type = typeof (Line))]
    [TemplatePart (Name = "PART_DiagonalLeft0", Type = typeof (Line))]
    [TemplatePart (Name = "PART_DiagonalLeft1", Type = typeof (Line))]
    [TemplatePart (Name = "PART_DiagonalLeft2", Type = typeof (Line))]
    [TemplatePart (Name = "PART_DiagonalRight0", Type = typeof (Line))]
    [TemplatePart (Name = "PART_DiagonalRight1", Type = typeof (Line))]
    [TemplatePart (Name = "PART_DiagonalRight2", Type = typeof (Line))]

    [TemplatePart (Name = "PART_Text11", Type = typeof (TextBlock))]
    [TemplatePart (Name = "PART_Text12", Type = typeof (TextBlock))]
    [TemplatePart (Name = "PART_Text21", Type = typeof (TextBlock))]
    [TemplatePart (Name = "PART_Text22", Type = typeof (TextBlock))]

    [TemplatePart (Name = "PART_InsideContent", Type = typeof (Grid))]

    public class BordersSelector : Control
    {
        /// <summary>
        /// These indexes are used for both the borders list and hitRects. The mouse handlers scan
        /// from 0 upward, so the four edges and the two middle lines are tested before any diagonal
        /// segment.
        /// </summary>
        private const int    Top = 0;
        private const int    Bottom = 1;
        private const int    MiddleH = 2;
        private const int    Left = 3;
        private const int    MiddleV = 4;
        private const int    Right = 5;
        /// <summary>
        /// Each diagonal has three segments: 0 is the main line and 1 and 2 are extra pieces used
        /// when inner lines split the area. Hits on any segment are reported as segment 0.
        /// </summary>
        private const int    FirstDiag = 6;
        private const int    DiagonalLeft0 = 6;
        private const int    DiagonalLeft1 = 7;
        private const int    DiagonalLeft2 = 8;
        private const int    DiagonalRight0 = 9;
        private const int    DiagonalRight1 = 10;
        private const int    DiagonalRight2 = 11;
        private const int    LastDiag = 11;
        private const int    BordersCount = 12;
        /// <summary>
        /// Width of each edge hit strip and the largest distance, in device-independent units, a
        /// point may be from a diagonal and still hit it. The middle strips are twice this wide.
        /// </summary>
        private const double HitTestTolerance = 10.0;

        /// <summary>
        /// Index of the line that currently shows the hover preview, or -1 when none does.
        /// </summary>
        private int HoveredBorder = -1;
        /// <summary>
        /// Whether the hovered border is really set in the model, meaning it is not null and its
        /// Style is not 0. UnHoverBorder uses it to restore the line and OnBorderClicked uses it to
        /// decide whether a click sets or clears.
        /// </summary>
        private bool    HoveredBorderVisibile = false;
        /// <summary>
        /// Stroke, thickness and dash pattern of the hovered line before the preview was applied,
        /// restored by UnHoverBorder.
        /// </summary>
        private double  oldStrokeThickness;
        private Brush   oldStroke;
        private DoubleCollection   oldStrokeDashArray;
        /// <summary>
        /// Twelve slots indexed by the constants. A null slot means the line is not part of the
        /// current layout, so SetBorder, setVisibility and the diagonal copying skip it.
        /// </summary>
        private List<Line> borders;
        private TextBlock tb11;
        private TextBlock tb12;
        private TextBlock tb21;
        private TextBlock tb22;
        /// <summary>
        /// Direct references to the diagonal segments. getTemplateLine and ArrangeOverride keep
        /// them in step with the matching borders slots.
        /// </summary>
        private Line diagL0;
        private Line diagL1;
        private Line diagL2;
        private Line diagR0;
        private Line diagR1;
        private Line diagR2;
        /// <summary>
        /// Dash pattern for guide lines, built once on first use and shared by every guide line.
        /// </summary>
        private DoubleCollection guideLinesDashes;
        private Grid insideContent;
        /// <summary>
        /// Map an Excel line weight to a stroke thickness, and a line style to a dash array.
        /// </summary>
        private BorderWeightToThicnessConverter wconverter = new BorderWeightToThicnessConverter();
        private LineStyleToStrokeDashConverter lconverter = new LineStyleToStrokeDashConverter();

        /// <summary>
        /// Holds the four outer edges and both diagonals. OnBorderClicked replaces it with a new
        /// Borders object on every click.
        /// </summary>
        public static readonly DependencyProperty OutsideBordersProperty;

        public static readonly DependencyProperty InnerHBorderProperty;
        public static readonly DependencyProperty InnerVBorderProperty;

        /// <summary>
        /// The border previewed on hover and cloned into the model when a click sets a border.
        /// </summary>
        public static readonly DependencyProperty BorderToApplyProperty;

        /// <summary>
        /// These flags choose the layout: a single cell, two rows, two columns or a 2×2 grid.
        /// </summary>
        public static readonly DependencyProperty HasOutsideBorderProperty;
        public static readonly DependencyProperty HasInnerVBorderProperty;
        public static readonly DependencyProperty HasInnerHBorderProperty;

        public static readonly DependencyProperty MarkersBrushProperty;
        public static readonly DependencyProperty HasDiagBordersProperty;

        public Borders OutsideBorders
        {
            get { return (Borders)GetValue(OutsideBordersProperty); }
            set { SetValue(OutsideBordersProperty, value); }
        }

        public ExcelLibInterop.Border InnerHBorder
        {
            get { return (ExcelLibInterop.Border)GetValue(InnerHBorderProperty); }
            set { SetValue(InnerHBorderProperty, value); }
        }  
        
        public ExcelLibInterop.Border InnerVBorder
        {
            get { return (ExcelLibInterop.Border)GetValue(InnerVBorderProperty); }
            set { SetValue(InnerVBorderProperty, value); }
        }

        public ExcelLibInterop.Border BorderToApply
        {
            get { return (ExcelLibInterop.Border)GetValue(BorderToApplyProperty); }
            set { SetValue(BorderToApplyProperty, value); }
        }

        public Brush MarkersBrush
        {
            get { return (Brush)GetValue(MarkersBrushProperty); }
            set { SetValue(MarkersBrushProperty, value); }
        }

        public bool HasInnerVBorder
        {
            get { return (bool)GetValue(HasInnerVBorderProperty); }
            set { SetValue(HasInnerVBorderProperty, value); }
        }

        public bool HasInnerHBorder
        {
            get { return (bool)GetValue(HasInnerHBorderProperty); }
            set { SetValue(HasInnerHBorderProperty, value); }
        }

        public bool HasOutsideBorder
        {
            get { return (bool)GetValue(HasOutsideBorderProperty); }
            set { SetValue(HasOutsideBorderProperty, value); }
        }

        public bool HasDiagBorders
        {
            get { return (bool)GetValue(HasDiagBordersProperty); }
            set { SetValue(HasDiagBordersProperty, value); }
        }

        /// <summary>
        /// Registering the border and layout properties with AffectsMeasure and AffectsArrange
        /// makes any change to them rerun ArrangeOverride. That pass rebuilds the hit rectangles
        /// and reapplies every border.
        /// </summary>
        static BordersSelector ()
        {
            OutsideBordersProperty = DependencyProperty.Register ("OutsideBorders", typeof(Borders), typeof(BordersSelector),
                new FrameworkPropertyMetadata (null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, OnOutsideBordersChanged));

            InnerHBorderProperty = DependencyProperty.Register ("InnerHBorder", typeof(ExcelLibInterop.Border), typeof(BordersSelector),
                new FrameworkPropertyMetadata (null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, OnInnerHBorderChanged));

            InnerVBorderProperty = DependencyProperty.Register ("InnerVBorder", typeof (ExcelLibInterop.Border), typeof (BordersSelector),
    new FrameworkPropertyMetadata (null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, OnInnerVBorderChanged));

            BorderToApplyProperty = DependencyProperty.Register ("BorderToApply", typeof(ExcelLibInterop.Border), typeof(BordersSelector),
                new FrameworkPropertyMetadata (null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

            HasOutsideBorderProperty = DependencyProperty.Register ("HasOutsideBorder", typeof(bool), typeof(BordersSelector),
                new FrameworkPropertyMetadata (false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

            HasInnerVBorderProperty = DependencyProperty.Register ("HasInnerVBorder", typeof(bool), typeof(BordersSelector),
                new FrameworkPropertyMetadata (false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

            HasInnerHBorderProperty = DependencyProperty.Register ("HasInnerHBorder", typeof(bool), typeof(BordersSelector),
                new FrameworkPropertyMetadata (false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

            // The default is opaque black. This property only invalidates rendering.
            MarkersBrushProperty = DependencyProperty.Register ("MarkersBrush", typeof(Brush), typeof(BordersSelector),
                new FrameworkPropertyMetadata (new SolidColorBrush(Color.FromRgb(0,0,0)), FrameworkPropertyMetadataOptions.AffectsRender));

            // The default is true. Because it only affects rendering, toggling it does not by
            // itself rerun ArrangeOverride. The diagonal collapsing done there waits for the next
            // arrange pass, while SetBorder checks the flag right away.
            HasDiagBordersProperty = DependencyProperty.Register("HasDiagBorders", typeof(bool), typeof(BordersSelector),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));
            // Makes WPF look up the theme style keyed by this type, which supplies the template
            // parts.
            DefaultStyleKeyProperty.OverrideMetadata (typeof(BordersSelector), new FrameworkPropertyMetadata (typeof(BordersSelector)));
        }

        /// <summary>
        /// Always makes a non-null line visible. When visible is false it restyles the line as a
        /// thin dark grey dashed guide. When visible is true and primaryBorder is given, it copies
        /// that line's stroke, thickness and dashes. When visible is true and no primaryBorder is
        /// given, the line keeps its current look.
        /// </summary>
        private void setVisibility(Line line, bool visible, Line primaryBorder = null)
        {
            if (line != null) {
                line.Visibility = Visibility.Visible;
                if (!visible) {
                    if (guideLinesDashes == null) {
                        guideLinesDashes = new DoubleCollection(2);
                        guideLinesDashes.Add(1.1);
                        guideLinesDashes.Add(1.5);
                    }
                    line.Stroke = System.Windows.Media.Brushes.DarkGray;
                    line.StrokeThickness = 1.0;
                    line.StrokeDashArray = guideLinesDashes;
                } else if (primaryBorder != null) {
                    line.Stroke = primaryBorder.Stroke;
                    line.StrokeThickness = primaryBorder.StrokeThickness;
                    line.StrokeDashArray = primaryBorder.StrokeDashArray;
                }
            }
        }

        /// <summary>
        /// Lazily creates the 12-slot list filled with nulls, then fetches the named template line
        /// for the index and stores it in its slot. This is how a segment that ArrangeOverride
        /// dropped earlier is brought back.
        /// </summary>
        private Line getTemplateLine(int borderIndex)
        {
            if (borders == null) {
                borders = new List<Line>(BordersCount);
                while (borders.Count < BordersCount) {
                    borders.Add((Line)null);
                }
            }

            Line line = null;
            // The diagonal cases also refresh the diagL and diagR fields, so those fields always
            // point at the line now held in the list.
            switch (borderIndex) {
                case Top: line = GetRequiredTemplateChild<Line> ("PART_TopBorder"); break;
                case Bottom: line = GetRequiredTemplateChild<Line> ("PART_BottomBorder"); break;
                case MiddleH: line = GetRequiredTemplateChild<Line> ("PART_MiddleHBorder"); break;
                case Left: line = GetRequiredTemplateChild<Line> ("PART_LeftBorder"); break;
                case MiddleV: line = GetRequiredTemplateChild<Line> ("PART_MiddleVBorder"); break;
                case Right: line = GetRequiredTemplateChild<Line> ("PART_RightBorder"); break;
                case DiagonalLeft0: line = diagL0 = GetRequiredTemplateChild<Line> ("PART_DiagonalLeft0"); break;
                case DiagonalLeft1: line = diagL1 = GetRequiredTemplateChild<Line> ("PART_DiagonalLeft1"); break;
                case DiagonalLeft2: line = diagL2 = GetRequiredTemplateChild<Line> ("PART_DiagonalLeft2"); break;
                case DiagonalRight0: line = diagR0 = GetRequiredTemplateChild<Line> ("PART_DiagonalRight0"); break;
                case DiagonalRight1: line = diagR1 = GetRequiredTemplateChild<Line> ("PART_DiagonalRight1"); break;
                case DiagonalRight2: line = diagR2 = GetRequiredTemplateChild<Line> ("PART_DiagonalRight2"); break;
            }
            // The switch has no default, so an index outside 0 to 11 returns null and is not
            // stored.
            if (borderIndex < borders.Count) {
                borders[borderIndex] = line; 
            }
            return line; 
        }

        List<Rect> hitRects;

        /// <summary>
        /// Runs after every change to the layout flags or border values. It rebuilds hit
        /// rectangles, sets Grid row and column spans for the text cells and diagonal segments,
        /// adds or drops the inner lines and segments, and then reapplies the model to the lines.
        /// </summary>
        protected override Size ArrangeOverride (Size arrangeBounds)
        {
            Size ret = base.ArrangeOverride (arrangeBounds);
            // The placeholders are replaced below for the rectangles the current layout uses.
            hitRects = new List<Rect> ();
            for (int i = 0; i < BordersCount; i++) {
                hitRects.Add (new Rect ());
            }
            // For a 200×100 area: Top is (0,0,200,10), Bottom is (0,90,200,10), Left is
            // (0,0,10,100) and Right is (190,0,10,100).
            hitRects[Top] = new Rect (0, 0, arrangeBounds.Width, HitTestTolerance);
            hitRects[Bottom] = new Rect (0, arrangeBounds.Height - HitTestTolerance, arrangeBounds.Width, HitTestTolerance);
            // The middle strip is centred and twice the tolerance tall. With height 100 it is
            // (0,40,200,20). Rect.Empty contains no point, so a missing inner line can never be
            // hovered or clicked.
            if (HasInnerHBorder)
                hitRects[MiddleH] = new Rect (0, (arrangeBounds.Height - HitTestTolerance * 2) / 2, arrangeBounds.Width, HitTestTolerance * 2);
            else
                hitRects[MiddleH] = Rect.Empty;
            hitRects[Left] = new Rect (0, 0, HitTestTolerance, arrangeBounds.Height);
            hitRects[Right] = new Rect (arrangeBounds.Width - HitTestTolerance, 0, HitTestTolerance, arrangeBounds.Height);
            if (HasInnerVBorder)
                hitRects[MiddleV] = new Rect ((arrangeBounds.Width - HitTestTolerance * 2) / 2, 0, HitTestTolerance * 2, arrangeBounds.Height);
            else
                hitRects[MiddleV] = Rect.Empty;

            // Two rows: the second row of text is shown and the first-row texts span one row each.
            // The middle line and the lower diagonal segments are fetched back, because an earlier
            // arrange may have nulled them.
            if (HasInnerHBorder) {
                tb21.Visibility = Visibility.Visible;
                tb22.Visibility = Visibility.Visible;
                tb11.SetValue (Grid.RowSpanProperty, 1);
                tb12.SetValue (Grid.RowSpanProperty, 1);

                getTemplateLine (MiddleH);
                getTemplateLine (DiagonalLeft2);
                getTemplateLine (DiagonalRight2);

                // Both inner lines form a 2×2 grid. Segment 0 of each diagonal spans the whole
                // grid, and its hit rectangle is the whole area.
                if (HasInnerVBorder) {
                    getTemplateLine (DiagonalLeft1);
                    getTemplateLine (DiagonalRight1);
                    getTemplateLine (MiddleV);
                    diagL0.SetValue (Grid.RowSpanProperty, 2);
                    diagL0.SetValue (Grid.ColumnSpanProperty, 2);
                    diagR0.SetValue (Grid.ColumnProperty, 0);
                    diagR0.SetValue (Grid.RowSpanProperty, 2);
                    diagR0.SetValue (Grid.ColumnSpanProperty, 2);
                    hitRects[DiagonalLeft0] = new Rect (0, 0, arrangeBounds.Width, arrangeBounds.Height);
                    hitRects[DiagonalRight0] = new Rect (0, 0, arrangeBounds.Width, arrangeBounds.Height);

                    // Segments 1 and 2 each get a quadrant. Left1 is top-right, Left2 is
                    // bottom-left, Right1 is top-left and Right2 is bottom-right. The diagonal
                    // checks measure distance to the matching diagonal of whichever rectangle
                    // contains the point.
                    hitRects[DiagonalLeft1] = new Rect (arrangeBounds.Width / 2, 0, arrangeBounds.Width / 2, arrangeBounds.Height / 2);
                    hitRects[DiagonalRight1] = new Rect (0, 0, arrangeBounds.Width / 2, arrangeBounds.Height / 2);

                    hitRects[DiagonalLeft2] = new Rect (0, arrangeBounds.Height / 2, arrangeBounds.Width / 2, arrangeBounds.Height / 2);
                    hitRects[DiagonalRight2] = new Rect (arrangeBounds.Width / 2, arrangeBounds.Height / 2, arrangeBounds.Width / 2, arrangeBounds.Height / 2);
                } else {
                    // Rows only: segment 0 lies in the top row and segment 2 in the bottom row,
                    // both spanning two columns. Their hit rectangles are the top and bottom
                    // halves.
                    diagL0.SetValue (Grid.RowSpanProperty, 1);
                    diagL0.SetValue (Grid.ColumnSpanProperty, 2);
                    diagL2.SetValue (Grid.RowSpanProperty, 1);
                    diagL2.SetValue (Grid.ColumnSpanProperty, 2);
                    diagR0.SetValue (Grid.ColumnProperty, 0);
                    diagR0.SetValue (Grid.RowSpanProperty, 1);
                    diagR0.SetValue (Grid.ColumnSpanProperty, 2);
                    diagR2.SetValue (Grid.ColumnProperty, 0);
                    diagR2.SetValue (Grid.RowSpanProperty, 1);
                    diagR2.SetValue (Grid.ColumnSpanProperty, 2);
                    // Segment 1 and the vertical middle line have no place in this layout. They
                    // are collapsed and their slots nulled, so later restyling leaves them hidden.
                    if (diagL1 != null)
                        diagL1.Visibility = Visibility.Collapsed;
                    if (diagR1 != null)
                        diagR1.Visibility = Visibility.Collapsed;
                    borders[DiagonalLeft1] = diagL1 = null;
                    borders[DiagonalRight1] = diagR1 = null;
                    if (borders[MiddleV] != null) {
                        borders[MiddleV].Visibility = Visibility.Collapsed;
                        borders[MiddleV] = null;
                    }
                    hitRects[DiagonalLeft0] = new Rect (0, 0, arrangeBounds.Width, arrangeBounds.Height / 2);
                    hitRects[DiagonalRight0] = new Rect (0, 0, arrangeBounds.Width, arrangeBounds.Height / 2);
                    hitRects[DiagonalLeft2] = new Rect (0, arrangeBounds.Height / 2, arrangeBounds.Width, arrangeBounds.Height / 2);
                    hitRects[DiagonalRight2] = new Rect (0, arrangeBounds.Height / 2, arrangeBounds.Width, arrangeBounds.Height / 2);
                }
            } else {
                // Single row: the second-row texts are hidden and the first-row texts span both
                // rows. Segment 2 and the horizontal middle line are collapsed and dropped.
                tb21.Visibility = Visibility.Collapsed;
                tb22.Visibility = Visibility.Collapsed;
                tb11.SetValue (Grid.RowSpanProperty, 2);
                tb12.SetValue (Grid.RowSpanProperty, 2);

                if (diagL2 != null)
                    diagL2.Visibility = Visibility.Collapsed;
                if (diagR2 != null)
                    diagR2.Visibility = Visibility.Collapsed;
                borders[DiagonalLeft2] = diagL2 = null;
                borders[DiagonalRight2] = diagR2 = null;
                if (borders[MiddleH] != null) {
                    borders[MiddleH].Visibility = Visibility.Collapsed;
                    borders[MiddleH] = null;
                }

                // Columns only: segment 0 sits in the left column and segment 1 in the right
                // column, each spanning both rows. Their hit rectangles are the left and right
                // halves.
                if (HasInnerVBorder) {
                    getTemplateLine (DiagonalLeft1);
                    getTemplateLine (DiagonalRight1);
                    getTemplateLine (MiddleV);
                    diagL0.SetValue (Grid.RowSpanProperty, 2);
                    diagL0.SetValue (Grid.ColumnSpanProperty, 1);
                    diagL1.SetValue (Grid.RowSpanProperty, 2);
                    diagL1.SetValue (Grid.ColumnSpanProperty, 1);
                    diagR0.SetValue (Grid.RowSpanProperty, 2);
                    diagR0.SetValue (Grid.ColumnSpanProperty, 1);
                    diagR1.SetValue (Grid.ColumnProperty, 1);
                    diagR1.SetValue (Grid.RowSpanProperty, 2);
                    diagR1.SetValue (Grid.ColumnSpanProperty, 1);
                    hitRects[DiagonalLeft0] = new Rect (0, 0, arrangeBounds.Width / 2, arrangeBounds.Height);
                    hitRects[DiagonalRight0] = new Rect (0, 0, arrangeBounds.Width / 2, arrangeBounds.Height);

                    hitRects[DiagonalLeft1] = new Rect (arrangeBounds.Width / 2, 0, arrangeBounds.Width / 2, arrangeBounds.Height);
                    hitRects[DiagonalRight1] = new Rect (arrangeBounds.Width / 2, 0, arrangeBounds.Width / 2, arrangeBounds.Height);
                } else {
                    // Neither inner line: only segment 0 of each diagonal remains, spanning the
                    // whole cell. It is hit-tested against the full area.
                    if (diagL1 != null)
                        diagL1.Visibility = Visibility.Collapsed;
                    if (diagR1 != null)
                        diagR1.Visibility = Visibility.Collapsed;
                    borders[DiagonalLeft1] = diagL1 = null;
                    borders[DiagonalRight1] = diagR1 = null;
                    if (borders[MiddleV] != null) {
                        borders[MiddleV].Visibility = Visibility.Collapsed;
                        borders[MiddleV] = null;
                    }
                    diagL0.SetValue (Grid.RowSpanProperty, 2);
                    diagL0.SetValue (Grid.ColumnSpanProperty, 2);
                    diagR0.SetValue (Grid.ColumnProperty, 0);
                    diagR0.SetValue (Grid.RowSpanProperty, 2);
                    diagR0.SetValue (Grid.ColumnSpanProperty, 2);
                    hitRects[DiagonalLeft0] = new Rect (0, 0, arrangeBounds.Width, arrangeBounds.Height);
                    hitRects[DiagonalRight0] = new Rect (0, 0, arrangeBounds.Width, arrangeBounds.Height);
                }
            }
            // With a vertical inner line, each text cell takes one column. Without one, the left
            // texts span both columns and the right texts are hidden.
            if (HasInnerVBorder) {
                tb12.Visibility = Visibility.Visible;
                tb11.SetValue (Grid.ColumnSpanProperty, 1);
                tb21.SetValue (Grid.ColumnSpanProperty, 1);
            } else {
                tb12.Visibility = Visibility.Collapsed;
                tb22.Visibility = Visibility.Collapsed;
                tb11.SetValue (Grid.ColumnSpanProperty, 2);
                tb21.SetValue (Grid.ColumnSpanProperty, 2);
            }
            // A diagonal segment that is in the layout but not visible is turned into a guide
            // line. One example is a segment just fetched back after being collapsed. The
            // condition can only pass when HasDiagBorders is true, because i always lies between
            // FirstDiag and LastDiag here.
            for (int i = FirstDiag; i <= LastDiag; i++) {
                Line line = borders[i];
                if (line != null && line.Visibility != Visibility.Visible) {
                    if (HasDiagBorders || i < FirstDiag || LastDiag < i) {
                        setVisibility (line, false);
                    }
                }
            }
            // When diagonals are disabled, every diagonal segment still in the layout is
            // collapsed.
            if (!HasDiagBorders) {
                for (int i = FirstDiag; i <= LastDiag; i++) {
                    if (borders[i] != null) {
                        borders[i].Visibility = Visibility.Collapsed;
                    }
                }
            }
            // The model is reapplied last, so segments fetched in this pass take the current
            // border style instead of staying as guides.
            SetOutsideBorders (OutsideBorders);
            SetBorder (MiddleH, InnerHBorder);
            SetBorder (MiddleV, InnerVBorder);
            return ret;
        }

        /// <summary>
        /// Fetches all twelve lines, the text cells and the inner grid, then applies the current
        /// property values. Change callbacks that ran before the template existed found no lines
        /// and did nothing.
        /// </summary>
        public override void   OnApplyTemplate ()
        {
            for (int i = 0; i < BordersCount; i++) {
                getTemplateLine (i);
            }

            tb11 = GetRequiredTemplateChild<TextBlock> ("PART_Text11");
            tb12 = GetRequiredTemplateChild<TextBlock> ("PART_Text12");
            tb21 = GetRequiredTemplateChild<TextBlock> ("PART_Text21");
            tb22 = GetRequiredTemplateChild<TextBlock> ("PART_Text22");
            insideContent = GetRequiredTemplateChild<Grid> ("PART_InsideContent");
            SetOutsideBorders (OutsideBorders);
            SetBorder (MiddleH, InnerHBorder);
            SetBorder (MiddleV, InnerVBorder);
        }

        /// <summary>
        /// A plain cast of GetTemplateChild. A missing part gives null, and a part of the wrong
        /// type throws InvalidCastException.
        /// </summary>
        private T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)GetTemplateChild(childName);
        }

        /// <summary>
        /// Reports a hit for every point, so the control gets mouse events even over transparent
        /// areas between the lines.
        /// </summary>
        protected override HitTestResult HitTestCore (PointHitTestParameters hitTestParameters)
        {
            Point hitPoint = hitTestParameters.HitPoint;
            return new PointHitTestResult ((Visual)this, hitPoint);
        }

        /// <summary>
        /// Distance test against the line from the rectangle's top-left to its bottom-right corner,
        /// using the cross product divided by the diagonal length. For r = (0,0,100,100) and p =
        /// (50,40): t1 = 50·100 − 40·100 = 1000 and dist2 = 1,000,000 / 20,000 = 50. Since 50 ≤
        /// 100, it is a hit at a distance of about 7.
        /// </summary>
        private bool checkLeftDiag(Point p, Rect r)
        {
            double t1 = (p.X - r.X) * r.Height - (p.Y - r.Y) * r.Width;
            double dist2 = t1 * t1 / (r.Height * r.Height + r.Width * r.Width);
            return HasDiagBorders && dist2 <= HitTestTolerance * HitTestTolerance;
        }

        /// <summary>
        /// The same test against the line from the bottom-left to the top-right corner. For r =
        /// (0,0,100,100) and p = (50,50): t1 = (0−50)·100 − (50−100)·100 = 0, so the point is on
        /// the line. It still returns false whenever diagonals are disabled.
        /// </summary>
        private bool checkRightDiag(Point p, Rect r)
        {
            double t1 = (r.X - p.X) * r.Height - (p.Y - r.BottomRight.Y) * r.Width;
            double dist2 = t1 * t1 / (r.Height * r.Height + r.Width * r.Width);
            return HasDiagBorders && dist2 <= HitTestTolerance * HitTestTolerance;
        }

        protected override void OnMouseLeftButtonDown (MouseButtonEventArgs e)
        {
            Point p = e.GetPosition (this);

            // The first rectangle that contains the point wins. A diagonal rectangle that contains
            // the point while the point is far from its line gives j = −1, and the scan moves on
            // to later rectangles.
            for (int i = 0; i < BordersCount; i++) {
                if (hitRects[i].Contains(p)) {
                    int j = i;
                    if (i >= DiagonalLeft0 && i <= DiagonalLeft2)
                        j = checkLeftDiag (p, hitRects[i]) ? DiagonalLeft0 : -1;
                    else if (i >= DiagonalRight0 && i <= DiagonalRight2)
                        j = checkRightDiag (p, hitRects[i]) ? DiagonalRight0 : -1;
                    if (j >= 0 ) {
                        OnBorderClicked (j);
                        break;
                    }
                }
            }
            base.OnMouseLeftButtonDown (e);
        }

        /// <summary>
        /// Uses the same index resolution as the click handler. If nothing matches, −1 is passed
        /// on, which removes any hover preview.
        /// </summary>
        protected override void OnMouseMove (MouseEventArgs e)
        {
            Point p = e.GetPosition (this);
            int newHoveredBorder = -1;
            for (int i = 0; i < BordersCount; i++) {
                if (hitRects[i].Contains(p)) {
                    if (i >= DiagonalLeft0 && i <= DiagonalLeft2) {
                        if (checkLeftDiag (p, hitRects[i])) {
                            newHoveredBorder = DiagonalLeft0;
                        } else {
                            continue;
                        }
                    } else if (i >= DiagonalRight0 && i <= DiagonalRight2) {
                        if (checkRightDiag (p, hitRects[i])) {
                            newHoveredBorder = DiagonalRight0;
                        } else {
                            continue;
                        }
                    } else
                        newHoveredBorder = i;
                    if (newHoveredBorder >= 0) {
                        break;
                    }
                }
            }
            OnBorderHovered (newHoveredBorder);
            base.OnMouseMove (e);
        }

        /// <summary>
        /// Returns early when nothing is hovered, or when a diagonal is hovered while diagonals are
        /// disabled. In that second case HoveredBorder keeps its value.
        /// </summary>
        private void UnHoverBorder ()
        {
			if (HoveredBorder < 0 || (DiagonalLeft0 <= HoveredBorder && HoveredBorder <= DiagonalRight2 && !HasDiagBorders)) {
                return;
			}

            var line = borders[HoveredBorder];
            HoveredBorder = -1;
            // The saved look is restored first. For an unset border, setVisibility then overrides
            // it with the guide style. For a set border it only forces the line to be visible.
            line.Stroke = oldStroke;
            line.StrokeThickness = oldStrokeThickness;
            line.StrokeDashArray = oldStrokeDashArray;
            setVisibility (line, HoveredBorderVisibile);

            // The extra diagonal segments copy the restored segment 0, or become guides.
            // setVisibility ignores null segments that the layout dropped.
            if (line == diagL0) {
                setVisibility (diagL1, HoveredBorderVisibile, line);
                setVisibility (diagL2, HoveredBorderVisibile, line);
            } else if (line == diagR0) {
                setVisibility (diagR1, HoveredBorderVisibile, line);
                setVisibility (diagR2, HoveredBorderVisibile, line);
            }
        }

        private void BorderToLine(Line line, ExcelLibInterop.Border border)
        {
            if (line == null) {
                return;
            }
            if (border != null) {
                if (border.Style != null) {
                    if (border.Style != 0) {
                        if (border.Color != null) {
                            line.Stroke = new SolidColorBrush (border.Color.Value);
                        } else {
                            line.Stroke = Brushes.Black;
                        }
                        LineStyleItem l = new LineStyleItem ();
                        // Weight must have a value whenever Style is non-zero. Calling Value on an
                        // empty nullable throws.
                        l.LineWeight = border.Weight.Value;
                        l.LineStyle = border.Style.Value;
                        line.StrokeThickness = (double)wconverter.Convert (l.LineWeight, typeof (double), null, null);
                        line.StrokeDashArray = (DoubleCollection)lconverter.Convert (l.LineStyleWeight, typeof (DoubleCollection), null, null);
                    } else {
                        setVisibility (line, false);
                    }
                } else {
                    line.Stroke = new SolidColorBrush (Color.FromRgb (192, 192, 192));
                    line.StrokeThickness = 4;
                    line.StrokeDashArray = null;
                }
            } else {
                setVisibility (line, false);
            }
        }

        /// <summary>
        /// Does nothing when the index is already hovered. Otherwise it clears the previous
        /// preview, saves the line's look and draws BorderToApply on it. Passing −1 only clears.
        /// </summary>
        private void HoverBorder (int borderIndex)
        {
            if (HoveredBorder == borderIndex) {
                return;
            }
            UnHoverBorder ();
            if (borderIndex < 0)
                return;
            HoveredBorder = borderIndex;
            var line = borders[borderIndex];
            oldStroke = line.Stroke;
            oldStrokeDashArray = line.StrokeDashArray;
            oldStrokeThickness = line.StrokeThickness;

            var b = ExcelBorder (borderIndex);
            // A null Style counts as set. For example, Style null is set, Style 0 is unset and a
            // null border is unset.
            HoveredBorderVisibile = (b != null && (b.Style == null || b.Style != 0));
            line.Visibility = Visibility.Visible;
            BorderToLine (line, BorderToApply);

            // Hovering a diagonal also previews its extra segments by copying the stroke just
            // applied to segment 0.
            if (borderIndex == DiagonalLeft0) {
                setVisibility (diagL1, true, line);
                setVisibility (diagL2, true, line);
            } else if (borderIndex == DiagonalRight0) {
                setVisibility (diagR1, true, line);
                setVisibility (diagR2, true, line);
            }
        }

        /// <summary>
        /// Ignores the middle lines when the layout lacks them. Returning here leaves any current
        /// preview in place.
        /// </summary>
        private void OnBorderHovered(int i)
        {
            if (i == MiddleH && !HasInnerHBorder) {
                return;
            }
            if (i == MiddleV && !HasInnerVBorder) {
                return;
            }

            HoverBorder (i);
        }

        /// <summary>
        /// Removes the preview when the pointer leaves the control.
        /// </summary>
        protected override void OnMouseLeave (MouseEventArgs e)
        {
            OnBorderHovered(-1);
            base.OnMouseLeave (e);
        }

        /// <summary>
        /// Builds a new Border with the same Style, Color and Weight, and returns null for null.
        /// </summary>
        private ExcelLibInterop.Border DuplicateBorder(ExcelLibInterop.Border border)
        {
            if (border != null) {
                return new ExcelLibInterop.Border {
                    Style = border.Style,
                    Color = border.Color,
                    Weight = border.Weight
                };
            } else {
                return null;
            }
        }

        /// <summary>
        /// Builds a new Borders with the same six members. When OutsideBorders is null it returns
        /// an empty Borders, so callers can still assign members.
        /// </summary>
        private Borders DuplicateOutsideBorders()
        {
            var r = new Borders ();
            if (OutsideBorders != null) {
                r.Left = OutsideBorders.Left;
                r.Right = OutsideBorders.Right;
                r.Bottom = OutsideBorders.Bottom;
                r.Top = OutsideBorders.Top;
                r.DiagonalLeft = OutsideBorders.DiagonalLeft;
                r.DiagonalRight = OutsideBorders.DiagonalRight;
            }
            return r;
        }

        /// <summary>
        /// Reference equality comes first, so two nulls count as equal. After that, exactly one
        /// null is unequal, and two objects are compared by color, style and weight.
        /// </summary>
        bool AreEqual(ExcelLibInterop.Border border1, ExcelLibInterop.Border border2)
        {
            if (border1 == border2)
                return true;

            if (border1 == null || border2 == null)
                return false;
            return border1.Color == border2.Color && border1.Style == border2.Style && border1.Weight == border2.Weight;
        }

        /// <summary>
        /// Maps a line index to its model value. All three segments of a diagonal read the same
        /// DiagonalLeft or DiagonalRight.
        /// </summary>
        private ExcelLibInterop.Border ExcelBorder(int i)
        {
            switch (i) {
                case Top: return OutsideBorders != null ? OutsideBorders.Top : null;
                case Left: return OutsideBorders != null ? OutsideBorders.Left : null;
                case Right: return OutsideBorders != null ? OutsideBorders.Right : null;
                case Bottom: return OutsideBorders != null ? OutsideBorders.Bottom : null;
                case MiddleH: return InnerHBorder;
                case MiddleV: return InnerVBorder;
                case DiagonalLeft0:
                case DiagonalLeft1:
                case DiagonalLeft2:
                    return OutsideBorders?.DiagonalLeft;
                case DiagonalRight0:
                case DiagonalRight1:
                case DiagonalRight2:
                    return OutsideBorders?.DiagonalRight;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Setting returns a clone of BorderToApply. Clearing sets Style to 0 on the given border
        /// and returns that border, so clearing requires a non-null border.
        /// </summary>
        private ExcelLibInterop.Border SetBorder(ExcelLibInterop.Border border, bool set)
        {
            if(set) {
                return BorderToApply.Clone();
            } else {
                border.Style = 0;
                return border;
            }
        }

        /// <summary>
        /// Toggles the clicked border. It relies on HoveredBorderVisibile from the last HoverBorder
        /// call, so it assumes the preceding mouse move hovered this same border.
        /// </summary>
        private void OnBorderClicked(int i)
        {
            if (i == MiddleH && !HasInnerHBorder) {
                return;
            }
            if (i == MiddleV && !HasInnerVBorder) {
                return;
            }

            // An unset border is set. A set border equal to BorderToApply is cleared. A set border
            // with a different style is replaced. For example, Top set to a thin black line while
            // BorderToApply is thin black gives valueToSet = false, so the border is cleared.
            bool valueToSet = !HoveredBorderVisibile || !AreEqual(ExcelBorder (i), BorderToApply);
            setVisibility(borders[i], valueToSet);

            // Unhovering before writing the model restores the saved look. BorderToLine then draws
            // the new value over it. It also resets HoveredBorder to −1, so the HoverBorder call
            // at the end is not skipped.
            UnHoverBorder();

            switch (i) {
                case Top: {
                        // A new Borders object is assigned, so the dependency property sees a
                        // different value and runs OnOutsideBordersChanged. Assigning the same
                        // instance would not raise the callback.
                        Borders b = DuplicateOutsideBorders ();
                        b.Top = SetBorder (b.Top, valueToSet);
                        BorderToLine (borders[i], b.Top);
                        OutsideBorders = b;
                        break;
                    }
                case Left: {
                        Borders b = DuplicateOutsideBorders ();
                        b.Left = SetBorder (b.Left, valueToSet);
                        BorderToLine (borders[i], b.Left);
                        OutsideBorders = b;
                        break;
                    }
                case Right: {
                        Borders b = DuplicateOutsideBorders ();
                        b.Right = SetBorder (b.Right, valueToSet);
                        BorderToLine (borders[i], b.Right);
                        OutsideBorders = b;
                        break;
                    }
                case Bottom: {
                        Borders b = DuplicateOutsideBorders ();
                        b.Bottom = SetBorder (b.Bottom, valueToSet);
                        BorderToLine (borders[i], b.Bottom);
                        OutsideBorders = b;
                        break;
                    }
                case MiddleH: {
                        // When clearing, SetBorder returns the same instance with Style 0, so the
                        // property value may not change. The explicit BorderToLine call redraws
                        // the line either way.
                        InnerHBorder = SetBorder (InnerHBorder, valueToSet);
                        BorderToLine (borders[i], InnerHBorder);
                        break;
                    }
                case MiddleV: {
                        InnerVBorder = SetBorder (InnerVBorder, valueToSet);
                        BorderToLine (borders[i], InnerVBorder);
                        break;
                    }
                case DiagonalLeft0:
                case DiagonalLeft1:
                case DiagonalLeft2:
                    {
                        Borders b = DuplicateOutsideBorders();
                        b.DiagonalLeft = SetBorder(b.DiagonalLeft, valueToSet);
                        BorderToLine(borders[i], b.DiagonalLeft);
                        {
                            // Setting a diagonal also styles the extra segments the layout has. If
                            // the opposite diagonal is set (not null, Style not 0), it is replaced
                            // with a clone of the new border so both diagonals match.
                            if (valueToSet) {
                                if (HasInnerHBorder) {
                                    diagL2.Visibility = Visibility.Visible;
                                    BorderToLine(diagL2, b.DiagonalLeft);
                                }
                                if (HasInnerVBorder) {
                                    diagL1.Visibility = Visibility.Visible;
                                    BorderToLine(diagL1, b.DiagonalLeft);
                                }
                                if (b.DiagonalRight != null && b.DiagonalRight.Style != 0) {
                                    b.DiagonalRight = SetBorder(b.DiagonalLeft, valueToSet);
                                    BorderToLine(borders[DiagonalRight0], b.DiagonalRight);
                                    BorderToLine(borders[DiagonalRight1], b.DiagonalRight);
                                    BorderToLine(borders[DiagonalRight2], b.DiagonalRight);
                                }
                            } else {
                                // Clearing turns all three segments into guides. setVisibility
                                // skips segments the layout dropped.
                                setVisibility(diagL0, false);
                                setVisibility(diagL1, false);
                                setVisibility(diagL2, false);
                            }
                        }
                        OutsideBorders = b;
                        break;
                    }
                case DiagonalRight0:
                case DiagonalRight1:
                case DiagonalRight2:
                    {
                        Borders b = DuplicateOutsideBorders();
                        b.DiagonalRight = SetBorder(b.DiagonalRight, valueToSet);
                        BorderToLine(borders[i], b.DiagonalRight);
                        {
                            if (valueToSet) {
                                if (HasInnerHBorder) {
                                    diagR2.Visibility = Visibility.Visible;
                                    BorderToLine(diagR2, b.DiagonalRight);
                                }
                                if (HasInnerVBorder) {
                                    diagR1.Visibility = Visibility.Visible;
                                    BorderToLine(diagR1, b.DiagonalRight);
                                }
                                if (b.DiagonalLeft != null && b.DiagonalLeft.Style != 0) {
                                    b.DiagonalLeft = SetBorder(b.DiagonalRight, valueToSet);
                                    BorderToLine(borders[DiagonalLeft0], b.DiagonalLeft);
                                    BorderToLine(borders[DiagonalLeft1], b.DiagonalLeft);
                                    BorderToLine(borders[DiagonalLeft2], b.DiagonalLeft);
                                }
                            } else {
                                setVisibility(diagR0, false);
                                setVisibility(diagR1, false);
                                setVisibility(diagR2, false);
                            }
                        }
                        OutsideBorders = b;
                        break;
                    }
            }
            // After setting a border, the preview is entered again, so the line keeps showing
            // BorderToApply while the pointer stays on it.
            if (valueToSet)
                HoverBorder(i);
        }

        /// <summary>
        /// The change callbacks route new values into the same line-restyling path used by
        /// OnApplyTemplate and ArrangeOverride.
        /// </summary>
        private static void OnOutsideBordersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BordersSelector).SetOutsideBorders(e.NewValue as Borders);
        }

        private static void OnInnerHBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BordersSelector).SetBorder(MiddleH, e.NewValue as ExcelLibInterop.Border);
        }

        private static void OnInnerVBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BordersSelector).SetBorder(MiddleV, e.NewValue as ExcelLibInterop.Border);
        }


        /// <summary>
        /// Does nothing until the template lines exist or when the layout dropped this line.
        /// Disabled diagonals are collapsed. Otherwise a value is drawn with BorderToLine, and null
        /// becomes a guide.
        /// </summary>
        private void SetBorder(int border, ExcelLibInterop.Border newValue)
        {
            if (borders != null && borders[border] != null) {
                if (border >= DiagonalLeft0 && border <= DiagonalRight2 && !HasDiagBorders) {
                    borders[border].Visibility = Visibility.Collapsed;
                    return;
                }
                if (newValue != null) {
                    borders[border].Visibility = Visibility.Visible;
                    BorderToLine(borders[border], newValue);
                } else {
                    setVisibility(borders[border], false);
                }
            }
        }

        /// <summary>
        /// Each diagonal value is applied to all three of its segments. A null Borders turns every
        /// outer edge and diagonal into a guide.
        /// </summary>
        private void SetOutsideBorders(Borders newValue)
        {
            SetBorder(DiagonalLeft0, newValue?.DiagonalLeft);
            SetBorder(DiagonalLeft1, newValue?.DiagonalLeft);
            SetBorder(DiagonalLeft2, newValue?.DiagonalLeft);
            SetBorder(DiagonalRight0, newValue?.DiagonalRight);
            SetBorder(DiagonalRight1, newValue?.DiagonalRight);
            SetBorder(DiagonalRight2, newValue?.DiagonalRight);
            SetBorder(Top, newValue?.Top);
            SetBorder(Left, newValue?.Left);
            SetBorder(Right, newValue?.Right);
            SetBorder(Bottom, newValue?.Bottom);
        }
    }

}
