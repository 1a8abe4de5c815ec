/*
 * Presents one checkbox per column of the active range, so the user can pick which columns a
 * duplicate removal compares, plus a tri-state "all" box kept in step with them. The constructor
 * builds one ColumnItem per column and subscribes to each of them. Toggling an item recomputes
 * IsAllSelected. Setting IsAllSelected pushes its value to every item under a guard flag, so those
 * pushes do not recompute it mid-loop. Changing HasHeaders only refreshes the captions, and
 * GetColumns reads the result back as zero-based column indexes.
 */
using ExcelLibInterop;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class RemoveDuplicatesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One checkbox row; each setter raises PropertyChanged only when the value actually
        /// differs, and the owning view model listens to that event.
        /// </summary>
        public class ColumnItem : INotifyPropertyChanged
        {
            private bool _isChecked = true;
            public bool IsChecked
            {
                get
                {
                    return _isChecked;
                }
                set
                {
                    if (value != _isChecked)
                    {
                        _isChecked = value;
                        RaisePropertyChanged("IsChecked");
                    }
                }
            }

            private string _caption;
            public string Caption
            {
                get
                {
                    return _caption;
                }
                set
                {
                    if (value != _caption)
                    {
                        _caption = value;
                        RaisePropertyChanged("Caption");
                    }
                }
            }

            private void RaisePropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        private bool _hasHeaders;

        /// <summary>
        /// True only while ApplyAllSelected writes every item, so the per-item handler ignores the
        /// IsChecked events those writes cause.
        /// </summary>
        private bool _blockEventListening;

        /// <summary>
        /// Tri-state: true when every column is checked, false when none is, null when mixed. It
        /// starts true because every item starts checked.
        /// </summary>
        private bool? _isAllSelected = true;

        private ObservableCollection<ColumnItem> _columnItems;

        public bool HasHeaders
        {
            get
            {
                return _hasHeaders;
            }
            set
            {
                if (value != _hasHeaders)
                {
                    _hasHeaders = value;
                    // Captions are recomputed before the notification, so bindings see headings
                    // that match the new flag.
                    UpdateColumnItems();
                    RaisePropertyChanged("HasHeaders");
                }
            }
        }

        public bool? IsAllSelected
        {
            get
            {
                return _isAllSelected;
            }
            set
            {
                if (value != _isAllSelected)
                {
                    _isAllSelected = value;
                    // The value is pushed to the items before the notification; a null set through
                    // this property still checks every item while the stored value stays null.
                    ApplyAllSelected();
                    RaisePropertyChanged("IsAllSelected");
                }
            }
        }

        public ObservableCollection<ColumnItem> ColumnItems
        {
            get
            {
                return _columnItems;
            }
        }

        public RemoveDuplicatesViewModel()
        {
            _columnItems = new ObservableCollection<ColumnItem>();
            // Captions at construction use _hasHeaders, which is still false at this point.
            int columnsCount = ExcelLib.ActiveRange.ColumnsCount;
            for (int i = 0; i < columnsCount; i++)
            {
                _columnItems.Add(new ColumnItem
                {
                    IsChecked = true,
                    Caption = ExcelLib.GetSortHeading(i, _hasHeaders, false)
                });
                // Subscribed after the item is initialised, so the initializer's IsChecked
                // assignment raises nothing to this handler.
                _columnItems[i].PropertyChanged += OnColumnItem_PropertyChanged;
            }
        }

        private void UpdateColumnItems()
        {
            for (int i = 0; i < _columnItems.Count; i++)
            {
                _columnItems[i].Caption = ExcelLib.GetSortHeading(i, _hasHeaders, false);
            }
        }

        private void OnColumnItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked" && !_blockEventListening)
            {
                int num = 0;
                int num2 = 0;
                // The loop stops as soon as both counts are non-zero, because the state is then
                // mixed whatever the remaining items hold. Example: states true, false, true stop
                // after the second item with num 1 and num2 1.
                for (int i = 0; i < _columnItems.Count && num2 * num == 0; i++)
                {
                    if (_columnItems[i].IsChecked)
                    {
                        num++;
                    }
                    else
                    {
                        num2++;
                    }
                }
                if (num * num2 != 0)
                {
                    // Writes the field rather than the property, so ApplyAllSelected does not run
                    // and the items keep their individual states; the event is raised by hand
                    // below.
                    _isAllSelected = null;
                }
                else
                {
                    // No unchecked items means all are checked; this also yields true for an empty
                    // column list.
                    _isAllSelected = num2 == 0;
                }
                RaisePropertyChanged("IsAllSelected");
            }
        }

        private void ApplyAllSelected()
        {
            _blockEventListening = true;
            for (int i = 0; i < _columnItems.Count; i++)
            {
                // Null is treated as "check all".
                _columnItems[i].IsChecked = _isAllSelected ?? true;
            }
            _blockEventListening = false;
        }

        /// <summary>
        /// Example: three columns with the middle one unchecked give [0, 2]; none checked gives an
        /// empty list.
        /// </summary>
        internal List<int> GetColumns()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < _columnItems.Count; i++)
            {
                if (_columnItems[i].IsChecked)
                {
                    list.Add(i);
                }
            }
            return list;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
