/*
 * Progress dialog that treats any close before the progress bar reaches 100 as a cancellation and
 * runs the Cancel button's command. It also lets the base before-closing step run at most once,
 * and IsClosing reports whether that step has started.
 */
using System.Windows;

namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for ProgressDialog.xaml
    public partial class ProgressDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        private bool closeCalled;

        public ProgressDialog()
        {
            InitializeComponent();
            closeCalled = false;
        }

        private void DialogWindowBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ProgressControl.Value < 100)
            {
                CancelButton.Command?.Execute(null);
            }
        }

        public bool IsClosing { get { return closeCalled; } }

        protected override void OnBeforeClosing()
        {
            // Repeated close requests find the flag set and skip the base call.
            if (!closeCalled)
            {
                closeCalled = true;
                base.OnBeforeClosing();
            }
        }
    }
}
