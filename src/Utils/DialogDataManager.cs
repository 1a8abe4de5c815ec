/*
 * Keeps a process-wide store of property maps keyed by a dialog name, so a map saved by one caller
 * can be read back by a later one.
 */
using System.Collections.Generic;

namespace Spreadsheet.Utils
{
    class DialogDataManager
    {
        /// <summary>
        /// Being static, entries last for the life of the process, and the maps are held by
        /// reference, not copied.
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> dialogDataStorage = new Dictionary<string, Dictionary<string, object>>();

        internal static Dictionary<string, object> GetDialogData(string dialog)
        {
            if (dialogDataStorage.ContainsKey(dialog))
            {
                return dialogDataStorage[dialog];
            }

            // Null means nothing was ever stored under this key.
            return null;
        }

        /// <summary>
        /// Overwrites any earlier map for the same key, and a null map is stored as it is.
        /// </summary>
        internal static void SetDialogData(string dialog, Dictionary<string, object> data)
        {
            if (dialogDataStorage.ContainsKey(dialog))
            {
                dialogDataStorage[dialog] = data;
            }
            else
            {
                dialogDataStorage.Add(dialog, data);
            }
        }
    }
}
