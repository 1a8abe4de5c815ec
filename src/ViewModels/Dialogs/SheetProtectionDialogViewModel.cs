/*
 * Turns a sheet protection options object into an ordered list of labelled checkboxes, and copies
 * the checkbox states back into that same object when the OK command runs. The worksheet target
 * gets fifteen entries and any other target gets two. DoOk reads the entries back by position, so
 * the order built in the constructor and the indexes used in DoOk must stay in step. The first two
 * worksheet entries are linked, so allowing selection of locked cells always implies allowing
 * selection of unlocked cells.
 */
using MSAppNS;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class SheetProtectionDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Built once by the constructor; each entry's position is meaningful, see DoOk.
        /// </summary>
        private List<SheetProtectionItem> protection_entries;

        /// <summary>
        /// The object given to the constructor; DoOk writes into it, so the caller reads the result
        /// from its own instance.
        /// </summary>
        internal ExcelLibInterop.SheetProtection Options
        {
            get;
            private set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public List<SheetProtectionItem> ProtectionEntries
        {
            get
            {
                return protection_entries;
            }
            set
            {
                if (protection_entries != value)
                {
                    protection_entries = value;

                    RaisePropertyChanged("ProtectionEntries");
                }
            }
        }

        private ICommand ok_command;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand OkCommand => ok_command ?? (ok_command = new DelegateCommand(arg => DoOk()));

        internal SheetProtectionDialogViewModel(ExcelLibInterop.SheetProtection options)
        {
            Options = options;

            List<SheetProtectionItem> entries = new List<SheetProtectionItem>();
            // Only entries 0 and 1 of the worksheet list get change handlers; the others are
            // independent.
            if (options.Target == ExcelLibInterop.SheetProtectionTarget.Worksheet)
            {
                SheetProtectionItem item;

                item = new SheetProtectionItem(options.SelectLockedCells, "Label_SelectLockedCells");
                // Becomes index 0 of the list.
                item.PropertyChanged += SelectLockedCells_Changed;
                entries.Add(item);

                item = new SheetProtectionItem(options.SelectUnlockedCells, "Label_SelectUnlockedCells");
                // Becomes index 1 of the list.
                item.PropertyChanged += SelectUnlockedCells_Changed;
                entries.Add(item);

                entries.Add(new SheetProtectionItem(options.FormatCells, "Label_FormatCells"));
                entries.Add(new SheetProtectionItem(options.FormatColumns, "Label_FormatColumns"));
                entries.Add(new SheetProtectionItem(options.FormatRows, "Label_FormatRows"));
                entries.Add(new SheetProtectionItem(options.InsertColumns, "Label_InsertColumns"));
                entries.Add(new SheetProtectionItem(options.InsertRows, "Label_InsertRows"));
                entries.Add(new SheetProtectionItem(options.InsertHyperlinks, "Label_InsertHyperlinks"));
                entries.Add(new SheetProtectionItem(options.DeleteColumns, "Label_DeleteColumns"));
                entries.Add(new SheetProtectionItem(options.DeleteRows, "Label_DeleteRows"));
                entries.Add(new SheetProtectionItem(options.Sort, "Label_Sort"));
                entries.Add(new SheetProtectionItem(options.AutoFilter, "Label_UseAutoFilter"));
                entries.Add(new SheetProtectionItem(options.PivotTables, "Label_PivotTable"));
                entries.Add(new SheetProtectionItem(options.Objects, "Label_EditObjects"));
                entries.Add(new SheetProtectionItem(options.Scenarios, "Label_EditScenarios"));
            }
            else
            {
                entries.Add(new SheetProtectionItem(options.Contents, "Label_EditContents"));
                entries.Add(new SheetProtectionItem(options.Objects, "Label_EditObjects"));
            }

            // Assigned once at the end, so the notification is raised with the complete list.
            ProtectionEntries = entries;
        }

        /// <summary>
        /// Runs on any property change of the unlocked-cells entry: clearing it also clears the
        /// locked-cells entry. Setting index 0 to false fires that entry's own handler, which does
        /// nothing for false, so the chain stops.
        /// </summary>
        private void SelectUnlockedCells_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (!ProtectionEntries[1].IsChecked) ProtectionEntries[0].IsChecked = false;
        }

        /// <summary>
        /// Checking locked-cells selection turns on unlocked-cells selection. That fires the other
        /// handler, which acts only when index 1 is unchecked, so there is no loop.
        /// </summary>
        private void SelectLockedCells_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (ProtectionEntries[0].IsChecked) ProtectionEntries[1].IsChecked = true;
        }

        private void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Runs only through OkCommand; until then the Options object keeps its original values.
        /// </summary>
        private void DoOk()
        {
            // The index layout must match the constructor: worksheet entries use positions 0 to
            // 14, and otherwise contents is at 0 and objects at 1.
            if (Options.Target == ExcelLibInterop.SheetProtectionTarget.Worksheet)
            {
                Options.SelectLockedCells = ProtectionEntries[0].IsChecked;
                Options.SelectUnlockedCells = ProtectionEntries[1].IsChecked;
                Options.FormatCells = ProtectionEntries[2].IsChecked;
                Options.FormatColumns = ProtectionEntries[3].IsChecked;
                Options.FormatRows = ProtectionEntries[4].IsChecked;
                Options.InsertColumns = ProtectionEntries[5].IsChecked;
                Options.InsertRows = ProtectionEntries[6].IsChecked;
                Options.InsertHyperlinks = ProtectionEntries[7].IsChecked;
                Options.DeleteColumns = ProtectionEntries[8].IsChecked;
                Options.DeleteRows = ProtectionEntries[9].IsChecked;
                Options.Sort = ProtectionEntries[10].IsChecked;
                Options.AutoFilter = ProtectionEntries[11].IsChecked;
                Options.PivotTables = ProtectionEntries[12].IsChecked;
                Options.Objects = ProtectionEntries[13].IsChecked;
                Options.Scenarios = ProtectionEntries[14].IsChecked;
            }
            else
            {
                Options.Contents = ProtectionEntries[0].IsChecked;
                Options.Objects = ProtectionEntries[1].IsChecked;
            }
        }
    }
}
