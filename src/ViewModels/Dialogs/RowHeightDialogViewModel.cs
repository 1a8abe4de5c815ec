/*
 * Holds the single row height edited in a dialog and notifies bindings only when the value
 * changes.
 */
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class RowHeightDialogViewModel : INotifyPropertyChanged
    {
        private double height;
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                if (value == height) return;

                height = value;
                RaisePropertyChanged("Height");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // Copies the handler to a local, so the null check and the call use the same delegate
            // even if a subscriber detaches in between.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged == null) return;

            propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
