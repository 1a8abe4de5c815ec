/*
 * Shared machinery for sheet pick lists whose first entry is a tri-state "select all". Each
 * SheetItem reports its own checkbox changes back to the owning view model, which keeps a count of
 * checked sheets and derives the "all" entry from it. Checking the "all" entry instead rewrites
 * every entry. Derived classes fill sheetEntries, selectedItemsCount and totalItemsCount, then
 * call UpdateAllValuesItem. GetSelection returns one flag per entry in list order, the same layout
 * the constructors accept back.
 */
using ExcelLibInterop;
using MSAppNS;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class SheetItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Weak, so an item does not keep the view model alive; if the view model has been
        /// collected, the setter just stores the value.
        /// </summary>
        protected WeakReference<SelectMultipleSheetsViewModelBase> vm;
        private bool? isChecked;
        public virtual bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                if (value == this.isChecked)
                    return;

                this.isChecked = value;

                SelectMultipleSheetsViewModelBase vmTarget;
                vm.TryGetTarget(out vmTarget);
                if (vmTarget != null)
                {
                    // Reported before notifying, so the "all" entry already has its new state when
                    // bindings react to this item.
                    vmTarget.SetCheckState(this, value);
                }

                this.RaisePropertyChanged("IsChecked");
            }
        }

        public string DisplayText
        {
            get;
            set;
        }

        internal SheetItem(SelectMultipleSheetsViewModelBase vm, bool? isChecked, string name)
        {
            this.vm = new WeakReference<SelectMultipleSheetsViewModelBase>(vm);
            this.isChecked = isChecked;
            this.DisplayText = name;
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        protected void RaisePropertyChanged(string v)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(v));
            }
        }

        /// <summary>
        /// Sets the state and notifies without reporting to the view model; used for the "all"
        /// entry and for bulk updates, so they neither alter the count nor recurse.
        /// </summary>
        internal void SetIsChecked(bool? value)
        {
            this.isChecked = value;
            this.RaisePropertyChanged("IsChecked");
        }
    }

    internal class SelectMultipleSheetsViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Number of checked sheet entries, not counting the "all" entry.
        /// </summary>
        protected int selectedItemsCount;
        protected SheetItem allValues;
        protected List<SheetItem> sheetEntries;
        /// <summary>
        /// Saved selection passed to the constructor, kept as the same list instance; null means
        /// every entry starts checked.
        /// </summary>
        protected List<bool> selectedItems;

        /// <summary>
        /// Entry count including the "all" entry.
        /// </summary>
        protected int totalItemsCount;

        public List<SheetItem> SheetEntries
        {
            get
            {
                return sheetEntries;
            }
            internal set
            {
                if (sheetEntries == value)
                    return;

                sheetEntries = value;

                RaisePropertyChanged("SheetEntries");
            }
        }

        internal SelectMultipleSheetsViewModelBase() { }

        internal SelectMultipleSheetsViewModelBase(List<bool> inputSelection)
        {
            if (inputSelection != null)
            {
                this.selectedItems = inputSelection;
            }
        }

        internal void SetCheckState(SheetItem sheetItem, bool? value)
        {
            if (sheetItem != allValues)
            {
                // Null and false both count as unchecked here, so the count goes down for either.
                if (!value.GetValueOrDefault())
                {
                    selectedItemsCount--;
                }
                else
                {
                    selectedItemsCount++;
                }

                UpdateAllValuesItem();
            }
            else
            {
                // The loop includes the "all" entry itself, which thereby also takes the new
                // value.
                foreach (SheetItem item in sheetEntries)
                {
                    item.SetIsChecked(value);
                }

                if (value.HasValue)
                {
                    // Example: four sheets give totalItemsCount 5, so checking "all" sets the
                    // count to 4. A null value leaves the count unchanged.
                    selectedItemsCount = value.Value ? totalItemsCount - 1 : 0;
                }
            }
        }

        internal List<bool> GetSelection()
        {
            List<bool> output = new List<bool>();
            foreach (SheetItem item in SheetEntries)
            {
                // Index 0 is the "all" entry; a null state is stored as false.
                output.Add(item.IsChecked.GetValueOrDefault());
            }
            return output;
        }

        protected void UpdateAllValuesItem()
        {
            // Example: with three sheets, a count of 3 checks "all", 0 clears it, and 1 or 2 makes
            // it indeterminate. With no sheets the count is 0 and "all" is cleared.
            if (selectedItemsCount == 0)
            {
                allValues.SetIsChecked(false);
            }
            else if (selectedItemsCount == totalItemsCount - 1)
            {
                allValues.SetIsChecked(true);
            }
            else
            {
                allValues.SetIsChecked(null);
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        protected void RaisePropertyChanged(string v)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(v));
            }
        }
    }
}
