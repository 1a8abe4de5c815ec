/*
 * Reads an app identifier carried in drag-and-drop data. It returns null when the data or the
 * format is missing, or when the payload isn't a SheetsAppId.
 */
using System.Windows;

namespace Spreadsheet.Utils
{
    static class DragAndDropUtils
    {
        internal static string GetExternalAppId(this IDataObject dataObject)
        {
            if (dataObject != null && dataObject.GetDataPresent(InternalDataFormats.AppId))
            {
                return (dataObject.GetData(InternalDataFormats.AppId) as SheetsAppId)?.Id;
            }

            return null;
        }
    }
}
