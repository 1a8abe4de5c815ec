/*
 * Hosts the print preview, wrapping pageScrollZoom in a touch zoom canvas and passing slider
 * changes to the application's Zoom command.
 */
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.EventSources;
using ExcelLibInterop;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : UserControl
    {
        TouchZoomCanvas _zoomCanvas;

        public PrintPreview()
        {
            InitializeComponent();
            _zoomCanvas = new TouchZoomCanvasPageScrollZoom(pageScrollZoom);
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue != e.OldValue)
            {
                // The slider value goes to the command as text in the current culture's format
                // (1.5 becomes "1.5" in many cultures), and the command runs only if CanExecute
                // accepts it.
                string parameter = e.NewValue.ToString();
                if (ExcelApp.ExcelCommands.Zoom.CanExecute(parameter, null))
                {
                    ExcelApp.ExcelCommands.Zoom.Execute(parameter, null);
                }
            }
        }
    }
}
