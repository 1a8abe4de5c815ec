/*
 * Supplies a list of sixteen color schemes for a picker, and each scheme can raise global
 * preview-start and preview-cancel events. ColorSchemesViewModel builds the list in its
 * constructor. ColorScheme carries six accent colors and an Id that names it in preview requests.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using Spreadsheet.EventSources;
using MSAppNS;

namespace Spreadsheet.ViewModels
{
    public class ColorScheme
    {
        /// <summary>
        /// A public field rather than a property, so WPF data binding cannot read it;
        /// PreviewCommand reads it in code.
        /// </summary>
        public uint Id;
        public Color Accent1 { get; set; }
        public Color Accent2 { get; set; }
        public Color Accent3 { get; set; }
        public Color Accent4 { get; set; }
        public Color Accent5 { get; set; }
        public Color Accent6 { get; set; }

        /// <summary>
        /// Each get returns a new command. Executing it ignores the parameter and asks listeners to
        /// preview the chart with ColorIndex set to this scheme's Id.
        /// </summary>
        public ICommand PreviewCommand
        {
            get
            {
                return new DelegateCommand((arg) =>
                {
                    GlobalControlEvents.OnChartPreviewRequested(this, new Spreadsheet.EventSources.ChartPreviewEventArgs() { ColorIndex = Id } );
                });
            }
        }

        /// <summary>
        /// Also new on each get; it tells listeners to drop any active preview.
        /// </summary>
        public ICommand EndPreviewCommand
        {
            get
            {
                return new DelegateCommand((arg) =>
                {
                    GlobalControlEvents.OnChartPreviewCanceled(this, EventArgs.Empty);
                });
            }
        }
    }

    public class ColorSchemesViewModel : INotifyPropertyChanged
    {
        #region Private members
        private List<ColorScheme> color_schemes;
        #endregion

        #region Public members
        public List<ColorScheme> ColorSchemes
        {
            get { return color_schemes; }
        }

        #endregion

        #region Construction / Initialization
        public ColorSchemesViewModel()
        {
            UpdateColors();
        }

        public void Initialize(ExcelViewModel parent)
        {
        }

        public void Shutdown(ExcelViewModel parent)
        {
        }
        #endregion

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;


        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Produces Ids 0 through 15 with every accent set to red. The list is replaced rather than
        /// updated in place, which is why ColorSchemes is announced.
        /// </summary>
        private void UpdateColors()
        {
            color_schemes = new List<ColorScheme>();
            for (uint i = 0; i < 16; i++)
            {
                color_schemes.Add(new ColorScheme() { Accent1 = Colors.Red, Accent2 = Colors.Red, Accent3 = Colors.Red, Accent4 = Colors.Red, Accent5 = Colors.Red, Accent6 = Colors.Red, Id = i });
            }
            RaisePropertyChanged("ColorSchemes");
        }
    }
}
