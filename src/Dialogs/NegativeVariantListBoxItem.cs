/*
 * Bindable list item for a negative-number display variant, holding its text, format pattern and
 * brush color and raising PropertyChanged when one of those three changes.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Spreadsheet.Dialogs
{
    public class NegativeVariantListBoxItem : INotifyPropertyChanged
    {
        private string text;
        private string pattern;
        private SolidColorBrush color;

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Notification is raised only when the value actually differs, compared as string
                // values, so assigning the same text again is silent.
                if (value != text)
                {
                    text = value;
                    this.OnPropertyChange("Text");
                }
            }
        }

        public string Pattern
        {
            get
            {
                return pattern;
            }
            set
            {
                if (value != pattern)
                {
                    pattern = value;
                    this.OnPropertyChange("Pattern");
                }
            }
        }

        public SolidColorBrush Color
        {
            get
            {
                return color;
            }
            set
            {
                // Brushes are compared by reference here, so a different brush instance with the
                // same color still raises a change.
                if (value != color)
                {
                    color = value;
                    this.OnPropertyChange("Color");
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, AutomationId raises no change notification.
        /// </summary>
        public string AutomationId { get; set; }

        private void OnPropertyChange(string v)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(v));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
