/*
 * Runs the find-and-replace window and tracks, in a static IsOpen flag, whether one is open. While
 * it is open, it asks the main view not to take focus on sheet changes; on close it lifts that
 * request and queues a focus call to the main window. The collapsed state of the search options is
 * static, so it carries over to the next dialog.
 */
using MobiSystems.Wpf.Dialogs;
using MSAppNS;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    public partial class FindAndReplaceDialog : DialogWindow, System.ComponentModel.INotifyPropertyChanged
    {
        internal static bool IsOpen
        {
            get;
            private set;
        }

        public FindAndReplaceDialog()
        {
            InitializeComponent();
            IsOpen = true;
            GlobalControlEvents.OnMainViewForbidTakingFocusOnSheetChange(this, new BooleanEventArgs(true));
            Closed += FindAndReplaceDialog_Closed;
        }

        private void FindAndReplaceDialog_Closed(object sender, EventArgs e)
        {
            IsOpen = false;
            GlobalControlEvents.OnMainViewForbidTakingFocusOnSheetChange(this, new BooleanEventArgs(false));
            // Queued on the dispatcher so the main window is focused after this handler returns;
            // if either the application or its main window is null, the call is skipped.
            Dispatcher.BeginInvoke(new System.Action(() =>
            MSApplication.Current?.MainWindow?.Focus()), null);
        }

        private static bool isSearchOptionsCollapsed = false;
        public bool IsSearchOptionsCollapsed
        {
            get
            {
                return isSearchOptionsCollapsed;
            }
            set
            {
                if (value != isSearchOptionsCollapsed)
                {
                    isSearchOptionsCollapsed = value;
                    RaisePropertyChanged("IsSearchOptionsCollapsed");

                }
            }
        }

        private bool isReplace;
        public bool IsReplace
        {
            get => isReplace;
            // Selects tab 1 for replace or tab 0 for find; this change is not announced through
            // PropertyChanged.
            internal set { isReplace = value; tabControl.SelectedIndex = value ? 1 : 0; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // Copying the delegate first means an unsubscribe between the check and the call
            // cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
