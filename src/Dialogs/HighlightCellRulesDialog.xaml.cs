/*
 * Highlight-cell-rules dialog that can close itself so the user can browse for a cell reference,
 * then be rebuilt from a snapshot. The browse command saves the window bounds, title, data
 * context, the text of Arg1 or Arg2 and which one it was. It then sets the DialogService browse
 * flags and closes with false. StoreState hands out that snapshot, and RestoreState puts it back.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Controls;
using Spreadsheet.Controls;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
    public partial class HighlightCellRulesDialog : MobiSystems.Wpf.Dialogs.DialogWindow, IStatefulDialog
    {
        public HighlightCellRulesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Interface IStatefulDialog
        /// </summary>
        CommonBrowseForRefsState stored_state = null;

        /// <summary>
        /// Restore the dialog to the stored state
        /// </summary>
        /// <param name="state">the state object returned by a previous call to StoreState()</param>
        /// <param name="ret">A bool, nullable, to be passed to the constructor of the returned object</param>
        public bool RestoreState(System.Object state, bool? ret)
        {

            // Any state not of this type, null included, returns false and leaves the dialog
            // untouched.
            CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {
                this.Top = old_state.WindowRect.Top;
                this.Left = old_state.WindowRect.Left;
                this.Width = old_state.WindowRect.Width;
                this.Height = old_state.WindowRect.Height;
                // The view model travels inside the state, so its command bindings are attached
                // again to this window right after it becomes the data context.
                this.DataContext = old_state.DataContext;
                (this.DataContext as ViewModels.Dialogs.HighlightCellRulesDialogViewModel)?.SetupCommandBindings(CommandBindings);
                 
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // Only the exact string "Arg1" targets Arg1; any other value restores into
                    // Arg2. No leading '=' is stripped here.
                    if (old_state.PrivateData["ArgName"] as string == "Arg1")
                    {
                        Content_Control.Arg1.Text = old_state.FieldText;
                    }
                    else
                    {
                        Content_Control.Arg2.Text = old_state.FieldText;
                    }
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

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // CanApplyChanges is found by reflection: without such a property OK closes the
            // dialog, and a false value makes the click do nothing.
            PropertyInfo pi = this.DataContext.GetType().GetProperty("CanApplyChanges");
            if (pi != null && !(bool)pi.GetValue(this.DataContext))
            {
                return;
            }

            this.DialogResult = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            stored_state = new CommonBrowseForRefsState();

            // Top goes to Y and Left to X, which come back as Rect.Top and Rect.Left. Because
            // WindowRect is a field, these writes change the stored Rect.
            stored_state.WindowRect.Y = this.Top;
            stored_state.WindowRect.X = this.Left;
            stored_state.WindowRect.Width = this.Width;
            stored_state.WindowRect.Height = this.Height;

            stored_state.Title = this.Title;
            stored_state.DataContext = this.DataContext;

            stored_state.FieldText = (e.Parameter as string) == "Arg1" ? Content_Control.Arg1.Text : Content_Control.Arg2.Text;
            stored_state.PrivateData.Add("ArgName", e.Parameter);


            // Requests a reference browse in mode 2; the false result then closes this dialog.
            Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
            Spreadsheet.Services.DialogService.BrowseForArgsMode = 2;
            this.DialogResult = false;
        }
    }
}
