/*
 * Holds one layout entry in the chart layout gallery: its layout number, a preview image, and the
 * tooltip title and description. Previews are built lazily. Reading Image while the item is marked
 * invalid schedules the rendering on the dispatcher at idle priority. That queued work renders the
 * preview and fills in the tooltip text. Invalidate marks the item stale and clears the image, so
 * the next read schedules a new render.
 */
using MSAppNS.Utils;
using OfficeSuite.Localization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels.Chart
{
    public class PredefinedChartLayoutItem : System.ComponentModel.INotifyPropertyChanged
    {

        public PredefinedChartLayoutItem(DocumentLibrary.IChartEditor chartEditor)
        {
            // Index starts at 1 and the item starts invalid, so the first read of Image schedules
            // a preview.
            Index = 1;
            _image = null;
            _invalid = true;
            _chartEditor = chartEditor;
        }

        public bool AbortPreview { get; set; }

        public uint Index { get; set; }

        private ImageSource _image;

        public ImageSource Image
        {
            get
            {
                // GeneratePreview clears the flag right away, so repeated reads before the render
                // finishes queue only one render. Until then the old or null image is returned.
                if (_invalid)
                    GeneratePreview(_chartEditor);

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

        private string _tooltipTitle;
        public string ToolTipTitle
        {
            get
            {
                return _tooltipTitle;
            }

            set
            {
                if (_tooltipTitle != value)
                {
                    _tooltipTitle = value;
                    RaisePropertyChanged("ToolTipTitle");
                }
            }
        }

        private string _tooltipDescription;
        public string ToolTipDescription
        {
            get
            {
                return _tooltipDescription;
            }

            set
            {
                if (_tooltipDescription != value)
                {
                    _tooltipDescription = value;
                    RaisePropertyChanged("ToolTipDescription");
                }
            }
        }

        private bool _invalid;
        private DocumentLibrary.IChartEditor _chartEditor;

        internal void Invalidate(DocumentLibrary.IChartEditor chartEditor)
        {
            _chartEditor = chartEditor;
            _invalid = true;
            // Clearing the image raises a change, so a bound view reads Image again and triggers
            // regeneration. If the image was already null, no event is raised and nothing is
            // scheduled until Image is next read.
            Image = null;
        }

        internal void GeneratePreview(DocumentLibrary.IChartEditor chartEditor)
        {
            _invalid = false;
            // Because of ApplicationIdle priority, the render runs after pending UI work. The
            // conditions are checked only when it runs, so setting AbortPreview before then skips
            // it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
            (System.Action)delegate
            {
                // A layout is rendered only while a chart is selected and Index is below the
                // editor's layout count. With a count of 3, Index values 0 to 2 render.
                if (!AbortPreview && chartEditor.hasChartSelection() && chartEditor.getChartLayoutsCount() > Index)
                {
                    int dpi = UIHelper.GetCurrentDPI();
                    // The preview is rendered at 60 by 60 using the screen's current DPI.
                    DocumentLibrary.SkBitmapWrapper preview = chartEditor.getChartLayoutPreview(Index, 60.0, 60.0, dpi);
                    Image = preview.ToImageSource();
                    ToolTipTitle = string.Format(LocalizersRegistry.Localize("ttChartLayoutTooltip"), Index);
                    string toolTip = string.Empty;
                    foreach (string line in chartEditor.getChartLayoutTooltip(Index))
                    {
                        // Each localized tooltip line after the first is preceded by a newline, so
                        // three lines give two line breaks.
                        if (!string.IsNullOrEmpty(toolTip))
                        {
                            toolTip += "\n";
                        }
                        toolTip += LocalizersRegistry.Localize(line);
                    }
                    ToolTipDescription = toolTip;
                }
            });
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

    }
}
