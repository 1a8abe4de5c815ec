using ExcelLibInterop;

namespace Spreadsheet.Dialogs
{
	// NumberFormatData holds data to be used for NumberFormat Lists

    public class NumberFormatData
    {
        public string DisplayName { get; internal set; }

		public EFormatTypes FormatType { get; internal set; }

        public bool IsTime { get; internal set; }

        /// <summary>
        /// Reuses DisplayName, so two entries with the same name share an automation id.
        /// </summary>
        public string AutomationId
        {
            get
            {
                return DisplayName;
            }
        }
    }

}
