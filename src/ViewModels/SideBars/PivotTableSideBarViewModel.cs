/*
 * Keeps the pivot table sidebar in step with the pivot table selected in the spreadsheet engine
 * (ExcelLib), and handles the pivot commands the UI routes to it. Initialize subscribes to global
 * selection, sheet, undo/redo and sidebar events, and Shutdown removes them. Most events call
 * UpdateFromModel, which drops the cached active-cell pivot info and queues DoUpdateFromModel on
 * the dispatcher. That reload refills the fields, options and style child view models, sets
 * IsEnabled and HasUnsupportedFeatures, shows or closes the unsupported-features banner, and
 * requeries commands. Command handlers read the active cell through a lazy cache and make their
 * edits through fields_vm or ExcelLib.
 */
using ExcelLibInterop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Spreadsheet;
using Spreadsheet.EventSources;
using MSAppNS;
using MSAppNS.Banderols.UI;
using MSAppNS.Banderols.UI.UnsupportedPivotFeaturesBanderol;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using Spreadsheet.Dialogs;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.Services;

namespace Spreadsheet.ViewModels.SideBars
{
    public class PivotTableSideBarViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the SideBarOpen and SideBarClosed handlers, and only for the
        /// "PivotTableSidebarControl" sidebar. Changes to it raise no notification.
        /// </summary>
        public bool IsSideBarOpen { get; set; }
        /// <summary>
        /// While true, both UpdateFromModel overloads return at once, so no reload or style
        /// snapshot happens.
        /// </summary>
        public bool IsInBrowse { get; set; }
        /// <summary>
        /// Each IsActiveCellSummarizedBy flag is worked out from the active cell every time it is
        /// read. The empty setters accept two-way binding writes and throw them away. Bound views
        /// learn of changes only through the explicit RaisePropertyChanged calls made after
        /// selection changes and model reloads.
        /// </summary>
        public bool IsActiveCellSummarizedBySum { get => GetActiveCellPivotSummarizedBy(SubtotalType.sum); set { } }
        public bool IsActiveCellSummarizedByCount { get => GetActiveCellPivotSummarizedBy(SubtotalType.count); set { } }
        public bool IsActiveCellSummarizedByAverage { get => GetActiveCellPivotSummarizedBy(SubtotalType.average); set { } }
        public bool IsActiveCellSummarizedByMax { get => GetActiveCellPivotSummarizedBy(SubtotalType.max); set { } }
        public bool IsActiveCellSummarizedByMin { get => GetActiveCellPivotSummarizedBy(SubtotalType.min); set { } }
        public bool IsActiveCellSummarizedByProduct { get => GetActiveCellPivotSummarizedBy(SubtotalType.product); set { } }

        /// <summary>
        /// Cache of the engine's pivot info for the active cell. Null means it has not been fetched
        /// yet. UpdateFromModel() resets it and GetActiveCellPivotData fills it again.
        /// </summary>
        private PivotTableCellData active_cell_pivot_data = null;
        /// <summary>
        /// Style snapshot taken by UpdateFromModel(bool) from the currently selected pivot table.
        /// </summary>
        private PivotStyleUIData original_style_data;
        private PivotStyleViewModel style_vm = new PivotStyleViewModel();
        private PivotOptionsViewModel options_vm = new PivotOptionsViewModel();
        private FieldsViewModel fields_vm = new FieldsViewModel();
        /// <summary>
        /// The one banner view model for this sidebar. AddBanderol and every CloseBanderolCommand
        /// call get this same instance, so closing it removes whatever this class added.
        /// </summary>
        private UnsupportedPivotFeaturesBanderolViewModel vmb= new UnsupportedPivotFeaturesBanderolViewModel();

        public PivotTableSideBarViewModel()
        {
            // The banner commands are wired before the first reload, so any banner shown later has
            // working buttons. The constructor's UpdateFromModel goes through
            // Application.Current.Dispatcher, so it needs a running WPF application.
            vmb.ShowDetailsCommand = new DelegateCommand(arg => ShowUnsupportedDetails(arg));
            vmb.CloseCommand= new DelegateCommand(arg => CloseUnsupportedDetails(arg));

            UpdateFromModel();
        }

        /// <summary>
        /// The three child view model properties only raise a change when the reference itself
        /// changes. Their setters are private, and the reloads update the existing instances in
        /// place.
        /// </summary>
        public PivotStyleViewModel PivotStyle
        {
            get => style_vm;
            private set
            {
                if (value != style_vm)
                {
                    style_vm = value;
                    RaisePropertyChanged(nameof(PivotStyle));
                }
            }
        }

