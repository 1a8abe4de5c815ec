using MobiSystems.Wpf.Controls;
using Spreadsheet.Controls;
using System;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportTextDataDestinationDialog.xaml
    /// </summary>
    public partial class ImportTextDataDestinationDialog : MobiSystems.Wpf.Dialogs.DialogWindow, IStatefulDialog
    {
       
        public ImportTextDataDestinationDialog()
        {
            InitializeComponent();
        }

        void OkClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Non-null only between a browse command and the following restore.
        /// </summary>
        CommonBrowseForRefsState stored_state = null;
        /// <summary>
        /// Name of the browse field being filled; it must match an id known to BrowseFieldById.
        /// </summary>
        string  active_edit_name;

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
                // "Control" is written by CommandBinding_Executed; the key must exist or the
                // indexer throws.
                active_edit_name = (string)old_state.PrivateData["Control"];

                // Deferred so the field is filled after RestoreState returns; stored_state is
                // cleared only then.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    //strip a leading '=' before putting the text back into the field
                    string text = old_state.FieldText;
                    // Example: "=Sheet1!$A$1" becomes "Sheet1!$A$1". An empty string is left
                    // unchanged.
                    if (text.Length > 0 && text[0] == '=')
                        text = text.Substring(1);
                    // Only "DestinationRange" maps to a field here.
                    BrowseFieldById(active_edit_name).Text = text;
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
        /// Returns the EditWithBrowseCell of the browse field instrumented with browse buttons
        /// </summary>
        /// <param name="id">The id attribute of the button</param>
        /// <returns>The BrowseField instance</returns>
        internal EditWithBrowseCells BrowseFieldById(string id)
        {
            // Exact, case-sensitive match against the command parameter; any other id gives null.
            if (id == "DestinationRange") return DestinationRange;
            return null;
        }

        /// <summary>
        /// The code to be executed for the command, in this case we're replacing the root window of
        /// the dialog with a browse window
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter names the browse field that started the browse.
            active_edit_name = e.Parameter as string;


            stored_state = new CommonBrowseForRefsState();
            stored_state.PrivateData.Add("Control", active_edit_name);

            stored_state.WindowRect.Y = this.Top;
            stored_state.WindowRect.X = this.Left;
            stored_state.WindowRect.Width = this.Width;
            stored_state.WindowRect.Height = this.Height;

            stored_state.Title = this.Title;
            stored_state.DataContext = this.DataContext;

            // Saved as shown; RestoreState strips a leading '=' when putting it back.
            stored_state.FieldText = this.BrowseFieldById(active_edit_name).Text;

            // Both flags are set before DialogResult closes the dialog.
            Spreadsheet.Services.DialogService.BrowseForArgsMode = 1;
            Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
            this.DialogResult = false;
        }
    }
}
