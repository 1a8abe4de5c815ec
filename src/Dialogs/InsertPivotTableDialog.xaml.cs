using MobiSystems.Wpf.Controls;
using Spreadsheet.Controls;
using System;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for InsertPivotTableDialog.xaml
    /// </summary>
    public partial class InsertPivotTableDialog : MobiSystems.Wpf.Dialogs.DialogWindow, IStatefulDialog
    {
       
        public InsertPivotTableDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            // Built from the raw text so its address can be checked and normalised below.
            ExcelLibInterop.ExcelRange source_range = new ExcelLibInterop.ExcelRange(SourceData.Text);

            // An address that does not parse is passed to the pivot checks as typed.
            string full_address = SourceData.Text;
            // A valid address is replaced by its absolute full form before validation.
            if (source_range.IsValidAddress(SourceData.Text))
                full_address = source_range.AbsoluteFullAddress;

            // Checks run in order: data range, then header labels, then destination. The first
            // failure shows its message and keeps the dialog open.
            if (!ExcelLibInterop.ExcelLib.IsValidPivotDataRange(full_address))
            {
                MSAppNS.MSMessageBox.Show(OfficeSuite.Localization.LocalizersRegistry.Localize("Err_PivotDataRangeIsNotvalid"));
                return;
            }

            if(!ExcelLibInterop.ExcelLib.CanInsertPivotOnRange(full_address))
            {
                MSAppNS.MSMessageBox.Show(OfficeSuite.Localization.LocalizersRegistry.Localize("Err_PivotDataRangeMissingLabels"));
                return;
            }

            // The destination is checked only while its field is enabled, and as raw text, not
            // normalised.
            if(PivotDestinationRange.IsEnabled && !ExcelLibInterop.ExcelLib.IsValidPivotDestRange(this.PivotDestinationRange.Text))
            {
                MSAppNS.MSMessageBox.Show(OfficeSuite.Localization.LocalizersRegistry.Localize("Err_WrongPivotDestRange"));
                return;
            }

            this.DialogResult = true;
        }

        #region IStatefulDialog Members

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
                    // Example: "=Sheet1!$A$1:$C$9" becomes "Sheet1!$A$1:$C$9". Empty text is left
                    // unchanged.
                    if(text.Length > 0 && text[0] == '=')
                        text = text.Substring(1);
                    // active_edit_name must be "SourceData" or "PivotDestinationRange"; any other
                    // name gives null.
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
            // Non-null only between a browse command and the following restore.
            return stored_state;
        }

        #endregion

        #region IStatefulDialog Members
        CommonBrowseForRefsState stored_state = null;
        string active_edit_name;

        /// <summary>
        /// Returns the EditWithBrowseCell of the browse field instrumented with browse buttons
        /// </summary>
        /// <param name="id">The id attribute of the button</param>
        /// <returns>The BrowseField instance</returns>
        internal EditWithBrowseCells BrowseFieldById(string id)
        {
            // Exact, case-sensitive match on the command parameter.
            switch (id)
            {
                case "PivotDestinationRange":
                    return PivotDestinationRange;
                case "SourceData":
                    return SourceData;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The code to be executed for the command, in this case we're replacing the root window of
        /// the dialog with a browse window
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter tells which of the two range fields is being browsed for.
            active_edit_name = e.Parameter as string;


            stored_state = new CommonBrowseForRefsState();
            // The state is new, so Add cannot meet a duplicate "Control" key.
            stored_state.PrivateData.Add("Control",active_edit_name);

            stored_state.WindowRect.Y = this.Top;
            stored_state.WindowRect.X = this.Left;
            stored_state.WindowRect.Width = this.Width;
            stored_state.WindowRect.Height = this.Height;

            stored_state.Title = this.Title;
            stored_state.DataContext = this.DataContext;

            // The saved text belongs to the field being browsed; the other field's text is not
            // saved.
            stored_state.FieldText = this.BrowseFieldById(active_edit_name).Text;

            // Both flags are set before DialogResult closes the dialog.
            Spreadsheet.Services.DialogService.BrowseForArgsMode = 1;
            Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
            this.DialogResult = false;
        }
        #endregion
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Queued at Normal priority; work queued earlier at the same priority, such as a
            // restore, runs first. So the selection covers the restored text.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                SourceData.txtBox.SelectAll();
            }));
        }
    }
}
