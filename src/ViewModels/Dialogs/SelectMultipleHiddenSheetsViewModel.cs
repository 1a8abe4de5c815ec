/*
 * Builds the check list for hidden sheets: a "select all" entry at index 0, then one entry per
 * hidden sheet name. Earlier choices are restored when a selection list is passed, and every sheet
 * is checked otherwise. The count of checked sheets then sets the tri-state of the "all" entry.
 */
using OfficeSuite.Localization;
using System.Collections.Generic;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class SelectMultipleHiddenSheetsViewModel : SelectMultipleSheetsViewModelBase
    {
        internal SelectMultipleHiddenSheetsViewModel() : base()
        {
            CommonInit();
        }

        internal SelectMultipleHiddenSheetsViewModel(List<bool> inputSelection) : base(inputSelection)
        {
            CommonInit();
        }

        private void CommonInit()
        {
            selectedItemsCount = 0;
            sheetEntries = new List<SheetItem>();
            allValues = new SheetItem(this, true, LocalizersRegistry.Localize("SelectAll"));
            sheetEntries.Add(allValues);
            List<string> names = ViewModelsFactory.SheetsViewModel.HiddenSheetNames;
            for (int i = 0; i < names.Count; i++)
            {
                // Offset by one because index 0 of a saved selection belongs to the "all" entry,
                // the same layout GetSelection produces.
                bool isChecked = selectedItems != null ? selectedItems[i + 1] : true;
                sheetEntries.Add(new SheetItem(this, isChecked, names[i]));
                if (isChecked)
                {
                    selectedItemsCount++;
                }
            }
            // Includes the "all" entry, so the number of sheets is totalItemsCount - 1.
            totalItemsCount = sheetEntries.Count;
            UpdateAllValuesItem();
        }
    }
}
