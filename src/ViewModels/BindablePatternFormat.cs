/*
 * Exposes a Pattern record with back color, fore color and pattern type as a bindable view model.
 * The setters write the record and raise PropertyChanged. Set swaps in a whole record and raises
 * only the names whose fields differ. ForeColorOrDefault is computed from Type and ForeColor.
 * Initialize and Shutdown are empty virtual hooks that take the parent ExcelViewModel.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Implements a property pattern view model
    /// </summary>
    public class BindablePatternFormat : IPatternFormat, IBaseViewModel, INotifyPropertyChanged
    {

        /// <summary>
        /// Starts as an empty Pattern, so getters called before any Set read its unset fields.
        /// </summary>
        private Pattern data = new Pattern();

        /// <summary>
        /// The data that describes the pattern format
        /// </summary>
        protected Pattern Data
        {
            get { return data; }
            set { Set(value); }
        }


        public Color BackColor
        {
            // .Value throws InvalidOperationException while BackColor is unset. ForeColor behaves
            // the same way, whereas Type falls back to its default.
            get { return data.BackColor.Value; }
            set
            {
                if (data.BackColor != value)
                {
                    data.BackColor = value;
                    OnPropertyChanged("BackColor");
                }
            }
        }

        public Color ForeColorOrDefault
        {
            get
            {
                // White is returned when Type is default(EPatternType) or when ForeColor is unset.
                // Otherwise the stored fore color is returned.
                if (Type != default(EPatternType))
                {
                    return Data.ForeColor.GetValueOrDefault(Colors.White);
                }
                return Colors.White;
            }
        }
        public Color ForeColor
        {
            get { return data.ForeColor.Value; }
            set
            {
                if (data.ForeColor != value)
                {
                    data.ForeColor = value;
                    OnPropertyChanged("ForeColor");
                    OnPropertyChanged("ForeColorOrDefault");
                }
            }
        }

        public EPatternType Type
        {
            get { return data.Type.GetValueOrDefault(); }
            set
            {
                if (data.Type != value)
                {
                    data.Type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Initialize(ExcelViewModel parent)
        {
        }

        public virtual void Shutdown(ExcelViewModel parent)
        {
        }

        public void Set(Pattern data)
        {
            // When the same record is passed again, nothing is tracked. ForeColorOrDefault is
            // still raised below.
            if (this.data != data)
            {
                var changeTracker = new PropertyChangeTracker();

                // Each comparison runs against the old record, so it must happen before this.data
                // is replaced.
                changeTracker.Track("BackColor", (this.data.BackColor != data.BackColor));
                changeTracker.Track("ForeColor", (this.data.ForeColor != data.ForeColor));
                changeTracker.Track("Type", (this.data.Type != data.Type));

                this.data = data;

                foreach (string name in changeTracker.updatedProperties)
                    OnPropertyChanged(name);
            }
            // Raised unconditionally because it depends on both Type and ForeColor.
            OnPropertyChanged("ForeColorOrDefault");
        }

        /// <summary>
        /// Raises the property changed notification.
        /// </summary>
        /// <param name="name">The name of the changed property.</param>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
