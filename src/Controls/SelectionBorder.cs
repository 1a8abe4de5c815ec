/*
 * Control drawn around a cell reference, with templated border parts on its four sides and four
 * corners. OnApplyTemplate hooks each part's preview left-button press to a handler. Each handler
 * makes this control's Index the active reference through the interop library. It then raises
 * GlobalControlEvents.OnReferenceBorderClicked with the side or corner and BoundingBox, and marks
 * the press handled. Index, IsActive and BoundingBox are dependency properties set from outside,
 * and the handlers read Index and BoundingBox at the moment of the press.
 */
using System.Windows;
using System.Windows.Controls;

using Spreadsheet.EventSources;
using Spreadsheet.Views;

namespace Spreadsheet.Controls
{
    [TemplatePart(Name = "wb", Type = typeof(Border))]
    [TemplatePart(Name = "bt", Type = typeof(Border))]
    [TemplatePart(Name = "bl", Type = typeof(Border))]
    [TemplatePart(Name = "br", Type = typeof(Border))]
    [TemplatePart(Name = "bb", Type = typeof(Border))]

    [TemplatePart(Name = "b00", Type = typeof(Border))]
    [TemplatePart(Name = "b02", Type = typeof(Border))]
    [TemplatePart(Name = "b20", Type = typeof(Border))]
    [TemplatePart(Name = "b22", Type = typeof(Border))]
    [TemplatePart(Name = "the_border", Type = typeof(Border))]
    public class SelectionBorder : Control
    {
        /// <summary>
        /// Registered under the name IsActive and backing the IsActive property despite the field's
        /// name. It defaults to false.
        /// </summary>
        public static readonly DependencyProperty SortCommandProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(SelectionBorder),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Defaults to Rect.Empty until a box is set. The press handlers pass it unchanged in the
        /// click event.
        /// </summary>
        public static readonly DependencyProperty BoundingBoxProperty =
           DependencyProperty.Register("BoundingBox", typeof(Rect), typeof(SelectionBorder),
           new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.None));

        static SelectionBorder()
        {
            // Makes the control look up the default style keyed by its own type. That style
            // supplies the template with the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionBorder), new FrameworkPropertyMetadata(typeof(SelectionBorder)));
        }

