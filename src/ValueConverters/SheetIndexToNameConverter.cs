/*
 * Translates between a sheet index and a display name. An index of -1 stands for the whole
 * workbook and shows the localized "Workbook" text. Other indexes look up the current sheet list
 * at the moment of conversion.
 */
using System;
using Spreadsheet.ViewModels;
using OfficeSuite.Localization;

namespace Spreadsheet.ValueConverters;

class SheetIndexToNameConverter : System.Windows.Data.IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        int sheetId = (int)value;
        if (sheetId == -1)
            return LocalizersRegistry.Localize("Workbook");
        else
        {
            var sheetList = ViewModelsFactory.SheetsViewModel.SheetNames;
            if (sheetId >= 0 && sheetId < sheetList.Count)
                return sheetList[sheetId].Name;
        }

        // Indexes beyond the list, and negatives other than -1, give null.
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var stringValue = value as string;
        if (stringValue == LocalizersRegistry.Localize("Workbook"))
            return -1;

        var sheetList = ViewModelsFactory.SheetsViewModel.SheetNames;
        for (int i = 0; i < sheetList.Count; i++)
        {
            if (sheetList[i].Name == stringValue)
            {
                return i;
            }
        }

        // -2 marks a name that matches neither the workbook text nor any sheet. If several sheets
        // share a name, the first one wins.
        return -2;
    }
}
