/*
 * Keeps the list of chart styles the editor offers in step with the style currently applied to the
 * selected chart. UpdateStylesList builds one item per available style id and marks the item whose
 * id matches the editor's current style. Choosing SelectedChartStyle sends that id through
 * SetStyleId, which records it, applies it and re-selects the matching item. UpdateSelectedStyle
 * reads the editor's style back into the selection without applying anything.
 */
using DocumentLibrary;
using MSAppNS.Utils;
using Spreadsheet.Utils;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartStylesViewModel : ChartBaseViewModel
    {
        private List<ChartStylesItem> _predefinedStyles = new List<ChartStylesItem>();

        public List<ChartStylesItem> PredefinedChartStyles
        {
            get { return _predefinedStyles; }

            set
            {
                if (value != _predefinedStyles)
                {
                    _predefinedStyles = value;
                    RaisePropertyChanged("PredefinedChartStyles");
                }
            }
        }

        /// <summary>
        /// The recorder gets the id even when it already matches the chart. The chart itself
        /// changes only when the editor's current id differs. If no item has this id, Find returns
        /// null and the selection is cleared.
        /// </summary>
        internal void SetStyleId(int styleId)
        {
            ViewModelsFactory.ChartFormatViewModel.Recorder?.SetStyle(styleId);
            if (chartEditor()?.getCurrentChartStyleID() != styleId)
            {
                changeChart(() =>
                {
                    chartEditor()?.setStyleByID(styleId);
                });
            }
            SelectedChartStyle = PredefinedChartStyles.Find(item => item.StyleId == styleId);
        }

        private ChartStylesItem _chartStyle;

        public ChartStylesItem SelectedChartStyle
        {
            get { return _chartStyle; }

            set
            {
                // The field is set before SetStyleId runs. That call assigns SelectedChartStyle
                // again with the same item, so the nested call skips this branch and only raises
                // the event, which ends the recursion.
                if (_chartStyle != value)
                {
                    _chartStyle = value;
                    if (value != null)
                        SetStyleId(_chartStyle.StyleId);
                }
                RaisePropertyChanged("SelectedChartStyle");
            }
        }

        public uint DefaultStyleIdForChartType(ChartStyleType type)
        {
            return 202;
        }

        public ChartStylesViewModel(ShapesSheetEditor chartEditor, bool isExpanded = true) :
            base(chartEditor, isExpanded)
        {
            UpdateStylesList();
        }

        public void UpdatePreviews()
        {
            foreach (ChartStylesItem item in PredefinedChartStyles)
            {
                item.Invalidate();
            }
        }

        public void AbortPreviews()
        {
            if (PredefinedChartStyles != null)
                foreach (ChartStylesItem item in PredefinedChartStyles)
                {
                    item.AbortPreview = true;
                }
        }

        public void UpdateStylesList()
        {
			// With no editor the count is 0, the loop never runs, and the list ends up empty.
			uint chartStyles = chartEditor()?.getChartStylesCount() ?? 0;
			Debug.Assert(chartEditor() != null);
			IntVector stylesIds = chartEditor()?.getAvailableChartStyles();

            List<ChartStylesItem> styles = new List<ChartStylesItem>();
            int? currentStyleId = chartEditor()?.getCurrentChartStyleID();
            int currentStyleIndex = -1;
            for (int i = 0; i < chartStyles; ++i)
            {
                // AutomationId is taken from styles.Count before the Add, so it equals the loop
                // index: "0", "1", and so on.
                ChartStylesItem item = new ChartStylesItem(chartEditor(), this)
                {
                    StyleIndex = i,
                    StyleId = stylesIds[i],
                    AutomationId = styles.Count.ToString()
                };
                // For example, with ids 201, 202 and 203 and a current id of 202,
                // currentStyleIndex becomes 1.
                if (item.StyleId == currentStyleId)
                    currentStyleIndex = i;

                item.Invalidate();

                styles.Add(item);
            }

            // This runs while PredefinedChartStyles still holds the old list, so the old items
            // stop their pending previews before the new list replaces them.
            AbortPreviews();

            PredefinedChartStyles = styles;
            // The field is assigned directly rather than through SelectedChartStyle, so rebuilding
            // the list never re-applies the style. If no id matched, the previous selection stays
            // as it was.
            if (chartStyles > 0 && currentStyleIndex != -1)
                _chartStyle = styles[currentStyleIndex];

            RaisePropertyChanged("SelectedChartStyle");
        }

        /// <summary>
        /// A null shape editor makes the comparison with 0 false, and a null chart editor gives
        /// false, so either one yields false.
        /// </summary>
        public bool IsChartSelected => _shapeEditor?.getSelectionCount() > 0 && (chartEditor()?.hasChartSelection() ?? false);

        internal void UpdateSelectedStyle()
        {
            int? styleId = chartEditor()?.getCurrentChartStyleID();
            ChartStylesItem selectedItem = PredefinedChartStyles.Find(item => item.StyleId == styleId);

            if (selectedItem != _chartStyle)
            {
                _chartStyle = selectedItem;
                RaisePropertyChanged("SelectedChartStyle");
            }
        }
    }
}
