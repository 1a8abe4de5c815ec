/*
 * Backs the chart data-label panel. It exposes which label positions and label parts the current
 * chart allows, which of them are active, and the separator placed between label parts. State is
 * read from chartEditor(), and changes are written back inside changeChart blocks. The constructor
 * builds the allowed positions (from the caller), the separator choices and the allowed parts
 * (from the chart editor); the two allowed sets are not rebuilt afterwards. Each edit follows one
 * path: log the action, pass it to Recorder, apply it inside changeChart, then raise
 * property-changed notifications so bound controls re-read the chart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DocumentLibrary;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Chart
{
    /// <summary>
    /// Which labels are shown is always read back from the chart editor; the view model keeps only
    /// the allowed sets, the picker items and the separator selection.
    /// </summary>
    public class ChartDataLabelsViewModel : ChartBaseViewModel
    {
        /// <summary>
        /// Selected separator item, normally one of _separators. UpdateSeparator sets it without a
        /// chart write; the DataLabelSelectedSeparator setter sets it and writes to the chart.
        /// </summary>
        private DataLabelSeparatorItem _dataLabelSelectedSeparator;
        /// <summary>
        /// Positions passed to the constructor, kept as a set so duplicates collapse and the
        /// Is...Allowed lookups are simple membership tests.
        /// </summary>
        private HashSet<DataLabelPosition> _allowedeDataLabelsPositions;
        /// <summary>
        /// Label parts reported by the chart editor at construction, cast to DataLabelParts.
        /// </summary>
        private HashSet<DataLabelParts> _allowedeDataLabelParts;
        /// <summary>
        /// Items for the position picker, in the order the caller's vector lists the positions.
        /// </summary>
        private ObservableCollection<DataLabelPositionItem> _availableDataLabelsPositions;
        /// <summary>
        /// Separator choices: five fixed entries plus any chart or culture separator added later by
        /// UpdateSeparator or DataLabelSeparator; entries are not removed here.
        /// </summary>
        private ObservableCollection<DataLabelSeparatorItem> _separators;
        /// <summary>
        /// True while the chart has no separator of its own, so the selection shows only the
        /// culture-based default. SetSeparatorIfNeeded writes that default once labels exist and
        /// then clears the flag.
        /// </summary>
        private bool _setDataLabelSeparator;

        #region Position

        /// <summary>
        /// Each Has...Position is true only when the chart has data labels placed at that exact
        /// position, so a chart without labels reports false for all of them.
        /// </summary>
        public bool HasDataLabelCenterPosition => HasChartDLabelPostion(DataLabelPosition.DataLabelCenter);

        public bool HasDataLabelLefyPosition => HasChartDLabelPostion(DataLabelPosition.DataLabelLeft);

        public bool HasDataLabelRightPosition => HasChartDLabelPostion(DataLabelPosition.DataLabelRight);

        public bool HasDataLabelAbovePosition => HasChartDLabelPostion(DataLabelPosition.DataLabelAbove);

        public bool HasDataLabelBelowPosition => HasChartDLabelPostion(DataLabelPosition.DataLabelBelow);

        public bool HasDataLabelInsidePosition => HasChartDLabelPostion(DataLabelPosition.DataLabelInside_End);

        public bool HasDataLabelBasePosition => HasChartDLabelPostion(DataLabelPosition.DataLabelInside_Base);

        public bool HasDataLabelOutsidePosition => HasChartDLabelPostion(DataLabelPosition.DataLabelOutSide_End);

        public bool HasDataLabelBestPosition => HasChartDLabelPostion(DataLabelPosition.DataLabelBestFit);

        /// <summary>
        /// These flags only test the constructor's position set, which does not change afterwards,
        /// so UpdateDataLabelsUI does not re-raise them.
        /// </summary>
        public bool IsDataLabelCenterPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelCenter);

        public bool IsDataLabelLeftPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelLeft);

        public bool IsDataLabelRightPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelRight);

        public bool IsDataLabelAbovePositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelAbove);

        public bool IsDataLabelBelowPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelBelow);

        public bool IsDataLabelInsidePositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelInside_End);

        public bool IsDataLabelBasePositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelInside_Base);

        public bool IsDataLabelOutEndPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelOutSide_End);

        public bool IsDataLabelBestPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelBestFit);

        public bool IsDataLabelShowPositionAllowed => IsDataLabelPositionAllowed(DataLabelPosition.DataLabelShow);

        /// <summary>
        /// Part flags read the set filled from getAllowedDataLabelParts at construction.
        /// </summary>
        public bool IsDataLabelSeriesAllowed => _allowedeDataLabelParts.Contains(DataLabelParts.DataLabelPart_Series);

        public bool IsDataLabelCategoryAllowed => _allowedeDataLabelParts.Contains(DataLabelParts.DataLabelPart_Category);

        public bool IsDataLabelValueAllowed => _allowedeDataLabelParts.Contains(DataLabelParts.DataLabelPart_Value);

        public bool IsDataLabelXAllowed => _allowedeDataLabelParts.Contains(DataLabelParts.DataLabelPart_X);

        public bool IsDataLabelYAllowed => _allowedeDataLabelParts.Contains(DataLabelParts.DataLabelPart_Y);

        public bool IsDataLabelBubbleAllowed => _allowedeDataLabelParts.Contains(DataLabelParts.DataLabelPart_BubbleSize);

        public bool IsDataLabelPercentAllowed => _allowedeDataLabelParts.Contains(DataLabelParts.DataLabelPart_Percent);

        /// <summary>
        /// Each position command toggles through ToggleDataLabelPostion: choosing the position the
        /// labels already use removes them, and any other position is applied.
        /// </summary>
        public ICommand SetChartDLabelPositionCenter => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelCenter);
        }, arg => CommonCanExecute());

        public ICommand SetChartDLabelPositionLeft => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelLeft);
        }, arg => CommonCanExecute());

        public ICommand SetChartDLabelPositionRight => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelRight);
        }, arg => CommonCanExecute());

        public ICommand SetChartDLabelPositionAbove => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelAbove);
        }, arg => CommonCanExecute());

        public ICommand SetChartDLabelPositionBelow => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelBelow);
        }, arg => CommonCanExecute());

        public ICommand SetChartDLabelPositionInsideEnd => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelInside_End);
        }, arg => CommonCanExecute());

        public ICommand SetChartDLabelPositionInsideBase => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelInside_Base);
        }, arg => CommonCanExecute());

        public ICommand SetChartDLabelPositionOutsideEnd => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelOutSide_End);
        }, arg => CommonCanExecute());

        public ICommand SetChartDLabelPositionBestFit => new
            DelegateCommand(arg =>
        {
            ToggleDataLabelPostion(DataLabelPosition.DataLabelBestFit);
        }, arg => CommonCanExecute());

        /// <summary>
        /// Works as an on/off switch. With labels present it removes them whatever their position;
        /// otherwise it applies DataLabelShow through ToggleDataLabelPostion, which sets rather
        /// than removes because no labels exist.
        /// </summary>
        public ICommand SetChartDLabelShow => new
            DelegateCommand(arg =>
        {
            if (HasAnyDataLabels)
            {
                RemoveDataLabels();
            }
            else
            {
                ToggleDataLabelPostion(DataLabelPosition.DataLabelShow);
            }
        }, arg => CommonCanExecute());

        #endregion Position

        /// <summary>
        /// Removes without a toggle check; executing it with no labels still logs, records and
        /// calls removeDataLabels.
        /// </summary>
        public ICommand RemoveDataLabelsCommand => new
            DelegateCommand(arg =>
        {
            RemoveDataLabels();
        }, arg => CommonCanExecute());

        /// <summary>
        /// Builds all three sets here so the Is...Allowed getters have their data once construction
        /// ends. InitSeparators also picks the initial separator from the chart through
        /// UpdateSeparator.
        /// </summary>
        public ChartDataLabelsViewModel(ShapesSheetEditor shapeEditor, DataLabelsPositionsVector allowedPositions, bool isExpanded = false) : base(shapeEditor, isExpanded)
        {
            InitDataLabelPositions(allowedPositions);
            InitSeparators();
            InitDataLabelParts();
        }

        /// <summary>
        /// Both fall back to false when there is no chart editor.
        /// </summary>
        public bool HasAnyDataLabels => chartEditor()?.hasDataLabels() ?? false;

        public bool IsDataLabelsOptionsAllowed => chartEditor()?.supportsDataLabels() ?? false;

        public bool HasDataLabelSeries
        {
            get => chartEditor()?.getShowSeriesName() ?? false;
            set
            {
                // The guard compares against the chart's current flag, so setting the same value
                // does nothing: no log, no recording, no notification.
                if (value != HasDataLabelSeries)
                {
                    ChartAnalytics.LogAction(ChartOps.EditDataLabels, CurrentChartType);
                    Recorder?.SetShowSeriesName(value);
                    // SetSeparatorIfNeeded runs in the same chart change as the part toggle. A
                    // default separator chosen earlier therefore reaches the chart with this edit,
                    // but only if labels already exist at that moment.
                    changeChart(() =>
                        {
                            SetSeparatorIfNeeded();
                            chartEditor()?.setShowSeriesName(value);
                        });
                    // Re-reads the chart separator after the edit, which resets
                    // _setDataLabelSeparator from it; UpdateDataLabelsUI then refreshes every
                    // bound label flag.
                    UpdateSeparator();
                    UpdateDataLabelsUI();
                }
            }
        }

        public bool HasDataLabelCat
        {
            get => chartEditor()?.getShowCategoryName() ?? false;
            set
            {
                // Same guard, log, record, apply and refresh sequence as HasDataLabelSeries, here
                // for the category name.
                if (value != HasDataLabelCat)
                {
                    ChartAnalytics.LogAction(ChartOps.EditDataLabels, CurrentChartType);
                    Recorder?.SetShowCategoryName(value);
                    changeChart(() =>
                        {
                            SetSeparatorIfNeeded();
                            chartEditor()?.setShowCategoryName(value);
                        });
                    UpdateSeparator();
                    UpdateDataLabelsUI();
                }
            }
        }

        public bool HasDataLabelValue
        {
            get => chartEditor()?.getShowValue() ?? false;
            set
            {
                // Same sequence as HasDataLabelSeries, for the value part.
                if (value != HasDataLabelValue)
                {
                    ChartAnalytics.LogAction(ChartOps.EditDataLabels, CurrentChartType);
                    Recorder?.SetShowValue(value);
                    changeChart(() =>
                        {
                            SetSeparatorIfNeeded();
                            chartEditor()?.setShowValue(value);
                        });
                    UpdateSeparator();
                    UpdateDataLabelsUI();
                }
            }
        }

        public bool HasDataLabelBubbleSize
        {
            get => chartEditor()?.getShowBubbleSize() ?? false;
            set
            {
                // Same sequence as HasDataLabelSeries, for the bubble-size part.
                if (value != HasDataLabelBubbleSize)
                {
                    ChartAnalytics.LogAction(ChartOps.EditDataLabels, CurrentChartType);
                    Recorder?.SetShowBubbleSize(value);
                    changeChart(() =>
                        {
                            SetSeparatorIfNeeded();
                            chartEditor()?.setShowBubbleSize(value);
                        });
                    UpdateSeparator();
                    UpdateDataLabelsUI();
                }
            }
        }

        public bool HasDataLabelPercent
        {
            get => chartEditor()?.getShowPercent() ?? false;
            set
            {
                // Same sequence as HasDataLabelSeries, for the percent part.
                if (value != HasDataLabelPercent)
                {
                    ChartAnalytics.LogAction(ChartOps.EditDataLabels, CurrentChartType);
                    Recorder?.SetShowPercent(value);
                    changeChart(() =>
                        {
                            SetSeparatorIfNeeded();
                            chartEditor()?.setShowPercent(value);
                        });
                    UpdateSeparator();
                    UpdateDataLabelsUI();
                }
            }
        }

        /// <summary>
        /// Hides the position picker only when DataLabelShow is the single allowed position. For
        /// example, {DataLabelShow} collapses it, while {DataLabelShow, DataLabelCenter} shows it.
        /// A null set makes the Count comparison false, so the picker stays visible.
        /// </summary>
        public Visibility DataLabelPositionVisibility =>
            _allowedeDataLabelsPositions?.Count == 1 && _allowedeDataLabelsPositions.Contains(DataLabelPosition.DataLabelShow)
                ? Visibility.Collapsed
                : Visibility.Visible;

        public ObservableCollection<DataLabelPositionItem> AvailableDataLabelsPositions
            => _availableDataLabelsPositions;

        public DataLabelPositionItem DataLabelSelectedPosition
        {
            // With labels present, the chart's position is looked up. Without labels,
            // DataLabelShow is looked up; because InitDataLabelPositions gives no item that
            // Position, the result is null and the picker shows no selection.
            get => DataLabelPositionToItem(
                chartEditor()?.hasDataLabels() ?? false
                    ? chartEditor()?.getDataLabelsPosition() ?? DataLabelPosition.DataLabelShow
                    : DataLabelPosition.DataLabelShow);
            set
            {
                // Selecting the item already shown is ignored. Otherwise the item's Position is
                // applied, so choosing the Show entry applies BestFit.
                if (!ReferenceEquals(value, DataLabelSelectedPosition))
                {
                    SetDataLabelPostion(value.Position);
                    RaisePropertyChanged(nameof(DataLabelSelectedPosition));
                }
            }
        }

        /// <summary>
        /// Returns the first item with that Position, or null when none matches.
        /// </summary>
        internal DataLabelPositionItem DataLabelPositionToItem(DataLabelPosition position)
            => AvailableDataLabelsPositions.FirstOrDefault(obj => obj.Position == position);

        /// <summary>
        /// Raises change for each property that reads label state from the chart, so bindings
        /// re-query chartEditor() after an edit.
        /// </summary>
        private void UpdateDataLabelsUI()
        {
            RaisePropertyChanged(nameof(DataLabelSelectedPosition));
            RaisePropertyChanged(nameof(HasAnyDataLabels));
            RaisePropertyChanged(nameof(HasDataLabelCenterPosition));
            RaisePropertyChanged(nameof(HasDataLabelLefyPosition));
            RaisePropertyChanged(nameof(HasDataLabelRightPosition));
            RaisePropertyChanged(nameof(HasDataLabelAbovePosition));
            RaisePropertyChanged(nameof(HasDataLabelBelowPosition));
            RaisePropertyChanged(nameof(HasDataLabelInsidePosition));
            RaisePropertyChanged(nameof(HasDataLabelBasePosition));
            RaisePropertyChanged(nameof(HasDataLabelOutsidePosition));
            RaisePropertyChanged(nameof(HasDataLabelValue));
            RaisePropertyChanged(nameof(HasDataLabelSeries));
            RaisePropertyChanged(nameof(HasDataLabelBubbleSize));
            RaisePropertyChanged(nameof(HasDataLabelCat));
            RaisePropertyChanged(nameof(HasDataLabelPercent));
            RaisePropertyChanged(nameof(HasDataLabelBestPosition));
        }

        /// <summary>
        /// Example: with labels at DataLabelLeft, pos DataLabelLeft removes them. With labels at
        /// DataLabelLeft and pos DataLabelRight, or with no labels at all, DataLabelRight is set.
        /// </summary>
        private void ToggleDataLabelPostion(DataLabelPosition pos)
        {
            if ((chartEditor()?.hasDataLabels() ?? false) &&
                chartEditor()?.getDataLabelsPosition() == pos)
            {
                RemoveDataLabels();
            }
            else
            {
                SetDataLabelPostion(pos);
            }
        }

        /// <summary>
        /// Applies the position with no toggle check. It is used directly by the picker setter, and
        /// by ToggleDataLabelPostion once removal has been ruled out.
        /// </summary>
        private void SetDataLabelPostion(DataLabelPosition pos)
        {
            Recorder?.SetDataLabelsPosition(pos);
            ChartAnalytics.LogAction(ChartOps.EditDataLabels, CurrentChartType);

            changeChart(() =>
                {
                    chartEditor()?.setDataLabelsPosition(pos);
                });
            UpdateDataLabelsUI();
        }

        /// <summary>
        /// Removes labels at any position but leaves the separator state alone, so
        /// _setDataLabelSeparator keeps its value until the next UpdateSeparator.
        /// </summary>
        private void RemoveDataLabels()
        {
            ChartAnalytics.LogAction(ChartOps.EditDataLabels, CurrentChartType);
            Recorder?.RemoveDataLabels();
            changeChart(() =>
                {
                    chartEditor()?.removeDataLabels();
                });
            UpdateDataLabelsUI();
        }

        #region Separator

        public ObservableCollection<DataLabelSeparatorItem> Separators => _separators;

        public DataLabelSeparatorItem DataLabelSelectedSeparator
        {
            get => _dataLabelSelectedSeparator;
            set
            {
                // Picking a separator writes its Text, not its DisplayText, to both Recorder and
                // chart. The field is assigned first because the changeChart lambda reads it.
                if (!ReferenceEquals(value, DataLabelSelectedSeparator))
                {
                    _dataLabelSelectedSeparator = value;
                    ChartAnalytics.LogAction(ChartOps.EditDataLabels, CurrentChartType);
                    Recorder?.SetSeparator(_dataLabelSelectedSeparator.Text);

                    changeChart(() =>
                        {
                            chartEditor()?.setSeparator(_dataLabelSelectedSeparator.Text);
                        });

                    RaisePropertyChanged(nameof(DataLabelSelectedSeparator));
                }
            }
        }

        public string DataLabelSeparator
        {
            set
            {
                // Write-only entry point for a separator string. A value matching an existing
                // entry by Text or DisplayText is ignored, and the selection stays as it is. A new
                // non-empty value becomes an entry with both texts equal to it, and selecting that
                // entry writes it to the chart. Null or empty adds nothing.
                var existing = DataLabelSeparatorToItem(value);
                if (existing == null && !string.IsNullOrEmpty(value))
                {
                    existing = new DataLabelSeparatorItem() { DisplayText = value, Text = value };
                    _separators.Add(existing);
                    DataLabelSelectedSeparator = existing;
                }
            }
        }

        private DataLabelSeparatorItem DataLabelSeparatorToItem(string text)
        {
            // Matches the stored Text first, then DisplayText. For example, "; " finds the
            // semicolon entry by Text, while a string equal to a localized label finds that entry
            // by its display name.
            var found = _separators.FirstOrDefault(obj => obj.Text == text);
            if (found == null)
            {
                // The separator can contain localized separators from .NET ListSeparator and
                // we need to handle them too
                found = _separators.FirstOrDefault(obj => obj.DisplayText == text);
            }

            return found;
        }

        #endregion Separator

        #region Init & helpers

        /// <summary>
        /// The nullable comparison is false when there is no chart editor. The hasDataLabels check
        /// means any position the editor reports is ignored while no labels are shown.
        /// </summary>
        private bool HasChartDLabelPostion(DataLabelPosition pos) => (chartEditor()?.hasDataLabels() ?? false) && (chartEditor()?.getDataLabelsPosition() == pos);

        private bool IsDataLabelPositionAllowed(DataLabelPosition pos)
        {
            return _allowedeDataLabelsPositions.Contains(pos);
        }

        /// <summary>
        /// Copies the editor's allowed parts into a set. Each element is cast to DataLabelParts, so
        /// the editor's values must use the same numbering as that enum.
        /// </summary>
        private void InitDataLabelParts()
        {
            _allowedeDataLabelParts = new HashSet<DataLabelParts>();
            var editorDataLabels = chartEditor()?.getAllowedDataLabelParts();
            foreach (var item in editorDataLabels)
            {
                _allowedeDataLabelParts.Add((DataLabelParts)item);
            }
        }

        private void InitSeparators()
        {
            // Five fixed choices: Text is what reaches the chart, and DisplayText is the localized
            // label. The space entry's Text is two spaces.
            _separators = new ObservableCollection<DataLabelSeparatorItem>()
            {
                new DataLabelSeparatorItem() { DisplayText = LocalizersRegistry.Localize("ChartDLabelSeparatorComma"), Text = ", "},
                new DataLabelSeparatorItem() { DisplayText = LocalizersRegistry.Localize("ChartDLabelSeparatorSemicolon"), Text = "; "},
                new DataLabelSeparatorItem() { DisplayText = LocalizersRegistry.Localize("ChartDLabelSeparatorPeriod"), Text = ". "},
                new DataLabelSeparatorItem() { DisplayText = LocalizersRegistry.Localize("ChartDLabelSeparatorNewLine"), Text = "\n"},
                new DataLabelSeparatorItem() { DisplayText = LocalizersRegistry.Localize("ChartDLabelSeparatorSpace"), Text = "  " }
            };

            // Must follow the list creation, since UpdateSeparator searches _separators and may
            // extend it.
            UpdateSeparator();
        }

        private void UpdateSeparator()
        {
            var separator = chartEditor()?.getSeparator();
            // An empty or missing chart separator marks the selection as a default that still has
            // to be written.
            _setDataLabelSeparator = string.IsNullOrEmpty(separator);

            if (_setDataLabelSeparator)
            {
                // Falls back to the culture's list separator plus a space. A ListSeparator of ","
                // gives ", ", which matches the comma entry by Text, and ";" gives "; ", which
                // matches the semicolon entry.
                separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";
            }

            var selectedItem = DataLabelSeparatorToItem(separator);

            // A separator not in the list, such as " | " read from the chart, is added as its own
            // entry so the picker can show it; such entries accumulate across calls.
            if (selectedItem == null)
            {
                selectedItem = new DataLabelSeparatorItem() { DisplayText = separator, Text = separator };
                _separators.Add(selectedItem);
            }

            if (!ReferenceEquals(_dataLabelSelectedSeparator, selectedItem))
            {
                _dataLabelSelectedSeparator = selectedItem;
            }

            // Raised even when the same item stays selected, so the picker re-reads after every
            // chart edit.
            RaisePropertyChanged(nameof(DataLabelSelectedSeparator));
        }

        private void SetSeparatorIfNeeded()
        {
            // Writes the default separator at most once, and only while the flag is set, labels
            // exist and a selection exists. It runs inside changeChart before a part flag changes;
            // if no labels exist yet, the flag stays set and the write waits for a later call.
            if (_setDataLabelSeparator && HasAnyDataLabels && _dataLabelSelectedSeparator != null)
            {
                chartEditor()?.setSeparator(_dataLabelSelectedSeparator.Text);
                _setDataLabelSeparator = false;
            }
        }

        private void InitDataLabelPositions(DataLabelsPositionsVector allowedPositions)
        {
            _allowedeDataLabelsPositions = new HashSet<DataLabelPosition>();
            _availableDataLabelsPositions = new ObservableCollection<DataLabelPositionItem>();
            // Walks the caller's vector once. Each position joins the allowed set and adds at most
            // one picker item, so picker order follows the vector. A repeated position adds a
            // second item while the set keeps one; a position not tested below is allowed but gets
            // no picker item.
            foreach (var position in allowedPositions)
            {
                _allowedeDataLabelsPositions.Add(position);

                if (position == DataLabelPosition.DataLabelShow)
                {
                    // The Show entry carries the localized Show label but BestFit as its Position,
                    // so choosing it applies BestFit. DataLabelPositionToItem(BestFit) returns
                    // whichever of the Show and BestFit entries was added first.
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelShow"),
                            Position = DataLabelPosition.DataLabelBestFit
                        });
                }

                if (position == DataLabelPosition.DataLabelBestFit)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionBestFit"),
                            Position = DataLabelPosition.DataLabelBestFit
                        });
                }

                if (position == DataLabelPosition.DataLabelBelow)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionBelow"),
                            Position = DataLabelPosition.DataLabelBelow
                        });
                }

                if (position == DataLabelPosition.DataLabelCenter)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionCenter"),
                            Position = DataLabelPosition.DataLabelCenter
                        });
                }

                if (position == DataLabelPosition.DataLabelInside_Base)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionInsideBase"),
                            Position = DataLabelPosition.DataLabelInside_Base
                        });
                }

                if (position == DataLabelPosition.DataLabelInside_End)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionInsideEnd"),
                            Position = DataLabelPosition.DataLabelInside_End
                        });
                }

                if (position == DataLabelPosition.DataLabelLeft)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionLeft"),
                            Position = DataLabelPosition.DataLabelLeft
                        });
                }

                if (position == DataLabelPosition.DataLabelOutSide_End)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionOutsideEnd"),
                            Position = DataLabelPosition.DataLabelOutSide_End
                        });
                }

                if (position == DataLabelPosition.DataLabelRight)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionRight"),
                            Position = DataLabelPosition.DataLabelRight
                        });
                }

                if (position == DataLabelPosition.DataLabelAbove)
                {
                    _availableDataLabelsPositions.Add(
                        new DataLabelPositionItem()
                        {
                            DisplayText = LocalizersRegistry.Localize("ChartDLabelPositionAbove"),
                            Position = DataLabelPosition.DataLabelAbove
                        });
                }
            }
        }

        #endregion Init & helpers
    }
}
