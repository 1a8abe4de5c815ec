/*
 * Holds one piece of text together with the Font applied to it.
 */
using ExcelLibInterop;

namespace Spreadsheet.Views
{
    public class FormattedTextRun
    {
        public string Text { get; set; }
        public Font Format { get; set; }

        public FormattedTextRun()
        {
        }
    }
}
