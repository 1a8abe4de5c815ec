/*
 * Drives the chart-type picker. It holds a grouped list of chart type descriptions and tracks the
 * picked item. It applies that item either by changing the type of the selected chart or by
 * inserting a new chart on the current sheet or a new one. Each of the three commands can first
 * take its parameter as the new selection, then calls DoInsertChartImpl, which chooses between
 * ChangeChartType and an insert through ExcelCommands. Global selection, removal and chart-type
 * events keep SelectedChartTypeItem in step with the chart selected in the sheet, and Shutdown
 * detaches the three handlers that Initialize attaches.
 */
using DocumentLibrary;
using ExcelApp;
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Of its own properties, only SelectedChartTypeItem raises change notifications, so replacing
    /// ChartTypes or CollectionView after Initialize is not announced to bindings.
    /// </summary>
    public class ChartTypesViewModel : INotifyPropertyChanged
    {
        #region Private members
        /// <summary>
        /// Backing field for SelectedChartTypeItem; null means no type is picked, and then
        /// DoInsertChartImpl does nothing.
        /// </summary>
        private ChartTypeDescription _selectedChartTypeItem;

        /// <summary>
        /// Each command is created on the first get and reused afterwards, so every binding sees
        /// the same instance.
        /// </summary>
        private ICommand _applyCommand;
        private ICommand _applyCommandInNewSheet;
        private ICommand _applyCommandOnSelectedChart;
        #endregion
        #region Public members
        /// <summary>
        /// Filled by CommonInit; each InsertType appears once, so syncing by ChartType finds at
        /// most one entry.
        /// </summary>
        public ObservableCollection<ChartTypeDescription> ChartTypes { get; set; }
        /// <summary>
        /// The default view of ChartTypes, grouped by each item's Group property; set in
        /// CommonInit.
        /// </summary>
        public ICollectionView CollectionView { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// A ChartTypeDescription parameter becomes the selection, and any other value, including
        /// null, keeps the current one. The command then retypes a selected chart or inserts on the
        /// current sheet.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                if (_applyCommand == null)
                    _applyCommand = new DelegateCommand(p => DoInsertChart(p));
                return _applyCommand;
            }
        }

        /// <summary>
        /// Same as ApplyCommand, except that an insert goes to a new sheet and is deferred to idle
        /// priority.
        /// </summary>
        public ICommand ApplyCommandInNewSheet
        {
            get
            {
                if (_applyCommandInNewSheet == null)
                    _applyCommandInNewSheet = new DelegateCommand(p => DoInsertChartInNewSheet(p));
                return _applyCommandInNewSheet;
            }
        }

        /// <summary>
        /// Uses the new-sheet path only when a chart sheet is active. That choice matters only when
        /// no chart is selected, because a selected chart is retyped in place.
        /// </summary>
        public ICommand ApplyCommandOnSelectedChart
        {
            get
            {
                if (_applyCommandOnSelectedChart == null)
                    _applyCommandOnSelectedChart = new DelegateCommand(p => DoModifySelectedChart(p));
                return _applyCommandOnSelectedChart;
            }
        }
        #endregion

        /// <summary>
        /// Returns true only when a chart is selected, the type is allowed and the edit commits.
        /// The edit sits between beginChanges and commitChanges so it lands as one unit, and a
        /// failed commit is rolled back with cancelChanges and returns false. With no chart
        /// selected it returns false without a message, while a disallowed type shows a localized
        /// error and returns false.
        /// </summary>
        public bool ChangeChartType(InsertType chartType)
        {
            var shapeEditor = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);
            var chartEditor = shapeEditor.getChartEditor();
            if (chartEditor.hasChartSelection())
            {
                if(chartEditor.canChangeChartType(chartType))
                {
                    shapeEditor.beginChanges();
                    chartEditor.changeChartType(chartType);
                    if (!shapeEditor.commitChanges())
                    {
                        shapeEditor.cancelChanges();
                    }
                    else
                    {
                        // Runs only after a successful commit. It records the change when a
                        // recorder exists, logs it, and raises SelectedChartTypeChanged, which
                        // this class's own handler answers by re-reading the chart's type into
                        // SelectedChartTypeItem.
                        ViewModelsFactory.ChartFormatViewModel.Recorder?.ChangeChartType(chartType);
                        ChartAnalytics.LogAction(ChartOps.ChangeChartType, chartType);
                        GlobalControlEvents.OnSelectedChartTypeChanged(this, EventArgs.Empty);
                        return true;
                    }
                }
                else
                {
                    MSMessageBox.Show(LocalizersRegistry.Localize("Err_ChangeChartType"), LocalizersRegistry.Localize("SheetsApplicationName"));
                }
            }
            return false;
        }

        /// <summary>
        /// With a chart selected, the picked type is applied to it and in_new_sheet is ignored.
        /// With none selected and CanInsertChart true, a new chart is inserted. A successful retype
        /// and every insert both pass the picked item to ChartDataOptionsViewModel. A failed retype
        /// resets the picker to the chart's actual type, or to null when that type is not in
        /// ChartTypes.
        /// </summary>
        private void DoInsertChartImpl(bool in_new_sheet)
        {
            if (this.SelectedChartTypeItem != null)
            {
                var shapeEditor = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);
                var chartEditor = shapeEditor.getChartEditor();
                if (chartEditor.hasChartSelection())
                {
                    if (ChangeChartType(this.SelectedChartTypeItem.ChartType))
                    {
                        ViewModelsFactory.ChartDataOptionsViewModel.setSelectedChartTypeItem(this.SelectedChartTypeItem);
                    }
                    else
                    {
                        // restore combo to actual chart type (kind of a natural state to do)
                        this.SelectedChartTypeItem = ChartTypes.FirstOrDefault(p => p.ChartType == chartEditor.getChartType());
                    }
                }
                else if (ExcelLib.CanInsertChart())
                {
                    // Inject the data options with the selected item.
                    ViewModelsFactory.ChartDataOptionsViewModel.setSelectedChartTypeItem(this.SelectedChartTypeItem);

                    if (in_new_sheet)
                    {
                        // Kept in a local so the deferred call inserts the type picked now, even
                        // if SelectedChartTypeItem changes before the dispatcher runs it.
                        var type = this.SelectedChartTypeItem;
                        // Queued at SystemIdle priority, so it runs only after higher-priority
                        // dispatcher work. ExcelView is passed as null when the selection view
                        // model has no shape editor.
                        Application.Current.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.SystemIdle,
                            new Action(() => {
								// Give the call of insertChartInNewSheet() some time to finish.
								ExcelCommands.InsertChartInNewSheet.Execute(type, ViewModelsFactory.SelectionViewModel.ExcelShapeEditor?.ExcelView);
                            }));
                        
                    }
                    else
                    {
						// Runs synchronously, unlike the new-sheet path.
						ExcelCommands.InsertChart.Execute(this.SelectedChartTypeItem, ViewModelsFactory.SelectionViewModel.ExcelShapeEditor?.ExcelView);
                    }
                }
            }
        }

        /// <summary>
        /// A non-ChartTypeDescription parameter leaves the current selection in place before
        /// inserting.
        /// </summary>
        private void DoInsertChartInNewSheet(object p)
        {
            var chart_type = p as ChartTypeDescription;
            if (chart_type != null)
            {
                this.SelectedChartTypeItem = chart_type;
            }
            this.DoInsertChartImpl(true);
        }
        private void DoInsertChart(object p)
        {
            var chart_type = p as ChartTypeDescription;
            if (chart_type != null)
            {
                this.SelectedChartTypeItem = chart_type;
            }            
			this.DoInsertChartImpl(false);            
        }

        private void DoModifySelectedChart(object p)
        {                      
            var chart_type = p as ChartTypeDescription;
            if (chart_type != null)
            {
                this.SelectedChartTypeItem = chart_type;
            }
            // IsChartSheetActive is read each time the command executes, not when the command is
            // created.
            this.DoInsertChartImpl(ExcelLib.IsChartSheetActive());
        }

        /// <summary>
        /// Raises PropertyChanged only when the new value differs by !=, so assigning the same item
        /// again causes no notification.
        /// </summary>
        public ChartTypeDescription SelectedChartTypeItem
        {
            get { return _selectedChartTypeItem; }
            set
            {
                if (value != _selectedChartTypeItem)
                {
                    _selectedChartTypeItem = value;
                    RaisePropertyChanged("SelectedChartTypeItem");
                }
            }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Construction / Initialization

        /// <summary>
        /// Call before binding. Each call rebuilds ChartTypes and the view and attaches the global
        /// handlers again.
        /// </summary>
        public void Initialize()
        {
            CommonInit();
		}

        /// <summary>
        /// Detaches the handlers CommonInit attached; ChartTypes and CollectionView are left as
        /// they are.
        /// </summary>
        public void Shutdown()
        {
            GlobalControlEvents.ObjectSelected -= GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.ObjectRemoved -= GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedChartTypeChanged -= GlobalControlEvents_SelectedChartTypeChanged;
        }

        /// <summary>
        /// Builds the list in display order, pairing each InsertType with the label key shared by
        /// its family.
        /// </summary>
        private void CommonInit()
        {
            ChartTypes = new ObservableCollection<ChartTypeDescription>
            {   
                new ChartTypeDescription("Label_Column", InsertType.xlBarClustered),
                new ChartTypeDescription("Label_Column", InsertType.xlBarStacked),
                new ChartTypeDescription("Label_Column", InsertType.xlBarStacked100),
                new ChartTypeDescription("Label_Column", InsertType.xlBarClustered3D),
                new ChartTypeDescription("Label_Column", InsertType.xlBarStacked3D),
                new ChartTypeDescription("Label_Column", InsertType.xlBarStacked100_3D),
                new ChartTypeDescription("Label_Column", InsertType.xlColumn3D),
                new ChartTypeDescription("Label_Bar", InsertType.xlBarClustered_H),
                new ChartTypeDescription("Label_Bar", InsertType.xlBarStacked_H),
                new ChartTypeDescription("Label_Bar", InsertType.xlBarStacked100_H),
                new ChartTypeDescription("Label_Bar", InsertType.xlBarClustered3D_H),
                new ChartTypeDescription("Label_Bar", InsertType.xlBarStacked3D_H),
                new ChartTypeDescription("Label_Bar", InsertType.xlBarStacked100_3D_H),
                new ChartTypeDescription("Label_Line", InsertType.xlLineNormal),
                new ChartTypeDescription("Label_Line", InsertType.xlLineStacked),
                new ChartTypeDescription("Label_Line", InsertType.xlLineStacked100),
                new ChartTypeDescription("Label_Line", InsertType.xlLine3D),
		        new ChartTypeDescription("Label_LineWithMarkers", InsertType.xlLineNormalWithMarkers),
                new ChartTypeDescription("Label_LineWithMarkers", InsertType.xlLineStackedWithMarkers),
                new ChartTypeDescription("Label_LineWithMarkers", InsertType.xlLineStacked100WithMarkers),
		        new ChartTypeDescription("Label_Area", InsertType.xlArea),
                new ChartTypeDescription("Label_Area", InsertType.xlAreaStacked),
                new ChartTypeDescription("Label_Area", InsertType.xlAreaStacked100),
                new ChartTypeDescription("Label_Area", InsertType.xlArea3D),
                new ChartTypeDescription("Label_Area", InsertType.xlAreaStacked3D),
                new ChartTypeDescription("Label_Area", InsertType.xlAreaStacked100_3D),
		        new ChartTypeDescription("Label_Pie", InsertType.xlPie),
                new ChartTypeDescription("Label_Pie", InsertType.xlPieExploded),
		        new ChartTypeDescription("Label_Pie", InsertType.xlDoughnut),
                new ChartTypeDescription("Label_Pie", InsertType.xlBarOfPie),
                new ChartTypeDescription("Label_Pie",InsertType.xlPieOfPie),
                new ChartTypeDescription("Label_Scatter", InsertType.xlXYScatter),
                new ChartTypeDescription("Label_Scatter", InsertType.xlXYScatterSmooth),
                new ChartTypeDescription("Label_Scatter", InsertType.xlXYScatterSmoothNoMarkers),
                new ChartTypeDescription("Label_Scatter", InsertType.xlXYScatterLinesNoMarkers),
                new ChartTypeDescription("Label_Scatter", InsertType.xlXYScatterLines),
                new ChartTypeDescription("Label_Bubble", InsertType.xlBubble),
                new ChartTypeDescription("Label_Bubble", InsertType.xlBubble3DEffect),
		        new ChartTypeDescription("Label_Stock", InsertType.xlStockHLC),
                new ChartTypeDescription("Label_Stock", InsertType.xlStockOHLC),
                new ChartTypeDescription("Label_Stock", InsertType.xlStockVHLC),
                new ChartTypeDescription("Label_Stock", InsertType.xlStockVOHLC),
                new ChartTypeDescription("Label_Radar", InsertType.xlRadar),
                new ChartTypeDescription("Label_Radar", InsertType.xlRadarMarkers),
                new ChartTypeDescription("Label_Radar", InsertType.xlRadarFilled),
		        new ChartTypeDescription("Label_Surface", InsertType.xlSurface),
                new ChartTypeDescription("Label_Surface", InsertType.xlSurfaceWireframe),
                new ChartTypeDescription("Label_Surface", InsertType.xlSurfaceTopView),
                new ChartTypeDescription("Label_Surface", InsertType.xlSurfaceTopViewWireframe),
                new ChartTypeDescription("Label_Misc", InsertType.xlOfficeDrawingML),
                new ChartTypeDescription("Label_Misc", InsertType.xlCombination),
            };
            
            // GetDefaultView returns the one default view of this collection, so the grouping
            // added here also applies to any control bound straight to ChartTypes.
            var view = System.Windows.Data.CollectionViewSource.GetDefaultView(ChartTypes);
            view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            // Starts with nothing picked until a selection event reports a chart.
            this.SelectedChartTypeItem = null;
            this.CollectionView = view;

            GlobalControlEvents.ObjectSelected += GlobalControlEvents_ObjectSelected;
            GlobalControlEvents.ObjectRemoved += GlobalControlEvents_ObjectRemoved;
            GlobalControlEvents.SelectedChartTypeChanged += GlobalControlEvents_SelectedChartTypeChanged;
        }

        /// <summary>
        /// A Value of -1 is treated as no selected object and clears the picker. Otherwise the
        /// picker follows the selected chart's type, or clears when the selection is not a chart. A
        /// chart type absent from ChartTypes also yields null through FirstOrDefault.
        /// </summary>
        private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            var shapeEditor = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);

            shapeEditor.getSelectedShapeID(0);

            var chartEditor = (-1 == args.Value) ? null : shapeEditor.getChartEditor();
            if (chartEditor?.hasChartSelection() == true)
            {
                // Current selection has a chart, so set the combo box based on the selected chart's type
                this.SelectedChartTypeItem = this.ChartTypes.FirstOrDefault(p => p.ChartType == chartEditor.getChartType());
            }
            else
            {
                // There's no selected object, or the selected object is not a chart, so clear the chart combo box.
                this.SelectedChartTypeItem = null ;
            }
        }
        /// <summary>
        /// Same sync as the ObjectSelected handler but without the -1 check; ChangeChartType raises
        /// this event after a successful commit.
        /// </summary>
        private void GlobalControlEvents_SelectedChartTypeChanged(object sender, EventArgs args)
        {
            var shapeEditor = new ShapesSheetEditor(ExcelLib.getSheetsShapesEditor(), false);
            shapeEditor.getSelectedShapeID(0);

            var chartEditor = shapeEditor.getChartEditor();
            if (chartEditor?.hasChartSelection() == true)
            {
                // Current selection has a chart, so set the combo box based on the selected chart's type
                this.SelectedChartTypeItem = this.ChartTypes.FirstOrDefault(p => p.ChartType == chartEditor.getChartType());
            }
            else
            {
                // There's no selected object, or the selected object is not a chart, so clear the chart combo box.
                this.SelectedChartTypeItem = null;
            }
        }

        private void GlobalControlEvents_ObjectRemoved(object sender, IntEventArgs args)
        {
            // Clear the chart combo box, since the selected object was just removed (eg, deleted.)
            this.SelectedChartTypeItem = null;
        }

        /// <summary>
        /// Does nothing when no one has subscribed.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

}
