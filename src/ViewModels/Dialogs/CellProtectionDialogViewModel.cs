/*
 * Edits a cell's Locked and FormulaHidden flags: the constructor copies them from a Format, the
 * setters notify bound views on change, and GetData packages the current values into a new
 * Protection.
 */
using ExcelLibInterop;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class CellProtectionDialogViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool? Locked
        {
            get { return is_locked; }
            set
            {
                if (is_locked != value)
                {
                    is_locked = value;
                    RaisePropertyChanged(nameof(Locked));
                }
            }
        }

        public bool? FormulaHidden
        {
            get { return is_formula_hidden; }
            set
            {
                if (is_formula_hidden != value)
                {
                    is_formula_hidden = value;
                    RaisePropertyChanged(nameof(FormulaHidden));
                }
            }
        }

        /// <summary>
        /// Defaults used when the Format has no Protection: locked, and formula not hidden. Null
        /// values are kept as they are and passed through GetData unchanged.
        /// </summary>
        private bool? is_locked = true;
        private bool? is_formula_hidden = false;

        /// <summary>
        /// data must be non-null; a null Protection leaves the defaults in place.
        /// </summary>
        internal CellProtectionDialogViewModel(Format data)
        {
            if (data.Protection != null)
            {
                is_locked = data.Protection.Locked;
                is_formula_hidden = data.Protection.FormulaHidden;
            }
        }

        internal Protection GetData()
        {
            return new Protection() { Locked = is_locked, FormulaHidden = is_formula_hidden };
        }

        private void RaisePropertyChanged(string property_name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
    }
}
