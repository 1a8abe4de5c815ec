/*
 * Hosts a formula-based conditional-format dialog that can step aside for cell-reference browsing
 * and later be restored. CommandBinding_Executed saves the window bounds, title, view model and
 * formula text, requests single-cell browsing from DialogService and closes with a false result.
 * StoreState hands that saved state out, and RestoreState reapplies it, putting the formula text
 * back through the dispatcher.
 */
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.ViewModels.Dialogs;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.Dialogs
{
    public partial class ExpressionConditionalFormatDialog : DialogWindow, IStatefulDialog
    {
        /// <summary>
        /// Saved state; null until a browse command runs, and cleared after the formula text has
        /// been restored.
        /// </summary>
        private CommonBrowseForRefsState stored_state;

        public ExpressionConditionalFormatDialog()
        {
            InitializeComponent();
        }

        public bool RestoreState(object state, bool? ret)
        {
            CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {
                EditConditionalRuleDialog_RestoreState(old_state);
                return true;
            }

            return false;
        }

        private void EditConditionalRuleDialog_RestoreState(CommonBrowseForRefsState old_state)
        {
            Top = old_state.WindowRect.Top;
            Left = old_state.WindowRect.Left;
            Width = old_state.WindowRect.Width;
            Height = old_state.WindowRect.Height;
            DataContext = old_state.DataContext;

            // Queued so it runs after RestoreState returns. The formula box is refilled from
            // FieldText, and the saved state is dropped so StoreState returns null afterwards.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                if (old_state.PrivateData["ArgName"] as string == "ConditionalFormula")
                    xContent.ConditionalFormula.Text = old_state.FieldText;
                else
                    xContent.ConditionalFormula.Text = old_state.FieldText;
                stored_state = null;
            }));
        }

        public object StoreState()
        {
            return stored_state;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // If the datacontext has a CanApplyChanges property and it is false, then
            // this should not close the window. 
            PropertyInfo property = DataContext.GetType().GetProperty(nameof(ViewModels.Dialogs.EditConditionalRuleDialogViewModel.CanApplyChanges));
            // Looked up by name on whatever DataContext holds; if no such property exists, the
            // dialog closes straight away.
            if (property != null)
            {
                if ((bool)property.GetValue(DataContext) == false)
                {
                    return;
                }
            }

            DialogResult = true;
        }

        private void CommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            stored_state = new CommonBrowseForRefsState();

            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;

            // Only the formula box is read here, so its text is saved whatever the command
            // parameter is; the parameter is still kept as ArgName.
            stored_state.FieldText = xContent.ConditionalFormula.Text;
                
            stored_state.PrivateData.Add("ArgName", e.Parameter);
            DialogService.WantsBrowseForArgs = true;
            DialogService.BrowseForArgsMode = CommonBrowseForRefsMode.MODE_SINGLE_CELL;
            DialogResult = false;
        }
    }
}
