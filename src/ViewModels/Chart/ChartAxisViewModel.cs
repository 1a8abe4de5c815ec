/*
 * Exposes one chart axis, chosen by its index, as bindable properties and commands for a
 * formatting pane. Each getter goes through the base class's chartEditor(), which yields null when
 * no chart is selected. Reads then fall back to false, to cross, or to the vertical label. Each
 * setter or command first reports the change to the shared recorder when one exists. It then
 * applies the change through changeChart, so the edit is committed or cancelled as one unit, and
 * finally raises PropertyChanged so bound controls re-read the value. Tick marks reach the view as
 * small integers, converted by a pair of switch helpers.
 */
using System;
using System.Windows.Input;
using DocumentLibrary;
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartAxisViewModel: ChartBaseViewModel
    {
        /// <summary>
        /// Axis index passed to every editor call; set only in the constructor.
        /// </summary>
        private uint _axisIndex;

        public ChartAxisViewModel(ShapesSheetEditor chartEditor, uint axisId, bool isExpanded = false)
            : base(chartEditor, isExpanded)
        {
            _axisIndex = axisId;
        }

        public string AxisTitle
        {
            get { return GetAxisTitle(); }
        }

        /// <summary>
        /// Picks the label from the axis position: a bottom axis is called horizontal and every
        /// other position vertical. With no selected chart the null-conditional chain yields null,
        /// the comparison fails, and the vertical label is returned.
        /// </summary>
        private string GetAxisTitle()
        {
            if (chartEditor()?.getAxisInfo(_axisIndex)._pos == EditorAxisInfo.Pos.posBottom)
                return LocalizersRegistry.Localize("ChartAxesPrimaryHorizontalLabel");
            return LocalizersRegistry.Localize("ChartAxesPrimaryVerticalLabel");
        }

        /// <summary>
        /// Calls getAxisInfo on chartEditor() without a null check, so it needs a selected chart.
        /// </summary>
        internal EditorAxisInfo GetAxisInfo() => chartEditor().getAxisInfo(_axisIndex);

        /// <summary>
        /// Scatter charts always report the axis as deleted, whatever the editor says. Because the
        /// setter compares against this getter, assigning true on a scatter chart does nothing.
        /// </summary>
        public bool IsDeleted
        {
            get { return CurrentChartType == InsertType.SCATTER_CHART || (chartEditor()?.axisDeleted(_axisIndex) ?? false); }
            set
            {
                if (value != IsDeleted)
                {
                    // The recorder receives the axis info and the new state before the chart
                    // itself changes; the call is skipped when no recorder exists.
                    ViewModelsFactory.ChartFormatViewModel.Recorder?.RemoveAxis(chartEditor()?.getAxisInfo(_axisIndex), value);
                    changeChart(() =>
                    {
                        chartEditor()?.setAxisDeleted(_axisIndex, value);
                    });
                    RaisePropertyChanged("IsDeleted");
                }
            }
        }

        /// <summary>
        /// False when no chart is selected.
        /// </summary>
        public bool SupportGridlines => (chartEditor()?.supportsGridlines(_axisIndex) ?? false);

        public bool ShowAxisLine
        {
            get { return chartEditor()?.hasAxisLine(_axisIndex) ?? false; }
            set
            {
                // Comparing with the current value keeps an unchanged assignment from opening a
                // commit and raising a notification for nothing.
                if (value != ShowAxisLine)
                {
                    ViewModelsFactory.ChartFormatViewModel.Recorder?.HasAxisLine(chartEditor()?.getAxisInfo(_axisIndex), value);
                    changeChart(() =>
                    {
                        chartEditor()?.setAxisLine(_axisIndex, value);
                    });
                    RaisePropertyChanged("ShowAxisLine");
                }
            }
        }

        public int MajorTickMarks
        {
            // With no selected chart the editor result is replaced by cross, so the getter reads
            // 0.
            get { return TickMarkToInt(chartEditor()?.getAxisMajorTickMark(_axisIndex) ?? TickMark.cross); }
            set
            {
                if (value != MajorTickMarks)
                {
                    // The view's integer is converted to TickMark once for the recorder and again
                    // inside the change; for example 2 becomes outside in both places.
                    ViewModelsFactory.ChartFormatViewModel.Recorder?.SetMajorTickMarks(chartEditor()?.getAxisInfo(_axisIndex), IntToTickMark(value));
                    changeChart(() =>
                    {
                        chartEditor()?.setAxisMajorTickMark(_axisIndex, IntToTickMark(value));
                    });
                    RaisePropertyChanged("MajorTickMarks");
                }
            }
        }

        /// <summary>
        /// Same flow as MajorTickMarks, applied to the minor tick mark.
        /// </summary>
        public int MinorTickMarks
        {
            get { return TickMarkToInt(chartEditor()?.getAxisMinorTickMark(_axisIndex) ?? TickMark.cross); }
            set
            {
                if (value != MinorTickMarks)
                {
                    ViewModelsFactory.ChartFormatViewModel.Recorder?.SetMinorTickMarks(chartEditor()?.getAxisInfo(_axisIndex), IntToTickMark(value));
                    changeChart(() =>
                    {
                        chartEditor()?.setAxisMinorTickMark(_axisIndex, IntToTickMark(value));
                    });
                    RaisePropertyChanged("MinorTickMarks");
                }
            }
        }

        /// <summary>
        /// Only value axes may switch to a logarithmic scale; other axis types and a missing
        /// selection give false.
        /// </summary>
        public bool AllowLogAxis => chartEditor()?.getAxisInfo(_axisIndex)._type == EditorAxisInfo.Type.VAL_AXIS;

        public bool IsLogAxis
        {
            get { return chartEditor()?.isLogScale(_axisIndex) ?? false; }
            set
            {
                if (value != IsLogAxis)
                {
                    // Turning log on reuses LogBaseText as the base. While the axis is still
                    // linear that getter returns "2", so the usual result is setLogBase(2). A
                    // parsed base that is zero, negative, 1 or NaN is also replaced by 2.
                    if (value)
                    {
                        double newValue;
                        if (double.TryParse(LogBaseText, out newValue))
                        {
                            if (!(newValue > 0) || newValue == 1)
                                newValue = 2;

                            ViewModelsFactory.ChartFormatViewModel.Recorder?.SetLogBase(chartEditor()?.getAxisInfo(_axisIndex), newValue);
                            changeChart(() =>
                            {
                                chartEditor()?.setLogBase(_axisIndex, newValue);
                            });
                        }
                    }
                    else
                    {
                        // Turning log off removes the scale instead of setting a base.
                        ViewModelsFactory.ChartFormatViewModel.Recorder?.RemoveLogScale(chartEditor()?.getAxisInfo(_axisIndex));
                        changeChart(() =>
                        {
                            chartEditor()?.removeLogScale(_axisIndex);
                        });
                    }
                    // Raised even when parsing failed and nothing was applied, so bindings re-read
                    // the actual state.
                    RaisePropertyChanged("IsLogAxis");
                }
            }
        }

        public string LogBaseText
        {
            get
            {
                // A linear axis shows "2" as the default base; this is also the text IsLogAxis
                // parses when it enables the scale.
                if (IsLogAxis)
                {
                    return chartEditor()?.getLogBase(_axisIndex).ToString();
                }
                else
                {
                    return "2";
                }
            }
            set
            {
                // Text that does not parse, or a base that is not positive or equals 1, is not
                // applied; "1" or "-3" leave the chart unchanged. PropertyChanged is still raised
                // so the box shows the stored base again.
                if (value != LogBaseText)
                {
                    double newValue;
                    if (double.TryParse(value, out newValue))
                    {
                        if (newValue > 0 && newValue != 1)
                        {
                            ViewModelsFactory.ChartFormatViewModel.Recorder?.SetLogBase(chartEditor()?.getAxisInfo(_axisIndex), newValue);
                            changeChart(() =>
                            {
                                chartEditor()?.setLogBase(_axisIndex, newValue);
                            });
                        }
                    }
                    RaisePropertyChanged("LogBaseText");
                }
            }
        }

        /// <summary>
        /// Major gridline switch; reads false without a selected chart, and follows the same
        /// record, change and notify order as the other setters.
        /// </summary>
        public bool HasMajorGridLines
        {
            get { return chartEditor()?.hasMajorGridlines(_axisIndex) ?? false; }
            set
            {
                if (value != HasMajorGridLines)
                {
                    ViewModelsFactory.ChartFormatViewModel.Recorder?.ShowMajorGridlines(chartEditor()?.getAxisInfo(_axisIndex), value);
                    changeChart(() =>
                    {
                        chartEditor()?.setMajorGridlines(_axisIndex, value);
                    });
                    RaisePropertyChanged("HasMajorGridLines");
                }
            }
        }

        public bool HasMinorGridLines
        {
            get { return chartEditor()?.hasMinorGridlines(_axisIndex) ?? false; }
            set
            {
                if (value != HasMinorGridLines)
                {
                    ViewModelsFactory.ChartFormatViewModel.Recorder?.ShowMinorGridlines(chartEditor()?.getAxisInfo(_axisIndex), value);
                    changeChart(() =>
                    {
                        chartEditor()?.setMinorGridlines(_axisIndex, value);
                    });
                    RaisePropertyChanged("HasMinorGridLines");
                }
            }
        }

        /// <summary>
        /// Each get builds a new DelegateCommand. Execution is disabled while the document is in a
        /// long operation.
        /// </summary>
        public ICommand RemoveCommand
        {
            get { return new DelegateCommand((arg) => RemoveAxis(), (arg) => CommonCanExecute()); }
        }

        public ICommand ToggleAxisCommand
        {
            get { return new DelegateCommand((arg) => ToggleAxis(), (arg) => CommonCanExecute()); }
        }

        public ICommand ToggleMinorGridlinesCommand
        {
            get { return new DelegateCommand((arg) => ToggleMinorGridlines(), (arg) => CommonCanExecute()); }
        }

        public ICommand ToggleMajorGridlinesCommand
        {
            get { return new DelegateCommand((arg) => ToggleMajorGridlines(), (arg) => CommonCanExecute()); }
        }

        public ICommand RemoveAllGridlinesCommand
        {
            get { return new DelegateCommand((arg) => RemoveAllGridlines(), (arg) => CommonCanExecute()); }
        }

        /// <summary>
        /// Both gridline kinds are recorded and then cleared inside one changeChart, so they commit
        /// or cancel together. Unlike the property setters, this runs even when both are already
        /// off.
        /// </summary>
        private void RemoveAllGridlines()
        {
            ViewModelsFactory.ChartFormatViewModel.Recorder?.ShowMajorGridlines(chartEditor()?.getAxisInfo(_axisIndex), false);
            ViewModelsFactory.ChartFormatViewModel.Recorder?.ShowMinorGridlines(chartEditor()?.getAxisInfo(_axisIndex), false);
            changeChart(() =>
            {
                chartEditor()?.setMinorGridlines(_axisIndex, false);
                chartEditor()?.setMajorGridlines(_axisIndex, false);
            });
            RaisePropertyChanged("HasMinorGridLines");
            RaisePropertyChanged("HasMajorGridLines");
        }

        /// <summary>
        /// Always marks the axis deleted without comparing to the current state, and does not apply
        /// the scatter rule from IsDeleted.
        /// </summary>
        private void RemoveAxis()
        {
            ViewModelsFactory.ChartFormatViewModel.Recorder?.RemoveAxis(chartEditor()?.getAxisInfo(_axisIndex), true);
            changeChart(() =>
            {
                chartEditor()?.setAxisDeleted(_axisIndex, true);
            });
            RaisePropertyChanged("IsDeleted");
        }

        /// <summary>
        /// Flips the editor's deleted flag. Inside the lambda the flag is read before
        /// setAxisDeleted writes it, so the written value is the negation of the state at that
        /// moment. It reads the editor directly, so the scatter rule of IsDeleted plays no part
        /// here.
        /// </summary>
        private void ToggleAxis()
        {
            ViewModelsFactory.ChartFormatViewModel.Recorder?.RemoveAxis(chartEditor()?.getAxisInfo(_axisIndex), !(chartEditor()?.axisDeleted(_axisIndex) ?? false));
            changeChart(() =>
            {
                chartEditor()?.setAxisDeleted(_axisIndex, !(chartEditor()?.axisDeleted(_axisIndex) ?? false));
            });
            RaisePropertyChanged("IsDeleted");
        }

        /// <summary>
        /// Same pattern as ToggleAxis for minor gridlines: the negated current state goes to the
        /// recorder and to setMinorGridlines.
        /// </summary>
        private void ToggleMinorGridlines()
        {
            ViewModelsFactory.ChartFormatViewModel.Recorder?.ShowMinorGridlines(chartEditor()?.getAxisInfo(_axisIndex), !(chartEditor()?.hasMinorGridlines(_axisIndex) ?? false));
            changeChart(() =>
            {
                chartEditor()?.setMinorGridlines(_axisIndex, !(chartEditor()?.hasMinorGridlines(_axisIndex) ?? false));
            });
            RaisePropertyChanged("HasMinorGridLines");
        }

        private void ToggleMajorGridlines()
        {
            ViewModelsFactory.ChartFormatViewModel.Recorder?.ShowMajorGridlines(chartEditor()?.getAxisInfo(_axisIndex), !(chartEditor()?.hasMajorGridlines(_axisIndex) ?? false));
            changeChart(() =>
            {
                chartEditor()?.setMajorGridlines(_axisIndex, !(chartEditor()?.hasMajorGridlines(_axisIndex) ?? false));
            });
            RaisePropertyChanged("HasMajorGridLines");
        }

        /// <summary>
        /// Maps TickMark to the integer the view binds to: cross 0, inside 1, outside 2, unknown 3.
        /// Any other value falls back to 0.
        /// </summary>
        private int TickMarkToInt(TickMark tickMark)
        {
            switch (tickMark)
            {
                case TickMark.cross:
                    return 0;
                case TickMark.inside:
                    return 1;
                case TickMark.outside:
                    return 2;
                case TickMark.unknown:
                    return 3;
            }

            return 0;
        }

        /// <summary>
        /// Inverse of TickMarkToInt. Integers outside 0 to 3 become cross, so 7 is stored as cross.
        /// </summary>
        private TickMark IntToTickMark(int val)
        {
            switch (val)
            {
                case 0:
                    return TickMark.cross;
                case 1:
                    return TickMark.inside;
                case 2:
                    return TickMark.outside;
                case 3:
                    return TickMark.unknown;
            }

            return TickMark.cross;
        }
    }
}
