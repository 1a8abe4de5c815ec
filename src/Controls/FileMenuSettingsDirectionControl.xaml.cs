/*
 * Creates its own direction-settings view model and sets it as DataContext before loading the
 * markup, so the markup's bindings resolve against that instance from the start.
 */
using System.Windows.Controls;


namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for FileMenuSettingsDirectionControl.xaml
    /// </summary>
    public partial class FileMenuSettingsDirectionControl : UserControl
    {
        private ViewModels.FileMenuSettingsDirectionViewModel _directionViewModel;

        public FileMenuSettingsDirectionControl()
        {
            _directionViewModel = new ViewModels.FileMenuSettingsDirectionViewModel();
            this.DataContext = _directionViewModel;
            InitializeComponent();
        }
    }
}
