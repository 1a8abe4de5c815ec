/*
 * Holds a locale, its currency symbol and display text; the display text doubles as the automation
 * id.
 */
using ExcelLibInterop;

namespace Spreadsheet.Dialogs
{
    public class CurrencySymbolItem
    {
        public LocaleItem Locale { get; internal set; }
        public string Symbol { get; internal set; }
        public string DisplayName { get; internal set; }

        public string AutomationId { get { return DisplayName; } }
    }
}