        public PivotOptionsViewModel PivotOptions
        {
            get => options_vm;
            private set
            {
                if (value != options_vm)
                {
                    options_vm = value;
                    RaisePropertyChanged(nameof(PivotOptions));
                }
            }
        }

        public FieldsViewModel PivotFields
        {
            get => fields_vm;
            private set
            {
                if (value != fields_vm)
                {
                    fields_vm = value;
                    RaisePropertyChanged(nameof(PivotFields));
                }
            }
        }

        /// <summary>
        /// Subscribes one handler to each of the seven events and then reloads at once, not through
        /// the dispatcher. OnSeleectionDidChange handles both selection events, so if both fire
        /// with e.Changed, two reloads are queued. Calling this twice without Shutdown in between
        /// adds every handler twice.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionChanged += OnSeleectionDidChange;
            GlobalControlEvents.SelectionDidChange += OnSeleectionDidChange;
            GlobalControlEvents.SelectionBeginsToChange += GlobalControlEvents_SelectionBeginsToChange;
            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.UndoRedoEvent += GlobalControlEvents_UndoRedoEvent;
            GlobalControlEvents.SideBarClosed += GlobalControlEvents_SideBarClosed;
            GlobalControlEvents.SideBarOpen += GlobalControlEvents_SideBarOpen;
            DoUpdateFromModel();
        }

        /// <summary>
        /// The name check must match the name ShowBanderol passes to SideBarsService. When the
        /// sidebar closes, the banner is closed too, if the main window has a banner view model.
        /// </summary>
        private void GlobalControlEvents_SideBarClosed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PivotTableSidebarControl")
            {
                IsSideBarOpen = false;
                var bvm = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
                if (bvm == null)
                    return;
            
                bvm.CloseBanderolCommand.Execute(vmb);
            }
        }

        /// <summary>
        /// Reloads on open because ShowBanderol keeps the banner closed while the sidebar is
        /// hidden, so it must be decided again once the sidebar is visible.
        /// </summary>
        private void GlobalControlEvents_SideBarOpen(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PivotTableSidebarControl")
            {
                IsSideBarOpen = true;
                
                UpdateFromModel();
            }
        }
        /// <summary>
        /// Before the selection moves, pushes CurrentlyModifiedName into options_vm. Each
        /// DoUpdateFromModel then sets CurrentlyModifiedName back to options_vm.Name.
        /// </summary>
        private void GlobalControlEvents_SelectionBeginsToChange(object sender, SelectionWillChangeEventArgs e)
        {
            if (CurrentlyModifiedName != options_vm.Name)
                options_vm.Name = CurrentlyModifiedName;
        }

        private void GlobalControlEvents_UndoRedoEvent(object sender, UndoRedoEventArgs args)
        {
            UpdateFromModel();
        }

        /// <summary>
        /// Needs a selected pivot table (index other than -1) and a pivot field under the active
        /// cell. It reads the field info straight from ExcelLib rather than the cache. The current
        /// grouping options go into the dialog, and they are written back only when the dialog
        /// returns true.
        /// </summary>
        internal void CreatePivotDateGrouping(object sender, ExecutedRoutedEventArgs e)
        {
            int idx = ExcelLib.GetSelectedPivotTableIdx();
            if (idx == -1)
                return;

            var data=ExcelLib.GetActiveCellPivotFieldInfo();
            if (data.PivotFieldIdx == -1)
                return;

            var options=ExcelLib.GetPivotDateGroupOptions(idx, data.PivotFieldIdx);
            var dlg = new PivotFieldGroupDialog();
            var dlg_vm = new PivotFieldGroupDialogViewModel(options);
            dlg.DataContext = dlg_vm;
            if (dlg.ShowDialog() == true)
            {
                // The grouping, ungrouping and refresh edits all pass a ModifyPivotTableCallback
                // built from the document view model and fields_vm.
                ExcelLib.SetPivotDateGroupOptions(idx, dlg_vm.Result, new ModifyPivotTableCallback(ViewModelsFactory.DocumentViewModel,fields_vm));
            }
        }

        /// <summary>
        /// Enabled only when all three hold. For example, with table index 0 but PivotFieldIdx -1,
        /// CanExecute is false and the engine is not asked.
        /// </summary>
        internal void CanCreatePivotDateGrouping(object sender, CanExecuteRoutedEventArgs e)
        {
            int idx = ExcelLib.GetSelectedPivotTableIdx();
            var data = GetActiveCellPivotData();
            e.CanExecute = idx > -1 && data.PivotFieldIdx>-1 && ExcelLib.CanSetPivotDateGrouping(idx, data.PivotFieldIdx);
        }

        internal void UngroupPivotField(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.UngroupSelectedPivotField(new ModifyPivotTableCallback(ViewModelsFactory.DocumentViewModel,fields_vm));
        }

        internal void CanUngroupPivotField(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.CanUngroupSelectedPivotField();
        }

        internal void RefreshSelectedPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.RefreshSelectedPivotDataSource(new ModifyPivotTableCallback(ViewModelsFactory.DocumentViewModel, fields_vm));
        }

        internal void CanRefreshSelectedPivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.CanRefreshSelectedPivotDataSource();
        }

        internal void CanRefreshAllPivotDataSources(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.CanRefreshAllPivotDataSources();
        }

        internal void RefreshAllPivotCaches(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.RefreshAllPivotDataSources(new ModifyPivotTableCallback(ViewModelsFactory.DocumentViewModel,fields_vm));
        }

        /// <summary>
        /// Enabled only for a supported pivot whose active cell is in the value area, with an Index
        /// inside ValuesViewModel.Fields. For example, Index 2 with two value fields gives false.
        /// </summary>
        internal void CanChangeSelectePivotFieldSettings(object sender, CanExecuteRoutedEventArgs e)
        {
            var data = GetActiveCellPivotData();
            e.CanExecute = data != null && !HasUnsupportedFeatures
                && data.Axis == PivotFieldAxis.Value
                && data.Index > -1 && fields_vm.ValuesViewModel.Fields != null
                && fields_vm.ValuesViewModel.Fields.Count > data.Index;
        }

        /// <summary>
        /// Setting Handled stops the routed CanExecute event from travelling further, so no outer
        /// handler can override this result.
        /// </summary>
        internal void CanRemoveSelectedPivotField(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !HasUnsupportedFeatures;
            e.Handled = true;
        }

        /// <summary>
        /// Index is the field's position within its own area, so the axis picks which area view
        /// model deletes it. Axes not listed here, and an Index of -1, do nothing.
        /// </summary>
        internal void RemoveSelectedPivotField(object sender, ExecutedRoutedEventArgs e)
        {
            var data = GetActiveCellPivotData();
            if (data != null && data.Index > -1)
            {
                switch (data.Axis)
                {
                    case PivotFieldAxis.Column:
                        fields_vm.ColumnsViewModel.DeleteField(data.Index, true);
                        break;
                    case PivotFieldAxis.Row:
                        fields_vm.RowsViewModel.DeleteField(data.Index, true);
                        break;
                    case PivotFieldAxis.Value:
                        fields_vm.ValuesViewModel.DeleteField(data.Index, true);
                        break;
                    case PivotFieldAxis.Filter:
                        fields_vm.FiltersViewModel.DeleteField(data.Index, true);
                        break;
                }
            }
        }

        internal void DeletePivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.DeleteSelectedPivotTable();
        }

        internal void CanDeletePivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.CanDeleteSelectedPivotTable();
        }

        internal void ClearPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            fields_vm?.ResetPivotTableCommand.Execute(null);
        }

        /// <summary>
        /// Enabled only when the active cell is in a pivot table, the pivot has no unsupported
        /// features, and fields_vm is not deferring updates.
        /// </summary>
        internal void CanClearPivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetActiveCellPivotData() != null && !HasUnsupportedFeatures && !fields_vm.DeferUpdates;
        }

        /// <summary>
        /// Opens the value field settings dialog for the value field under the active cell, with
        /// the same guards as CanChangeSelectePivotFieldSettings. On OK, the edited field replaces
        /// the original in ValuesViewModel.
        /// </summary>
        internal void MoreSummarizingOptions(object sender, ExecutedRoutedEventArgs e)
        {
            var data = GetActiveCellPivotData();
            if (data != null && data.Axis == PivotFieldAxis.Value
                && data.Index > -1 && fields_vm.ValuesViewModel.Fields != null
                && fields_vm.ValuesViewModel.Fields.Count > data.Index)
            {
                var afield = fields_vm.ValuesViewModel.Fields[data.Index];
                // The dialog gets the whole list of value fields along with the field being
                // edited.
                var dlg_vm = new PivotValueFieldSettingsDialogViewModel(afield, fields_vm.ValuesViewModel.Fields);
                var dlg = new PivotValueFieldSettingsDialog();
                dlg.DataContext = dlg_vm;

                if (dlg.ShowDialog() == true)
                {
                    fields_vm.ValuesViewModel.ReplaceField(afield, dlg_vm.Result);
                }
            }
        }

        internal void SelectedPivotFieldSettings(object sender, ExecutedRoutedEventArgs e)
        {
            var data = GetActiveCellPivotData();
            if (data != null && data.Axis == PivotFieldAxis.Value 
                && data.Index > -1 && fields_vm.ValuesViewModel.Fields!=null 
                && fields_vm.ValuesViewModel.Fields.Count>data.Index)
            {
                var afield = fields_vm.ValuesViewModel.Fields[data.Index];
                var dlg_vm = new PivotValueFieldSettingsDialogViewModel(afield, fields_vm.ValuesViewModel.Fields);
                var dlg = new PivotValueFieldSettingsDialog();
                dlg.DataContext = dlg_vm;

                if (dlg.ShowDialog() == true)
                {
                    fields_vm.ValuesViewModel.ReplaceField(afield, dlg_vm.Result);
                }
            }
        }   

        /// <summary>
        /// Enablement for the summarize commands only needs a pivot cell with supported features.
        /// SumbarizePivotValueFieldBy itself checks for the value axis and a valid index.
        /// </summary>
        internal void CanSumbarizePivotValueFieldBySum(object sender, CanExecuteRoutedEventArgs e)
        {
            var data = GetActiveCellPivotData();
            e.CanExecute = data != null && !HasUnsupportedFeatures;
        }

        /// <summary>
        /// True only when the active cell is on a value field whose SubtotalKind equals kind. For
        /// example, if value field 0 is summed and the active cell points at it, only
        /// IsActiveCellSummarizedBySum is true.
        /// </summary>
        private bool GetActiveCellPivotSummarizedBy(SubtotalType kind)
        {
            var data = GetActiveCellPivotData();
            return data != null && data.Axis == PivotFieldAxis.Value && data.Index > -1 && fields_vm.ValuesViewModel.Fields != null
                && fields_vm.ValuesViewModel.Fields.Count > data.Index
                && fields_vm.ValuesViewModel.ActualFields[data.Index].SubtotalKind == kind;
        }

        /// <summary>
        /// Does nothing unless the active cell is on a value field with an index inside
        /// ActualFields. The subtotal kind is set first; then CustomName is cleared and filled from
        /// GetName. After that the pivot table is updated through fields_vm and a reload is queued.
        /// </summary>
        internal void SumbarizePivotValueFieldBy(object sender, ExecutedRoutedEventArgs e, SubtotalType type)
        {
            var data = GetActiveCellPivotData();
            if (data != null && data.Axis == PivotFieldAxis.Value && data.Index > -1 && fields_vm.ValuesViewModel.ActualFields != null
                && fields_vm.ValuesViewModel.ActualFields.Count > data.Index)
            {
                fields_vm.ValuesViewModel.ActualFields[data.Index].SubtotalKind = type;
                fields_vm.ValuesViewModel.ActualFields[data.Index].CustomName = null;
                fields_vm.ValuesViewModel.ActualFields[data.Index].CustomName = fields_vm.ValuesViewModel.ActualFields[data.Index].GetName();
                fields_vm.DoUpdatePivotTable(null);
                UpdateFromModel();
            }
        }

        /// <summary>
        /// Removes the same seven handlers that Initialize added. Until this runs, the event
        /// sources keep a reference to this view model.
        /// </summary>
        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionChanged -= OnSeleectionDidChange;
            GlobalControlEvents.SelectionDidChange -= OnSeleectionDidChange;
            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.SelectionBeginsToChange -= GlobalControlEvents_SelectionBeginsToChange;
            GlobalControlEvents.UndoRedoEvent -= GlobalControlEvents_UndoRedoEvent;
            GlobalControlEvents.SideBarClosed -= GlobalControlEvents_SideBarClosed;
            GlobalControlEvents.SideBarOpen -= GlobalControlEvents_SideBarOpen;
        }

        /// <summary>
        /// Set by DoUpdateFromModel from ExcelLib.IsPivotTableSelected.
        /// </summary>
        public bool IsEnabled
        {
            get => is_enabled;
            set
            {
                if (value != is_enabled)
                {
                    is_enabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        private bool is_enabled = false;

        /// <summary>
        /// True when the engine reports unsupported features. DoUpdateFromModel also sets it to
        /// true when no pivot table is selected, so every command guarded by it is disabled then.
        /// </summary>
        public bool HasUnsupportedFeatures
        {
            get => has_unsupported;
            set
            {
                if (value != has_unsupported)
                {
                    has_unsupported = value;
                    RaisePropertyChanged(nameof(HasUnsupportedFeatures));
                }
            }
        }

        /// <summary>
        /// Taken from options_vm.Name on each reload and pushed back into options_vm before the
        /// selection changes.
        /// </summary>
        public string CurrentlyModifiedName { get; internal set; }

        private bool has_unsupported = false;
        /// <summary>
        /// Keys are _pivot_key values of pivots whose banner the user has closed. Every value
        /// stored is true; only the key's presence matters.
        /// </summary>
        private Dictionary<string, bool> _forbidden_banderols = new Dictionary<string, bool>();

        /// <summary>
        /// Has the form sheet name, "!", pivot id, for example "Sheet1!3". It is empty while no
        /// pivot table is selected.
        /// </summary>
        private string _pivot_key = string.Empty;

        /// <summary>
        /// Ignores events where e.Changed is false. The flags are raised straight after the cache
        /// is cleared, so bound views fetch fresh active-cell info before the queued reload runs.
        /// </summary>
        private void OnSeleectionDidChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.Changed)
            {
                UpdateFromModel();
                RaisePropertyChanged(nameof(IsActiveCellSummarizedBySum));
                RaisePropertyChanged(nameof(IsActiveCellSummarizedByCount));
                RaisePropertyChanged(nameof(IsActiveCellSummarizedByAverage));
                RaisePropertyChanged(nameof(IsActiveCellSummarizedByMax));
                RaisePropertyChanged(nameof(IsActiveCellSummarizedByMin));
                RaisePropertyChanged(nameof(IsActiveCellSummarizedByProduct));
            }
        }

        /// <summary>
        /// Uses only the bool overload, which refreshes the style snapshot but neither clears the
        /// cache nor queues a reload.
        /// </summary>
        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            UpdateFromModel(true);

        }

        /// <summary>
        /// Shows a modal dialog listing five localized unsupported-feature descriptions.
        /// </summary>
        private void ShowUnsupportedDetails(object arg)
        {
            var dlg = new UnsupportedPivotFeaturesDialog();
            var vm=new UnsupportedPivotFeaturesDialogViewModel();
            vm.UnsupportedFeatures = new List<string>();
            vm.UnsupportedFeatures.Add(OfficeSuite.Localization.LocalizersRegistry.Localize("unsupportedPivotFeature1"));
            vm.UnsupportedFeatures.Add(OfficeSuite.Localization.LocalizersRegistry.Localize("unsupportedPivotFeature2"));
            vm.UnsupportedFeatures.Add(OfficeSuite.Localization.LocalizersRegistry.Localize("unsupportedPivotFeature3"));
            vm.UnsupportedFeatures.Add(OfficeSuite.Localization.LocalizersRegistry.Localize("unsupportedPivotFeature4"));
            vm.UnsupportedFeatures.Add(OfficeSuite.Localization.LocalizersRegistry.Localize("unsupportedPivotFeature5"));
            dlg.DataContext = vm;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Records the current pivot key even when no banner view model is found. From then on,
        /// ShowBanderol keeps the banner closed for that pivot.
        /// </summary>
        private void CloseUnsupportedDetails(object arg)
        {
            var bvm = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
            if (bvm != null)
                bvm.CloseBanderolCommand.Execute(vmb);
            _forbidden_banderols.Add(_pivot_key, true);
        }

        /// <summary>
        /// Shows the banner only when the pivot sidebar is visible and the current _pivot_key has
        /// not been dismissed. Otherwise it closes the banner. It reads _pivot_key, so
        /// DoUpdateFromModel must set that field before calling here.
        /// </summary>
        private void ShowBanderol(PivotBuildUIData data)
        {
            var bvm = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
            if (SideBarsService.IsSideBarVisible("PivotTableSidebarControl"))
            {
                string key = ViewModelsFactory.SheetsViewModel.SelectedSheetItem.Name + "!" + data.PivotId.ToString();
                if (!_forbidden_banderols.ContainsKey(_pivot_key))
                {
                    if (bvm != null)
                    {
                        bvm.AddBanderol(vmb);
                    }
                }
                else
                {
                    if (bvm != null)
                    {
                        bvm.CloseBanderolCommand.Execute(vmb);
                    }
                }
            }
            else
            {
                if (bvm != null)
                {
                    bvm.CloseBanderolCommand.Execute(vmb);
                }
            }
        }
        /// <summary>
        /// The full synchronous reload. If a pivot is selected but the engine returns no build
        /// data, it returns early, before the summarize flags are raised and before commands are
        /// requeried.
        /// </summary>
        private void DoUpdateFromModel()
        {
            IsEnabled = ExcelLib.IsPivotTableSelected();
            var bvm = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel;
            if (IsEnabled)
            {
                var data = ExcelLib.GetSelectedPivotBuildData();
                if (data == null)
                    return;

                // Any non-null list from the engine counts as unsupported, even an empty one.
                HasUnsupportedFeatures = data.UnsupportedFeatures != null;

                // If no sheet item is selected, the null-conditional gives a key with an empty
                // sheet part, such as "!3".
                _pivot_key = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name + "!" + data.PivotId.ToString();

                if (HasUnsupportedFeatures)
                {
                   ShowBanderol(data);
                }
                else
                {
                    if (bvm != null)
                    {
                        bvm.CloseBanderolCommand.Execute(vmb);
                    }
                }

                fields_vm.UpdateFromModel(data);
                options_vm.UpdateFromModel(ExcelLib.GetSelectedPivotTableData());
                style_vm.UpdateFromModel(ExcelLib.GetSelectedPivotStyleData(), ExcelLib.GetSelectedPivotTableGrandTotalData(), ExcelLib.GetSelectedPivotTableSubtotalData());
                CurrentlyModifiedName = options_vm?.Name;

                UpdateFromModel(true);
            }
            else
            {
                _pivot_key = String.Empty;
                // With no pivot selected, the child view models are reset with null and the banner
                // is closed.
                HasUnsupportedFeatures = true;
                fields_vm.UpdateFromModel((PivotBuildUIData)null);
                options_vm.UpdateFromModel(null);
                style_vm.UpdateFromModel(null, null, null);
                CurrentlyModifiedName = options_vm?.Name;
                if (bvm != null)
                {
                    bvm.CloseBanderolCommand.Execute(vmb);
                }
            }

            RaisePropertyChanged(nameof(IsActiveCellSummarizedBySum));
            RaisePropertyChanged(nameof(IsActiveCellSummarizedByCount));
            RaisePropertyChanged(nameof(IsActiveCellSummarizedByAverage));
            RaisePropertyChanged(nameof(IsActiveCellSummarizedByMax));
            RaisePropertyChanged(nameof(IsActiveCellSummarizedByMin));
            RaisePropertyChanged(nameof(IsActiveCellSummarizedByProduct));

            // Makes WPF call the CanExecute handlers above again, so buttons reflect the newly
            // loaded pivot.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Pushes the pending field changes to the pivot table and then queues a reload.
        /// </summary>
        public void ApplyChanges()
        {
            fields_vm?.DoUpdatePivotTable(null);
            UpdateFromModel();
        }

        /// <summary>
        /// Clears the cache synchronously, so reads made before the reload runs fetch fresh data.
        /// The reload itself is posted at Normal priority, so each call queues its own
        /// DoUpdateFromModel.
        /// </summary>
        private void UpdateFromModel()
        {
            if (IsInBrowse)
                return;

            active_cell_pivot_data = null;
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                DoUpdateFromModel();
            }));
        }

        /// <summary>
        /// Refreshes original_style_data from the engine's selected pivot style, unless IsInBrowse
        /// is set.
        /// </summary>
        internal void UpdateFromModel(bool update_preview)
        {
            if (IsInBrowse)
                return;

            ExcelLibInterop.ExcelLib.GetSelectedPivotTableData();
            original_style_data = ExcelLibInterop.ExcelLib.GetSelectedPivotStyleData();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Fetches the active cell's pivot info at most once between UpdateFromModel() calls, then
        /// returns the cached object.
        /// </summary>
        private PivotTableCellData GetActiveCellPivotData()
        {
            if (active_cell_pivot_data == null)
            {
                active_cell_pivot_data = ExcelLib.GetActiveCellPivotFieldInfo();
            }
            return active_cell_pivot_data;
        }
    }
}
