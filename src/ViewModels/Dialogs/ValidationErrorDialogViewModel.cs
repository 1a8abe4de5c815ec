using System.Windows.Input;
using MSAppNS;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The message shown when an entry breaks the cell's data validation. Its style (stop,
    /// warning or information, as in the validation settings) decides the buttons. Closing the
    /// dialog without accepting cancels the entry.
    /// </summary>
    internal class ValidationErrorDialogViewModel
    {
        static readonly string[] icons = { "Stop_large", "Warning_large", "Information_large" };

        ICommand accept, cancel;

        internal ValidationErrorDialogViewModel(int errorType, string title, string message, string failedText)
        {
            ErrorType = errorType;
            Title = string.IsNullOrEmpty(title) ? LocalizersRegistry.Localize("SheetsApplicationName") : title;
            Message = string.IsNullOrEmpty(message) ? LocalizersRegistry.Localize("DV_DefaultErrorMessage") : message;
            FailedText = failedText;
        }

        public int ErrorType { get; }
        public string Title { get; }
        public string Message { get; }
        public string FailedText { get; }

        public bool IsStop => ErrorType == 0;
        public bool IsWarning => ErrorType == 1;
        public bool IsInformation => ErrorType == 2;

        public string IconName => icons[ErrorType >= 0 && ErrorType < icons.Length ? ErrorType : 0];

        /// <summary>
        /// True unless the user kept the entry (retry for a stop, yes for a warning, OK for
        /// information).
        /// </summary>
        public bool CancelChanges { get; private set; } = true;

        public ICommand Accept => accept ??= new DelegateCommand(arg => CancelChanges = false);

        public ICommand Cancel => cancel ??= new DelegateCommand(arg => CancelChanges = true);
    }
}
