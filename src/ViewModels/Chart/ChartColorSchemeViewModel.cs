/*
 * Lists the chart's predefined color palettes as previews and lets the user pick one. The
 * constructor builds the list from the editor's previews and marks the palette the chart currently
 * uses. Picking another scheme records it, logs it and applies it to the chart. SetColorScheme
 * only moves the selection.
 */
using System;
using System.Collections.Generic;
using DocumentLibrary;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartColorSchemeViewModel : ChartBaseViewModel
    {
        private List<ColorScheme> _colorSchemes;
        private ColorScheme _colorScheme;
        public List<ColorScheme> ColorSchemes
        {
            get
            {
                return _colorSchemes;
            }
        }

        public ColorScheme SelectedChartColorScheme
        {
            get { return _colorScheme; }
            set
            {
                // Null and the already selected scheme are ignored, but PropertyChanged is raised
                // either way so the view reverts a rejected pick.
                if (_colorScheme != value && value != null)
                {
                    _colorScheme = value;
                    Recorder?.SetColors((int)_colorScheme.Id);
                    ChartAnalytics.LogAction(ChartOps.ApplyColors, CurrentChartType);
                    changeChart(() =>
                    {
                        // Id holds the palette value copied from the preview, so casting it back
                        // gives the PredefinedColor to apply.
                        chartEditor()?.setColors((PredefinedColor)(int)_colorScheme.Id);
                    });

                }
                RaisePropertyChanged("SelectedChartColorScheme");
            }
        }

        public ChartColorSchemeViewModel(ShapesSheetEditor chartEditor, bool isExpanded = true) : base(chartEditor, isExpanded)
        {
            UpdateColors();
        }

        private void UpdateColors()
        {

            _colorSchemes = new List<ColorScheme>();
            var tmpColors = chartEditor()?.getColorsPreview();
            // Without a selected chart both editor calls yield null: the loop is skipped and the
            // current color is -1.
            int chartColor = (int)(chartEditor()?.getPredefinedColor() ?? (DocumentLibrary.PredefinedColor)(-1));
            for (int i = 0; tmpColors != null && i < tmpColors.Count; i++)
            {
                // Each preview supplies six colors in order Accent1 to Accent6. If several entries
                // match the chart's current palette, the last one becomes the selection.
                _colorSchemes.Add(new ColorScheme()
                {
                    Accent1 = tmpColors[i]._colors[0].AsMediaColor(),
                    Accent2 = tmpColors[i]._colors[1].AsMediaColor(),
                    Accent3 = tmpColors[i]._colors[2].AsMediaColor(),
                    Accent4 = tmpColors[i]._colors[3].AsMediaColor(),
                    Accent5 = tmpColors[i]._colors[4].AsMediaColor(),
                    Accent6 = tmpColors[i]._colors[5].AsMediaColor(),
                    Id = (uint)tmpColors[i]._palette
                });

                if ((int)tmpColors[i]._palette == chartColor)
                    _colorScheme = _colorSchemes[_colorSchemes.Count - 1];
            }

            RaisePropertyChanged("ColorSchemes");
            RaisePropertyChanged("SelectedChartColorScheme");
        }

        /// <summary>
        /// Selects the scheme whose Id equals the given value, or null if none does, without
        /// touching the chart or the recorder.
        /// </summary>
        internal void SetColorScheme(uint index)
        {
            try
            {
                _colorScheme = ColorSchemes.Find(scheme => scheme.Id == index);
            }
            catch (Exception)
            {
                _colorScheme = null;
            }

            RaisePropertyChanged("SelectedChartColorScheme");
        }
    }
}
