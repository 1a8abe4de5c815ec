/*
 * Places UI objects next to a spreadsheet range. GridControl, GridPopup and GridTooltip implement
 * IGridAnchoredObject and store Range, Side and NonScaledOffset in a GridAnchoredObject holder.
 * Each receives a computed point through SetCalculatedAnchorPoint and turns it into canvas
 * coordinates (GridControl) or popup offsets (GridPopup, GridTooltip). The anchor classes compute
 * that point from a range rectangle, a clip rectangle and the object's size, with one strategy per
 * AnchorSide flag combination. SelectionSideAnchorFactory builds all strategies lazily on first
 * use, including corner composites and a clipping wrapper for every entry, keyed with ClipRange.
 */
using System;
using ExcelLibInterop;

namespace Spreadsheet.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Collections.Generic;
    using System.Linq;


    /// <summary>
    /// An anchored object hosted on a Canvas. Its Content is expected to be a FrameworkElement,
    /// which ContentRect and SizeToRange resizing read and write.
    /// </summary>
    public class GridControl : ContentControl, IGridAnchoredObject
    {
        /// <summary>
        /// Storage for Range, Side and NonScaledOffset only. The holder's own IsObjectVisible and
        /// SetCalculatedAnchorPoint throw.
        /// </summary>
        private GridAnchoredObject anchored_object_impl = new GridAnchoredObject();
        /// <summary>
        /// Last point passed to SetCalculatedAnchorPoint, kept so UpdatePos can recompute the
        /// position from it.
        /// </summary>
        private Point initial_pos;

        /// <summary>
        /// The getter reads IsVisible, which is also false when an ancestor is hidden or the
        /// control is not in a visual tree. The setter uses Collapsed, so a hidden control takes no
        /// layout space.
        /// </summary>
        public bool IsObjectVisible
        {
            get => IsVisible;
            set => Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
        }

        public Point NonScaledOffset
        {
            get => anchored_object_impl.NonScaledOffset;
            set => anchored_object_impl.NonScaledOffset = value;
        }

        public string SheetName { get; set; }

        public bool SizeToRange { get; set; }

        /// <summary>
        /// The size comes from Content's Width and Height, which are NaN when not set explicitly.
        /// Content must be a FrameworkElement or the getter throws. Any set throws.
        /// </summary>
        public Rect ContentRect
        {
            get => new Rect(0, 0, (Content as FrameworkElement).Width, (Content as FrameworkElement).Height);
            set => throw new System.NotImplementedException();
        }

        public ExcelRange Range
        {
            get => anchored_object_impl.Range;
            set => anchored_object_impl.Range = value;
        }

        public AnchorSide Side 
        { 
            get => anchored_object_impl.Side;
            set => anchored_object_impl.Side = value;
        }

        public GridControl()
        {
            SizeToRange = false;
            SheetName = string.Empty;
        }
        /// <summary>
        /// Sets the anchor data up front. The parameterless constructor leaves Range unset, so it
        /// must be assigned before SizeToRange resizing runs.
        /// </summary>
        public GridControl(ExcelRange range, AnchorSide side, Point nonScaledOffset)
        {
            Range = range;
            Side = side;
            NonScaledOffset = nonScaledOffset;
            SizeToRange = false;
            SheetName = string.Empty;
        }

        /// <summary>
        /// Repositions at once, whether or not the control is visible.
        /// </summary>
        public void SetCalculatedAnchorPoint(Point point)
        {
            this.initial_pos = point;
            this.UpdatePos();
        }

        /// <summary>
        /// Shifts the point up and left by the headings size. Example: point (300,120) with 40×20
        /// headings gives (260,100). Point is a struct, so the caller's copy is unchanged.
        /// Subclasses may override this to adjust differently.
        /// </summary>
        protected virtual Point AdjustAnchorPoint(Point point)
        {
            var graph_area_size = ExcelLib.GetHeadingsSize();

            // For row & columns headings area!

            point.X -= graph_area_size.Width;
            point.Y -= graph_area_size.Height;
            return point;
        }

        /// <summary>
        /// Canvas.Left and Canvas.Top take effect only when the parent panel is a Canvas.
        /// </summary>
        protected void UpdatePos()
        {
            var pt = AdjustAnchorPoint(initial_pos);

            this.SetValue(Canvas.LeftProperty, pt.X);
            this.SetValue(Canvas.TopProperty, pt.Y);

            // Resizing to the range happens only while visible and with SizeToRange set. It needs
            // Range set and Content to be a FrameworkElement.
            if (IsObjectVisible && SizeToRange)
            {
                var rect = Range.ToScreenRect(); 

                var content = Content as FrameworkElement;

                content.Width = rect.Width;
                content.Height = rect.Height;
            }
        }
    }



    /// <summary>
    /// Popup form of an anchored object. IsObjectVisible maps to IsOpen, and placement is applied
    /// through HorizontalOffset and VerticalOffset.
    /// </summary>
    public class GridPopup : Popup, IGridAnchoredObject
    {
        private Point initial_pos;
        /// <summary>
        /// These explicit interface members are reachable only through an IGridAnchoredObject
        /// reference.
        /// </summary>
        bool IGridAnchoredObject.SizeToRange { get; set; }
        string IGridAnchoredObject.SheetName { get; set; }

        public Point NonScaledOffset
        {
            get => anchored_object_impl.NonScaledOffset;
            set => anchored_object_impl.NonScaledOffset = value;
        }

        public ExcelRange Range
        {
            get => anchored_object_impl.Range;
            set => anchored_object_impl.Range = value;
        }

        public AnchorSide Side
        {
            get => anchored_object_impl.Side;
            set => anchored_object_impl.Side = value;
        }

        bool IGridAnchoredObject.IsObjectVisible
        {
            get => IsOpen;
            set
            {
                // Assigns only on a real change, so setting the same state does not reopen or
                // reclose the popup.
                if(value != IsOpen)
                {
                    IsOpen = value;
                }
            }
        }

        private GridAnchoredObject anchored_object_impl = new GridAnchoredObject();

        public GridPopup()
        {
            Loaded += GridPopup_Loaded;
        }

        /// <summary>
        /// Subscribed in the parameterless constructor but does nothing.
        /// </summary>
        private void GridPopup_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// With RelativePoint placement, the offsets count from the top-left of placement_target.
        /// The parameterless constructor sets neither placement nor target.
        /// </summary>
        internal GridPopup(UIElement placement_target, ExcelRange range, AnchorSide side, Point nonScaledOffset)
        {
            Range = range;
            Side = side;
            NonScaledOffset = nonScaledOffset;
            Placement = PlacementMode.RelativePoint;
            PlacementTarget = placement_target;
        }

        /// <summary>
        /// Returns 0 when Child is not a FrameworkElement. ActualHeight is also 0 until the child
        /// has been laid out.
        /// </summary>
        protected virtual double CalcChildHeight()
        {
            return (Child as FrameworkElement)?.ActualHeight ?? 0.0;
        }

        protected virtual double CalcChildWidth()
        {
            return (Child as FrameworkElement)?.ActualWidth ?? 0.0;
        }

        /// <summary>
        /// With an inside bottom side, the popup is moved up by its height; with an inside right
        /// side, it is moved left by its width. Example: Side = Bottom|VInside, point.Y 200 and
        /// child height 50 give Y 150. Other sides return the point unchanged.
        /// </summary>
        protected virtual Point AdjustAnchorPoint(Point point)
        {
            if ((Side & AnchorSide.VInside) != 0 && (Side & AnchorSide.Bottom) != 0)
            {
                point.Y -= CalcChildHeight();
            }

            if ((Side & AnchorSide.HInside) != 0 && (Side & AnchorSide.Right) != 0)
            {
                point.X -= CalcChildWidth();
            }

            return point;
        }

        /// <summary>
        /// The point is always stored but applied only while open. OnOpened applies it when the
        /// popup opens.
        /// </summary>
        public void SetCalculatedAnchorPoint(Point point)
        {
            this.initial_pos = point;

            if (!IsOpen)
                return;

            UpdatePos();
        }

        public Rect ContentRect
        {
            get => new Rect(0,0,0,0);
            set => throw new System.NotImplementedException();
        }

        protected void UpdatePos()
        {
            var pt = AdjustAnchorPoint(initial_pos);
            HorizontalOffset = pt.X;
            VerticalOffset = pt.Y;
        }

        /// <summary>
        /// Reapplies the stored point before base.OnOpened raises Opened, so Opened handlers
        /// already see the final offsets. The child sizes used by AdjustAnchorPoint are read at
        /// this moment.
        /// </summary>
        protected override void OnOpened(System.EventArgs e)
        {
            this.SetCalculatedAnchorPoint(this.initial_pos);
            base.OnOpened(e);
        }
    }



    /// <summary>
    /// Each strategy writes into pt the top-left position of an object of size controlRect beside
    /// range rect r, kept within clipRect. Horizontal strategies write only X and vertical ones
    /// only Y, so a composite can combine one of each. ReAdjustAnchorSide maps the range's original
    /// and clipped rects to the side flags to use.
    /// </summary>
    public abstract class BaseSelectionSideAnchor
    {
        public abstract void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect);
        public abstract AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect);
    }

    public class LeftSideAnchor : BaseSelectionSideAnchor
    {
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            // Example: r.Left 100, width 30 and clip.Left 0 give 70. r.Left 20 gives -10, which is
            // clamped to 0.
            pt.X = r.Left;
            pt.X -= controlRect.Width;
            pt.X = System.Math.Max(pt.X, clipRect.Left);
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            var ret = AnchorSide.Left;
            // HInside is added when clipping moved the range's left edge, that is, when the edge
            // lies outside the clip area.
            if (original_rect.Left != clipped_rect.Left)
            {
                ret |= AnchorSide.HInside;
            }
            return ret;
        }
    }

    public class InsideLeftSideAnchor : LeftSideAnchor
    {
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            // The base result is overwritten, so the object's left edge lines up with the range's
            // left edge inside it, with no clamping.
            base.CalcAnchorPoint(ref pt, r, clipRect, controlRect);
            pt.X = r.Left;
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            return base.ReAdjustAnchorSide(original_rect, clipped_rect) | AnchorSide.HInside;
        }
    }

    public class RightSideAnchor : BaseSelectionSideAnchor
    {
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            // Example: r.Right 500, width 80 and clip.Right 550: 580 exceeds 550, so X becomes
            // 470.
            pt.X = r.Right;
            if (pt.X + controlRect.Width > clipRect.Right)
            {
                pt.X = clipRect.Right - controlRect.Width;
            }
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            var ret = AnchorSide.Right;
            if(original_rect.Right != clipped_rect.Right)
            {
                ret |= AnchorSide.HInside;
            }
            return ret;
        }
    }

    public class InsideRightSideAnchor : RightSideAnchor
    {
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            base.CalcAnchorPoint(ref pt, r, clipRect, controlRect);
            // Overwrites the base result so the object's right edge meets the range's right edge.
            // Example: 500 - 80 = 420.
            pt.X = r.Right - controlRect.Width;
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            return base.ReAdjustAnchorSide(original_rect, clipped_rect) | AnchorSide.HInside;
        }
    }

    public class CenterSideAnchor : BaseSelectionSideAnchor
    {
        /// <summary>
        /// Sets both coordinates to the range's center and ignores control size and clip. Example:
        /// r (100,50,200,40) gives (200,70).
        /// </summary>
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            pt.X = r.Left + r.Width / 2;
            pt.Y = r.Top + r.Height / 2;
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            return AnchorSide.Center;
        }
    }

    public class TopSideAnchor : BaseSelectionSideAnchor
    {
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            // Example: r.Top 100 and height 30 give 70. r.Top 10 gives -20, which is clamped to
            // clipRect.Top.
            pt.Y = r.Top - controlRect.Height;
            pt.Y = System.Math.Max(pt.Y, clipRect.Top);
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            var ret = AnchorSide.Top;
            if (original_rect.Top != clipped_rect.Top)
            {
                ret |= AnchorSide.VInside;
            }
            return ret;
        }
    }

    public class InsideTopSideAnchor : TopSideAnchor
    {
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            // Aligns the top edges. Unlike the inside left and right strategies, it does not call
            // the base.
            pt.Y = r.Top;
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            return base.ReAdjustAnchorSide(original_rect, clipped_rect) | AnchorSide.VInside;
        }
    }

    public class BottomSideAnchor : BaseSelectionSideAnchor
    {
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            // Example: r.Bottom 400, height 50 and clip.Bottom 420: 450 exceeds 420, so Y becomes
            // 370.
            pt.Y = r.Bottom;
            if (pt.Y + controlRect.Height > clipRect.Bottom)
            {
                pt.Y = clipRect.Bottom - controlRect.Height;
            }
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            var ret = AnchorSide.Bottom;
            if (original_rect.Bottom != clipped_rect.Bottom)
            {
                ret |= AnchorSide.VInside;
            }
            return ret;
        }
    }

    public class InsideBottomSideAnchor : BottomSideAnchor
    {
        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            // Places the object's bottom edge on the range's bottom edge, with no clamping.
            pt.Y = r.Bottom - controlRect.Height;
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            return base.ReAdjustAnchorSide(original_rect, clipped_rect) | AnchorSide.VInside;
        }
    }

    /// <summary>
    /// Runs several strategies in turn on the same point. A later strategy overwrites any
    /// coordinate an earlier one wrote.
    /// </summary>
    public class ComposedSelectionSideAnchor : BaseSelectionSideAnchor
    {
        private List<BaseSelectionSideAnchor> _anchors;

        public ComposedSelectionSideAnchor(List<BaseSelectionSideAnchor> anchors)
        {
            _anchors = anchors;
        }

        public ComposedSelectionSideAnchor(BaseSelectionSideAnchor anchor1, BaseSelectionSideAnchor anchor2)
        {
            _anchors = new List<BaseSelectionSideAnchor>();
            _anchors.Add(anchor1);
            _anchors.Add(anchor2);
        }

        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            // The order matters when two strategies write the same coordinate. In BottomCenter,
            // Center sets both X and Y, then Bottom replaces Y.
            foreach (var hw in _anchors)
            {
                hw.CalcAnchorPoint(ref pt, r, clipRect, controlRect);
            }
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            // Starts from AnchorSide.Center and ORs in the flags each child returns. For corners,
            // this merges a vertical and a horizontal result.
            var ret = AnchorSide.Center;
            foreach(var w in _anchors)
            {
                ret |= w.ReAdjustAnchorSide(original_rect, clipped_rect);
            }
            return ret;
        }
    }

    /// <summary>
    /// Clips the range to the visible area, then delegates to the strategy matching the side flags
    /// recomputed for the clipped rect.
    /// </summary>
    public class AnchorSideClipper : BaseSelectionSideAnchor
    {
        private BaseSelectionSideAnchor _impl;

        public AnchorSideClipper(BaseSelectionSideAnchor other)
        {
            _impl = other;
        }

        public override void CalcAnchorPoint(ref Point pt, Rect r, Rect clipRect, Rect controlRect)
        {
            var clipped_rect = r;
            // Rect.Intersect makes the rect Empty when the two rects do not overlap.
            clipped_rect.Intersect(clipRect);

            if (!clipped_rect.IsEmpty)
            {
                var side = ReAdjustAnchorSide(r, clipped_rect);
                // The recomputed side must exist as a key in the factory, or the lookup throws
                // KeyNotFoundException. Example: r (-50,10,100,20) clipped by (0,0,400,300)
                // becomes (0,10,50,20). A wrapped LeftSideAnchor then returns Left|HInside, so
                // InsideLeftSideAnchor puts X at 0.
                var anchor = SelectionSideAnchorFactory.get(side);
                anchor.CalcAnchorPoint(ref pt, clipped_rect, clipRect, controlRect);
            }
            else
            {
                // A range that is entirely outside the clip area gets negative infinity on both
                // axes instead of a position.
                pt.X = double.NegativeInfinity;
                pt.Y = double.NegativeInfinity;
            }
        }

        public override AnchorSide ReAdjustAnchorSide(Rect original_rect, Rect clipped_rect)
        {
            return _impl.ReAdjustAnchorSide(original_rect, clipped_rect);
        }
    }

    public class SelectionSideAnchorFactory
    {
        /// <summary>
        /// Built on the first get call and then shared by every caller.
        /// </summary>
        private static Dictionary<AnchorSide, BaseSelectionSideAnchor> _instances = null;

        private static void InitInstances()
        {
            _instances = new Dictionary<AnchorSide, BaseSelectionSideAnchor>();

            _instances.Add(AnchorSide.Left, new LeftSideAnchor());
            _instances.Add(AnchorSide.Left| AnchorSide.HInside, new InsideLeftSideAnchor());

            _instances.Add(AnchorSide.Right, new RightSideAnchor());
            _instances.Add(AnchorSide.Right | AnchorSide.HInside, new InsideRightSideAnchor());

            // HInside alone and Center both map to a centering strategy.
            _instances.Add(AnchorSide.HInside, new CenterSideAnchor());
            _instances.Add(AnchorSide.Center, new CenterSideAnchor());

            _instances.Add(AnchorSide.Top, new TopSideAnchor());
            _instances.Add(AnchorSide.Top | AnchorSide.VInside, new InsideTopSideAnchor());

            _instances.Add(AnchorSide.Bottom, new BottomSideAnchor());
            _instances.Add(AnchorSide.Bottom | AnchorSide.VInside, new InsideBottomSideAnchor());

            // Each corner gets four variants: with or without VInside, and with or without
            // HInside. Each variant composes the matching vertical strategy first, then the
            // horizontal one.
            _instances.Add(AnchorSide.TopLeft, new ComposedSelectionSideAnchor(_instances[AnchorSide.Top], _instances[AnchorSide.Left]));
            _instances.Add(AnchorSide.Top | AnchorSide.VInside | AnchorSide.Left, new ComposedSelectionSideAnchor(_instances[AnchorSide.Top | AnchorSide.VInside], _instances[AnchorSide.Left]));
            _instances.Add(AnchorSide.Top | AnchorSide.Left | AnchorSide.HInside, new ComposedSelectionSideAnchor(_instances[AnchorSide.Top], _instances[AnchorSide.Left | AnchorSide.HInside]));
            _instances.Add(AnchorSide.Top | AnchorSide.VInside | AnchorSide.Left | AnchorSide.HInside, new ComposedSelectionSideAnchor(_instances[AnchorSide.Top | AnchorSide.VInside], _instances[AnchorSide.Left | AnchorSide.HInside]));

            _instances.Add(AnchorSide.TopRight, new ComposedSelectionSideAnchor(_instances[AnchorSide.Top], _instances[AnchorSide.Right]));
            _instances.Add(AnchorSide.Top | AnchorSide.VInside | AnchorSide.Right, new ComposedSelectionSideAnchor(_instances[AnchorSide.Top | AnchorSide.VInside], _instances[AnchorSide.Right]));
            _instances.Add(AnchorSide.Top | AnchorSide.Right | AnchorSide.HInside, new ComposedSelectionSideAnchor(_instances[AnchorSide.Top], _instances[AnchorSide.Right | AnchorSide.HInside]));
            _instances.Add(AnchorSide.Top | AnchorSide.VInside | AnchorSide.Right | AnchorSide.HInside, new ComposedSelectionSideAnchor(_instances[AnchorSide.Top | AnchorSide.VInside], _instances[AnchorSide.Right | AnchorSide.HInside]));

            _instances.Add(AnchorSide.BottomLeft, new ComposedSelectionSideAnchor(_instances[AnchorSide.Bottom], _instances[AnchorSide.Left]));
            _instances.Add(AnchorSide.Bottom | AnchorSide.VInside | AnchorSide.Left, new ComposedSelectionSideAnchor(_instances[AnchorSide.Bottom | AnchorSide.VInside], _instances[AnchorSide.Left]));
            _instances.Add(AnchorSide.Bottom | AnchorSide.Left | AnchorSide.HInside, new ComposedSelectionSideAnchor(_instances[AnchorSide.Bottom], _instances[AnchorSide.Left | AnchorSide.HInside]));
            _instances.Add(AnchorSide.Bottom | AnchorSide.VInside | AnchorSide.Left | AnchorSide.HInside, new ComposedSelectionSideAnchor(_instances[AnchorSide.Bottom | AnchorSide.VInside], _instances[AnchorSide.Left | AnchorSide.HInside]));

            _instances.Add(AnchorSide.BottomRight, new ComposedSelectionSideAnchor(_instances[AnchorSide.Bottom], _instances[AnchorSide.Right]));
            _instances.Add(AnchorSide.Bottom | AnchorSide.VInside | AnchorSide.Right, new ComposedSelectionSideAnchor(_instances[AnchorSide.Bottom | AnchorSide.VInside], _instances[AnchorSide.Right]));
            _instances.Add(AnchorSide.Bottom | AnchorSide.Right | AnchorSide.HInside, new ComposedSelectionSideAnchor(_instances[AnchorSide.Bottom], _instances[AnchorSide.Right | AnchorSide.HInside]));
            _instances.Add(AnchorSide.Bottom | AnchorSide.VInside | AnchorSide.Right | AnchorSide.HInside, new ComposedSelectionSideAnchor(_instances[AnchorSide.Bottom | AnchorSide.VInside], _instances[AnchorSide.Right | AnchorSide.HInside]));

            // Center runs first, so Bottom then replaces the Y that Center computed.
            _instances.Add(AnchorSide.BottomCenter, new ComposedSelectionSideAnchor(_instances[AnchorSide.Center], _instances[AnchorSide.Bottom]));

            // The clipped twins are collected in a separate dictionary first, because adding to
            // _instances while enumerating it would throw InvalidOperationException.
            var clipped_instances = new Dictionary<AnchorSide, BaseSelectionSideAnchor>();

            foreach (var kv in _instances)
            {
                // Every key built above gets a ClipRange twin that wraps the same strategy in an
                // AnchorSideClipper.
                clipped_instances.Add(kv.Key | AnchorSide.ClipRange, new AnchorSideClipper(kv.Value));
            }

            foreach (var kv in clipped_instances)
            {
                _instances.Add(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Any side without an entry throws KeyNotFoundException from the dictionary lookup.
        /// </summary>
        public static BaseSelectionSideAnchor get(AnchorSide side)
        {
            if (_instances == null)
            {
                InitInstances();
            }
            return _instances[side];
        }
    }

    /// <summary>
    /// Tooltip form of an anchored object. Like GridPopup, it maps IsObjectVisible to IsOpen and
    /// places itself at RelativePoint offsets from its target.
    /// </summary>
    internal class GridTooltip : ToolTip, IGridAnchoredObject
    {
        public Point NonScaledOffset
        {
            get => anchored_object_impl.NonScaledOffset;
            set => anchored_object_impl.NonScaledOffset = value;
        }

        public ExcelRange Range
        {
            get => anchored_object_impl.Range;
            set => anchored_object_impl.Range = value;
        }

        public AnchorSide Side
        {
            get => anchored_object_impl.Side;
            set => anchored_object_impl.Side = value;
        }

        bool IGridAnchoredObject.SizeToRange { get; set; }
        string IGridAnchoredObject.SheetName { get; set; }

        bool IGridAnchoredObject.IsObjectVisible
        {
            get => IsOpen;
            set
            {
                if (value != IsOpen)
                {
                    IsOpen = value;
                }
            }
        }

        private GridAnchoredObject anchored_object_impl = new GridAnchoredObject();

        public Rect ContentRect
        {
            get => new Rect(0, 0, 0, 0);
            set => throw new System.NotImplementedException();
        }


        internal GridTooltip(UIElement placement_target, ExcelRange range, AnchorSide side, Point nonScaledOffset)
        {
            Range = range;
            Side = side;
            NonScaledOffset = nonScaledOffset;
            Placement = PlacementMode.RelativePoint;
            PlacementTarget = placement_target;
        }

        /// <summary>
        /// Applies the point as offsets immediately, whether open or not, with no adjustment for
        /// side or child size. The horizontal offset ends up as point.X.
        /// </summary>
        public void SetCalculatedAnchorPoint(Point point)
        {
            HorizontalOffset = point.X + 1;
            HorizontalOffset = point.X;
            VerticalOffset = point.Y;
        }
    }

    /// <summary>
    /// Plain storage for anchor data, used as the holder inside the three anchored objects. Its
    /// IsObjectVisible and SetCalculatedAnchorPoint throw NotImplementedException, so only its
    /// auto-properties can be used.
    /// </summary>
    class GridAnchoredObject : IGridAnchoredObject
    {
        public ExcelRange Range { get; set; }

        public Point NonScaledOffset { get; set; }

        public AnchorSide Side { get; set; }

        public bool SizeToRange { get; set; }

        public Rect ContentRect { get; set; }

        public string SheetName { get; set; }

        public bool IsObjectVisible
        {
            get => throw new System.NotImplementedException();
            set => throw new System.NotImplementedException();
        }

        public void SetCalculatedAnchorPoint(Point point)
        {
            throw new System.NotImplementedException();
        }
    }
}
