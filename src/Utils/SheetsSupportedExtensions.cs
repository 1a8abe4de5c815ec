/*
 * Defines a serializable wrapper holding an Id string, plus the file extensions the app treats as
 * supported.
 */
namespace Spreadsheet.Utils
{
    [System.Serializable]
    class SheetsAppId
    {
        public string Id { get; set; }
    }

    public static class SheetsSupportedExtensions
    { 
        /// <summary>
        /// Each entry keeps its leading dot and is written in lower case.
        /// </summary>
        public static readonly string[] AllSupportedExtensions = {".xlsx", ".xls", ".csv", ".ods", ".pdf", ".xlsm", ".xltx", ".xlt", ".xltm", ".numbers"};
    }
}
