using DocumentLibrary;
using MSAppNS;
using Spreadsheet.Utils;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartTitleViewModel : ChartBaseViewModel
    {
        public ChartTitleViewModel(ShapesSheetEditor chartEditor,
            bool isExpanded = false) :
            base(chartEditor, isExpanded)
        {
        }

        /// <summary>
        /// Each read builds a new command object. Both actions go through HasChartTitle, so
        /// logging, recording and notifications happen in one place.
        /// </summary>
        public ICommand SetChartTitleNone
        {
            get
            {
                return new DelegateCommand((arg) =>
                {
                    DoSetChartTitleNone();
                },
                (arg) =>
                {
                    return CommonCanExecute();
                });
            }
        }

        public ICommand SetChartTitleAbove
        {
            get
            {
                return new DelegateCommand((arg) =>
                {
                    DoSetChartTitleAbove();
                },
                (arg) =>
                {
                    return CommonCanExecute();
                });
            }
        }

        public bool HasChartTitle
        {
            get
            {
                return chartEditor()?.hasTitle() ?? false;
            }

            // The action is logged before the editor check, so it is logged even when nothing on
            // the chart changes. The two notifications fire only when an editor is present.
            set
            {
                if (value != HasChartTitle)
                {
                    ChartAnalytics.LogAction(ChartOps.EditTitle, CurrentChartType);
                    if (_shapeEditor != null && chartEditor() != null)
                    {
                        if (value)
                        {
                            // A new title starts from a default SerieFormula. The recorder
                            // receives the same instance that is applied to the chart.
                            SerieFormula defaultTitle = new SerieFormula();
                            Recorder?.SetTitle(defaultTitle);
                            changeChart(() =>
                            {
                                chartEditor()?.setTitle(defaultTitle);
                            });
                        }
                        else
                        {
                            Recorder?.RemoveTitle();
                            changeChart(() =>
                            {
                                chartEditor()?.removeTitle();
                            });
                        }
                        RaisePropertyChanged("HasChartTitle");
                        RaisePropertyChanged("ChartTitle");
                    }
                }
            }
        }

        public string ChartTitle
        {
            get
            {
                // When chartEditor() returns null, the whole call chain yields null and the title
                // reads as an empty string.
                return chartEditor()?.getTitle().getValue() ?? "";
            }

            set
            {
                if (value != ChartTitle)
                {
                    // A missing validator lets every value through. A rejected value leaves the
                    // chart alone and raises only HasChartTitle.
                    if (ChartFormulaValidator?.IsValidChartTitle(value, true) ?? true)
                    {
                        ChartAnalytics.LogAction(ChartOps.EditTitle, CurrentChartType);
                        SerieFormula newTitle = MakeFormula(value);
                        Recorder?.SetTitle(newTitle);
                        changeChart(() =>
                        {
                            chartEditor()?.setTitle(newTitle);
                        });

                        RaisePropertyChanged("ChartTitle");
                    }
                    // Setting a title can create one, so HasChartTitle is raised whenever the text
                    // differs from the current title.
                    RaisePropertyChanged("HasChartTitle");
                }
            }
        }

        public IChartFormulaValidator ChartFormulaValidator { get; set; }

        /// <summary>
        /// Removing when there is no title is a no-op, because the HasChartTitle setter returns
        /// early when the value is unchanged.
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                return new DelegateCommand((arg) =>
                {
                    HasChartTitle = false;
                },
                (arg) =>
                {
                    return CommonCanExecute();
                });
            }
        }

        private void DoSetChartTitleAbove()
        {
            HasChartTitle = true;
        }

        private void DoSetChartTitleNone()
        {
            HasChartTitle = false;
        }
    }
}
