using MobiSystems.Wpf.Dialogs;
using MSAppNS;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for PivotFieldGroupDialog.xaml
    /// </summary>
    public partial class PivotFieldGroupDialog : DialogWindow
    {
        public PivotFieldGroupDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            // Pushes the group control's edits into its source before the dialog closes with a
            // positive result.
            groupControl.UpdateSource();
            (this ?? this.Parent as Window).DialogResult = true;
        }
    }
}
