/*
 * Wraps one ExcelLibInterop.Border whose fields are nullable, exposing them as non-nullable
 * bindable values. An unset field reads as its type's default. Property setters notify only on
 * real changes. Set(IBorderFormat) copies through those setters, while Set(Border) swaps the whole
 * object and notifies for each field that differs. IsSame compares the effective values.
 */
using ExcelLibInterop;
using System.ComponentModel;
using System.Windows.Media;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
    public class BindableBorderFormatBase : IBorderFormat, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ExcelLibInterop.Border border = new ExcelLibInterop.Border();

        public System.Windows.Media.Color Color
        {
            get
            {
                // An unset color reads as new Color(), with all channels zero.
                return border.Color ?? new System.Windows.Media.Color();
            }
            set
            {
                var current = border.Color;
                // An unset field always counts as different. Assigning the default to an unset
                // border still stores it and raises a notification.
                if (current == null || current.GetValueOrDefault() != value)
                {
                    border.Color = value;
                    OnPropertyChanged("Color");
                }
            }
        }

        public EBorderStyle Style
        {
            get
            {
                return border.Style ?? default(EBorderStyle);
            }
            set
            {
                var current = border.Style;
                if (current == null || current.GetValueOrDefault() != value)
                {
                    border.Style = value;
                    OnPropertyChanged("Style");
                }
            }
        }

        public EBorderWeight Weight
        {
            get
            {
                return border.Weight ?? default(EBorderWeight);
            }
            set
            {
                var current = border.Weight;
                if (current == null || current.GetValueOrDefault() != value)
                {
                    border.Weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        public void Set(IBorderFormat data)
        {
            // Copies through the setters, so each differing field raises its own notification in
            // the order Style, Weight, Color.
            Style = data.Style;
            Weight = data.Weight;
            Color = data.Color;
        }

        public void Set(ExcelLibInterop.Border data)
        {
            var tracker = new PropertyChangeTracker();

            // A null argument becomes an empty Border, so any previously set field compares as
            // changed and notifies.
            if (data == null)
                data = new ExcelLibInterop.Border();

            tracker.Track("Style", this.border.Style != data.Style);
            tracker.Track("Weight", this.border.Weight != data.Weight);
            tracker.Track("Color", this.border.Color != data.Color);

            this.border = data;

            foreach (var upd in tracker.updatedProperties)
                OnPropertyChanged(upd);
        }

        /// <summary>
        /// Getters resolve unset fields to defaults, so an unset Style equals a default Style here
        /// even though Set(Border) would see them as different.
        /// </summary>
        public bool IsSame(IBorderFormat other)
        {
            return (Style == other.Style && Weight == other.Weight && Color == other.Color);
        }

        public bool IsSame(ExcelLibInterop.Border other)
        {
            return (Style == other.Style && Weight == other.Weight && Color == other.Color);
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
