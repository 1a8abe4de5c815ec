/*
 * Exposes the selected pivot table's name and source data range to a side bar, backed by a
 * PivotTableUIData object handed in through UpdateFromModel. Each setter validates the new value
 * with ExcelLib, writes it into that object and pushes the whole object back with
 * SetSelectedPivotTableData. On rejection it shows a localized error and leaves the data
 * unchanged. A change notification is raised after each attempted change, so a bound editor
 * re-reads the stored value and a rejected input reverts.
 */
using CommonServiceLocator;
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using System;
using System.Windows;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    public class PivotOptionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until UpdateFromModel runs. While it is null, both properties read as null and both
        /// setters do nothing.
        /// </summary>
        PivotTableUIData original_table_data = null;
        /// <summary>
        /// Set to the name replaced by the last accepted rename.
        /// </summary>
        string oldNameBeforeChange = null;

        public string Name
        {
            get
            {
                return original_table_data?.Name;
            }

            set
            {
                if (original_table_data != null && value != original_table_data.Name)
                {
                    if (ExcelLib.IsValidPivotTableName(value))
                    {
                        oldNameBeforeChange = original_table_data.Name;
                        original_table_data.Name = value;
                        ApplyChanges();
                    }
                    else
                    {
                        // An invalid non-empty name is reported as an existing name, while an
                        // empty or null name gets the invalid-name message.
                        string error_message_id = "ExistingPivotTableName";
                        if (string.IsNullOrEmpty(value))
                        {
                            error_message_id = "InvalidPivotTableName";
                        }

                        // Queued on the dispatcher, so the message box appears after the setter
                        // has returned rather than inside it.
                        MSApplication.CurrentMSApp.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var appName = MSApplication.ApplicationName;
                            MSMessageBox.Show(LocalizersRegistry.Localize(error_message_id), appName, MSMessageBoxButton.OK, MSMessageBoxImage.Error);
                        }));
                    }

                    // Raised for both outcomes, so after a rejected name the view reads back
                    // original_table_data.Name.
                    RaisePropertyChanged("Name");
                }
            }
        }

        void ApplyChanges()
        {
            ExcelLib.SetSelectedPivotTableData(original_table_data);
        }

        public string SourceDataRange
        {
            get
            {
                return original_table_data?.SourceDataRange;
            }

            set
            {
                if (original_table_data != null && value != original_table_data.SourceDataRange)
                {
                    // The label check runs first, and only a range that passes it is then checked
                    // with IsValidPivotDataRange.
                    bool canApplyChange = ExcelLib.CanInsertPivotOnRange(value);
                    if (!canApplyChange)
                    {
                        // Unlike the Name setter, errors here are shown synchronously inside the
                        // setter.
                        MSMessageBox.Show(LocalizersRegistry.Localize("Err_PivotDataRangeMissingLabels"));
                        this.RaisePropertyChanged("SourceDataRange");
                    }
                    else if (ExcelLib.IsValidPivotDataRange(value))
                    {
                        original_table_data.SourceDataRange = value;
                        ApplyChanges();
                        RaisePropertyChanged("SourceDataRange");
                    }
                    else
                    {
                        MSMessageBox.Show(LocalizersRegistry.Localize("Err_PivotDataRangeIsNotvalid"));
                        this.RaisePropertyChanged("SourceDataRange");
                    }
                }
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// Stores the given object itself, so later setters modify it in place before pushing it to
        /// ExcelLib.
        /// </summary>
        internal void UpdateFromModel(PivotTableUIData pivotTableUIData)
        {
            original_table_data = pivotTableUIData;
            this.RaisePropertyChanged("Name");
            this.RaisePropertyChanged("SourceDataRange");
        }
    }
}
