/*
 * Shows modal dialogs owned by the nearest window and lets a stateful dialog hand control to a
 * modeless reference picker, then come back. When a dialog sets WantsBrowseForArgs before closing,
 * ShowDialog saves its state on the static stored_data stack and opens the picker. The
 * BrowseForArg events later pop that state, rebuild the dialog from its type and reopen it with
 * the picked text. A child dialog likewise pushes its parent's state, and when the child closes,
 * ShowDialog pops and reopens the parent.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.Services
{
    /// <summary>
    /// Snapshot needed to rebuild a closed dialog: its concrete type for Activator, the owner to
    /// reattach, and the state from StoreState.
    /// </summary>
    class DialogData
    {
        internal Type dialog_type;
        internal Window parent;
        internal object data;
    }

    class DialogService
    {
        /// <summary>
        /// Pushed when a dialog is hidden and popped when it is rebuilt; a null entry marks a child
        /// with no parent to restore.
        /// </summary>
        static Stack<DialogData> stored_data = new Stack<DialogData>();

        internal static bool WantsBrowseForArgs { get; set; } = false;

        internal static int BrowseForArgsMode { get; set; }

        internal static class RangeEditorMode
        {
            internal const int SpreadsheetDataValidationAllMixed = 0;
        }

        /// <summary>
        /// True while the reference picker is open, so dialogs shown in the meantime do not pop and
        /// reopen stored dialogs.
        /// </summary>
        static bool dontRestoreDialogs = false;
        /// <summary>
        /// Sheet and drawing captured when the picker opens and restored by
        /// OnBrowseForArgFinishing; -1 means none.
        /// </summary>
        static int active_sheet = -1;
        static int selected_shape = -1;
        internal static bool? ShowDialog(Window dialog, object sender = null)
        {
            // Reset first, so only a request made by this dialog while it is open triggers the
            // picker.
            WantsBrowseForArgs = false;
            DependencyObject obj = sender as DependencyObject;
            // Walks up the visual tree from sender to its Window; a sender that is not a
            // DependencyObject, or is not inside a window, falls back to MainWindow.
            while (!(obj is Window) && obj != null)
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            if (obj == null)
            {
                obj = Application.Current.MainWindow;
            }
            dialog.Owner = obj as Window;
            bool? ret = dialog.ShowDialog();
            if (WantsBrowseForArgs)
            {
                // The flag is cleared at the top of each pass, so the body runs once unless
                // something sets it again during the pass; a dialog that is not IStatefulDialog
                // gets no picker.
                while (WantsBrowseForArgs)
                {
                    WantsBrowseForArgs = false;
                    IStatefulDialog statefullDialog = dialog as IStatefulDialog;
                    if (statefullDialog != null)
                    {
                        DialogData data = new DialogData();
                        data.data = statefullDialog.StoreState();
                        data.dialog_type = dialog.GetType();
                        data.parent = dialog.Owner;
                        if (data.parent == null)
                        {
                            data.parent = obj as Window;
                        }
                        stored_data.Push(data);

                        dontRestoreDialogs = true;
                        ShowBrowseForReferenceDialog(data.data as CommonBrowseForRefsState, data.parent);
                    }
                }
            }
            else if (stored_data.Count > 0 && !dontRestoreDialogs)
            {
                ShowStoredDialog(ret);
            }
            CommandManager.InvalidateRequerySuggested();
            return ret;
        }

        /// <summary>
        /// The current dialog is closed rather than hidden, so its state is pushed first; the child
        /// is then owned by the parent's owner. Nothing happens when current_dialog is not
        /// stateful.
        /// </summary>
        internal static void ShowChilDialogAndHideCurrent(System.Windows.Window dialog, System.Windows.Window current_dialog)
        {
            IStatefulDialog statefullDialog = current_dialog as IStatefulDialog;
            if (statefullDialog != null)
            {
                DialogData data = new DialogData();
                data.data = statefullDialog.StoreState();
                data.dialog_type = current_dialog.GetType();
                data.parent = current_dialog.Owner;
                stored_data.Push(data);

                current_dialog.Close();

                ShowDialog(dialog, data.parent);
            }
        }

        internal static bool ShowChildDialog(System.Windows.Window dialog, System.Windows.Window current_dialog)
        {
            DialogData data = new DialogData();
            // Pushes a null marker so the pop after this child closes restores nothing; the child
            // is owned by the current dialog's owner.
            stored_data.Push(null);
            var res = ShowDialog(dialog, current_dialog?.Owner) ?? false;
            return res;
        }
        /// <summary>
        /// Unsubscribes itself, then switches back to the sheet that was active when the picker
        /// opened and reselects the captured drawing, if any.
        /// </summary>
        private static void OnBrowseForArgFinishing(object sender, EventArgs e)
        {
            GlobalControlEvents.BrowseForArgFinishing -= new BrowseForArgFinishingEventHandler(OnBrowseForArgFinishing);

            if (active_sheet != ViewModelsFactory.SheetsViewModel.SelectedSheet)
            {
                ViewModelsFactory.SheetsViewModel.SelectedSheet = active_sheet;
                if (selected_shape >= 0)
                {
                    ExcelLib.SelectObject(selected_shape);
                }
            }
            selected_shape = -1;
        }
        private static void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            GlobalControlEvents.ActiveSheetChanged -= new DocumentLoadedEventHandler(GlobalControlEvents_ActiveSheetChanged);
            GlobalControlEvents.BrowseForArgFinishing -= new BrowseForArgFinishingEventHandler(OnBrowseForArgFinishing);
            GlobalControlEvents.BrowseForArgFinished -= new BrowseForArgFinishedEventHandler(OnBrowseForArgFinished);

            // Pops the entry pushed by ShowDialog, rebuilds the dialog by type and writes the
            // picker's text into FieldText before restoring, so the picked reference reaches the
            // field.
            DialogData data = stored_data.Pop();
            Window dialog = (DialogWindow)Activator.CreateInstance(data.dialog_type);
            IStatefulDialog statefullDialog = dialog as IStatefulDialog;
            CommonBrowseForRefsState state = data.data as CommonBrowseForRefsState;
            state.FieldText = browseForArgsDialog.BrowserText;
            statefullDialog.RestoreState(state, false);
            dialog.Owner = data.parent;
            dialog.WindowStartupLocation = WindowStartupLocation.Manual;
            browseForArgsDialog = null;
            ExcelLib.QuitSelectRefMode();

            // Cleared before reopening, so when this dialog closes the usual stored-dialog restore
            // applies again.
            dontRestoreDialogs = false;
            BrowseForArgsMode = 0;
            ShowDialog(dialog, data.parent);
        }

        private static BrowseForReferenceDialog browseForArgsDialog = null;
        private static bool ShowBrowseForReferenceDialog(CommonBrowseForRefsState state, Window Parent)
        {
            if (state == null)
            {
                return false;
            }
            active_sheet = ViewModelsFactory.SheetsViewModel.SelectedSheet;
            selected_shape = ExcelLib.getSelectedDrawingIndex();
            browseForArgsDialog = new BrowseForReferenceDialog(BrowseForArgsMode);
            browseForArgsDialog.Width = state.WindowRect.Width;
            browseForArgsDialog.Top = state.WindowRect.Top;
            browseForArgsDialog.Left = state.WindowRect.Left;
            browseForArgsDialog.Title = state.Title;
            // An empty field becomes "=", and text without a leading "=" gets one, so "A1" shows
            // as "=A1"; the caret is then placed at the end.
            if (string.IsNullOrEmpty(state.FieldText))
            {
                state.FieldText = "=";
            }
            if (!state.FieldText.StartsWith("="))
            {
                browseForArgsDialog.BrowserText = "=" + state.FieldText;
            }
            else
            {
                browseForArgsDialog.BrowserText = state.FieldText;
            }
            browseForArgsDialog.Owner = Parent;
            browseForArgsDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            browseForArgsDialog.InitialSheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem.Name;
            browseForArgsDialog.Show();

            browseForArgsDialog.Browser.txtBox.Text = browseForArgsDialog.BrowserText;
            browseForArgsDialog.Browser.txtBox.SelectionStart = browseForArgsDialog.BrowserText.Length;

            // The flag arguments follow the mode: mode 1 gives true, true, false; mode 2 gives
            // true, false, true; any other mode gives false, false, true.
            ExcelLib.EnterSelectRefMode(browseForArgsDialog.BrowserText, browseForArgsDialog.InitialSheetName, browseForArgsDialog.Browser.txtBox.SelectionStart, true, BrowseForArgsMode == 1 || BrowseForArgsMode == 2, BrowseForArgsMode == 1, !(BrowseForArgsMode == 1));

            GlobalControlEvents.ActiveSheetChanged += new DocumentLoadedEventHandler(GlobalControlEvents_ActiveSheetChanged);
            GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);
            GlobalControlEvents.BrowseForArgFinished += new BrowseForArgFinishedEventHandler(OnBrowseForArgFinished);
            GlobalControlEvents.BrowseForArgFinishing += new BrowseForArgFinishingEventHandler(OnBrowseForArgFinishing);
            return true;
        }

        /// <summary>
        /// After the user switches sheets, re-enters selection mode with the current text and
        /// caret, and reports the picker as started again.
        /// </summary>
        private static void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            ExcelLib.QuitSelectRefMode();
            browseForArgsDialog.RefMode = BrowseForArgsMode;

            ExcelLib.EnterSelectRefMode(browseForArgsDialog.BrowserText, browseForArgsDialog.InitialSheetName, browseForArgsDialog.Browser.txtBox.SelectionStart, true, BrowseForArgsMode == 1 || BrowseForArgsMode == 2, BrowseForArgsMode == 1, !(BrowseForArgsMode == 1));

            GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);
        }

        /// <summary>
        /// The parent is rebuilt now but shown through BeginInvoke, so the current ShowDialog call
        /// returns before the next modal loop starts. Always returns true.
        /// </summary>
        private static bool ShowStoredDialog(bool? ret)
        {
            DialogData prev_data = stored_data.Pop();
            if (prev_data != null)
            {
                DialogWindow dlg = (DialogWindow)Activator.CreateInstance(prev_data.dialog_type);
                (dlg as IStatefulDialog).RestoreState(prev_data.data, ret);
                dlg.Owner = prev_data.parent;
                dlg.WindowStartupLocation = WindowStartupLocation.Manual;
                prev_data.parent.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        ShowDialog(dlg, prev_data.parent);
                    }));
            }
            return true;
        }
    }
}
