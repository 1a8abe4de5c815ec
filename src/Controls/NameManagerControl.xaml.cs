/*
 * Exposes four column widths for binding, with change notification through INotifyPropertyChanged,
 * and runs the EditName command when the list is double-clicked. Each width setter ignores values
 * of 10 or less, keeping the previous width and raising no notification.
 */
using System.Windows.Controls;
using System.ComponentModel;
using ExcelApp;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NameManagerControl.xaml
    /// </summary>
    public partial class NameManagerControl : UserControl, INotifyPropertyChanged
    {
        

        public NameManagerControl()
        {
            this.InitializeComponent();
            // Subscribing after InitializeComponent is required because lv exists only once the
            // XAML has been loaded.
            lv.MouseDoubleClick += Lv_MouseDoubleClick;
        }



        /// <summary>
        /// Starting widths, kept until a binding writes a larger value; since 10 or less never
        /// replaces them, 10 is rejected and 10.5 accepted.
        /// </summary>
        private double _commentWidth = 96;
        private double _sheetWidth = 111;
        private double _nameWidth = 111;
        private double _rangeWidth = 168;

        public double SheetColumnWidth
        {
            get
            {
                return _sheetWidth;
            }
            set
            {
                if (value > 10)
                {
                    _sheetWidth = value;
                    this.RaisePropertyChanged("SheetColumnWidth");
                }
            }
        }

        public double RangeColumnWidth
        {
            get
            {
                return _rangeWidth;
            }
            set
            {
                if (value > 10)
                {
                    _rangeWidth = value;
                    this.RaisePropertyChanged("RangeColumnWidth");
                }
            }
        }

        public double NameColumnWidth
        {
            get
            {
                return _nameWidth;
            }
            set
            {
                if (value > 10)
                {
                    _nameWidth = value;
                    this.RaisePropertyChanged("NameColumnWidth");
                }
            }
        }
        
        public double CommentColumnWidth
        {
            get
            {
                return _commentWidth;
            }
            set
            {
                if (value > 10)
                {
                    _commentWidth = value;
                    this.RaisePropertyChanged("CommentColumnWidth");
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string name)
        {
            // The null-conditional call turns raising into a no-op when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void Lv_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Passes the double-clicked list control itself as the first argument and null as the
            // second; no clicked row is looked up here.
            ExcelCommands.EditName.Execute(sender, null);
        }
    }

    
}
