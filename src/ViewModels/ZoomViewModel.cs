using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using ExcelApp;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The sheet zoom as a factor (1 is 100%). The view follows changes of Zoom and reports its
    /// own zoom back here; command arguments come as strings in the current culture.
    /// </summary>
    public class ZoomViewModel : INotifyPropertyChanged
    {
        const double MinZoom = 0.1;
        const double MaxZoom = 4.0;
        const double Step = 0.1;

        double zoom = 1.0;

        public event PropertyChangedEventHandler PropertyChanged;

        public double Zoom
        {
            get => zoom;
            set
            {
                value = Math.Clamp(value, MinZoom, MaxZoom);
                if (value != zoom)
                {
                    zoom = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Zoom)));
                }
            }
        }

        /// <summary>
        /// ChangeZoom carries the step as its argument; IncreaseZoom/ZoomIn and DecreaseZoom/ZoomOut
        /// move by one fixed step.
        /// </summary>
        internal void DoChangeZoom(object sender, ExecutedRoutedEventArgs e)
        {
            double step = e.Command == ExcelCommands.DecreaseZoom || e.Command == ExcelCommands.ZoomOut ? -Step : Step;
            if (e.Command == ExcelCommands.ChangeZoom && !TryRead(e.Parameter, out step))
                return;
            Zoom += step;
        }

        internal void DoSetZoom(object sender, ExecutedRoutedEventArgs e)
        {
            if (TryRead(e.Parameter, out double value))
                Zoom = value;
        }

        internal void CanChangeZoom(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.HasDocument && !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
        }

        static bool TryRead(object parameter, out double value)
        {
            return double.TryParse(parameter?.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }
    }
}
