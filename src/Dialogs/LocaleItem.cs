namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Used for combo box values of the locale related settings, contains language
    /// information
    /// </summary>
    public class LocaleItem
    {
        /// <summary>
        /// Locale identifier of the language
        /// </summary>
        public int Lcid { get; internal set; }

        /// <summary>
        /// The value (the displayable string) of the language
        /// </summary>
        public string DisplayName { get; internal set; }

        /// <summary>
        /// The automation id of the combo box. Identical to DisplayName for
        /// automated testing.
        /// </summary>
        public string AutomationId { get { return DisplayName; } }
    }
}