        /// <summary>
        /// Registered as Index, an unsigned value starting at 0. It is the value handed to the
        /// active-reference call.
        /// </summary>
        public static readonly DependencyProperty IndexCommandProperty =
          DependencyProperty.Register("Index", typeof(uint), typeof(SelectionBorder),
          new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.None));

        public uint Index
        {
            get { return (uint)GetValue(IndexCommandProperty); }
            set { SetValue(IndexCommandProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(SortCommandProperty); }
            set { SetValue(SortCommandProperty, value); }
        }

        public Rect BoundingBox
        {
            get { return (Rect)GetValue(BoundingBoxProperty); }
            set { SetValue(BoundingBoxProperty, value); }
        }

        /// <summary>
        /// The template must contain every named part as a Border; a missing part comes back null,
        /// and adding a handler to it throws. The corners map as b00 top-left, b02 top-right, b20
        /// bottom-left and b22 bottom-right. bt, bb, bl and br are the top, bottom, left and right
        /// sides. wb only gets the main cursor and has no press handler.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ((Border)this.GetRequiredTemplateChild<Border>("b00")).PreviewMouseLeftButtonDown += this.OnMouseDownOnTopLeftBorder;
            ((Border)this.GetRequiredTemplateChild<Border>("b02")).PreviewMouseLeftButtonDown += this.OnMouseDownOnTopRightBorder;
            ((Border)this.GetRequiredTemplateChild<Border>("b20")).PreviewMouseLeftButtonDown += this.OnMouseDownOnBottomLeftBorder;
            ((Border)this.GetRequiredTemplateChild<Border>("b22")).PreviewMouseLeftButtonDown += this.OnMouseDownOnBottomRightBorder;

            ((Border)this.GetRequiredTemplateChild<Border>("bt")).PreviewMouseLeftButtonDown += this.OnMouseDownOnTopBorder;
            ((Border)this.GetRequiredTemplateChild<Border>("bb")).PreviewMouseLeftButtonDown += this.OnMouseDownOnBottomBorder;
            ((Border)this.GetRequiredTemplateChild<Border>("bl")).PreviewMouseLeftButtonDown += this.OnMouseDownOnLeftBorder;
            ((Border)this.GetRequiredTemplateChild<Border>("br")).PreviewMouseLeftButtonDown += this.OnMouseDownOnRightBorder;

            ((Border)this.GetRequiredTemplateChild<Border>("wb")).Cursor = ExcelCursors.MainCursor;
        }

        private void OnMouseDownOnBottomRightBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each handler switches the active reference before raising the event, so listeners
            // run after the switch. The side is the Sides enum member cast to int.
            ExcelLibInterop.ExcelLib.SetActiveReference(this.Index);
            GlobalControlEvents.OnReferenceBorderClicked(this, new ReferernceBorderClickedEventArgs((int)Spreadsheet.ViewModels.ReferenceProperties.Sides.BottomRight, this.BoundingBox));
            // Handling the tunnelling press also marks the paired bubbling mouse-down as handled,
            // so ordinary handlers further on ignore it.
            e.Handled = true;
        }

        private void OnMouseDownOnBottomLeftBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExcelLibInterop.ExcelLib.SetActiveReference(this.Index);
            GlobalControlEvents.OnReferenceBorderClicked(this, new ReferernceBorderClickedEventArgs((int)Spreadsheet.ViewModels.ReferenceProperties.Sides.BottomLeft, this.BoundingBox));
            e.Handled = true;
        }
        private void OnMouseDownOnTopRightBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExcelLibInterop.ExcelLib.SetActiveReference(this.Index);
            GlobalControlEvents.OnReferenceBorderClicked(this, new ReferernceBorderClickedEventArgs((int)Spreadsheet.ViewModels.ReferenceProperties.Sides.TopRight, this.BoundingBox));
            e.Handled = true;
        }

        private void OnMouseDownOnTopLeftBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExcelLibInterop.ExcelLib.SetActiveReference(this.Index);
            GlobalControlEvents.OnReferenceBorderClicked(this, new ReferernceBorderClickedEventArgs((int)Spreadsheet.ViewModels.ReferenceProperties.Sides.TopLeft, this.BoundingBox));
            e.Handled = true;
        }

        private void OnMouseDownOnRightBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExcelLibInterop.ExcelLib.SetActiveReference(this.Index);
            GlobalControlEvents.OnReferenceBorderClicked(this, new ReferernceBorderClickedEventArgs((int)Spreadsheet.ViewModels.ReferenceProperties.Sides.Right, this.BoundingBox));
            e.Handled = true;
        }

        private void OnMouseDownOnLeftBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExcelLibInterop.ExcelLib.SetActiveReference(this.Index);
            GlobalControlEvents.OnReferenceBorderClicked(this, new ReferernceBorderClickedEventArgs((int)Spreadsheet.ViewModels.ReferenceProperties.Sides.Left, this.BoundingBox));
            e.Handled = true;
        }

        private void OnMouseDownOnBottomBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExcelLibInterop.ExcelLib.SetActiveReference(this.Index);
            GlobalControlEvents.OnReferenceBorderClicked(this, new ReferernceBorderClickedEventArgs((int)Spreadsheet.ViewModels.ReferenceProperties.Sides.Bottom, this.BoundingBox));
            e.Handled = true;
        }
        private void OnMouseDownOnTopBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExcelLibInterop.ExcelLib.SetActiveReference(this.Index);
            GlobalControlEvents.OnReferenceBorderClicked(this, new ReferernceBorderClickedEventArgs((int)Spreadsheet.ViewModels.ReferenceProperties.Sides.Top, this.BoundingBox));
            e.Handled = true;
        }

        private void OnPreviewMouseDownOnBorder(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Casts whatever GetTemplateChild finds to T. A missing name yields null, and a part of
        /// another type throws InvalidCastException.
        /// </summary>
        private T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)this.GetTemplateChild(childName);
        }
    }
}
