/*
 * Exposes a Protection record with FormulaHidden and Locked flags as a bindable view model. Each
 * setter writes the record, calls the OnInternalDataChanged hook and raises PropertyChanged. Set
 * installs a new record. The first assignment is silent; later ones call the hook once and then
 * raise each changed name.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;
using System.ComponentModel;

namespace Spreadsheet.ViewModels
{
    public class BindableProtectionFormat : IProtectionFormat, INotifyPropertyChanged
    {
        #region Private members
        /// <summary>
        /// Stays null until Set runs. The property getters and setters dereference it, so using
        /// them before a record is assigned throws NullReferenceException.
        /// </summary>
        ExcelLibInterop.Protection data;
        #endregion

        #region Public members

        /// <summary>
        /// Notification for when a property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A flag that describes whether CellOrCells formulas are to be hidden or not
        /// </summary>
        public bool FormulaHidden
        {
            // Unset reads as false.
            get { return data.FormulaHidden.GetValueOrDefault(); }
            set
            {
                if (data.FormulaHidden != value)
                {
                    data.FormulaHidden = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("FormulaHidden");
                }
            }
        }

        public bool Locked
        {
            get { return data.Locked.GetValueOrDefault(); }
            set
            {
                if (data.Locked != value)
                {
                    data.Locked = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Locked");
                }
            }
        }

        #endregion

        #region IProtectionFormat Members

        protected Protection Data
        {
            get { return data; }
            set
            {
                // Assigning the current record again skips Set entirely.
                if (Data != value)
                {
                    Set(value);
                }
            }
        }

        protected void Set(Protection data)
        {
            // The first record is installed silently in the else branch, with no hook call and no
            // notifications.
            if (this.data != null)
            {
                var changeTracker = new PropertyChangeTracker();

                // The old side goes through the getter, so an unset old flag counts as false. For
                // example, an old unset flag and a new false flag are treated as unchanged.
                changeTracker.Track("FormulaHidden", FormulaHidden != data.FormulaHidden);
                changeTracker.Track("Locked", Locked != data.Locked);

                this.data = data;

                // The hook runs once for the whole swap, and only if at least one flag differed.
                if (changeTracker.updatedProperties.Count != 0)
                {
                    OnInternalDataChanged();
                    foreach (string name in changeTracker.updatedProperties)
                        OnPropertyChanged(name);
                }
            }
            else
            {
                this.data = data;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called when the property change events should be raised.
        /// </summary>
        /// <param name="name">The name of the changed property.</param>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Called after each accepted edit and after a Set that changed a flag. It is empty here
        /// and can be overridden.
        /// </summary>
        protected virtual void OnInternalDataChanged()
        {
        }
        #endregion
    }
}
