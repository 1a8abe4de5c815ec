/*
 * Supplies localized strings through the LoadString override. A fixed set of keys is localized
 * once, when the provider is constructed, and kept in a dictionary: the cell style name, series
 * label, boolean values, error values, row and column labels, and chart unit, legend and title
 * texts. Any other key is passed to LocalizersRegistry.Localize on every call. Cached entries keep
 * whatever Localize returned at construction and are not fetched again.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using System.Collections.Generic;

namespace Spreadsheet.Utils
{
    public class ResourceProvider : ResourceProviderBase
    {
        /// <summary>
        /// Maps each preloaded key to the text Localize returned for that same key.
        /// </summary>
        Dictionary<string, string> _preloadStrings = new Dictionary<string, string>();

        /// <summary>
        /// Every Localize call runs here, so the registry must already be able to localize when a
        /// provider is created. Dictionary.Add throws on a repeated key, so each key may be added
        /// only once.
        /// </summary>
        public ResourceProvider()
        {
            _preloadStrings.Add("cell_style_Normal", LocalizersRegistry.Localize("cell_style_Normal"));
            _preloadStrings.Add("Label_Series", LocalizersRegistry.Localize("Label_Series"));

            _preloadStrings.Add("excelValueTrue", LocalizersRegistry.Localize("excelValueTrue"));
            _preloadStrings.Add("excelValueFalse", LocalizersRegistry.Localize("excelValueFalse"));

            // Error-value texts, one entry per key, cached like the rest.
            _preloadStrings.Add("Excel_Error_Value_NULL", LocalizersRegistry.Localize("Excel_Error_Value_NULL"));
            _preloadStrings.Add("Excel_Error_Value_DIV0", LocalizersRegistry.Localize("Excel_Error_Value_DIV0"));
            _preloadStrings.Add("Excel_Error_Value_VALUE", LocalizersRegistry.Localize("Excel_Error_Value_VALUE"));
            _preloadStrings.Add("Excel_Error_Value_REF", LocalizersRegistry.Localize("Excel_Error_Value_REF"));
            _preloadStrings.Add("Excel_Error_Value_NAME", LocalizersRegistry.Localize("Excel_Error_Value_NAME"));
            _preloadStrings.Add("Excel_Error_Value_NUM", LocalizersRegistry.Localize("Excel_Error_Value_NUM"));
            _preloadStrings.Add("Excel_Error_Value_NA", LocalizersRegistry.Localize("Excel_Error_Value_NA"));
            _preloadStrings.Add("Excel_Error_Value_CIRC", LocalizersRegistry.Localize("Excel_Error_Value_CIRC"));

            _preloadStrings.Add("Label_RowNo", LocalizersRegistry.Localize("Label_RowNo"));
            _preloadStrings.Add("Label_ColumnNo", LocalizersRegistry.Localize("Label_ColumnNo"));

            // Chart unit and legend texts, cached the same way.
            _preloadStrings.Add("CHART_UNITS_X", LocalizersRegistry.Localize("CHART_UNITS_X"));
            _preloadStrings.Add("CHART_UNITS_HUNDREDS", LocalizersRegistry.Localize("CHART_UNITS_HUNDREDS"));
            _preloadStrings.Add("CHART_UNITS_THOUSANDS", LocalizersRegistry.Localize("CHART_UNITS_THOUSANDS"));
            _preloadStrings.Add("CHART_UNITS_MILLIONS", LocalizersRegistry.Localize("CHART_UNITS_MILLIONS"));
            _preloadStrings.Add("CHART_UNITS_BILLIONS", LocalizersRegistry.Localize("CHART_UNITS_BILLIONS"));
            _preloadStrings.Add("CHART_UNITS_TRILLIONS", LocalizersRegistry.Localize("CHART_UNITS_TRILLIONS"));

            _preloadStrings.Add("CHART_LEGEND_INCREASE", LocalizersRegistry.Localize("CHART_LEGEND_INCREASE"));
            _preloadStrings.Add("CHART_LEGEND_DECREASE", LocalizersRegistry.Localize("CHART_LEGEND_DECREASE"));
            _preloadStrings.Add("CHART_LEGEND_TOTAL", LocalizersRegistry.Localize("CHART_LEGEND_TOTAL"));
            _preloadStrings.Add("CHART_TITLE", LocalizersRegistry.Localize("CHART_TITLE"));
            _preloadStrings.Add("CHART_OTHER", LocalizersRegistry.Localize("CHART_OTHER"));
            _preloadStrings.Add("CHART_SERIES", LocalizersRegistry.Localize("CHART_SERIES"));
            _preloadStrings.Add("CHART_AXIS_TITLE", LocalizersRegistry.Localize("CHART_AXIS_TITLE"));
            _preloadStrings.Add("CHART_LEGEND_TRENDLINE_LOG", LocalizersRegistry.Localize("CHART_LEGEND_TRENDLINE_LOG"));
            _preloadStrings.Add("CHART_LEGEND_TRENDLINE_EXP", LocalizersRegistry.Localize("CHART_LEGEND_TRENDLINE_EXP"));
            _preloadStrings.Add("CHART_LEGEND_TRENDLINE_POLY", LocalizersRegistry.Localize("CHART_LEGEND_TRENDLINE_POLY"));
            _preloadStrings.Add("CHART_LEGEND_TRENDLINE_POWER", LocalizersRegistry.Localize("CHART_LEGEND_TRENDLINE_POWER"));
            _preloadStrings.Add("CHART_LEGEND_TRENDLINE_LINEAR", LocalizersRegistry.Localize("CHART_LEGEND_TRENDLINE_LINEAR"));
            _preloadStrings.Add("CHART_LEGEND_TRENDLINE_MOVING_AVG", LocalizersRegistry.Localize("CHART_LEGEND_TRENDLINE_MOVING_AVG"));
            
        }

        /// <summary>
        /// Example: LoadString("CHART_TITLE") returns the cached text without calling the registry,
        /// while a key not added in the constructor is localized afresh on each call. A null cached
        /// at construction is returned as null.
        /// </summary>
        public override string LoadString(string key)
        {
            if (this._preloadStrings.ContainsKey(key))
            {
                return this._preloadStrings[key];
            }
            else
            {
                return OfficeSuite.Localization.LocalizersRegistry.Localize(key);
            }
        }

    }
}
