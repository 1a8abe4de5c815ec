/*
 * Holds the editable state of the top 10 filter dialog and writes it back as a new filter. The
 * fields default to top, items and 10, unless the column already has a top filter to copy. The
 * setters raise PropertyChanged only on a real change. ApplyChanges builds a fresh Top filter from
 * the fields, sets it at the original filter's index and then tells the selection view model.
 */
using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The "top 10" filter of one column: the top or bottom Value items, or percent of them. It
    /// starts from the column's current top filter when it has one.
    /// </summary>
    internal class Top10AutoFilterDialogViewModel : INotifyPropertyChanged
    {
        readonly FilterUIData original;
        bool isTop = true;
        bool isPercent;
        double value = 10;

        internal Top10AutoFilterDialogViewModel(FilterUIData original)
        {
            this.original = original;
            // A filter of any other type is not carried over, so the dialog opens with the
            // defaults.
            if (original != null && original.Type == FilterType.Top)
            {
                isTop = original.TopData.IsTop;
                isPercent = original.TopData.IsPercent;
                value = original.TopData.Value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsTop
        {
            get => isTop;
            set => Set(ref isTop, value, nameof(IsTop));
        }

        public bool IsPercent
        {
            get => isPercent;
            set => Set(ref isPercent, value, nameof(IsPercent));
        }

        public double Value
        {
            get => value;
            set => Set(ref this.value, value, nameof(Value));
        }

        internal void ApplyChanges()
        {
            // Only Id and FilterIndex come from the original. The rest of the old filter is
            // replaced by the top settings.
            var filter = new FilterUIData { Id = original.Id, FilterIndex = original.FilterIndex, Type = FilterType.Top };
            filter.TopData.IsTop = isTop;
            filter.TopData.IsPercent = isPercent;
            filter.TopData.Value = value;
            ExcelLib.SetFilter(original.FilterIndex, filter);
            ViewModelsFactory.SelectionViewModel.filterChanged();
        }

        void Set<T>(ref T field, T newValue, string name)
        {
            // Equals(object, object) compares the boxed values, so setting Value to 10 when it is
            // already 10 raises nothing.
            if (!Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
