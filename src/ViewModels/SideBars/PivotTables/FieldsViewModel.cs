/*
 * Coordinates the pivot table side bar: the list of all source fields plus four axis view models
 * held in fixed slots, 0 filters, 1 rows, 2 columns, 3 values. UpdateFromModel loads them from a
 * PivotBuildUIData object. DoUpdatePivotTable later rewrites that object in place and hands it to
 * ExcelLib with a ModifyPivotTableCallback. Edits end in ApplyChanges, which adds or removes the
 * synthetic values field by the number of value fields. It then either queues the update command
 * or, when updates are deferred, only queues a resync of the four UI lists.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    /// <summary>
    /// The view model for the different fields of the PivotTable.
    /// </summary>
    public class FieldsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Build data from the last load; DoUpdatePivotTable writes the axes back into this same
        /// object before sending it, and it stays null until a load supplies data.
        /// </summary>
        private PivotBuildUIData original_build_data = null;

        private AllFieldsViewModel pivotFields;
        /// <summary>
        /// Slots in fixed order 0 filters, 1 rows, 2 columns, 3 values; the four axis properties
        /// and lastModelWithValuesFields index into it.
        /// </summary>
        private List<AxisFieldsViewModel> axisViewModels;
        bool deferUpdates;

        MSAppNS.DelegateCommand commandUpdatePivotTable;
        MSAppNS.DelegateCommand commandResetPivotTable;

        /// <summary>
        /// Creates only the missing view models. The values axis is the only one built with true,
        /// which routes drops through MoveFieldToValues and turns on HasSettings.
        /// </summary>
        void EnsureViewModels()
        {
            if (AllFieldsViewModel == null)
                AllFieldsViewModel = new AllFieldsViewModel(this);

            if (FiltersViewModel == null)
                FiltersViewModel = new AxisFieldsViewModel(this, false) { Caption = LocalizersRegistry.Localize("lblPivotTableFiltersLabel"), Icon = MSAppNS.DpiAwareImageTools.LoadImage("pivotTableFilters", "png"), AutomationId = "pivotSideBarFiltersList" };
            if (RowsViewModel == null)
                RowsViewModel = new AxisFieldsViewModel(this, false) { Caption = LocalizersRegistry.Localize("lblPivotTableRowsLabel"), Icon = MSAppNS.DpiAwareImageTools.LoadImage("pivotTableRows", "png"), AutomationId = "pivotSideBarRowsList" };
            if (ColumnsViewModel == null)
                ColumnsViewModel = new AxisFieldsViewModel(this, false) { Caption = LocalizersRegistry.Localize("lblPivotTableColumnsLabel"), Icon = MSAppNS.DpiAwareImageTools.LoadImage("pivotTableColumns", "png"), AutomationId = "pivotSideBarColsList" };
            if (ValuesViewModel == null)
                ValuesViewModel = new AxisFieldsViewModel(this, true) { Caption = LocalizersRegistry.Localize("lblPivotTableValuesLabel"), Icon = MSAppNS.DpiAwareImageTools.LoadImage("pivotTableValues", "png"), AutomationId = "pivotSideBarValuesList" };
        }

        /// <summary>
        /// Skips the sender and the values axis, so a field can stay on the values axis while also
        /// placed on rows, columns or filters. Slots may be null, hence the null-conditional call.
        /// </summary>
        internal void RemoveFieldFromAxes(string index, AxisFieldsViewModel sender, bool is_new_field)
        {
            foreach (var item in axisViewModels)
                if (item != sender && item != ValuesViewModel)
                    item?.RemoveField(index, is_new_field);
        }

        /// <summary>
        /// Slot that last held the synthetic values field; it starts and resets to 2, the columns
        /// axis, so that is where it first appears.
        /// </summary>
        private int lastModelWithValuesFields = 2;

        /// <summary>
        /// If any axis already has the values field, its slot is remembered and nothing is added;
        /// otherwise the field is appended to the remembered slot with the marker index
        /// uint.MaxValue - 1.
        /// </summary>
        internal void AddValuesField()
        {
            for (int i = 0; i < axisViewModels.Count; ++i)
                if (axisViewModels[i].HasValuesFields())
                {
                    lastModelWithValuesFields = i;
                    return;
                }

            if (!axisViewModels[lastModelWithValuesFields].HasValuesFields())
                axisViewModels[lastModelWithValuesFields].AddField(new PivotField() { Index = uint.MaxValue - 1 });
        }

        /// <summary>
        /// Removes the first values field found, scanning from filters to values, and remembers its
        /// slot. Example: removed from rows, slot 1 is kept, so once a second value field is added
        /// it returns to rows.
        /// </summary>
        internal void RemoveValuesField()
        {
            for (int i = 0; i < axisViewModels.Count; ++i)
                if (axisViewModels[i].RemoveValuesField())
                {
                    lastModelWithValuesFields = i;
                    return;
                }
        }

        public FieldsViewModel()
        {
            // Four null entries are needed because the axis property setters assign into existing
            // slots.
            axisViewModels = new List<AxisFieldsViewModel>
            {
                null, null, null, null
            };
            toggleField = new MSAppNS.DelegateCommand((object arg) => DoToggleField(arg));
            commandUpdatePivotTable = new MSAppNS.DelegateCommand((object arg) => DoUpdatePivotTable(arg));
            commandResetPivotTable = new MSAppNS.DelegateCommand((object arg) => DoResetPivotTable(arg));
            EnsureViewModels();
        }

        #region Options

        /// <summary>
        /// When true, ApplyChanges only refreshes the lists and the pivot table changes only
        /// through UpdatePivotTableCommand.
        /// </summary>
        public bool DeferUpdates
        {
            get
            {
                return deferUpdates;
            }
            set
            {
                if (value != deferUpdates)
                {
                    deferUpdates = value;
                    RaisePropertyChanged("DeferUpdates");
                }
            }
        }

        public ICommand UpdatePivotTableCommand { get { return commandUpdatePivotTable; } }
        public ICommand ResetPivotTableCommand { get { return commandResetPivotTable; } }

        #endregion

        #region View Models

        /// <summary>
        /// The model for all the pivot table fields.
        /// </summary>
        public AllFieldsViewModel AllFieldsViewModel
        {
            get
            {
                return pivotFields;
            }

            private set
            {
                if (value != pivotFields)
                {
                    pivotFields = value;
                    RaisePropertyChanged("AllFieldsViewModel");
                }
            }
        }

        /// <summary>
        /// The model for all the pivot table filters.
        /// </summary>
        public AxisFieldsViewModel FiltersViewModel
        {
            get
            {
                return axisViewModels[0];
            }
            private set
            {
                if (value != axisViewModels[0])
                {
                    axisViewModels[0] = value;
                    RaisePropertyChanged("FiltersViewModel");
                }
            }
        }

        /// <summary>
        /// The model for all the pivot table rows.
        /// </summary>
        public AxisFieldsViewModel RowsViewModel
        {
            get
            {
                return axisViewModels[1];
            }
            private set
            {
                if (value != axisViewModels[1])
                {
                    axisViewModels[1] = value;
                    RaisePropertyChanged("RowsViewModel");
                }
            }
        }

        /// <summary>
        /// The model for all the pivot table columns.
        /// </summary>
        public AxisFieldsViewModel ColumnsViewModel
        {
            get
            {
                return axisViewModels[2];
            }
            private set
            {
                if (value != axisViewModels[2])
                {
                    axisViewModels[2] = value;
                    RaisePropertyChanged("ColumnsViewModel");
                }
            }
        }

        /// <summary>
        /// The model for all the pivot table values.
        /// </summary>
        public AxisFieldsViewModel ValuesViewModel
        {
            get
            {
                return axisViewModels[3];
            }
            private set
            {
                if (value != axisViewModels[3])
                {
                    axisViewModels[3] = value;
                    RaisePropertyChanged("ValuesViewModel");
                }
            }
        }


        /// <summary>
        /// True when any axis other than values lists the field index; null slots are skipped.
        /// </summary>
        public bool InAxesExceptValues(string index)
        {
            foreach (var axis in axisViewModels)
                if (axis != ValuesViewModel)
                    if (axis?.ActualFields.FirstOrDefault(v => v.Index == index) != null)
                        return true;
            return false;
        }

        /// <summary>
        /// Adds the synthetic values field when the values axis holds two or more entries and
        /// removes it otherwise. Both branches queue their work on the dispatcher, so it runs after
        /// the current call returns; the immediate branch does not resync the UI lists here.
        /// </summary>
        public void ApplyChanges()
        {
            if (ValuesViewModel.ActualFields.Count > 1)
                AddValuesField();
            else
                this.RemoveValuesField();

            if (!DeferUpdates)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                {
                    this.UpdatePivotTableCommand.Execute(null);
                }));
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                {
                    FiltersViewModel.SyncUIList();
                    RowsViewModel.SyncUIList();
                    ColumnsViewModel.SyncUIList();
                    ValuesViewModel.SyncUIList();
                }));
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region IO

        /// <summary>
        /// Rebuilds everything from the kept build data, which holds whatever DoUpdatePivotTable
        /// last wrote into it.
        /// </summary>
        internal void UpdateFromModel()
        {
            UpdateFromModel(original_build_data);
        }

        internal void UpdateFromModel(PivotBuildUIData data)
        {
            // Null data drops all five view models, resets the values field slot to columns and
            // recreates empty ones, raising a change notification for each property.
            if (data == null)
            {
                AllFieldsViewModel = null;
                FiltersViewModel = null;
                RowsViewModel = null;
                ColumnsViewModel = null;
                ValuesViewModel = null;
                lastModelWithValuesFields = 2;
                EnsureViewModels();
                original_build_data = data;
                return;
            }

            EnsureViewModels();

            original_build_data = data;

            // Loaded first because each axis loader looks fields up in its PivotFields by position
            // and checks them; PageFields then feeds the filters axis.
            AllFieldsViewModel.UpdateFromModel(data, toggleField);

            this.FiltersViewModel.UpdateFromModel(AllFieldsViewModel.PivotFields, data.PageFields);
            this.RowsViewModel.UpdateFromModel(AllFieldsViewModel.PivotFields, data.RowFields);
            this.ColumnsViewModel.UpdateFromModel(AllFieldsViewModel.PivotFields, data.ColFields);
            this.ValuesViewModel.UpdateFromModel(AllFieldsViewModel.PivotFields, data.DataFields);
        }

        private void UpdatePivotTable()
        {
            if (!DeferUpdates)
                DoUpdatePivotTable(null);
        }

        /// <summary>
        /// Unchecks every field and empties all four axes; ApplyChanges then sees fewer than two
        /// value fields and pushes or resyncs as usual.
        /// </summary>
        private void DoResetPivotTable(object arg)
        {
            foreach (var field in AllFieldsViewModel.PivotFields)
                field.IsChecked = false;

            RowsViewModel.ActualFields.Clear();
            ColumnsViewModel.ActualFields.Clear();
            FiltersViewModel.ActualFields.Clear();
            ValuesViewModel.ActualFields.Clear();

            ApplyChanges();
        }

        /// <summary>
        /// Needs a prior load with data. With fewer than two value fields the synthetic values
        /// field is left out of the row, column and filter lists. The result goes to ExcelLib with
        /// a callback wrapping the document's own.
        /// </summary>
        internal void DoUpdatePivotTable(object arg)
        {
            bool clear_values_field = ValuesViewModel.ActualFields.Count < 2;

            original_build_data.RowFields = convert(RowsViewModel.ActualFields, clear_values_field);
            original_build_data.ColFields = convert(ColumnsViewModel.ActualFields, clear_values_field);
            original_build_data.PageFields = convert(FiltersViewModel.ActualFields, clear_values_field);
            original_build_data.DataFields = convert1(ValuesViewModel.ActualFields);

            // Find the number of the row of the fake field or colum.
            if (!clear_values_field)
            {
                // Rows are checked first; otherwise IsOnRows is false and the column position is
                // used, which is -1 when the field sits on filters.
                int position = RowsViewModel.ValuesFieldsPos();

                if (position != -1)
                    original_build_data.ValueFieldsOptions.IsOnRows = true;
                else
                {
                    original_build_data.ValueFieldsOptions.IsOnRows = false;
                    position = ColumnsViewModel.ValuesFieldsPos();
                }

                original_build_data.ValueFieldsOptions.Position = position;
            }

            ExcelLib.SetSelectedPivotBuildData(original_build_data, new ModifyPivotTableCallback(
                ViewModelsFactory.DocumentViewModel, this));
        }

        #endregion

        internal void ClearValues()
        {
             ValuesViewModel?.ActualFields.Clear();
        }

        /// <summary>
        /// Index text parses back to the source field number; a missing subtotal kind becomes Sum.
        /// </summary>
        private List<PivotDataFieldUIData> convert1(List<AxisField> fields)
        {
            var result = new List<PivotDataFieldUIData>();

            foreach (var item in fields)
            {
                result.Add(new PivotDataFieldUIData()
                {
                    Index = UInt32.Parse(item.Index),
                    SubtotalKind = item.SubtotalKind ?? SubtotalType.Sum,
                    NumberFormat = item.NumberFormat,
                    CustomName = item.CustomName
                });
            }

            return result;
        }

        /// <summary>
        /// Only non-null selections call back here, so clearing the others does not recurse.
        /// </summary>
        internal void ClearOtherSelectedFields(AxisFieldsViewModel axisFieldsViewModel)
        {
            foreach (var axis in axisViewModels)
                if (axis != axisFieldsViewModel)
                    axis.SelectedField = null;
        }

        /// <summary>
        /// The values field's index text parses back to the marker uint.MaxValue - 1;
        /// clear_values_field drops those entries instead.
        /// </summary>
        List<uint> convert(List<AxisField> fields, bool clear_values_field)
        {
            var result = new List<uint>();

            foreach (var item in fields)
            {
                if (!clear_values_field || !item.IsValuesField)
                    result.Add(UInt32.Parse(item.Index));
            }

            return result;
        }

        private ICommand toggleField;

        public ICommand ToggleField => toggleField;

        /// <summary>
        /// arg is the field's index as text; empty or unknown indices do nothing. Unchecking
        /// removes every entry of the field from all four axes; checking appends it to values if
        /// numeric and to rows otherwise.
        /// </summary>
        private void DoToggleField(object arg)
        {
            string index = arg as string;

            if (!string.IsNullOrEmpty(index))
            {
                PivotField pf = AllFieldsViewModel.GetField(index);

                if (pf != null)
                {
                    if (pf.IsChecked)
                    {
                        // Se scoate CheckBox din toate celelalte.
                        RemoveFromAxes(pf);
                        pf.IsChecked = false;
                        return;
                    }
                    else
                    {
                        // Se pune CheckBox in pivotfield UserControl.
                        // Se pune noul AxisField in list pacum se va specifica pivot table option
                        // (Trebuie ales unde se va pune, in Filters, Rows, Columns, Values).
                        if (pf.IsNumeric)
                            this.ValuesViewModel.AddField(pf);
                        else
                            this.RowsViewModel.AddField(pf);

                        pf.IsChecked = true;

                        this.ApplyChanges();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Covers the values axis too, unlike RemoveFieldFromAxes, and applies once after every
        /// axis is cleared.
        /// </summary>
        private void RemoveFromAxes(PivotField field)
        {
            foreach (var axis in axisViewModels)
                axis?.RemoveAll(field);
            this.ApplyChanges();
        }
    }
}
