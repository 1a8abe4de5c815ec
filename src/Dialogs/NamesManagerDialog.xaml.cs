/*
 * Manages the list of defined names and hands control to other dialogs without losing its place.
 * Before browsing for a reference or opening the add or edit name dialog, InternalStoreState saves
 * geometry, DataContext, reference text, the selected name and a pending refresh command into
 * stored_state. StoreState returns that state, and RestoreState reapplies it, reselects the name,
 * runs the refresh command once and clears both fields. Add, edit and close first require the view
 * model to commit pending changes successfully.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Controls;
using Spreadsheet.Services;
using Spreadsheet.ViewModels.Dialogs;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for NamesManagerDialog.xaml
    /// </summary>
    public partial class NamesManagerDialog : DialogWindow, IStatefulDialog
    {
        CommonBrowseForRefsState stored_state;
        /// <summary>
        /// Refresh command to run once after the dialog is restored; set from update_data.Command
        /// before add or edit, cleared before a browse, and reset to null after restore.
        /// </summary>
        ICommand refresh_command;


        public NamesManagerDialog()
        {
            InitializeComponent();
        }

        void InternalStoreState()
        {
            this.stored_state = new CommonBrowseForRefsState();

            stored_state.WindowRect.Y = this.Top;
            stored_state.WindowRect.X = this.Left;
            stored_state.WindowRect.Width = this.Width;
            stored_state.WindowRect.Height = this.Height;
            stored_state.Title = this.Title;
            stored_state.DataContext = this.DataContext;
            stored_state.FieldText = this.content.browseCells.Text;

            stored_state.PrivateData.Add("refresh_command", refresh_command);
            var ndata = this.content.lv.SelectedItem as NameUIData;
            // With a name selected, its Range replaces the browse box text in the saved state;
            // with no selection the box text is kept and a null SelectedItem is stored.
            if (this.content.lv.SelectedItem != null)
                stored_state.FieldText = ndata.Range;
            stored_state.PrivateData.Add("SelectedItem", ndata);
        }

        void InternalRestoreState(CommonBrowseForRefsState old_state)
        {
            this.Top = old_state.WindowRect.Top;
            this.Left = old_state.WindowRect.Left;
            this.Width = old_state.WindowRect.Width;
            this.Height = old_state.WindowRect.Height;
            this.DataContext = old_state.DataContext;
            // put back the selection

            // NOTE: This is needed only for existing names. We need to re-select
            // the name in the list.
            var ndata =
                old_state.PrivateData["SelectedItem"] as NameUIData;

            // The refresh command is read back from the saved state here so that the queued action
            // in RestoreState can execute it.
            this.refresh_command =
                old_state.PrivateData["refresh_command"] as ICommand;
            this.content.lv.SelectedItem = ndata;
        }

        public bool RestoreState(object state, bool? ret)
        {
            var old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {
                InternalRestoreState(old_state);
                // The queued action sets the selection a second time, restores the reference text,
                // runs the refresh command at most once, then clears refresh_command and
                // stored_state, so a later StoreState returns null.
                Dispatcher.BeginInvoke( DispatcherPriority.Normal,
                    new System.Action( () =>
                {
                    // NOTE: This is needed only for existing names. We need to re-select
                    // the name in the list. We need to re-select it after the
                    // buttons are updated, and click on the right one.
                    content.lv.SelectedItem =
                        old_state.PrivateData["SelectedItem"];

                    this.content.browseCells.Text = old_state.FieldText;
                    if (refresh_command != null)
                    {
                        refresh_command.Execute(null);
                    }
                    refresh_command = null;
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

        private void BrowseForReference_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Clearing the refresh command first means a plain reference browse restores without
            // running a refresh, unlike add or edit.
            refresh_command = null;
            InternalStoreState();

            DialogService.BrowseForArgsMode =
                        (int)CommonArgsMode.Formula;

            DialogService.WantsBrowseForArgs = true;
            // This will close the Dialogbox, We store all values to re-open it.
            this.DialogResult = false;
        }

        private void AddName_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The refresh command is captured before the commit check; if the commit fails the
            // method returns with no saved state and no child dialog opened.
            this.refresh_command = update_data.Command;
            var model = this.DataContext as NameManagerDialogViewModel;
            if (!model.CommitChangesIfNeeded())
                return;

            InternalStoreState();


            NameDialogViewModel name_model =
                new NameDialogViewModel();
            NameDialog name_dialog =
                new NameDialog();
            name_dialog.DataContext = name_model;
            DialogService.ShowChilDialogAndHideCurrent(name_dialog, this);
        }

        private void EditName_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.refresh_command = this.update_data.Command;
            var model = this.DataContext as NameManagerDialogViewModel;
            if (!model.CommitChangesIfNeeded())
                return;

            InternalStoreState();

            NameDialogViewModel name_model =
                new NameDialogViewModel((this.content.lv.SelectedItem as NameUIData).InternalData);
            NameDialog name_dialog =
                new NameDialog();
            name_dialog.DataContext = name_model;
            // Editing differs from adding by also recording an editing flag and the child's view
            // model in the saved state's PrivateData.
            this.stored_state.PrivateData.Add("IsEditingName", true);
            this.stored_state.PrivateData.Add("EditorDialogContext", name_model);
            DialogService.ShowChilDialogAndHideCurrent(name_dialog, this);
        }

        private void CanExecute_EditName(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit is enabled only with exactly one selected item; for example, none or two
            // selected names disable it, so EditName has a single SelectedItem to edit.
            e.CanExecute = this.content.lv.SelectedItems != null
                && this.content.lv.SelectedItems.Count == 1;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as NameManagerDialogViewModel;
            // A failed commit leaves the dialog open with no result set.
            if (model.CommitChangesIfNeeded())
                this.DialogResult = true;
        }

        private void CanExecute_AddName(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.CanAddName();
        }
    }
}
