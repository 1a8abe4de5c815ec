/*
 * Represents one source field as listed in the pivot side bar, with a check state that the axis
 * view models set when they place the field on an axis. Set fills it from the library's field data
 * and clears the check, and the Name setter keeps DisplayName in step.
 */
using System.ComponentModel;
using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    public class PivotField : INotifyPropertyChanged
    {
        string _name;

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if (_name != value)
                {
                    _name = value;
                    // DisplayName is derived only here; setting it directly raises no change
                    // notification.
                    DisplayName = EscapeName(_name);
                    RaisePropertyChanged("Name");
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public string DisplayName { get; set; }

        public uint Index { get; set; }

        bool is_checked;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsChecked
        {
            get
            {
                return is_checked;
            }
            set
            {
                if (value != is_checked)
                {
                    is_checked = value;
                    this.RaisePropertyChanged("IsChecked");
                }
            }
        }

        public NumberFormat NumberFormat { get; set; }

        public ICommand ToggleField { get; set; }

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public bool IsNumeric { get; internal set; }

        public bool IsDate { get; internal set; }

        public AxisFieldsViewModel Owner { get; internal set; }

        public void Set(PivotFieldUIData el, uint idx, ICommand toggleField)
        {
            this.Index = idx;
            this.Name = el.FieldName;
            this.NumberFormat = el.NumberFormat;
            this.ToggleField = toggleField;
            this.IsNumeric = el.IsNumericField;
            this.IsDate = el.IsDateField;
            // Every load starts unchecked; the axis loaders then check each field they place.
            this.IsChecked = false;
        }

        /// <summary>
        /// Doubles each underscore, the form WPF access-key text uses to show a literal one:
        /// 'Unit_Price' becomes 'Unit__Price'.
        /// </summary>
        private string EscapeName(string name)
        {
            string display_name = string.Empty;

            var chars = name.ToCharArray();
            foreach (var c in chars)
            {
                if (c == '_')
                    display_name += "__";
                else
                    display_name += c.ToString();
            }
            return display_name;
        }
    }
}
