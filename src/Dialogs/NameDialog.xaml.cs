/*
 * Edits a single name through its DataContext and can close itself for a while so the user can
 * pick cell references. The browse command saves the window's position, size, title, DataContext
 * and reference text, asks DialogService for formula browse mode, and closes with a false result.
 * StoreState then hands out that saved state, and RestoreState later applies it to a reopened
 * dialog.
 */
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.ViewModels.Dialogs;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for NameDialog.xaml
    /// </summary>
    public partial class NameDialog : DialogWindow, IStatefulDialog
    {
        CommonBrowseForRefsState stored_state;

        public NameDialog()
        {
            this.InitializeComponent();
        }

        public bool RestoreState(object state, bool? ret)
        {
            // Any state other than a CommonBrowseForRefsState, including null, is rejected with
            // false and leaves the window untouched; the ret argument is not consulted.
            var old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {


                this.Top = old_state.WindowRect.Top;
                this.Left = old_state.WindowRect.Left;
                this.Width = old_state.WindowRect.Width;
                this.Height = old_state.WindowRect.Height;
                this.DataContext = old_state.DataContext;
                // The reference text is set in a queued dispatcher action rather than at once, and
                // the saved state is cleared only there, so StoreState returns null once the
                // restore has run.
                Dispatcher.BeginInvoke( DispatcherPriority.Normal,
                    new System.Action( () =>
                    {
                        this.content.Reference.Text = old_state.FieldText;
                        stored_state = null;
                    }));
                return true;
            }
            return false;
        }

        public object StoreState()
        {
            return stored_state;

        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            stored_state = new CommonBrowseForRefsState();

            stored_state.WindowRect.Y = this.Top;
            stored_state.WindowRect.X = this.Left;
            stored_state.WindowRect.Width = this.Width;
            stored_state.WindowRect.Height = this.Height;
            stored_state.Title = this.Title;
            stored_state.DataContext = this.DataContext;
            stored_state.FieldText = this.content.Reference.Text;
            DialogService.BrowseForArgsMode = (int)CommonArgsMode.Formula;
            DialogService.WantsBrowseForArgs = true;

            this.DialogResult = false; // In this case, the X close won't apply.
        }
    }
}
