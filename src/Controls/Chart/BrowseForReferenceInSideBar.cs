/*
 * Lets one EditWithBrowseCells field in a side-bar control take its value from a range picked on
 * the sheet. The BrowseForReference command enters ExcelLib's select-reference mode, seeded with
 * the field's current address, and subscribes to the GlobalControlEvents reference events. Each
 * picked, replaced or changed reference is written back into the field as an absolute full
 * address. Browsing ends through QuitSelectRefMode on Enter, Escape, loss of focus, unload or the
 * global finish event, and _inBrowseMode keeps the event subscriptions paired with that single
 * exit path.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.Utils;
using System.Windows.Controls;
using System.Windows.Threading;
using ExcelLibInterop;

namespace Spreadsheet.Controls.Chart
{
    public class BrowseForReferenceInSideBar
    {
        /// <summary>
        /// True from the command's start until QuitSelectRefMode; it prevents double subscription
        /// and unsubscribing when nothing is active.
        /// </summary>
        private bool _inBrowseMode = false;

        private EditWithBrowseCells _editControl;
        
        #region Browse For Reference code
        /// <summary>
        /// The helper attaches itself to the given control and edit field here; the caller only has
        /// to construct it.
        /// </summary>
        public BrowseForReferenceInSideBar(UserControl userControl, EditWithBrowseCells editWithBrowseCells)
        {
            userControl.CommandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.BrowseForReference, OnBrowseForReference));
            userControl.Unloaded += UserControl_Unloaded;
            GlobalControlEvents.MainViewWillTakeFocus += GlobalControlEvents_MainViewWillTakeFocus;

            _editControl = editWithBrowseCells;
            _editControl.LostKeyboardFocus += TextBoxLostKeyboardFocus;
            _editControl.LostFocus += TextBoxLostFocus;
            _editControl.KeyDown += TextBoxKeyDown;
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The MainViewWillTakeFocus subscription is removed on unload; any browse in progress
            // is ended, and QuitSelectRefMode detaches the reference events.
            GlobalControlEvents.MainViewWillTakeFocus -= GlobalControlEvents_MainViewWillTakeFocus;
            QuitSelectRefMode();
        }
        private void OnBrowseForReference(object sender, ExecutedRoutedEventArgs e)
        {
            // Any browse already running is ended first, so the handlers below are never added
            // twice.
            QuitSelectRefMode();
            Keyboard.Focus(_editControl.txtBox);

            _inBrowseMode = true;

            // The selected object stays locked while browsing and is unlocked in
            // OnBrowseForArgFinished.
            ExcelLib.LockSelectedObject(true);

            ExcelRange rng = new ExcelRange();
            string old_address = _editControl.Text;
            // Text that is not a valid address is dropped, so browsing starts from "=" alone.
            if (!rng.IsValidAddress(old_address))
                old_address = "";

            // The caret goes after "=" and the address: a 4-character address gives position 5,
            // the end of the 5-character formula, and an empty one gives 1.
            ExcelLib.EnterSelectRefMode("=" + old_address, "", old_address.Length + 1, true, true, true, true);
            GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
            GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked += OnReferencePicked;
        }

        private void QuitSelectRefMode()
        {
            if (_inBrowseMode)
            {
                // The flag is cleared before the calls below, so any reentrant call made while the
                // finish notification is raised returns at once.
                _inBrowseMode = false;
                ExcelLib.QuitSelectRefMode();
                GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);
                GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            }
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e) 
        {
            ExcelLib.LockSelectedObject(false);
            QuitSelectRefMode();
        }
        private void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            UpdateEdit(args.Pos, args.sel, true);
        }
        private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args) 
        {
            UpdateEdit(args.pos, args.sel, true);
        }
        /// <summary>
        /// A changed reference only rewrites the text; picked and replaced references also reopen
        /// select-reference mode.
        /// </summary>
        private void OnReferenceChanged(object sender, ReferenceReplacedArgs args) 
        {
            UpdateEdit(args.pos, args.sel, false);
        }
        /// <summary>
        /// Converts the selection to its absolute full address and schedules the field update on
        /// the dispatcher at DataBind priority, after the current event. When enter_again is true,
        /// select-reference mode is reopened with the new text at pos so further picks keep editing
        /// it. If building the range fails the field is not updated, and every exception is
        /// swallowed.
        /// </summary>
        private void UpdateEdit(int pos, TableSelection sel, bool enter_again)
        {
            string txt;
            try
            {
                ExcelRange rng = new ExcelRange(sel);
                txt = rng.AbsoluteFullAddress;

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                {
                    _editControl.Text = txt;
                    _editControl.txtBox.SelectionStart = _editControl.Text.Length;
                    _editControl.txtBox.SelectionLength = 0;

                    ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                    Keyboard.Focus(_editControl); //required for screenreaders
                }));

                if (enter_again)
                {
                    ExcelLib.EnterSelectRefMode("=" + txt, "", pos, true, true, true, true);
                }
            }
            catch 
            {
            }
        }
        #endregion

        #region Edit box notifications code
        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is EditWithBrowseCells tb)
            {
                // Losing focus commits the typed text to the binding source and ends browsing.
                tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                QuitSelectRefMode();
            }
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is EditWithBrowseCells tb)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                        QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                    case Key.Escape:
                        // Escape reloads the text from the binding source, discarding what was
                        // typed, then ends browsing as Return does.
                        tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateTarget();
                        QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }

        private void TextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Runs only when focus moves to another element; a null NewFocus, as after
            // Keyboard.ClearFocus, is skipped.
            if (sender is EditWithBrowseCells tb && e.NewFocus != null)
            {
                tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                QuitSelectRefMode();
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox tb)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        tb.GetBindingExpression(TextBox.TextProperty).UpdateSource();                       
                        Keyboard.ClearFocus();
                        break;
                    case Key.Escape:
                        tb.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }
        #endregion

        #region General notifications code
        private void GlobalControlEvents_MainViewWillTakeFocus(object sender, EventArgs e)
        {
            // Acts only while the edit itself holds keyboard focus and no browse is active. If the
            // focused element is templated by an EditWithBrowseCells, keyboard focus is cleared
            // before the main view takes it.
            if (!_editControl.IsKeyboardFocused)
                return;

            var focusedElement = Keyboard.FocusedElement as FrameworkElement;
            if (_inBrowseMode == false)
            {
                if (focusedElement?.TemplatedParent is EditWithBrowseCells)
                {
                    QuitSelectRefMode();
                    Keyboard.Focus(null);
                }
            }
        }
        #endregion
    }
}
