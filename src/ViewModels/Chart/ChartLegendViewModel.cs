/*
 * Exposes the chart legend to the view as an on/off flag, a set of per-position flags, an integer
 * position and one command per choice. Each setter compares the new value with what the editor
 * currently reports, then records the action through Recorder, logs it and applies it through
 * changeChart. It then raises notifications for all legend properties, because one change can
 * alter several of them. Nothing is cached: every getter asks the editor again.
 */
using System.Windows.Input;
using DocumentLibrary;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartLegendViewModel : ChartBaseViewModel
    {
        /// <summary>
        /// Each access creates a new command object. All of them share CommonCanExecute and route
        /// through the property setters below.
        /// </summary>
        public ICommand SetChartLegendNone => new MSAppNS.DelegateCommand(arg => DoSetChartLegendNone(), arg => CommonCanExecute());
        public ICommand SetChartLegendTop => new MSAppNS.DelegateCommand(arg => DoSetChartLegendTop(), arg => CommonCanExecute());
        public ICommand SetChartLegendLeft => new MSAppNS.DelegateCommand(arg => DoSetChartLegendLeft(), arg => CommonCanExecute());
        public ICommand SetChartLegendRight => new MSAppNS.DelegateCommand(arg => DoSetChartLegendRight(), arg => CommonCanExecute());
        public ICommand SetChartLegendTopRight => new MSAppNS.DelegateCommand(arg => DoSetChartLegendTopRight(), arg => CommonCanExecute());
        public ICommand SetChartLegendBottom => new MSAppNS.DelegateCommand(arg => DoSetChartLegendBottom(), arg => CommonCanExecute());

        public ChartLegendViewModel(ShapesSheetEditor chartEditor, bool isExpanded = false) : base(chartEditor, isExpanded) { }

        /// <summary>
        /// Index order used here: top 0, bottom 1, left 2, right 3, topRight 4, and -1 when there
        /// is no legend. If a legend exists but the editor is not an IChartEditor, 0 is returned.
        /// </summary>
        public int LegendPosition
        {
            get => HasChartLegend ? (chartEditor() is IChartEditor editor ? LegendPosToInt(editor.getLegendPosition()) : 0) : -1;
            set
            {
                // Only a different index reaches SetLegendPos, and IntToLegendPos turns any index
                // outside 0 to 4 into right.
                if (value != LegendPosition)
                {
                    SetLegendPos(IntToLegendPos(value));
                }
            }
        }
        public bool HasChartLegend
        {
            get => chartEditor()?.hasLegend() ?? false;
            set
            {
                if (value != HasChartLegend)
                {
                    // Turning the legend on always adds it at the right, and turning it off
                    // removes it; each branch records the action before applying it.
                    ChartAnalytics.LogAction(ChartOps.EditLegend, CurrentChartType);
                    // hook the actions in order for crash analytics to track ...
                    if (value)
                    {
                        Recorder?.Record(ChartEditorCall.AddLegend, 
                            ChartEditorParam.LegendPos, DocumentLibrary.LegendPosition.right);
                        changeChart(() => chartEditor()?.addLegend(DocumentLibrary.LegendPosition.right));
                    }
                    else
                    {
                        Recorder?.Record(ChartEditorCall.RemoveLegend);
                        changeChart(() => chartEditor()?.removeLegend());
                    }
                    UpdateAllProps();
                }
            }
        }
        public bool HasChartLegendBottom
        {
            // These getters compare the editor's raw enum value, treating 0 as bottom, 1 as left,
            // 2 as right, 3 as top and 4 as topRight. That numbering differs from the index order
            // of LegendPosition. A missing editor yields null, which equals none of them.
            get => HasChartLegend && (int?)(chartEditor()?.getLegendPosition()) == 0;
            set
            {
                // Setting true moves the legend to the bottom through SetLegendPos, which first
                // adds a legend if there is none.
                if (value != HasChartLegendBottom)
                {
                    SetLegendPos(DocumentLibrary.LegendPosition.bottom);
                }
            }
        }
        public bool HasChartLegendTop
        {
            get => HasChartLegend && (int?)(chartEditor()?.getLegendPosition()) == 3;
            set
            {
                if (value != HasChartLegendTop)
                {
                    SetLegendPos(DocumentLibrary.LegendPosition.top);
                }
            }
        }
        public bool HasChartLegendLeft
        {
            get => HasChartLegend && (int?)(chartEditor()?.getLegendPosition()) == 1;
            set
            {
                if (value != HasChartLegendLeft)
                {
                    SetLegendPos(DocumentLibrary.LegendPosition.left);
                }
            }
        }
        public bool HasChartLegendRight
        {
            get => HasChartLegend && (int?)(chartEditor()?.getLegendPosition()) == 2;
            set
            {
                if (value != HasChartLegendRight)
                {
                    SetLegendPos(DocumentLibrary.LegendPosition.right);
                }
            }
        }
        public bool HasChartLegendTopRight
        {
            get => HasChartLegend && (int?)(chartEditor()?.getLegendPosition()) == 4;
            set
            {
                if (value != HasChartLegendTopRight)
                {
                    SetLegendPos(DocumentLibrary.LegendPosition.topRight);
                }
            }
        }
        /// <summary>
        /// Adds a legend at pos when none exists, otherwise moves the existing one. Either way the
        /// matching call is recorded before the chart is changed.
        /// </summary>
        private void SetLegendPos(LegendPosition pos)
        {
            ChartAnalytics.LogAction(ChartOps.EditLegend, CurrentChartType);
            // hook the actions in order for crash analytics to track ...
            if (!HasChartLegend)
            {
                Recorder?.Record(ChartEditorCall.AddLegend,
                    ChartEditorParam.LegendPos, pos);
                changeChart(() => chartEditor()?.addLegend(pos));
            }
            else
            {
                Recorder?.Record(ChartEditorCall.SetLegendPos,
                    ChartEditorParam.LegendPos, pos);
                changeChart(() => chartEditor()?.setLegendPosition(pos));
            }
            UpdateAllProps();
        }

        /// <summary>
        /// All seven notifications are raised, because adding, removing or moving the legend can
        /// flip any per-position flag as well as the index and the on/off flag.
        /// </summary>
        private void UpdateAllProps()
        {
            RaisePropertyChanged("HasChartLegend");
            RaisePropertyChanged("HasChartLegendTop");
            RaisePropertyChanged("HasChartLegendBottom");
            RaisePropertyChanged("HasChartLegendLeft");
            RaisePropertyChanged("HasChartLegendRight");
            RaisePropertyChanged("HasChartLegendTopRight");
            RaisePropertyChanged("LegendPosition");
        }

        /// <summary>
        /// Maps to this view model's index order; any value not listed falls to 0, the same index
        /// as top.
        /// </summary>
        private int LegendPosToInt(LegendPosition legendPosition)
        {
            switch (legendPosition)
            {
                case DocumentLibrary.LegendPosition.top:
                    return 0;
                case DocumentLibrary.LegendPosition.left:
                    return 2;
                case DocumentLibrary.LegendPosition.right:
                    return 3;
                case DocumentLibrary.LegendPosition.bottom:
                    return 1;
                case DocumentLibrary.LegendPosition.topRight:
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of LegendPosToInt for 0 to 4; any other number becomes right.
        /// </summary>
        private LegendPosition IntToLegendPos(int legendPosition)
        {
            switch (legendPosition)
            {
                case 1:
                    return DocumentLibrary.LegendPosition.bottom;
                case 2:
                    return DocumentLibrary.LegendPosition.left;
                case 3:
                    return DocumentLibrary.LegendPosition.right;
                case 0:
                    return DocumentLibrary.LegendPosition.top;
                case 4:
                    return DocumentLibrary.LegendPosition.topRight;
                default:
                    return DocumentLibrary.LegendPosition.right;
            }
        }

        /// <summary>
        /// The commands go through the property setters, so the same change check, recording and
        /// notifications apply.
        /// </summary>
        private void DoSetChartLegendNone()
        {
            HasChartLegend = false;
        }

        private void DoSetChartLegendTop()
        {
            HasChartLegendTop = true;
        }

        private void DoSetChartLegendLeft()
        {
            HasChartLegendLeft = true;
        }

        private void DoSetChartLegendRight()
        {
            HasChartLegendRight = true;
        }

        private void DoSetChartLegendTopRight()
        {
            HasChartLegendTopRight = true;
        }

        private void DoSetChartLegendBottom()
        {
            HasChartLegendBottom = true;
        }
    }
}
