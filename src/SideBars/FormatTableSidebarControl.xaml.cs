/*
 * Provides the table-formatting sidebar: a range edit box whose browse command puts the workbook
 * into reference-selection mode, a style list, and a name box. While browsing, the control
 * subscribes to global reference and sheet events. Replaced or changed references update the box
 * only when they start on the same row as the current range. Picking a reference, switching sheet,
 * leaving the box, running the command again, or a finish raised elsewhere all end browsing and
 * drop those subscriptions. Name edits are staged in the view model on each keystroke and
 * committed when the box loses focus.
 */
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ExcelLibInterop;
using System;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Spreadsheet.SideBars
{
    public partial class FormatTableSidebarControl : UserControl
    {
        /// <summary>
        /// True from entering select-reference mode until it ends; it keeps the global handlers
        /// from being added twice and makes quitting a no-op when not browsing.
        /// </summary>
        bool in_browse_mode;
        public FormatTableSidebarControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Because of the flag check, several end triggers in a row (a pick followed by losing
        /// focus) only quit the mode once.
        /// </summary>
        private void QuitSelectRefMode()
        {
            if (in_browse_mode)
            {
                in_browse_mode = false;
                ExcelLib.QuitSelectRefMode();
                // Raised before BrowseForArgFinished is unsubscribed, so OnBrowseForArgFinished
                // also runs here and removes the handlers.
                GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);
                RemoveBrowseHandlers();
            }


        }

        private void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            QuitSelectRefMode();
        }

        /// <summary>
        /// Accepts the new selection only when its top-left row equals that of the current range.
        /// For example, with "A1:D10", a selection "B1:F20" becomes its absolute address, while
        /// "A2:F20" is ignored. Parse failures are swallowed.
        /// </summary>
        private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            try
            {
                ExcelRange formula = new ExcelRange(args.sel);
                ExcelRange targetRef = new ExcelRange(this.Range.Text);

                if (formula.TopLeft.Row == targetRef.TopLeft.Row)
                {

                    this.Range.Text = formula.AbsoluteAddress;
                    this.Range.txtBox.SelectionStart = 0;
                    this.Range.txtBox.SelectionLength = 0;
                    ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                    // The binding source is pushed here, so the replaced reference reaches the
                    // view model immediately.
                    this.Range.GetBindingExpression(Controls.EditWithBrowseCells.TextProperty).UpdateSource();
                }
            }
            catch { }
            // Selection mode is re-entered with the current text whether or not the row check
            // passed, so browsing continues after a replace.
            ExcelLib.EnterSelectRefMode($"={this.Range.Text}", "", 1, true, true, true, true);
        }
        /// <summary>
        /// Uses the same row rule as OnReferenceReplaced, but places the caret at 1, does not push
        /// the binding and does not re-enter selection mode.
        /// </summary>
        private void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            try
            {
                ExcelRange formula = new ExcelRange(args.sel);
                ExcelRange targetRef = new ExcelRange(this.Range.Text);
                if (formula.TopLeft.Row == targetRef.TopLeft.Row)
                {

                    this.Range.Text = formula.AbsoluteAddress;
                    this.Range.txtBox.SelectionStart = 1;
                    this.Range.txtBox.SelectionLength = 0;
                    ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                }
            }
            catch { }
        }

        /// <summary>
        /// Toggles browsing: the first run enters selection mode with the range text prefixed by
        /// "=" and subscribes to the global events; the next run quits.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!in_browse_mode)
            {
                in_browse_mode = true;
                ExcelLib.EnterSelectRefMode($"={this.Range.Text}", "", 1, true, true, true, true);

                GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
                // The started notification is raised before this control subscribes to
                // BrowseForArgFinished.
                GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);
                GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked += OnReferencePicked;
            }
            else
                QuitSelectRefMode();
        }

        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            QuitSelectRefMode();
        }

        /// <summary>
        /// Browsing ended elsewhere; the flag is reset and the global handlers added when browsing
        /// started are removed.
        /// </summary>
        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            this.in_browse_mode = false;
            RemoveBrowseHandlers();
        }

        /// <summary>
        /// Must mirror the subscriptions made in CommandBinding_Executed; any handler left out here
        /// keeps firing after browsing ends.
        /// </summary>
        private void RemoveBrowseHandlers()
        {
            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
            GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked -= OnReferencePicked;
        }

        private void Range_LostFocus(object sender, RoutedEventArgs e)
        {
            QuitSelectRefMode();
        }

        /// <summary>
        /// Return commits the typed range to its binding and is marked handled so the key goes no
        /// further.
        /// </summary>
        private void Range_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (sender as Controls.EditWithBrowseCells)?.GetBindingExpression(Controls.EditWithBrowseCells.TextProperty).UpdateSource();
                e.Handled = true;
            }
        }

        /// <summary>
        /// After committing, the main view is asked to take focus back from the sidebar.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
            if (e.Key == Key.Return)
            {
                (sender as TextBox)?.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                e.Handled = true;

                GlobalControlEvents.OnMainViewShouldTakeFocus(sender, e);
            }
		}

        /// <summary>
        /// ContainerFromItem yields null when no container has been generated for the selected
        /// item, so scrolling is then skipped.
        /// </summary>
        private void ScrollStyles(ListBox lb)
        {
            if (lb != null)
            {
                ListBoxItem lbi = (ListBoxItem)lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem);
                if (lbi != null)
                {
                    lbi.BringIntoView();
                    lb.UpdateLayout();
                }
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScrollStyles(sender as ListBox);
        }

        /// <summary>
        /// Refreshes SelectedItem from its source before scrolling, so the list opens with the
        /// current style in view.
        /// </summary>
        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ListBox).GetBindingExpression(ListBox.SelectedItemProperty).UpdateTarget();
            ScrollStyles(sender as ListBox);
        }

        /// <summary>
        /// Each keystroke only stages the name; Name itself changes on focus loss.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            ViewModelsFactory.FormatTableSideBarViewModel.CurrentlyModifiedName = tb.Text;
        }

        /// <summary>
        /// Name is assigned only when the staged text differs, so leaving the box unchanged leaves
        /// Name untouched.
        /// </summary>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ViewModelsFactory.FormatTableSideBarViewModel.Name != ViewModelsFactory.FormatTableSideBarViewModel.CurrentlyModifiedName)
            {
                ViewModelsFactory.FormatTableSideBarViewModel.Name = ViewModelsFactory.FormatTableSideBarViewModel.CurrentlyModifiedName;
            }
        }
    }
}
