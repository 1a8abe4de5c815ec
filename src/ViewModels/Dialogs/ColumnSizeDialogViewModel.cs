/*
 * Holds a column width for a dialog and notifies bound views when it changes; any double is
 * accepted without a range check.
 */
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class ColumnSizeDialogViewModel : INotifyPropertyChanged
    {
        #region Data

        private double width;

        public double Width
        {
            get { return width; }
            set
            {
                // Exact comparison: assigning the same value raises nothing.
                if(value != width)
                {
                    width = value;
                    RaisePropertyChanged(nameof(Width));
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
