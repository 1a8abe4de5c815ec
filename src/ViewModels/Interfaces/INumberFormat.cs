using ExcelLibInterop;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Interfaces
{
    /// <summary>
    /// Raises PropertyChanged so bound views refresh when Pattern is edited; Type is read-only and
    /// set by the implementation.
    /// </summary>
    public interface INumberFormat : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the type of the number format; e.g. number, money, etc.
        /// </summary>
        EFormatTypes Type { get; }

        /// <summary>
        /// Gets or sets the pattern string of the number format.
        /// </summary>
        string Pattern { get; set; }
    }
}
