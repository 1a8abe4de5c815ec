/*
 * A dialog for building a reference or formula string while the user picks cells on the sheet. On
 * Loaded it subscribes to the global picked, replaced and changed reference events, puts "=" in an
 * empty text, and starts select-reference mode at the caret. Each later text or caret change
 * restarts that mode, unless a reference is being written into the text at that moment. Incoming
 * references are formatted according to RefMode and spliced into BrowserText at the given
 * position. Enter or the bound command ends select mode, normalizes the formula and closes, Escape
 * restores the starting text, and Closed drops the subscriptions.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for BrowseForReferenceDialog.xaml
    /// </summary>
    public partial class BrowseForReferenceDialog : DialogWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Picks the address style in GetRefText: 0 is relative, 1 is always absolute with the
        /// sheet name, and 2 is absolute with the sheet name only for another sheet; any other
        /// value makes GetRefText throw. The same value also derives the three trailing flags given
        /// to each EnterSelectRefMode call.
        /// </summary>
        internal int RefMode
        {
            get;
            set;
        }

        /// <summary>
        /// Sheet treated as the home sheet, so references to it are written without a sheet name in
        /// modes 0 and 2.
        /// </summary>
        public string InitialSheetName { get; internal set; }


        /// <summary>
        /// True while a handler is writing a reference into the text box, so TxtBox_TextChanged and
        /// TxtBox_SelectionChanged do not restart select mode from half-updated text.
        /// </summary>
        bool _in_reference_replace = false;
        /// <summary>
        /// Text as it was before the "=" default was applied on Loaded; Escape puts it back.
        /// </summary>
        string original_text;

        string _browserText;
        public string BrowserText
        {
            get { return _browserText; }
            set
            {
                // Raises PropertyChanged only on a real change, so assigning the same string again
                // does not notify bindings.
                if (value != _browserText)
                {
                    _browserText = value;
                    this.RaisePropertyChanged("BrowserText");
                }
            }
        }

        public BrowseForReferenceDialog(int mode)
        {
            InitializeComponent();

            // Starting is raised before the handlers are wired and Started after them, so
            // listeners of both events see the same dialog instance.
            GlobalControlEvents.OnBrowseForArgStarting(this, EventArgs.Empty);
            
            this.RefMode = mode;
            this.Closed += new EventHandler(BrowseForReferenceDialog_Closed);
            this.Loaded += new RoutedEventHandler(BrowseForReferenceDialog_Loaded);
            LayoutUpdated += BrowseForReferenceDialog_LayoutUpdated;
            GlobalControlEvents.OnBrowseForArgStarted(this, EventArgs.Empty);
        }

        private void BrowseForReferenceDialog_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on each layout pass until the first one with a real height, then caps MaxHeight
            // at that height and unsubscribes, so the window can shrink later but never grows past
            // its first size.
            if (ActualHeight != 0)
            {
                MaxHeight = ActualHeight;
                LayoutUpdated -= BrowseForReferenceDialog_LayoutUpdated;
            }
        }

        void BrowseForReferenceDialog_Loaded(object sender, RoutedEventArgs e)
        {
            GlobalControlEvents.ReferenceReplaced += new ReferenceReplacedEventHandler(OnReferenceReplaced);
            GlobalControlEvents.ReferencePicked += new ReferencePickedEventHandler(OnReferencePicked);
            GlobalControlEvents.ReferenceChanged += GlobalControlEvents_ReferenceChanged;
            // Captured before the "=" default, so cancelling an empty dialog returns an empty
            // string rather than "=".
            this.original_text = BrowserText;
            if (string.IsNullOrEmpty(BrowserText))
                BrowserText = "=";

            Browser.txtBox.TextChanged += TxtBox_TextChanged;
            Browser.txtBox.SelectionChanged += TxtBox_SelectionChanged;

            Browser.txtBox.KeyDown += TxtBox_KeyDown;
            ExcelLib.EnterSelectRefMode(BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true,
                RefMode == 1 || RefMode == 2, RefMode == 1, RefMode != 1);
        }

        void TxtBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!_in_reference_replace)
                ExcelLib.EnterSelectRefMode(BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true,
                    RefMode == 1 || RefMode == 2, RefMode == 1, RefMode != 1);
        }

        string GetRefText(TableSelection selection, string sheetName)
        {
            // A sheet prefix is wanted only when the picked sheet is named and differs from
            // InitialSheetName; for example, picking on "Sheet2" from "Sheet1" in mode 0 yields
            // FullAddress instead of Address.
            bool doSheetName = !String.IsNullOrEmpty(sheetName) && sheetName != InitialSheetName;
            switch (RefMode)
            {
                case 0:
                    if (doSheetName)
                    {
                        return new ExcelRange(selection).FullAddress;
                    }
                    else
                    {
                        return new ExcelRange(selection).Address;
                    }
                case 1:
                    {
                        return new ExcelRange(selection).AbsoluteFullAddress;
                    }
                case 2:
                    {
                        if (doSheetName)
                        {
                            return new ExcelRange(selection).AbsoluteFullAddress;
                        }
                        else
                        {
                            return new ExcelRange(selection).AbsoluteAddress;
                        }
                    }
            }
            throw new NotImplementedException();
        }

        private void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            _in_reference_replace = true;
            string txt = BrowserText;
            // An args value of -1 for position or length means the event gave none, so the text
            // box's current selection is replaced instead.
            int selection_start = args.Pos > -1 ? args.Pos : Browser.txtBox.SelectionStart;
            int selection_length = args.Length > -1 ? args.Length : Browser.txtBox.SelectionLength;
            string newText = GetRefText(args.sel, args.SheetName);
            // The removed length is clamped to the characters left. Example: "=SUM(A1)" has length
            // 8; start 5 with length 2 removes "A1", inserting "B2:C3" gives "=SUM(B2:C3)" and
            // puts the caret at 5 + 5 = 10.
            txt = txt.Remove(selection_start, Math.Min(txt.Length - selection_start, selection_length));
            txt = txt.Insert(selection_start, newText);
            int newPos = selection_start + newText.Length;
            // Select mode is restarted at once with the new text and caret, while the text box
            // itself is updated later on the dispatcher.
            ExcelLib.EnterSelectRefMode(txt, InitialSheetName, newPos, true, RefMode == 1 || RefMode == 2,
                RefMode == 1, RefMode != 1);
            // The flag stays true until this deferred update runs, so the TextChanged and
            // SelectionChanged events it causes do not restart select mode a second time.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(delegate ()
            {
                BrowserText = txt;
                Browser.txtBox.SelectionStart = selection_start + newText.Length;
                Browser.txtBox.SelectionLength = 0;
                Keyboard.Focus(Browser.txtBox);
                _in_reference_replace = false;
            }));
        }

        void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            // Same splice as OnReferencePicked, but it is done at once and always uses the
            // position and length from the event.
            _in_reference_replace = true;
            string txt = BrowserText;
            string newText = GetRefText(args.sel, args.SheetName);
            txt = txt.Remove(args.pos, Math.Min(txt.Length - args.pos, args.length));
            txt = txt.Insert(args.pos, newText);
            BrowserText = txt;
            Browser.txtBox.SelectionStart = args.pos + newText.Length;
            Browser.txtBox.SelectionLength = 0;
            ExcelLib.EnterSelectRefMode(BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true,
                RefMode == 1 || RefMode == 2, RefMode == 1, RefMode != 1);
            Keyboard.Focus(Browser.txtBox);
            _in_reference_replace = false;
        }

        private void GlobalControlEvents_ReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            // Splices the reference like OnReferenceReplaced but leaves select mode alone; it
            // refreshes RefSelectionViewModel instead, and any exception is discarded so the flag
            // is reset after the catch.
            _in_reference_replace = true;
            try
            {
                string txt = BrowserText;
                string newText = GetRefText(args.sel, args.SheetName);
                txt = txt.Remove(args.pos, Math.Min(txt.Length - args.pos, args.length));
                txt = txt.Insert(args.pos, newText);
                BrowserText = txt;
                Browser.txtBox.SelectionStart = args.pos + newText.Length;
                Browser.txtBox.SelectionLength = 0;

                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            }
            catch
            {

            }

            _in_reference_replace = false;
        }


        void BrowseForReferenceDialog_Closed(object sender, EventArgs e)
        {
            GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            GlobalControlEvents.ReferenceChanged -= GlobalControlEvents_ReferenceChanged;

            // Finishing is raised with the closing window as sender; the Enter and command paths
            // have already raised it once with their own sender before calling Close.
            GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);
            GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);
        }

        void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);

            // Select mode is ended before FixFormulaString rewrites the text, so the rewrite does
            // not trigger a restart of select mode from TxtBox_TextChanged.
            ExcelLib.QuitSelectRefMode();
            BrowserText = ExcelLib.FixFormulaString(BrowserText);
            Close();
        }

        void TxtBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!_in_reference_replace)
                ExcelLib.EnterSelectRefMode(BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true,
                    RefMode == 1 || RefMode == 2, RefMode == 1, RefMode != 1);
        }

        void TxtBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);
                    ExcelLib.QuitSelectRefMode();
                    BrowserText = ExcelLib.FixFormulaString(BrowserText);
                    Close();
                    break;
                case Key.Escape:
                    e.Handled = true;
                    // Escape restores the text captured on Loaded and closes; Closed then
                    // unsubscribes and raises the finishing events.
                    this.BrowserText = original_text;
                    Close();
                    break;
                default:
                    // Other keys are left unhandled so the text box processes them normally.
                    return;
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Event that occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event, if allowed.
        /// </summary>
        /// <param name="name">The name of the property that changed.</param>
        private void RaisePropertyChanged(string name)
        {
            // Copying the delegate to a local first means the null check and the call use the same
            // handler list.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
