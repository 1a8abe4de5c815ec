using MobiSystems.Wpf.Controls;
using Spreadsheet.Controls;
using ExcelLibInterop;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for InsertTableDialog.xaml
    /// </summary>
    public partial class InsertTableDialog : MobiSystems.Wpf.Dialogs.DialogWindow, IStatefulDialog
    {
        public InsertTableDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        #region IStatefulDialog Members

        /// <summary>
        /// Non-null only between a browse command and the following restore.
        /// </summary>
        CommonBrowseForRefsState stored_state = null;

        /// <summary>
        /// Restore the dialog to the stored state
        /// </summary>
        /// <param name="state">the state object returned by a previous call to StoreState()</param>
        /// <param name="ret">A bool, nullable, to be passed to the constructor of the returned object</param>
        public bool RestoreState(System.Object state, bool? ret)
        {

            CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {
                this.Top = old_state.WindowRect.Top;
                this.Left = old_state.WindowRect.Left;
                this.Width = old_state.WindowRect.Width;
                this.Height = old_state.WindowRect.Height;
                this.DataContext = old_state.DataContext;

                // Deferred so the range text is written after RestoreState returns; stored_state
                // is cleared only then.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    //strip a leading '=' before putting the text back into the field
                    string text = old_state.FieldText;
                    // Example: "=$A$1:$D$10" becomes "$A$1:$D$10". Empty text is left unchanged.
                    if (text.Length > 0 && text[0] == '=')
                        text = text.Substring(1);
                    TableRange.Text = text;
                    stored_state = null;
                }));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets this dialog state
        /// </summary>
        public System.Object StoreState()
        {
            return stored_state;
        }

        /// <summary>
        /// The code to be executed for the command: stores the dialog state and closes the dialog
        /// so that a range can be browsed for
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A fresh state per browse. PrivateData stays empty because there is only one field.
            stored_state = new CommonBrowseForRefsState();

            stored_state.WindowRect.Y = this.Top;
            stored_state.WindowRect.X = this.Left;
            stored_state.WindowRect.Width = this.Width;
            stored_state.WindowRect.Height = this.Height;

            stored_state.Title = this.Title;
            stored_state.DataContext = this.DataContext;

            // Saved as shown; RestoreState strips a leading '='.
            stored_state.FieldText = this.TableRange.Text;

            // Both flags are set before DialogResult closes the dialog.
            Spreadsheet.Services.DialogService.BrowseForArgsMode = 2;
            Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
            this.DialogResult = false;
        }

        #endregion
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Queued after any restore already waiting at Normal priority, so the selection covers
            // the restored range.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                TableRange.txtBox.SelectAll();
            }));
        }
    }
}
