/*
 * Lets the four fields E4 to E7 take their values from ranges picked on the sheet. The browse
 * command's string parameter selects the active field through BrowseFieldById, and ExcelLib enters
 * select-reference mode seeded with that field's address. GlobalControlEvents reference events
 * then rewrite the active field as an absolute full address. Enter, Escape, loss of focus and the
 * global finish event all end the browse through QuitSelectRefMode, and _inBrowseMode limits that
 * to one run per browse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.Utils;
using System.Windows.Threading;
using ExcelLibInterop;

namespace Spreadsheet.Controls.Chart
{
    public partial class SeriesDataSource : UserControl
    {
        #region Browse For Reference fields
        /// <summary>
        /// True only between the command and QuitSelectRefMode; it also gates updateActiveEdit.
        /// </summary>
        private bool _inBrowseMode = false;
        /// <summary>
        /// The field that the current or last browse writes to, chosen from the command parameter.
        /// </summary>
        private EditWithBrowseCells _activeEdit;
        #endregion

        #region Public Interface
        public SeriesDataSource()
        {
            InitializeComponent();
            // Subscribed at construction and again on Loaded after a removal, so the handler is
            // never attached twice; it is removed on Unloaded, and a control loaded again listens
            // again.
            GlobalControlEvents.MainViewWillTakeFocus += GlobalControlEvents_MainViewWillTakeFocus;
            Loaded += (s, args) =>
            {
                GlobalControlEvents.MainViewWillTakeFocus -= GlobalControlEvents_MainViewWillTakeFocus;
                GlobalControlEvents.MainViewWillTakeFocus += GlobalControlEvents_MainViewWillTakeFocus;
            };
            Unloaded += (s, args) => GlobalControlEvents.MainViewWillTakeFocus -= GlobalControlEvents_MainViewWillTakeFocus;
        }
        
        /// <summary>
        /// Maps an id string to its field; any other id, including null, gives null.
        /// </summary>
        internal EditWithBrowseCells BrowseFieldById(string id)
        {
            switch (id)
            {
                case "E4":
                    return E4;
                case "E5":
                    return E5;
                case "E6":
                    return E6;
                case "E7":
                    return E7;
                default:
                    return null;
            }
        }
        #endregion

        #region Browse For Reference code
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Any running browse is ended first, so handlers are not added twice and the previous
            // field is released.
            QuitSelectRefMode();

            _activeEdit = BrowseFieldById(e.Parameter as string);
            Keyboard.Focus(_activeEdit.txtBox);

            _inBrowseMode = true;

            // Locked here, unlocked in OnBrowseForArgFinished.
            ExcelLib.LockSelectedObject(true);

            ExcelRange rng = new ExcelRange();
            string old_address = _activeEdit.Text;
            if (!rng.IsValidAddress(old_address))
                old_address = "";

            // The caret goes after "=" and the address: a 4-character address gives position 5,
            // and invalid text, replaced by "" above, gives 1.
            ExcelLib.EnterSelectRefMode("=" + old_address, "", old_address.Length + 1, true, true, true, true);
            GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
            GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked += OnReferencePicked;
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            ExcelLib.LockSelectedObject(false);
            QuitSelectRefMode();
        }

        private void QuitSelectRefMode()
        {
            if (_inBrowseMode)
            {
                // Cleared first so reentrant calls raised by the finish notification return at
                // once.
                _inBrowseMode = false;
                ExcelLib.QuitSelectRefMode();
                GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);
                GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            }
        }  
        /// <summary>
        /// Returns without change unless a browse is active and a field is set, so reference events
        /// arriving after the browse ended are ignored. The field shows AbsoluteFullAddress, set
        /// later on the dispatcher at DataBind priority, while select-reference mode is reopened at
        /// once with AbsoluteAddress when enter_again is true. Exceptions are swallowed.
        /// </summary>
        private void updateActiveEdit(int pos, TableSelection sel, string sheetName, bool enter_again)
        {
            ExcelRange rng;
            try
            {
                if (_activeEdit is null || !_inBrowseMode)
                    return;

                rng = new ExcelRange(sel);

                string old_address = rng.AbsoluteAddress;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                {
                    _activeEdit.Text = rng.AbsoluteFullAddress;
                    _activeEdit.txtBox.SelectionStart = _activeEdit.Text.Length;
                    _activeEdit.txtBox.SelectionLength = 0;

                    ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                    Keyboard.Focus(_activeEdit); //required for screenreaders
                }));

                if (enter_again)
                {
                    ExcelLib.EnterSelectRefMode("=" + old_address, "", pos, true, true, true, true);
                }
            }
            catch
            {
            }
        }
        private void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            updateActiveEdit(args.Pos, args.sel, args.SheetName, true);
        }

        private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            updateActiveEdit(args.pos, args.sel, args.SheetName, true);
        }

        /// <summary>
        /// A changed reference only rewrites the field; picked and replaced references also reopen
        /// select-reference mode.
        /// </summary>
        private void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            updateActiveEdit(args.pos, args.sel, args.SheetName, false);
        }
        #endregion

        #region Edit box notifications code
        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is EditWithBrowseCells tb)
            {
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
                        // Escape reloads the field from its binding source, discarding the typed
                        // text.
                        tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateTarget();
                        QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }

        private void TextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Skipped when focus is cleared to nothing, as after Keyboard.ClearFocus in the key
            // handler.
            if (sender is EditWithBrowseCells tb && e.NewFocus != null)
            {
                tb.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                QuitSelectRefMode();
            }
        }
        #endregion
        
        #region General notifications code
        private void GlobalControlEvents_MainViewWillTakeFocus(object sender, EventArgs e)
        {
            // There is no check that this control holds focus. When no browse is active and the
            // focused element is templated by an EditWithBrowseCells whose Name is one of E4 to
            // E7, keyboard focus is cleared before the main view takes it.
            var focusedElement = Keyboard.FocusedElement as FrameworkElement;
            var edit = focusedElement?.TemplatedParent as EditWithBrowseCells;
            if (_inBrowseMode == false)
            {
                if (edit != null)
                {
                    if (BrowseFieldById(edit.Name) is not null)
                    {
                        QuitSelectRefMode();
                        Keyboard.Focus(null);
                    }
                }
            }
        }
        #endregion
   }
}
