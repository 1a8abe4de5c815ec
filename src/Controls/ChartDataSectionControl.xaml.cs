/*
 * Code-behind for three cell-reference fields, E1 to E3, each of which can put the workbook into
 * reference-selection mode. A command starts browsing for one field: it locks the selected object,
 * enters ExcelLib's select-ref mode and subscribes to four GlobalControlEvents events, whose
 * handlers write the picked range back into that field. QuitSelectRefMode leaves select-ref mode,
 * raises the finish event and drops those four subscriptions, while the lock is released in
 * OnBrowseForArgFinished. Enter, Escape, focus loss, the finish event and the start of a new
 * browse all end browsing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MSAppNS;
using ExcelLibInterop;
using MobiSystems;
using Spreadsheet.ViewModels;
using Spreadsheet.EventSources;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    public partial class ChartDataSectionControl : UserControl
    {
        public ChartDataSectionControl()
        {
            InitializeComponent();

            this.Unloaded += ChartDataSectionControl_Unloaded;

            GlobalControlEvents.MainViewWillTakeFocus += GlobalControlEvents_MainViewWillTakeFocus;
        }

        /// <summary>
        /// Maps a command parameter or element name to one of the three fields; any other id,
        /// including null, gives null.
        /// </summary>
        internal EditWithBrowseCells BrowseFieldById(string id)
        {
            switch (id)
            {
                case "E1":
                    return E1;
                case "E2":
                    return E2;
                case "E3":
                    return E3;
            }

            return null;
        }

        /// <summary>
        /// True from the start of a browse until QuitSelectRefMode runs; updateActiveEdit and
        /// QuitSelectRefMode do nothing while it is false.
        /// </summary>
        private bool in_browse_mode;
        /// <summary>
        /// The field that receives picked references; it keeps pointing at the last field after
        /// browsing ends.
        /// </summary>
        private EditWithBrowseCells active_edit;

        void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Ending any browse still running first keeps the four global handlers from being
            // subscribed twice.
            this.QuitSelectRefMode();

            active_edit = this.BrowseFieldById(e.Parameter as string);

            Keyboard.Focus(active_edit.txtBox);
            in_browse_mode = true;

            ExcelLib.LockSelectedObject(true);

            ExcelRange rng = new ExcelRange();
            string address = active_edit.Text;
            // An invalid address is dropped so select-ref mode starts from a bare "="; the caret
            // goes after the text, e.g. "A1:B2" gives "=A1:B2" with position 6.
            if (!rng.IsValidAddress(address)) 
            { 
                address = ""; 
            }

            ExcelLib.EnterSelectRefMode("=" + address, "", address.Length + 1, true, true, true, true);
            
            GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);

            // These subscriptions are removed only in QuitSelectRefMode.
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
            GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked += OnReferencePicked;
        }

        void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            ExcelLib.LockSelectedObject(false);
            QuitSelectRefMode();
        }

        private void QuitSelectRefMode()
        {
            if (in_browse_mode)
            {
                // The flag is cleared before the finish event is raised, so any handler of that
                // event that calls back here returns at once instead of recursing.
                in_browse_mode = false;
                ExcelLib.QuitSelectRefMode();

                GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);

                GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            }
        }

        /// <summary>
        /// Shared by the three reference handlers: builds the range from the selection, then queues
        /// the text update on the dispatcher; only picked and replaced references pass enter_again
        /// to restart select-ref mode at pos. The try covers only the synchronous steps, and an
        /// exception there is ignored; the queued action runs later, outside it.
        /// </summary>
        private void updateActiveEdit(int pos, TableSelection sel, string sheetName, bool enter_again)
        {
            ExcelRange rng;

            try
            {
                if (active_edit == null || !in_browse_mode)
                {
                    return;
                }

                rng = new ExcelRange(sel);
                var wholeAddressWithSheetName = rng.AbsoluteAddress;

                Application.Current.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.DataBind,
                    new Action(() =>
                    {
                        // The field shows AbsoluteFullAddress with the caret at its end, while
                        // select-ref mode below is restarted with AbsoluteAddress.
                        this.active_edit.Text = rng.AbsoluteFullAddress;
                        this.active_edit.txtBox.SelectionStart = active_edit.Text.Length;
                        this.active_edit.txtBox.SelectionLength = 0;

                        ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();

                        Keyboard.Focus(this.active_edit);
                    }));

                if (enter_again)
                {
                    ExcelLib.EnterSelectRefMode("=" + wholeAddressWithSheetName, "", pos, true, true, true, true);
                }
            }
            catch
            {
            }
        }

        private void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            this.updateActiveEdit(args.Pos, args.sel, args.SheetName, true);
        }

        private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            this.updateActiveEdit(args.pos, args.sel, args.SheetName, true);
        }

        private void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            this.updateActiveEdit(args.pos, args.sel, args.SheetName, false);
        }

        /// <summary>
        /// Losing focus commits the typed text to the bound source before browsing ends.
        /// </summary>
        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as EditWithBrowseCells;

            if (tb != null)
            {
                tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                
                QuitSelectRefMode();
            }
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as EditWithBrowseCells;

            if (tb != null)
            {
                switch (e.Key)
                {
                    // Return commits the text and Escape reloads it from the source with
                    // UpdateTarget; both end browsing and clear keyboard focus.
                    case Key.Return:
                        tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                        QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;

                    case Key.Escape:
                        tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateTarget();
                        QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }

        private void TextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as EditWithBrowseCells;

            if (tb != null && e.NewFocus != null) // the last check - to exclude focus request from inner child controls
            {
                tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                QuitSelectRefMode();
            }
        }

        void GlobalControlEvents_MainViewWillTakeFocus(object sender, EventArgs e)
        {
            // The focused element is looked up as a part inside a field's template, so the field
            // is reached through TemplatedParent and matched by its Name.
            var ewb = (Keyboard.FocusedElement as FrameworkElement)?.TemplatedParent as EditWithBrowseCells;

            // Focus is taken from a field only when no browse is running; during a browse the
            // field keeps it.
            if (!in_browse_mode && ewb != null && this.BrowseFieldById(ewb.Name) != null)
            {
                this.QuitSelectRefMode();
                Keyboard.Focus(null);
            }
        }

        private void ChartDataSectionControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The subscription is on a static event, which would otherwise keep this control
            // reachable after it is unloaded.
            GlobalControlEvents.MainViewWillTakeFocus -= GlobalControlEvents_MainViewWillTakeFocus;
        }
    }
}
