/*
 * Passes each event the spreadsheet library reports through ICrashlytics on to telemetry, always
 * tagged with error severity.
 */
using System.Collections.Generic;
using ExcelLibInterop;
using MobiSystems.Telemetry;

namespace Spreadsheet.Utils
{
    public class ExcelLibCrashlytics : ICrashlytics
    {
        public override void sendEvent(string message, Dictionary<string, object> data)
        {
            MsTelemetry.SendEvent(message, data, null, SeverityLevel.Error);
        }
    }
}
