/*
 * Wraps a Format record so bindings can observe it, and raises a change notification named after
 * each property that a write alters. Single properties change through their setters, which write
 * into the shared data field. A whole Format is swapped in through Set, which compares each part
 * of the old and new records before replacing the field. It then notifies once per name that the
 * tracker reports.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Interfaces;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Bindables
{
    public class BindableFormat : IFormat, INotifyPropertyChanged
    {

        #region Binding Notifications
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers PropertyChanged is null, so the check keeps the event from being
        /// invoked in that case.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Properties
        public ExcelLibInterop.Alignment Alignment
        {
            get { return data.Alignment; }
            // Writes straight into the wrapped Format and notifies only when the != comparison
            // reports a difference, so assigning the current value raises nothing.
            set
            {
                if (data.Alignment != value)
                {
                    data.Alignment = value;
                    OnPropertyChanged("Alignment");
                }
            }
        }
        public Borders Borders
        {
            get { return data.Borders; }
            set
            {
                if (data.Borders != value)
                {
                    data.Borders = value;
                    OnPropertyChanged("Borders");
                }
            }
        }
        public Font Font
        {
            get { return data.Font; }
            set
            {
                if (data.Font != value)
                {
                    data.Font = value;
                    OnPropertyChanged("Font");
                }
            }
        }
        public Pattern Pattern
        {
            get { return data.Pattern; }
            set
            {
                if (data.Pattern != value)
                {
                    data.Pattern = value;
                    OnPropertyChanged("Pattern");
                }
            }
        }
        public Protection Protection
        {
            get { return data.Protection; }
            set
            {
                if (data.Protection != value)
                {
                    data.Protection = value;
                    OnPropertyChanged("Protection");
                }
            }
        }
        public ExcelLibInterop.NumberFormat NumberFormat
        {
            get { return data.NumberFormat; }
            set
            {
                if (data.NumberFormat != value)
                {
                    data.NumberFormat = value;
                    OnPropertyChanged("NumberFormat");
                }
            }
        }
        #endregion

        /// <summary>
        /// If the same record is passed in, nothing happens and no notifications are sent.
        /// </summary>
        public void Set(Format data)
        {
            if (this.data != data)
            {
                // The differences are measured against the old record before it is replaced,
                // because after the assignment both sides would be the same object.
                PropertyChangeTracker changeTracker = new PropertyChangeTracker();
                changeTracker.Track("Alignment", this.data.Alignment != data.Alignment);
                changeTracker.Track("Borders", this.data.Borders != data.Borders);
                changeTracker.Track("Font", this.data.Font != data.Font);
                changeTracker.Track("Pattern", this.data.Pattern != data.Pattern);
                changeTracker.Track("Protection", this.data.Protection != data.Protection);
                changeTracker.Track("NumberFormat", this.data.NumberFormat != data.NumberFormat);

                // The record is swapped before any notification goes out, so handlers that read
                // the properties see the new values.
                this.data = data;
                // Only the names held in updatedProperties are raised, one event per name, in the
                // order they were tracked.
                foreach (string property in changeTracker.updatedProperties)
                    OnPropertyChanged(property);
            }
        }

        /// <summary>
        /// Starts as an empty Format so the getters work before Set is ever called.
        /// </summary>
        private Format data = new Format();

    }
}
