/*
 * Draws a horizontal character ruler and converts between x positions and character positions.
 * Conversions go through a RulerCoordMapper built from RulerFontFamily and RulerFontSize.
 * EnsureMapper runs before each conversion and before measuring, so results follow the current
 * ruler font. OnRender walks character positions with AsCoord and draws a tick for each one, with
 * longer ticks every 5 and a number every 10. The labels and the two part heights use the
 * control's own FontFamily and FontSize.
 */
using Spreadsheet.ValueConverters;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Controls
{
    class Ruler : Control
    {

        public static readonly DependencyProperty RulerFontSizeProperty =
            DependencyProperty.Register("RulerFontSize", typeof(double), typeof(Ruler),
            new FrameworkPropertyMetadata(12.0, FrameworkPropertyMetadataOptions.None));
        public static readonly DependencyProperty RulerFontFamilyProperty =
            DependencyProperty.Register("RulerFontFamily", typeof(FontFamily), typeof(Ruler),
            new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.None));


        /// <summary>
        /// Converter used by AsCharPos, AsCoord and MeasureOverride. The font setters set it to
        /// null and EnsureMapper replaces it.
        /// </summary>
        RulerCoordMapper mapper; //shall be generated on demand




        [Bindable(true)]
        public FontFamily RulerFontFamily
        {
            get { return (FontFamily)GetValue(RulerFontFamilyProperty); }
            set
            {
                SetValue(RulerFontFamilyProperty, value);
                mapper = null;
            }
        }
        [Bindable(true)]
        public double RulerFontSize
        {
            get { return (double)GetValue(RulerFontSizeProperty); }
            set
            {
                SetValue(RulerFontSizeProperty, value);
                mapper = null;
            }
        }


        public int AsCharPos(double x)
        {
            EnsureMapper();
            return mapper.AsCharPos(x);
        }

        public double AsCoord(int charPos)
        {
            EnsureMapper();
            return mapper.AsCoord(charPos);
        }


        /// <summary>
        /// Moves x onto the coordinate of the character position the mapper assigns to it, by
        /// converting to a character index and back, so dragged arrows land on character
        /// boundaries.
        /// </summary>
        public double Snap(double x)
        {
            return AsCoord(AsCharPos(x));
        }

        /// <summary>
        /// Height of the digit 0 in the control's FontFamily and FontSize at the current DPI,
        /// rounded to whole units. BottomPartHeight computes the same value.
        /// </summary>
        public double TopPartHeight
        {
            get
            {

                Typeface tf = new Typeface(this.FontFamily.Source);
                CultureInfo culture = CultureInfo.GetCultureInfo("en-us");
                FormattedText tmpTxt= new FormattedText("0", culture, this.FlowDirection, tf, this.FontSize, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
               return  Math.Round(tmpTxt.Height);
            }
        }
        public double BottomPartHeight
        {
            get
            {
                Typeface tf = new Typeface(this.FontFamily.Source);
                CultureInfo culture = CultureInfo.GetCultureInfo("en-us");
                FormattedText tmpTxt = new FormattedText("0", culture, this.FlowDirection, tf, this.FontSize, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                return Math.Round(tmpTxt.Height);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            EnsureMapper();
            // The desired width is the two text heights added together. The desired height is 1000
            // times the mapper's size for one character.
            return new Size(TopPartHeight+BottomPartHeight, mapper.AsSize(1) * 1000);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(this.Background, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
            double pix2dip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            // Pen width is the left border thickness divided by pixels per DIP. A thickness of 1
            // at 1.5 pixels per DIP gives a line about 0.67 wide.
            var pen = new Pen(BorderBrush, BorderThickness.Left / pix2dip);
            Typeface tf = new Typeface(this.FontFamily.Source);
            CultureInfo culture = CultureInfo.GetCultureInfo("en-us");

            FormattedText tmpTxt = new FormattedText("0", culture, this.FlowDirection, new Typeface(this.RulerFontFamily.Source), this.RulerFontSize, Brushes.Black, pix2dip);
            // The digit width is scaled by the horizontal factor of RenderTransform, and half of
            // it is only the starting x; the loop overwrites x before the first line is drawn.
            var textPanelW2=tmpTxt.Width*RenderTransform.Value.M11;
            var textPanelH = tmpTxt.Height;

            // x location and y stop point
            //    x            y
            Point p1 = new Point(textPanelW2 / 2, 6 * textPanelH);
            Point p2 = new Point(textPanelW2 / 2, 0);
            Point t = new Point(textPanelW2 / 2, 0);

            // The test reads the x set in the previous pass, so the first tick at or beyond
            // ActualWidth is still drawn before the loop ends.
            for (int i = 0; p1.X < this.ActualWidth; i++)
            {

                // Each tick runs from y = 6 text heights up to its stop point. Every fifth tick
                // stops a full text height above Height and the others stop half a text height
                // above it. With Height 40 and text height 16, tick 5 stops at 24 and tick 3 stops
                // at 32.
                p1.X = p2.X = AsCoord(i);
                //only major axis should have values


                p2.Y = i % 5 == 0 ? this.Height - textPanelH : this.Height - textPanelH / 2;
                if (i % 10 == 0)
                {
                    // Every tenth tick gets its number at the top, centred by shifting it left by
                    // half the label width.
                    tmpTxt = new FormattedText(i.ToString(), culture, this.FlowDirection, tf, FontSize, Brushes.Black, pix2dip);
                    t.X = p2.X - tmpTxt.Width / 2;
                    t.Y = 0;
                    drawingContext.DrawText(tmpTxt, t);

                }
                drawingContext.DrawLine(pen, p1, p2);

            }
            // A base line runs along y = Height across the full rendered width.
            drawingContext.DrawLine(pen, new Point(0, this.Height), new Point(this.ActualWidth, this.Height));
        }

        private void EnsureMapper()
        {
            // Builds a new mapper on each call from the current RulerFontFamily name and
            // RulerFontSize, replacing any existing one.
            this.mapper = new RulerCoordMapper()
            {
                FontName = this.RulerFontFamily.Source,
                FontSize = this.RulerFontSize
            };
        }

    }
}
