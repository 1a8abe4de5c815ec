/*
 * Holds the state of a date-grouping dialog for a pivot field and writes the user's choices
 * straight into the PivotDateGroupOptions it was given, which Result returns. The constructor
 * turns the options' GroupingParts into check-box indexes through _enumMap, so index i stands for
 * both the label GroupByList[i] and the part _enumMap[i]. Setting SelectedItems rebuilds
 * GroupingParts from those indexes. The date, auto-date and interval properties pass through to
 * the same options object. Each setter raises PropertyChanged only when the value really changes.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class PivotFieldGroupDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// True when the incoming GroupingParts held a part that _enumMap lacks; such a part has no
        /// check box and is kept by re-adding RANGE each time the selection is rebuilt.
        /// </summary>
        private bool _hasRangeItem;
        private PivotDateGroupOptions _data;
        List<string> _fields;
        List<int> _selectedItems;

        public event PropertyChangedEventHandler PropertyChanged;

        public List<string> GroupByList
        {
            get { return _fields; }
            set
            {
                if (value != _fields)
                {
                    _fields = value;
                    NotifyPropertyChanged(nameof(GroupByList));
                }
            }
        }

        public List<int> SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                if(value != _selectedItems)
                {
                    _selectedItems = value;

                    // The list is rebuilt from scratch: for example indexes {4, 6} give MONTHS
                    // then YEARS, followed by RANGE when _hasRangeItem is set. A null selection
                    // leaves only RANGE, or nothing.
                    _data.GroupingParts.Clear();
                    if (_selectedItems != null)
                    {
                        foreach (var item in _selectedItems)
                        {
                            _data.GroupingParts.Add(_enumMap[item]);
                        }
                    }

                    if (_hasRangeItem)
                    {
                        _data.GroupingParts.Add(PivotGroupByPart.RANGE);
                    }

                    NotifyPropertyChanged(nameof(SelectedItems));
                }
            }
        }

        public string StartDate
        {
            get { return _data.StartDate; }
            set
            {
                if (value != _data.StartDate)
                {
                    _data.StartDate = value;
                    NotifyPropertyChanged(nameof(StartDate));
                }
            }
        }

        public string EndDate
        {
            get { return _data.EndDate; }
            set
            {
                if (value != _data.EndDate)
                {
                    _data.EndDate = value;
                    NotifyPropertyChanged(nameof(EndDate));
                }
            }
        }

        public bool IsAutoStartDate
        {
            get { return _data.IsAutoStartDate; }
            set
            {
                if (value != _data.IsAutoStartDate)
                {
                    _data.IsAutoStartDate = value;
                    NotifyPropertyChanged(nameof(IsAutoStartDate));
                }
            }
        }

        public bool IsAutoEndDate
        {
            get { return _data.IsAutoEndDate; }
            set
            {
                if (value != _data.IsAutoEndDate)
                {
                    _data.IsAutoEndDate = value;
                    NotifyPropertyChanged(nameof(IsAutoEndDate));
                }
            }
        }

        public double GroupInterval
        {
            get { return _data.GroupInterval; }
            set
            {
                if (value != _data.GroupInterval)
                {
                    _data.GroupInterval = value;
                    NotifyPropertyChanged(nameof(GroupInterval));
                }
            }
        }

        public PivotDateGroupOptions Result
        {
            get { return _data; }
        }

        /// <summary>
        /// Order must match the labels built in the constructor, because a list index is the only
        /// link between a label and its part. As a field initializer it is filled before the
        /// constructor body uses it.
        /// </summary>
        List<PivotGroupByPart> _enumMap = new List<PivotGroupByPart>
        {
            PivotGroupByPart.SECONDS,
            PivotGroupByPart.MINUTES,
            PivotGroupByPart.HOURS,
            PivotGroupByPart.DAYS,
            PivotGroupByPart.MONTHS,
            PivotGroupByPart.QUARTERS,
            PivotGroupByPart.YEARS
        };

        public PivotFieldGroupDialogViewModel(PivotDateGroupOptions data)
        {
            _data = data;
            GroupByList = new List<string>
            {
                LocalizersRegistry.Localize("PivotFieldGroupDialogSeconds"),
                LocalizersRegistry.Localize("PivotFieldGroupDialogMinutes"),
                LocalizersRegistry.Localize("PivotFieldGroupDialogHours"),
                LocalizersRegistry.Localize("PivotFieldGroupDialogDays"),
                LocalizersRegistry.Localize("PivotFieldGroupDialogMonths"),
                LocalizersRegistry.Localize("PivotFieldGroupDialogQuarters"),
                LocalizersRegistry.Localize("PivotFieldGroupDialogYears"),
            };

            //Active check boxes
            _selectedItems = new List<int>();
            // Assigning _selectedItems here, not through the setter, leaves GroupingParts exactly
            // as they came in. A part found in the map becomes its index; any other part only sets
            // _hasRangeItem. A duplicated part would add the same index twice.
            foreach (var item in _data.GroupingParts)
            {
                int pos = _enumMap.IndexOf(item);
                if (pos >= 0)
                {
                    _selectedItems.Add(pos);
                }
                else
                {
                    _hasRangeItem = true;
                }
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
