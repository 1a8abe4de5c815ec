/*
 * Asks the user for a document password on the UI thread, in a blocking form and a callback form.
 * Both show a warning first when firstTry is false, open a PasswordDialog, and yield the typed
 * password only when the dialog returns true; cancelling or closing gives an empty string. The
 * callback form posts its work with BeginInvoke and passes the result to NBStringAsyncResult
 * instead of returning it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using MSAppNS;
using OfficeSuite.Localization;

namespace Spreadsheet.Services
{
    class PasswordProvider : ExcelLibInterop.PasswordProviderBase
    {
        public override string GetPassword(bool firstTry)
        {
            if (!firstTry)
            {
                MSApplication.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MSMessageBox.Show(LocalizersRegistry.Localize("PasswordDialog_WrongPassword"), LocalizersRegistry.Localize("PasswordDialog_WrongPasswordTitle"), MSMessageBoxButton.OK, MSMessageBoxImage.Warning);
                }));
            }

            var password = string.Empty;
            // Invoke blocks the calling thread until the dialog is dismissed, so password is set
            // by the time it is returned.
            MSApplication.Current.Dispatcher.Invoke(new Action(() =>
            {
                var passwordDialog = new PasswordDialog(string.Empty);
                passwordDialog.ShowDialog();
                if (passwordDialog.DialogResult.HasValue)
                {
                    // Both a false result and no result leave the password empty.
                    password = passwordDialog.DialogResult.Value ? passwordDialog.UserPassword : "";
                }
            }));
            return password;
        }

        public override void GetPasswordAsync(bool firstTry, ExcelLibInterop.NBStringAsyncResult result)
        {
            // Passes an empty path to the overload that takes a file path.
            GetPasswordAsync(firstTry, string.Empty, result);
        }

        public override void GetPasswordAsync(bool firstTry, string filePath, ExcelLibInterop.NBStringAsyncResult result)
        {
            MSApplication.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!firstTry)
                {
                    MSMessageBox.Show(LocalizersRegistry.Localize("PasswordDialog_WrongPassword"), LocalizersRegistry.Localize("PasswordDialog_WrongPasswordTitle"), MSMessageBoxButton.OK, MSMessageBoxImage.Warning);
                }

                var password = string.Empty;
                var passwordDialog = new PasswordDialog(filePath);
                passwordDialog.ShowDialog();
                if (passwordDialog.DialogResult.HasValue)
                {
                    password = passwordDialog.DialogResult.Value ? passwordDialog.UserPassword : "";
                }
                // Reached on every path through the callback, so the caller always gets a result,
                // empty or not.
                result.SetResult(password);
            }));
        }
    }
}
