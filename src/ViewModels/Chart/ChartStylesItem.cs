/*
 * Holds one chart style's preview image for a style gallery and renders it lazily. Invalidate
 * marks the image stale and notifies the view. When the view then reads Image, the getter queues a
 * render at application-idle priority. Only the most recent queued request renders, and only while
 * previews are not aborted and the owner reports a selected chart.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartStylesItem : INotifyPropertyChanged
    {
        ImageSource _image;
        bool _invalid;
        /// <summary>
        /// Counts preview requests; each queued render compares its own number with this counter to
        /// tell whether a newer request has replaced it.
        /// </summary>
        ulong _previewRequest;

        private DocumentLibrary.IChartEditor _chartEditor;
        private ChartStylesViewModel _owner;

        public ChartStylesItem(DocumentLibrary.IChartEditor chartEditor, ChartStylesViewModel owner)
        {
            // StyleIndex starts at 1 until the caller sets it.
            this.StyleIndex = 1;
            _chartEditor = chartEditor;
            _owner = owner;
        }

        public int StyleId { get; set; }
        public int StyleIndex { get; set; }
        public string AutomationId { get; set; }
        public bool AbortPreview { get; set; }

        public ImageSource Image
        {
            get
            {
                // The current, possibly stale image is returned at once; the new one arrives later
                // through the setter and its notification.
                if (_invalid)
                {
                    GeneratePreview();
                }

                return _image;
            }
            set
            {
                if (_image != value)
                {
                    _image = value;
                    RaisePropertyChanged("Image");
                }
            }
        }

        internal void Invalidate()
        {
            _invalid = true;
            RaisePropertyChanged("Image");
        }

        internal void GeneratePreview()
        {
            _invalid = false;
            // For example, two invalidations read in a row queue requests 1 and 2; when request 1
            // runs, 1 < 2, so it returns and only request 2 renders.
            var my_prev_req = ++_previewRequest;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() =>
                {
                    if (AbortPreview || my_prev_req < _previewRequest || !(_owner?.IsChartSelected ?? false))
                    {
                        return;
                    }
                    // Renders an 80 by 52 preview of StyleIndex at the current DPI and assigns it
                    // through Image, which notifies the view only when the reference changes.
                    Image = MSAppNS.Utils.ShapeEditingExtensions.ToImageSource(
                    _chartEditor.getChartStylePreview((uint)StyleIndex, 80, 52, MSAppNS.Utils.UIHelper.GetCurrentDPI()),
                    null);
                }));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string property_name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
    }
}
