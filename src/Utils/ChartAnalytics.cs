/*
 * Sends chart analytics events. Each LogAction overload builds a one-entry property map from the
 * operation and the chart type's name, then tracks it under the chart-operation event.
 */
using ExcelLibInterop;
using DocumentLibrary;
using MSAppNS.Utils.Analytics;
using System.Collections.Generic;
using System;

namespace Spreadsheet.Utils
{
    internal static class ChartAnalytics
    {
        internal static void LogAction(ChartOps action, ChartType chartType)
        {
            // The action enum is the property key and the chart type name is its value, so each
            // call reports exactly one operation.
            Dictionary<Enum, object> properties = new Dictionary<Enum, object>
            {
                { action, chartType.ToString() }
            };
            MSGA4Analytics.TrackEvent(ChartEvents.ChartOperation, properties);
        }


        /// <summary>
        /// Works like the ChartType overload, but the value is the InsertType name.
        /// </summary>
        internal static void LogAction(ChartOps action, InsertType chartType)
        {
            Dictionary<Enum, object> properties = new Dictionary<Enum, object>
            {
                { action, chartType.ToString() }
            };
            MSGA4Analytics.TrackEvent(ChartEvents.ChartOperation, properties);
        }
    }
}
