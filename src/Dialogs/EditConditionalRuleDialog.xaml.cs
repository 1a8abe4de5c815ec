/*
 * Hosts the conditional-rule editor and lets it step aside for cell-reference browsing and then
 * come back. When a bound command runs, CommandBinding_Executed saves the window bounds, title,
 * view model and the text of one argument field, asks DialogService for single-cell browsing and
 * closes with a false result. StoreState hands that saved state out. RestoreState, given it back,
 * reapplies bounds and view model and then writes the text into the same field. Minimum width and
 * height are held at zero throughout.
 */
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.ViewModels.Dialogs;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for EditConditionalRuleDialog.xaml
    /// </summary>
    public partial class EditConditionalRuleDialog : DialogWindow, IStatefulDialog
    {
        /// <summary>
        /// Saved state built by CommandBinding_Executed; null until a browse command runs, and
        /// cleared again once a restore has written the field text back.
        /// </summary>
        private CommonBrowseForRefsState stored_state;

        public EditConditionalRuleDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // If the datacontext has a CanApplyChanges property and it is false, then
            // this should not close the window. 
            PropertyInfo property = DataContext.GetType().GetProperty(nameof(ViewModels.Dialogs.EditConditionalRuleDialogViewModel.CanApplyChanges));
            // The property is looked up by name on the runtime type of DataContext, so any view
            // model exposing CanApplyChanges is checked; one without it lets the dialog close at
            // once.
            if (property != null)
            {
                if ((bool)property.GetValue(DataContext) == false)
                {
                    return;
                }
            }

            DialogResult = true;
        }

        public new double mw
        {
            get { return 0; }
            set { }
        }

        public new double mh
        {
            get { return 0; }
            set { }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Any change to MinWidth or MinHeight is undone by setting it back to zero. The reset
            // raises one more change, whose handler sets zero again without a further change, so
            // it stops there.
            if (e.Property.Name == "MinWidth")
                MinWidth = 0;
            if (e.Property.Name == "MinHeight")
                MinHeight = 0;
        }

        private void DialogWindowBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Minimums are cleared again on every resize as well.
            this.MinHeight = 0;
            this.MinWidth = 0;
        }

        public object StoreState()
        {
            return stored_state;
        }

        public bool RestoreState(object state, bool? ret)
        {
            // Any other object, including null, is refused by returning false, and nothing is
            // applied.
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
            // The saved view model is reattached, and its commands are bound to this window's
            // CommandBindings again.
            DataContext = old_state.DataContext;
            (DataContext as EditConditionalRuleDialogViewModel)?.SetupCommandBindings(CommandBindings);

            // Field text is written through the dispatcher, so it runs after RestoreState returns.
            // The ArgName saved at browse time picks the box: "Arg1" fills hlcr_part.Arg1, and any
            // name other than "ConditionalFormula" or "Arg1" falls through to Arg2.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                if (old_state.PrivateData["ArgName"] as string == "ConditionalFormula")
                    exprcr_part.ConditionalFormula.Text = old_state.FieldText;
                else if (old_state.PrivateData["ArgName"] as string == "Arg1")
                    hlcr_part.Arg1.Text = old_state.FieldText;
                else
                    hlcr_part.Arg2.Text = old_state.FieldText;
                stored_state = null;
            }));
        }

        private void CommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            stored_state = new CommonBrowseForRefsState();

            // Position is saved through Y and X and read back through Top and Left in
            // EditConditionalRuleDialog_RestoreState.
            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;

            // The command parameter names which argument box is being browsed for. The same value
            // is stored as ArgName so that restore can route the text back.
            if (e.Parameter as string == "ConditionalFormula")
                stored_state.FieldText = exprcr_part.ConditionalFormula.Text;
            else if (e.Parameter as string == "Arg1")
                stored_state.FieldText = hlcr_part.Arg1.Text;
            else
                stored_state.FieldText = hlcr_part.Arg2.Text;

            stored_state.PrivateData.Add("ArgName", e.Parameter);
            // These set DialogService's request for single-cell argument browsing before the
            // dialog closes with a false result.
            DialogService.WantsBrowseForArgs = true;
            DialogService.BrowseForArgsMode = CommonBrowseForRefsMode.MODE_SINGLE_CELL;
            DialogResult = false;
        }
    }
}
