/*
 * Data holder for one number format entry: shown text, pattern, format type, time flag and
 * automation id, settable only inside this assembly.
 */
using ExcelLibInterop;

namespace Spreadsheet.Dialogs
{
    public class NamedNumberFormat
    {
        public string DisplayText { get; internal set; }

        public string Pattern { get; internal set; }

        public EFormatTypes FormatType { get; internal set; }

        public bool IsTime { get; internal set; }

        public string AutomationId { get; internal set; }
    }
}
