/*
 * Quick text-to-columns panel that owns its view model and passes custom delimiter input to it. It
 * closes itself by requesting cancellation of the QuickTextToColumns mode whenever the main view
 * is about to take focus or an undo or redo happens.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System.Windows.Input;
using Spreadsheet.Views;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for QuickTextToColumnsControl.xaml
    /// </summary>
    public partial class QuickTextToColumnsControl : GridControl
    {
        QuickTextToColumsViewModel dataContext;
        public QuickTextToColumnsControl()
        {
            // Subscribed before InitializeComponent and removed only in CloseControl, so both
            // handlers stay attached until one of these events fires.
            GlobalControlEvents.MainViewWillTakeFocus += new MainViewWillTakeFocusEventHandler(OnMainViewWillTakeFocusEventHandler);
            GlobalControlEvents.UndoRedoEvent += GlobalControlEvents_UndoRedoEvent;

            // DataContext is set before InitializeComponent, so XAML bindings resolve against this
            // view model from the start.
            dataContext = new QuickTextToColumsViewModel();
            DataContext = dataContext;
            InitializeComponent();
        }

        private void GlobalControlEvents_UndoRedoEvent(object sender, UndoRedoEventArgs isUndo)
        {
            CloseControl();
        }

        void OnMainViewWillTakeFocusEventHandler(object sender, EventArgs e)
        {
            CloseControl();
        }
        
        /// <summary>
        /// Requests cancellation first and then unsubscribes, so a later focus or undo event does
        /// not request cancellation a second time.
        /// </summary>
        private void CloseControl()
        {
            ModeEventArgs ev = new ModeEventArgs();
            ev.mode = CurrentMode.QuickTextToColumns;
            GlobalControlEvents.OnCancelModeRequested(this, ev);
            GlobalControlEvents.MainViewWillTakeFocus -= new MainViewWillTakeFocusEventHandler(OnMainViewWillTakeFocusEventHandler);
            GlobalControlEvents.UndoRedoEvent -= GlobalControlEvents_UndoRedoEvent;
        }

        /// <summary>
        /// Focus entering the custom delimiter box puts the view model into its edit state.
        /// </summary>
        private void xCustomDelimiters_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            dataContext.CustomDelimiterState(QuickTextToColumsViewModel.DelimitersInputEvent.onEdit);
        }

        /// <summary>
        /// Any mouse press inside the grid ends editing with doneEdit and pushes the current text.
        /// </summary>
        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            delimiterEventNotifier(QuickTextToColumsViewModel.DelimitersInputEvent.doneEdit);
        }

        private void xCustomDelimiters_KeyDown(object sender, KeyEventArgs e)
        {
            // Return applies the delimiters at once with forceApply, and Handled keeps the key
            // from being processed further.
            if(e.Key == Key.Return)
            {
                e.Handled = true;
                delimiterEventNotifier(QuickTextToColumsViewModel.DelimitersInputEvent.forceApply);
            }
        }

        private void delimiterEventNotifier(QuickTextToColumsViewModel.DelimitersInputEvent ev)
        {
            // The text is copied into CustomInput before the state change, so the view model acts
            // on the current input; focus then moves to xCustomSepFocus and leaves the text box.
            dataContext.CustomInput = xCustomDelimiters.Text;
            dataContext.CustomDelimiterState(ev);
            xCustomSepFocus.Focus();
        }
    }
}
