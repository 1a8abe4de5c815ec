/*
 * Maps a message number to a warning dialog, shows it owned by the main window through
 * DialogService, and returns the dialog's Result.
 */
using System.Windows;

namespace Spreadsheet.Services
{
    class MessageService
    {
        internal static int ShowMessage(int messageIndex)
        {
            // Returned unchanged for any number other than 1 or 2, and no dialog is shown.
            int ret = -1;
            switch (messageIndex)
            {
                case 1:
                    Messages.SortWarning window = new Messages.SortWarning();
                    DialogService.ShowDialog(window, Application.Current?.MainWindow);
                    ret = window.Result;
                    break;
                case 2:
                    Messages.RemoveDuplicatesWarning window1 = new Messages.RemoveDuplicatesWarning();
                    DialogService.ShowDialog(window1, Application.Current?.MainWindow);
                    ret = window1.Result;
                    break;

            }
            return ret;
        }
    }
}
