/*
 * Backs a dialog that creates a pivot table from a source range, placed either on a new sheet or
 * at a destination range. Bound properties hold the source text, the destination text and a single
 * placement flag, which two mirrored booleans both read and write. The ApplyChanges command checks
 * the source and destination through ExcelLib, then builds a CreatePivotTableParams and inserts
 * the pivot. After that it raises the defined-names and selection events and opens the pivot
 * sidebar.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using ExcelLibInterop;
using MSAppNS;
using Spreadsheet.EventSources;
using Spreadsheet.Services;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class InsertPivotTableDialogViewModel : INotifyPropertyChanged
    {
        private string source_range;
        public string TableRange
        {
            get { return this.source_range; }
            set
            {
                if (this.source_range != value)
                {
                    this.source_range = value;
                    this.RaisePropertyChanged(nameof(this.TableRange));
                }
            }
        }

        private string destination_range;
        public string DestinationRange
        {
            get { return destination_range; }
            set
            {
                if (destination_range != value)
                {
                    destination_range = value;
                    RaisePropertyChanged(nameof(DestinationRange));
                }
            }
        }

        /// <summary>
        /// This one field holds the placement for both IsInNewSheet and IsInExistingSheet, and
        /// placement defaults to a new sheet.
        /// </summary>
        private bool is_in_new_sheet = true;
        public bool IsInNewSheet
        {
            get
            {
                return is_in_new_sheet;
            }
            set
            {
                if (is_in_new_sheet != value)
                {
                    is_in_new_sheet = value;
                    RaisePropertyChanged(nameof(IsInNewSheet));
                    // Both names are raised because both properties are derived from this one
                    // field, so a bound view must refresh both.
                    RaisePropertyChanged(nameof(IsInExistingSheet));
                }
            }
        }

        public bool IsInExistingSheet
        {
            get
            {
                return !is_in_new_sheet;
            }
            set
            {
                // Equal values mean the field still holds the opposite state. For example, setting
                // IsInExistingSheet to true while is_in_new_sheet is true flips the field to
                // false.
                if (is_in_new_sheet == value)
                {
                    is_in_new_sheet = !value;
                    RaisePropertyChanged(nameof(IsInNewSheet));
                    RaisePropertyChanged(nameof(IsInExistingSheet));
                }
            }
        }

        private ICommand cmdApplyChanges;
        public ICommand ApplyChanges
        {
            get
            {
                // The command is created on first read and cached, so every later read returns the
                // same instance.
                return cmdApplyChanges ?? (cmdApplyChanges = new DelegateCommand(delegate
                {
                    DoApplyChanges();
                }));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void DoApplyChanges()
        {
            ExcelRange tableExcelRange = new ExcelRange(this.source_range);
            string absAddress = this.source_range;
            // Only a parseable address is replaced by its absolute full form; any other text
            // reaches the ExcelLib checks below as typed.
            if(tableExcelRange.IsValidAddress(this.source_range) == true)
                absAddress = tableExcelRange.AbsoluteFullAddress;

            // Any failed check returns with no message and nothing inserted. The destination is
            // checked only when placing on an existing sheet.
            if (!ExcelLib.IsValidPivotDataRange(absAddress) || !ExcelLib.CanInsertPivotOnRange(absAddress) || (!is_in_new_sheet && !ExcelLib.IsValidPivotDestRange(destination_range)))
                return;

            CreatePivotTableParams createParams = new CreatePivotTableParams();
            createParams.SourceType = PivotSourceType.Range;
            createParams.AddToDataModel = false;
            createParams.SourceRange = absAddress;
            // For a new sheet the destination stays unset in the parameters.
            if (!is_in_new_sheet)
                createParams.DestinationRange = destination_range;

            ExcelLib.InsertPivotTable(createParams, ViewModelsFactory.DocumentViewModel);

            GlobalControlEvents.OnDefinedNamesChanged(this, EventArgs.Empty);
            //we will start the pivot table editing right away
            SideBarsService.ShowSideBar("PivotTableSidebarControl", MSAppNS.SideBarPosition.Left);
            //field lists need to be pupulated
            GlobalControlEvents.OnSelectionDidChanged(this, new SelectionChangedEventArgs(true, false));            
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
