/*
 * Shared base for the chart pane view models. It holds the sheet's shape editor and the chart
 * editor obtained from it, and allows access to the chart editor only while a chart is selected.
 * It wraps edits in a begin, commit and cancel sequence and raises PropertyChanged. It also
 * supplies command availability, the recorder and the chart type used by subclasses.
 */
using DocumentLibrary;
using ExcelLibInterop;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartBaseViewModel: INotifyPropertyChanged
    {
        private IChartEditor _chartEditor;
        protected ShapesSheetEditor _shapeEditor;

        private bool _isExpanded;
        private bool _hasChart;

        /// <summary>
        /// Returns the chart editor only while a chart is selected, otherwise null. Subclasses go
        /// through this, so their null-conditional calls are skipped without a selection.
        /// </summary>
        protected IChartEditor chartEditor()=> _chartEditor?.hasChartSelection() ?? false ? _chartEditor : null;

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isActive = true;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    RaisePropertyChanged("IsActive");
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Set once in the constructor; it does not follow later selection changes.
        /// </summary>
        public bool HasChart { get => _hasChart; }

        public ChartBaseViewModel(ShapesSheetEditor shapeEditor, bool isExpanded = false)
        {
            _shapeEditor = shapeEditor;
            _chartEditor = _shapeEditor?.getChartEditor();
            _isExpanded = isExpanded;
            _hasChart = _chartEditor?.hasChartSelection() ?? false;
        }

        /// <summary>
        /// Runs the action between beginChanges and commitChanges, and cancels the changes if the
        /// commit returns false. Without both editors the action is not run and false is returned.
        /// The check uses the field rather than chartEditor(), so the action can run with no
        /// selection; the subclass lambdas then do nothing because they call chartEditor().
        /// </summary>
        protected bool changeChart(Action action)
        {
            bool result = false;
            if (_shapeEditor != null && _chartEditor != null)
            {
                _shapeEditor.beginChanges();
                action();
                result = _shapeEditor.commitChanges();
                if (!result)
                    _shapeEditor.cancelChanges();
            }
            return result;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
        }

        /// <summary>
        /// Commands are available only while the document is not in a long operation.
        /// </summary>
        protected bool CommonCanExecute()
        {
            return !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
        }
        
        /// <summary>
        /// Null or empty text gives an empty formula. Text that is neither a valid range address
        /// nor a valid formula string becomes a literal, and anything else becomes a formula.
        /// </summary>
        internal SerieFormula MakeFormula(string value)
        {
            if (string.IsNullOrEmpty(value))
                return new SerieFormula();

            if (!new ExcelRange().IsValidAddress(value) && !ExcelLib.IsValidFormulaString(value))
            {
                return SerieFormula.makeLiteral(value);
            }

            return SerieFormula.makeFormula(value);
        }

        protected ChartJsonRecorder Recorder => ViewModelsFactory.ChartFormatViewModel.Recorder;

        /// <summary>
        /// _COUNT when there is no chart editor; unlike chartEditor(), this does not require a
        /// selection.
        /// </summary>
        public InsertType CurrentChartType => _chartEditor?.getChartType() ?? InsertType._COUNT;
    }
}
