/*
 * Insert-hyperlink dialog that can hand off to a cell-reference browse and later be restored. The
 * browse command saves the bounds, title, data context, selected tab index and RefLink's address
 * text, then asks DialogService for mode 1 and closes with false. RestoreState reapplies all of
 * this, with the tab and text put back later on the dispatcher.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Controls;
using Spreadsheet.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
    public partial class InsertHyperlinkDialog : MobiSystems.Wpf.Dialogs.DialogWindow, IStatefulDialog
    {
        public InsertHyperlinkDialog()
        {
            InitializeComponent();
        }

        void OkClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        #region IStatefulDialog Members

        public object StoreState()
        {
            return Stored_state;
        }

        CommonBrowseForRefsState Stored_state = null;

        /// <summary>
        /// Restore the state of the dialog
        /// </summary>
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

                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // Unboxes the int index that CommandBinding_Executed stored under
                    // "SelectedTab".
                    this.tab.SelectedIndex  = (int) old_state.PrivateData["SelectedTab"];
                    //strip a leading '=' before putting the text back into the field
                    string text = old_state.FieldText;
                    // The guard skips null or empty text; "=B2" comes back as "B2".
                    if (!string.IsNullOrEmpty(text))
                    {
                        if (text[0] == '=')
                            text = text.Remove(0, 1);
                    }

                    RefLink.xCellAddress.Text = text;
                    // Clearing the snapshot makes StoreState return null until the next browse.
                    Stored_state = null;
                }));

                return true;
            }

            return false;
        }

        #endregion

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Stored_state = new CommonBrowseForRefsState();

            Stored_state.WindowRect.Y = this.Top;
            Stored_state.WindowRect.X = this.Left;
            Stored_state.WindowRect.Width = this.Width;
            Stored_state.WindowRect.Height = this.Height;

            Stored_state.Title = this.Title;
            Stored_state.DataContext = this.DataContext;

            // Replaces the state's default dictionary with a new one that holds only the tab
            // index.
            Dictionary<string, object> private_data = new Dictionary<string, object>();
            private_data.Add("SelectedTab", this.tab.SelectedIndex);
            Stored_state.PrivateData = private_data;

            Stored_state.FieldText = this.RefLink.xCellAddress.Text;

            Spreadsheet.Services.DialogService.BrowseForArgsMode = 1;
            Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
            this.DialogResult = false;
        }

        /// <summary>
        /// Cancel closes with the same false result as the browse command; only the browse path
        /// fills Stored_state.
        /// </summary>
        void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
