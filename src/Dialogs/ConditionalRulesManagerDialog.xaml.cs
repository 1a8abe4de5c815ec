/*
 * Lists conditional formatting rules and can step aside, either to let the user browse for a cell
 * range or to open a child dialog that edits or creates a rule, and then be rebuilt. Before
 * stepping aside, InternalStoreState captures the window bounds, data context, selected rule and
 * its range in stored_state, and StoreState hands that object to the caller. RestoreState
 * reapplies it: it copies an accepted edit and the browsed range back into the rule, then
 * reselects the row on the dispatcher and clears stored_state. While stored_state is set, closing
 * the window leaves the view model running.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using MobiSystems.Wpf.Controls;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Services;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Spreadsheet.ViewModels.Dialogs;
using ExcelLibInterop;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ConditionalRulesManagerDialog.xaml
    /// </summary>
    public partial class ConditionalRulesManagerDialog : DialogWindow, IStatefulDialog
    {
        #region Attributes

        /// <summary>
        /// Set by every store step and cleared only by the deferred part of RestoreState, so it is
        /// non-null exactly while the dialog is stepped aside.
        /// </summary>
        CommonBrowseForRefsState stored_state = null;

        #endregion Attributes

        #region Constructor

        public ConditionalRulesManagerDialog()
        {
            InitializeComponent();

            this.Closed += ConditionalRulesManagerDialog_Closed;
            this.DataContextChanged += ConditionalRulesManagerDialog_DataContextChanged;
        }

        #endregion Constructor

        #region Private Handlers

        void ConditionalRulesManagerDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        void ConditionalRulesManagerDialog_Closed(object sender, EventArgs e)
        {            
            // A stored state means the dialog only stepped aside and reopens on the same model.
            if (stored_state == null)
                (this.DataContext as ConditionalRulesManagerDialogViewModel)?.Shutdown();
        }

        #endregion Private Handlers

        #region Event Handlers

        /// <summary>
        /// Accepting shuts the view model down directly. Closing through OK happens with
        /// stored_state null.
        /// </summary>
        void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            (this.DataContext as ConditionalRulesManagerDialogViewModel).Shutdown();
        }
               
        #endregion

        #region Private methods

        /// <summary>
        /// Puts back the bounds and view model first. The rule kept under "SelectedItem" then gets
        /// any accepted edit and the browsed range.
        /// </summary>
        private void InternalRestoreState(CommonBrowseForRefsState old_state, bool? ret)
        {
            this.Top = old_state.WindowRect.Top;
            this.Left = old_state.WindowRect.Left;
            this.Width = old_state.WindowRect.Width;
            this.Height = old_state.WindowRect.Height;

            this.DataContext = old_state.DataContext;

            var dialog_data_context = old_state.PrivateData["SelectedItem"] as CondtionalFormatRule;
            // A RuleId of uint.MaxValue marks the placeholder built by NewRule_ButtonClick, so a
            // new rule never reaches this branch and its selection is dropped.
            if (dialog_data_context != null && dialog_data_context.RuleId.ToUInt64() != uint.MaxValue)
            {
                bool is_editing_context = false;
                if (
                    old_state.PrivateData.TryGetValue("IsEditingRule", out object obj) &&
                    (bool)obj == true)
                {
                    // Only an OK-ed child dialog (ret true) changes the rule's data; a cancelled
                    // or closed editor keeps the old data.
                    if (ret.HasValue == true && ret.Value == true)
                    {
                        // OK-ed dialog from range editing
                        ConditionalFormatData edited_data = (old_state.PrivateData["EditorDialogContext"] as EditConditionalRuleDialogViewModel).CFData;
                        dialog_data_context.Data = edited_data;
                    }
                }

                // The range is written back on every restore of an existing rule, edited or not,
                // because the browse path also returns through here.
                dialog_data_context.Range = old_state.FieldText;
            }
            else
            {
                old_state.PrivateData["SelectedItem"] = null; // it will be restored at the end of restorestate method
            }
        }

        /// <summary>
        /// Builds a fresh state object on each call, so the last store always replaces any earlier
        /// one, and each key is added once per store.
        /// </summary>
        private void InternalStoreState()
        {
            stored_state = new CommonBrowseForRefsState();
            // Top and Left are stored as Y and X; InternalRestoreState reads them back through
            // WindowRect.Top and Left.
            stored_state.WindowRect.Y = this.Top;
            stored_state.WindowRect.X = this.Left;
            stored_state.WindowRect.Width = this.Width;
            stored_state.WindowRect.Height = this.Height;
            stored_state.Title = this.Title;

            stored_state.DataContext = this.DataContext;
            var dialog_data_context = this.the_grid.SelectedItem as CondtionalFormatRule;
            stored_state.FieldText = dialog_data_context?.Range;

            // May store null when no row is selected; the restore path then takes its else branch.
            stored_state.PrivateData.Add("SelectedItem", dialog_data_context);
        }

        #endregion Private methods

        #region IStatefulDialog

        /// <summary>
        /// Storing first matters: with stored_state set, the Closed handler skips Shutdown when
        /// DialogResult false closes the window.
        /// </summary>
        void BrowseForReference_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            InternalStoreState();

            DialogService.WantsBrowseForArgs = true;
            this.DialogResult = false;
        }

        /// <summary>
        /// Clicking inside a row's browse field selects that row, so a later store picks up the
        /// rule from the_grid.SelectedItem.
        /// </summary>
        void EditWithBrowseCells_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = (e.OriginalSource as FrameworkElement).FindParent<ListViewItem>(false);
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Returns null unless a store step ran after the last completed restore.
        /// </summary>
        public object StoreState()
        {
            return stored_state;
        }

        /// <summary>
        /// Any state that is not a CommonBrowseForRefsState returns false and changes nothing.
        /// </summary>
        public bool RestoreState(object state, bool? ret)
        {
            CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {
                InternalRestoreState(old_state, ret);

                // The reselect and the clearing of stored_state are queued at Normal priority, so
                // they run after this call returns. Until then StoreState still returns the old
                // state.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                {
                    this.the_grid.SelectedItem = old_state.PrivateData["SelectedItem"];

                    stored_state = null;
                }));

                return true;
            }

            return false;
        }
        #endregion IStatefulDialog

        #region Command Handlers

        /// <summary>
        /// Expects a selected rule. The editor works on a clone of its data, so the rule changes
        /// only when InternalRestoreState copies CFData back after OK.
        /// </summary>
        void EditRule_ButtonClick(object sender, RoutedEventArgs e)
        {
            var edit_rule_dialog = new EditConditionalRuleDialog();
            var context = this.the_grid.SelectedItem as CondtionalFormatRule;

            var edit_context = new EditConditionalRuleDialogViewModel((ConditionalFormatData)context.Data.Clone(), false);
            edit_rule_dialog.DataContext = edit_context;
            edit_context.SetupCommandBindings(edit_rule_dialog.CommandBindings);

            InternalStoreState();
            // These two keys are what InternalRestoreState checks to tell an editor return from a
            // plain range browse.
            stored_state.PrivateData.Add("IsEditingRule", true);
            stored_state.PrivateData.Add("EditorDialogContext", edit_context);
            DialogService.ShowChilDialogAndHideCurrent(edit_rule_dialog, this);
        }

        /// <summary>
        /// Builds an unsaved placeholder rule with RuleId uint.MaxValue and a default solid yellow
        /// fill, then opens the same editor as EditRule_ButtonClick.
        /// </summary>
        void NewRule_ButtonClick(object sender, RoutedEventArgs e)
        {
            var edit_rule_dialog = new EditConditionalRuleDialog();

            var selected_rule = new CondtionalFormatRule(new UIntPtr(uint.MaxValue));
            selected_rule.Data = new ConditionalFormatData
            {
                RuleType = 1,                
            };
            selected_rule.Data.OperatorType = 7;
            selected_rule.Data.Format = new ExcelLibInterop.Format { Pattern = new ExcelLibInterop.Pattern { ForeColor = Colors.Yellow, Type = ExcelLibInterop.EPatternType.PTSolid } };

            var edit_context = new EditConditionalRuleDialogViewModel(selected_rule.Data, true);
            edit_rule_dialog.DataContext = edit_context;
            edit_context.SetupCommandBindings(edit_rule_dialog.CommandBindings);

            InternalStoreState();
            // The indexer is used because InternalStoreState already added "SelectedItem"; calling
            // Add again would throw on the duplicate key.
            stored_state.PrivateData["SelectedItem"] = selected_rule;
            stored_state.PrivateData.Add("IsEditingRule", true);
            stored_state.PrivateData.Add("EditorDialogContext", edit_context);
            DialogService.ShowChilDialogAndHideCurrent(edit_rule_dialog, this);
        }

        /// <summary>
        /// Only scrolls the selected row into view, and only when it is not the first row. Index 0
        /// gives -1, which fails the check.
        /// </summary>
        void Button_Up(object sender, RoutedEventArgs e)
        {
            if (this.the_grid.Items.IndexOf(this.the_grid.SelectedItem) - 1 > -1)
            {
                this.the_grid.ScrollIntoView(this.the_grid.SelectedItem);
            }
        }

        /// <summary>
        /// With no selection IndexOf returns -1, so the check passes whenever the list has any
        /// items.
        /// </summary>
        void Button_Down(object sender, RoutedEventArgs e)
        {
            if (this.the_grid.Items.IndexOf(this.the_grid.SelectedItem) + 1 < this.the_grid.Items.Count)
            {
                this.the_grid.ScrollIntoView(this.the_grid.SelectedItem);
            }
        }

        #endregion Command Handlers
    }
}
