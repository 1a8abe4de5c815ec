/*
 * Asks for a cell address and jumps to it with ExcelLib.Goto, binding the input to its own
 * CellAddress property.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Dialogs;
using MSAppNS;
using OfficeSuite.Localization;
using System.ComponentModel;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for GotoDialog.xaml
    /// </summary>
    public partial class GotoDialog : DialogWindow, INotifyPropertyChanged
    {
        public GotoDialog()
        {
            InitializeComponent();
            // The dialog is its own binding source, so XAML bindings reach CellAddress directly.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string cellAddress = string.Empty;
        public string CellAddress
        {
            get { return cellAddress; }
            set
            {
                if (value != cellAddress)
                {
                    cellAddress = value;
                    OnPropertyChanged("CellAddress");
                }
            }
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            ExcelRange range = new ExcelRange();
            var owner = this.FindParent<Window>();

            // When Goto rejects the address, an error box is shown, owned by the nearest parent
            // Window or, if there is none, the application's main window, and the dialog stays
            // open for another try; success closes it with DialogResult true.
            bool retVal = ExcelLib.Goto(CellAddress);
            if (!retVal)
            {
                MSMessageBox.Show(owner ?? Application.Current.MainWindow, LocalizersRegistry.Localize("InvalidReference"),
                        LocalizersRegistry.Localize("SheetsApplicationName"),
                        MSMessageBoxButton.OK, MSMessageBoxImage.Error);
            }
            else
            {
                DialogResult = true;
            }
        }
    }
}
