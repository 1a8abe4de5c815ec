/*
 * Presents the chart editor's predefined layouts as a list of items and applies the one the user
 * selects. GenerateItems builds one item per layout index the editor reports, both at construction
 * and on UpdateLayouts. Selecting an item records the choice, logs it, and asks the editor to
 * apply that index through changeChart.
 */
using MSAppNS;
using DocumentLibrary;
using System.Collections.Generic;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartLayoutViewModel : ChartBaseViewModel
    {
        PredefinedChartLayoutItem _chartLayout;
        List<PredefinedChartLayoutItem> _predefinedLayouts = new();

        public ChartLayoutViewModel(ShapesSheetEditor chartEditor, bool isExpanded = true)
            : base(chartEditor, isExpanded)
        {
            GenerateItems();
        }

        public void UpdateLayouts()
        {
            GenerateItems();
        }

        public List<PredefinedChartLayoutItem> PredefinedChartLayouts
        {
            get { return _predefinedLayouts; }
            set
            {
                // Compared by reference, so assigning the same list instance raises no
                // notification.
                if (value != _predefinedLayouts)
                {
                    _predefinedLayouts = value;
                    RaisePropertyChanged("PredefinedChartLayouts");
                }
            }
        }

        public PredefinedChartLayoutItem SelectedChartLayout
        {
            get
            {
                return _chartLayout;
            }
            set
            {
                if (_chartLayout != value)
                {
                    _chartLayout = value;
                    if (value != null)
                    {
                        // The choice is recorded before the change is applied. Clearing the
                        // selection (null) records and applies nothing but still notifies.
                        ViewModelsFactory.ChartFormatViewModel.Recorder?.SetLayout(value.Index);

                        ChartAnalytics.LogAction(ChartOps.ApplyLayout, CurrentChartType);
                        changeChart(() => chartEditor()?.setLayout(value.Index));
                    }
                    RaisePropertyChanged("SelectedChartLayout");
                }
            }
        }

        private void GenerateItems()
        {
            // Sets AbortPreview on every old item before the list is replaced.
            if (_predefinedLayouts != null)
            {
                foreach (var pl in _predefinedLayouts)
                {
                    pl.AbortPreview = true;
                }
            }

            uint? clcount = chartEditor()?.getChartLayoutsCount();
            // A missing editor gives a null count, and null > 0 is false. So with no editor or
            // zero layouts the old list stays in place, while the notification below is raised in
            // every case.
            if (clcount > 0)
            {
                _predefinedLayouts = new List<PredefinedChartLayoutItem>();
                for (uint i = 0; i < clcount; i++)
                {
                    // Indexes run from 0 to count - 1; a count of 3 gives items 0, 1 and 2.
                    PredefinedChartLayoutItem pcl = new PredefinedChartLayoutItem(chartEditor())
                    {
                        Index = i
                    };
                    _predefinedLayouts.Add(pcl);
                }
            }
            RaisePropertyChanged("PredefinedChartLayouts");
        }
    }
}
