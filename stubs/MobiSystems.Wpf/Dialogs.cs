// Stand-in for the control and infrastructure library (MobiSystems.Wpf): dialog windows.
using System.ComponentModel;
using System.Windows;

namespace MobiSystems.Wpf.Dialogs
{
    /// <summary>Base of the application's modal dialogs; setting DialogResult closes it.</summary>
    public class DialogWindow : Window
    {
        public DialogWindow()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        protected virtual void OnBeforeClosing()
        {
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
                OnBeforeClosing();
        }
    }
}

