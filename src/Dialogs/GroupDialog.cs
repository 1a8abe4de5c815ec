/*
 * Shows the group dialog; OK sets DialogResult to true on the dialog itself when it is a Window,
 * otherwise on its parent Window, and does nothing if neither is found.
 */
using MobiSystems.Wpf.Dialogs;
using MSAppNS;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for GroupDialog.xaml
    /// </summary>
    public partial class GroupDialog : DialogWindow
    {
        public GroupDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            var localParent = (this as Window) ?? (this.Parent as Window);
            if (localParent != null)
            {
                localParent.DialogResult = true;
            }
        }
    }
}
