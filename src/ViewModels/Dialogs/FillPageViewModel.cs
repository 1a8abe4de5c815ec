/*
 * Tracks the fill color chosen on a format dialog's fill page. The starting color comes from the
 * format's pattern, or opaque white when there is no usable fore color. Preset swatches and a
 * custom color editor replace the selected brush. Result turns the choice into a Pattern, or null
 * while the selected brush is still the original instance.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using MSAppNS;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class FillPageViewModel : INotifyPropertyChanged
    {
        private SolidColorBrush originalColor;
        private SolidColorBrush selectedColor;
        private DelegateCommand cmdSetColor;
        private DelegateCommand cmdChooseCustomColor;
        private Pattern original_pattern;

        /// <summary>
        /// Set on every change of selected brush and never reset within this class.
        /// </summary>
        internal bool IsModified { get; set; }

        public SolidColorBrush SelectedColor
        {
            get { return selectedColor; }
            private set
            {
                if (value != selectedColor)
                {
                    IsModified = true;
                    selectedColor = value;
                    RaisePropertyChanged("SelectedColor");
                }
            }
        }

        public ICommand SetColor
        {
            get
            {
                return cmdSetColor ?? (cmdSetColor = new DelegateCommand(p => { DoSetColor(p); }));
            }
        }

        public ICommand ChooseCustomColor
        {
            get
            {
                return cmdChooseCustomColor ?? (cmdChooseCustomColor = new DelegateCommand(p => { DoChooseCustomColor(p); }));
            }
        }

        public Pattern Result
        {
            get
            {
                // Compares brush references, so picking a swatch of the same color still yields a
                // new Pattern because it is a different brush object.
                if (originalColor == selectedColor)
                    return null;

                Pattern res = new Pattern();
                // Transparent maps to a pattern of type none; any other color becomes a solid
                // pattern with that fore color.
                if (selectedColor.Color == Colors.Transparent)
                {
                    res.Type = EPatternType.ePatternNone;
                }
                else
                {
                    res.ForeColor = selectedColor.Color;
                    res.Type = EPatternType.ePatternSolid;
                }
                return res;
            }
        }

        public FillPageViewModel(Format data)
        {
            original_pattern = data.Pattern;
            // A missing pattern, a pattern with no fore color, or one of type none all start the
            // page at opaque white.
            if (data.Pattern != null && data.Pattern.ForeColor.HasValue && data.Pattern.Type != EPatternType.ePatternNone)
            {
                originalColor = new SolidColorBrush(data.Pattern.ForeColor.Value);
            }
            else
            {
                originalColor = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            }
            // Same instance as originalColor, which is why Result returns null until another brush
            // is selected.
            selectedColor = originalColor;
        }

        private void DoChooseCustomColor(object p)
        {
            var dlg = new ColorEditorDialog(SelectedColor.Color);
            // The color is taken only when the editor closes with a true result.
            if (dlg.ShowDialog() == true && dlg.DialogResult.HasValue && dlg.DialogResult == true)
            {
                SelectedColor = new SolidColorBrush(dlg.SelectedColor);
            }
        }

        private void DoSetColor(object p)
        {
            var brush = p as SolidColorBrush;
            // Parameters that are not a SolidColorBrush are ignored.
            if (brush != null)
            {
                SelectedColor = brush;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



    }
}
