/*
 * Pivot value field settings dialog that selects all of its field name text on load and closes on
 * OK only after the view model validates the changes.
 */
using MobiSystems.Wpf.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for PivotValueFieldSettingsDialog.xaml
    /// </summary>
    public partial class PivotValueFieldSettingsDialog : DialogWindow
    {
        public PivotValueFieldSettingsDialog()
        {
            InitializeComponent();
            Loaded += PivotValueFieldSettingsDialog_Loaded;
        }

        private void PivotValueFieldSettingsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // SelectAll is queued on the dispatcher so it runs after the Loaded handling rather
            // than inside it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                FieldName.SelectAll();
            }));
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            // A DataContext of another type, or null, yields null here, which is not true, so the
            // dialog stays open.
            if ((this.DataContext as ViewModels.Dialogs.PivotValueFieldSettingsDialogViewModel)?.ValidateChanges() == true)
                this.DialogResult = true;
        }
    }
}
