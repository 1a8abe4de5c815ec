/*
 * Provides a preview image for one built-in cell style, rendered lazily. The first read of Image
 * stores an empty DrawingImage placeholder and queues the render on the application dispatcher.
 * When the render finishes, the field is replaced and PropertyChanged for Image makes bindings
 * read it again and show the rendered image.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ExcelLibInterop;
using MSAppNS;
using MSAppNS.Utils;
using OfficeSuite.Localization;
using Size = System.Windows.Size;

namespace Spreadsheet.ViewModels;

public class CellStyleItemData : INotifyPropertyChanged
{
    private ImageSource img;

    /// <summary>
    /// Read when the queued render runs, not when Image is first read, so a value set in between is
    /// the one rendered.
    /// </summary>
    public BuiltInStyle StyleId { get; internal set; }

    public ImageSource Image
    {
        get
        {
            if (img == null) 
            {
                // The placeholder is stored before queuing, so further reads while the render
                // waits return it and do not queue another render.
                img = new DrawingImage();
                
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    // Renders an 80 by 20 preview, passing the current DPI for both axes.
                    // Right-to-left layout is requested only when a main window exists and flows
                    // right to left.
                    img = ExcelLib.GetPreviewForBuiltinCellStyle(new Size(
                        80, 20),
                        StyleId,
                        UIHelper.GetCurrentDPI(), 
                        UIHelper.GetCurrentDPI(),
                        Application.Current.MainWindow?.FlowDirection == FlowDirection.RightToLeft);
                    
                    // Without this event, bindings would keep showing the empty placeholder.
                    RaisePropertyChanged(nameof(Image));
                }));
            }

            return img;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string property_name)
    { 
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
    }
}
