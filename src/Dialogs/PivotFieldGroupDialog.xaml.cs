/*
 * Pivot field grouping dialog whose OK handler commits pending edits before closing with a true
 * result.
 */
using MobiSystems.Wpf.Dialogs;
using MSAppNS;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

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
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // The focused text box is committed first, then the group control pushes its own
            // values to their source.
            groupControl.UpdateSource();
            (this ?? this.Parent as Window).DialogResult = true;
        }
    }
}
