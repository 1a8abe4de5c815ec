/*
 * Password dialog for sheet protection: OK is enabled only while both password boxes hold equal
 * text. OK stores the entered password in UserPassword before closing with a true result, so the
 * caller can read it afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    public partial class SheetProtectionDialog : MobiSystems.Wpf.Dialogs.DialogWindow
    {
        internal string UserPassword { get; set; }

        public SheetProtectionDialog()
        {
            this.InitializeComponent();
        }

        private void OnPassChanged(object sender, RoutedEventArgs e)
        {
            // Two empty boxes also count as matching.
            this.xButtonOk.IsEnabled = xPassword.Password == xPasswordRepeat.Password;
        }

        private void OnButtonCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            this.UserPassword = xPassword.Password;
            this.DialogResult = true;
        }
    }
}
