/*
 * Supplies the what-is-new URL lookup by passing the fixed "sheets" identifier, the language and
 * the cancellation token to TryGetUrlCore.
 */
using System.Threading;
using System.Threading.Tasks;
using MSAppNS.NewFeatures;

namespace Spreadsheet.Settings
{
    public class SheetsWhatIsNew : WhatIsNewFeatures
    {
        const string Sheets = "sheets";

        public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            return TryGetUrlCore(Sheets, language, cancellationToken);
        }
    }
}
