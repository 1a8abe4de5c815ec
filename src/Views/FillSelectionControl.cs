/*
 * Draws the marquee for a fill drag on a canvas. A border surrounds the fill rectangle, and a
 * semi-transparent white wash covers the initial selection when the fill does not contain it.
 * Changes to either rectangle move the control so its top-left sits two pixels before the fill
 * rectangle, then request a new measure. Measure sizes the control to the fill area plus padding.
 * Arrange rebuilds the stream geometries in local coordinates, and OnRender draws whatever
 * geometry arrange last produced.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Spreadsheet.Views
{
    public class FillSelectionControl : Control
    {
        /// <summary>
        /// Both rectangles are in canvas coordinates. Setting either one invalidates measure,
        /// arrange and the parent's arrange.
        /// </summary>
        public static readonly DependencyProperty InitialSelectionProperty;
        public static readonly DependencyProperty FillSelectionProperty;

        /// <summary>
        /// Two-pixel pen from BorderBrush. It is created in OnApplyTemplate and rebuilt on every
        /// arrange so later brush changes take effect.
        /// </summary>
        private Pen borderPen;

        Rect initialSelectionBoundingBox;
        Rect fillSelectionBoundingBox;
        StreamGeometry fillGeometry;
        StreamGeometry borderGeometry;
        StreamGeometry insideBorderGeometry;

        static FillSelectionControl()
        {
            InitialSelectionProperty = DependencyProperty.Register("InitialSelection", typeof(Rect), typeof(FillSelectionControl),
                    new FrameworkPropertyMetadata(new Rect(0, 0, 0, 0),
                        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange,
                        new PropertyChangedCallback(OnInitialSelectionPropertyChanged)));

            FillSelectionProperty = DependencyProperty.Register("FillSelection", typeof(Rect), typeof(FillSelectionControl),
                    new FrameworkPropertyMetadata(new Rect(0, 0, 0, 0),
                        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange,
                        new PropertyChangedCallback(OnFillSelectionPropertyChanged)));
            // Points the default style key at this type so the theme style for the control is
            // applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FillSelectionControl), new FrameworkPropertyMetadata(typeof(FillSelectionControl)));
        }

        /// <summary>
        /// Geometries start empty so OnRender can draw before the first arrange.
        /// </summary>
        public FillSelectionControl()
        {
            fillGeometry = new StreamGeometry();
            borderGeometry = new StreamGeometry();
            insideBorderGeometry = new StreamGeometry();
        }

        public Rect InitialSelection
        {
            get
            {
                return (Rect)GetValue(InitialSelectionProperty);
            }
            set
            {
                SetValue(InitialSelectionProperty, value);
            }
        }

        public Rect FillSelection
        {
            get
            {
                return (Rect)GetValue(FillSelectionProperty);
            }
            set
            {
                SetValue(FillSelectionProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            borderPen = new Pen(this.BorderBrush, 2);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Drawn in order: outer border, the one-pixel white inner border, then the translucent
            // white fill over the initial selection area.
            drawingContext.DrawGeometry(null, borderPen, borderGeometry);
            drawingContext.DrawGeometry(null, new Pen(Brushes.White, 1), insideBorderGeometry);
            drawingContext.DrawGeometry(new SolidColorBrush(Color.FromArgb(192, 255, 255, 255)), null, fillGeometry);
        }

        /// <summary>
        /// Truncates the fill position and moves the control two pixels up and left to leave room
        /// for the border. A Left of 10.6 puts the control at 8. Empty fill rectangles leave the
        /// position unchanged.
        /// </summary>
        protected void UpdatePosition()
        {
            if (FillSelection.IsEmpty == false)
            {
                Canvas.SetLeft(this, (int)FillSelection.Left - 2);
                Canvas.SetTop(this, (int)FillSelection.Top - 2);
                this.InvalidateMeasure();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Starts from the base measure; without a fill rectangle only the initial-selection
            // adjustment below applies.
            Size result = base.MeasureOverride(availableSize);

            if (FillSelection.IsEmpty == false)
            {
                Size requiredSize = FillSelection.Size;
                // Adds 4 pixels of padding plus the fraction lost when truncating the position,
                // then truncates. Width 100 at Left 10.6 gives 104.6, which becomes 104.
                requiredSize.Width += 4 + FillSelection.Left - (int)FillSelection.Left;
                requiredSize.Height += 4 + FillSelection.Top - (int)FillSelection.Top;
                requiredSize.Width = (int)requiredSize.Width;
                requiredSize.Height = (int)requiredSize.Height;
                // With some space offered, the size is clipped to it; with zero space in both
                // directions, the full required size is used.
                if (availableSize.Width > 0 || availableSize.Height > 0)
                {
                    result.Width = requiredSize.Width < availableSize.Width ? requiredSize.Width : availableSize.Width;
                    result.Height = requiredSize.Height < availableSize.Height ? requiredSize.Height : availableSize.Height;
                }
                else
                {
                    result = requiredSize;
                }
            }

            // An initial selection outside the fill grows the size: an overlapping one sets a
            // minimum of its own size, and a separate one adds its size.
            if (InitialSelection.IsEmpty == false)
            {
                if (FillSelection.Contains(InitialSelection) == false)
                {
                    if (FillSelection.IntersectsWith(InitialSelection))
                    {
                        result.Width = Math.Max(result.Width, InitialSelection.Width);
                        result.Height = Math.Max(result.Height, InitialSelection.Height);
                    }
                    else
                    {
                        result.Width += InitialSelection.Width;
                        result.Height += InitialSelection.Height;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds one closed, stroked rectangle figure starting at the top-left and running
        /// clockwise; filled decides whether it takes part in fills.
        /// </summary>
        protected void DrawRectInContext(Rect r, StreamGeometryContext context, bool filled)
        {
            context.BeginFigure(r.TopLeft, filled, true);
            context.PolyLineTo(new List<Point> { r.TopRight, r.BottomRight, r.BottomLeft }, true, false);
        }

        /// <summary>
        /// Rebuilds all three geometries for the current rectangles. Zero or negative arrange
        /// bounds return early and keep the previous geometry.
        /// </summary>
        protected void ArrangeSelectionBox(Point origin, Size arrangeBounds)
        {
            if (arrangeBounds.Width <= 0 || arrangeBounds.Height <= 0)
            {
                return;
            }

            borderPen = new Pen(this.BorderBrush, 2);
            // Half the pen width, used to pull the outline inward so the whole stroke stays inside
            // the control.
            double pixelOffset = borderPen.Thickness / 2;

            StreamGeometryContext borderContext = borderGeometry.Open();

            // Fill size plus 3, at least 1. Width 100 gives 103; after deflating by 1 on each side
            // the outline runs from x 1 to 102.
            double width = FillSelection.Width + 4 - 1;
            width = width > 0 ? width : 1;
            double height = FillSelection.Height + 4 - 1;
            height = height > 0 ? height : 1;
            Rect selRect = new Rect(origin.X, origin.Y, width, height);
            selRect.Inflate(-pixelOffset, -pixelOffset);

            DrawRectInContext(selRect, borderContext, false);
            borderContext.Close();
            // Opening and closing the inner-border geometry without drawing leaves it empty, so
            // the white one-pixel pen draws nothing.
            borderContext = insideBorderGeometry.Open();
            borderContext.Close();

            if (InitialSelection.IsEmpty == false && FillSelection.Contains(InitialSelection) == false)
            {
                StreamGeometryContext fillContext = fillGeometry.Open();
                // The first figure is the initial selection moved from canvas to local coordinates
                // by subtracting the control's canvas offset.
                Rect insideSelRect = InitialSelection;
                insideSelRect.IntersectsWith(FillSelection);
                insideSelRect.X -= Canvas.GetLeft(this);
                insideSelRect.Y -= Canvas.GetTop(this);
                DrawRectInContext(insideSelRect, fillContext, true);

                // The second figure is the same translated initial selection clipped to the border
                // rectangle.
                insideSelRect = selRect;
                Rect insideSelRect2 = InitialSelection;
                insideSelRect2.X -= Canvas.GetLeft(this);
                insideSelRect2.Y -= Canvas.GetTop(this);
                insideSelRect.Intersect(insideSelRect2);
                DrawRectInContext(insideSelRect, fillContext, true);
                fillContext.Close();
            }
            else
            {
                // A fresh, empty geometry removes any earlier wash when the fill contains the
                // initial selection or there is none.
                fillGeometry = new StreamGeometry();
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size result = base.ArrangeOverride(arrangeBounds);

            // Geometry is built with a local origin of 0,0, matching the translated coordinates
            // used inside ArrangeSelectionBox.
            ArrangeSelectionBox(new Point(0, 0), arrangeBounds);   

            return result;
        }

        /// <summary>
        /// Stores the new initial rectangle and repositions the control on the canvas.
        /// </summary>
        static void OnInitialSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as FillSelectionControl;
            that.initialSelectionBoundingBox = (Rect)e.NewValue;
            that.UpdatePosition();
        }

        /// <summary>
        /// Stores the new fill rectangle and repositions the control, which also triggers a new
        /// measure.
        /// </summary>
        static void OnFillSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as FillSelectionControl;
            that.fillSelectionBoundingBox = (Rect)e.NewValue;
            that.UpdatePosition();
        }
    }
}
