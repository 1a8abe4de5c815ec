/*
 * Builds the check list for every sheet of the workbook: "select all" at index 0, then one entry
 * per sheet name in order. Each entry is checked from the passed selection, or checked by default.
 * The running count of checked sheets then drives the state of the "all" entry.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using System.Collections.Generic;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class SelectMultipleSheetsViewModel : SelectMultipleSheetsViewModelBase
    {
        internal SelectMultipleSheetsViewModel() : base()
        {
            CommonInit();
        }

        internal SelectMultipleSheetsViewModel(List<bool> inputSelection) : base(inputSelection)
        {
            CommonInit();   
        }

        private void CommonInit()
        {
            selectedItemsCount = 0;
            sheetEntries = new List<SheetItem>();
            allValues = new SheetItem(this, true, LocalizersRegistry.Localize("SelectAll"));
            sheetEntries.Add(allValues);
            int count = ViewModelsFactory.SheetsViewModel.SheetNames.Count;
            for (int i = 0; i < count; i++) 
            {
                // Index 0 of a saved selection is the "all" entry, so sheet i reads slot i + 1.
                bool isChecked = selectedItems != null ? selectedItems[i + 1] : true;
                sheetEntries.Add(new SheetItem(this, isChecked, ViewModelsFactory.SheetsViewModel.SheetNames[i].Name));
                if (isChecked)
                {
                    selectedItemsCount++;
                }
            }
            // Counts the "all" entry too; UpdateAllValuesItem compares the checked count against
            // this value minus one.
            totalItemsCount = sheetEntries.Count;
            UpdateAllValuesItem();
        }
    }
}
