/*
 * A scroll bar that re-raises its thumb's preview mouse-down and mouse-up events as its own, with
 * itself as sender, so owners can see when a thumb press starts and ends. Its left-button preview
 * override has an empty body, so the base ScrollBar handling of that event does not run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    public class ExcelScrollBar : ScrollBar
    {
        public event MouseButtonEventHandler ThumbPreviewMouseDown;
        public event MouseButtonEventHandler ThumbPreviewMouseUp;


        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // With no PART_Track in the template, track is null and no thumb events get hooked.
            Track track = GetRequiredTemplateChild<Track>("PART_Track");
            Thumb thumb = track?.Thumb;

            if (thumb != null)
            {
                thumb.PreviewMouseDown += Thumb_PreviewMouseDown;
                thumb.PreviewMouseUp += Thumb_PreviewMouseUp;
            }
        }

        private void Thumb_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ThumbPreviewMouseUp?.Invoke(this, e);
        }

        private void Thumb_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ThumbPreviewMouseDown?.Invoke(this, e);
        }

        private T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            DependencyObject childAsDependencyObject = GetTemplateChild(childName);
            return (T)childAsDependencyObject;
        }
    }
}
