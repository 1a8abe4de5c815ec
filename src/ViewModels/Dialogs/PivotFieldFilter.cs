/*
 * An entry of the pivot field filter list: a display text, a check state and a link back to the
 * view model that owns the list. Changing IsChecked stores the new state, passes the entry with
 * its old and new state to the view model's SetCheckState, then raises PropertyChanged. The
 * select-all entry derives from it and adds SetChecked, which raises its own notification before
 * calling the view model. Children is null and HasChild is false, so every entry is a leaf.
 */
using MSAppNS.Utils;
using MSAppNS.Utils.AttachedBehaviors;
using OfficeSuite.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ExcelLibInterop;
using Spreadsheet.Services;
using Spreadsheet.Dialogs;
using System.Windows;

namespace Spreadsheet.ViewModels.Dialogs
{
    //Special class to hold our item
    public class PivotFieldFilter : INotifyPropertyChanged
    {
        /// <summary>
        /// Held weakly, so an entry does not keep its view model alive. Once that view model is
        /// collected, a check change only updates the entry itself.
        /// </summary>
        protected System.WeakReference<PivotFieldFilterViewModel> vm;
        protected bool? isChecked;
        string displayText;

        internal PivotFieldFilter(PivotFieldFilterViewModel vm, bool? isChecked, string stringid)
        {
            this.vm = new System.WeakReference<PivotFieldFilterViewModel>(vm);
            this.isChecked = isChecked;
            // Goes through the setter. A null text equals the initial null field, so nothing is
            // stored or raised.
            DisplayText = stringid;
        }

        public string DisplayText
        {
            get
            {
                return displayText;
            }

            set
            {
                if (value != displayText)
                {
                    displayText = value;
                    RaisePropertyChanged("DisplayText");
                    // AutomationId returns DisplayText, so bindings on it must be told as well.
                    RaisePropertyChanged("AutomationId");
                }
            }
        }

        public string AutomationId
        {
            get { return DisplayText; }
        }

        public virtual bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    bool? oldValue = isChecked;
                    isChecked = value;
                    if (vm.TryGetTarget(out PivotFieldFilterViewModel _vm) && (_vm != null))
                    {
                        _vm.SetCheckState(this, oldValue, value);
                    }
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        public List<MultiChoiceData> Children
        {
            get { return null; }
        }

        public bool HasChild
        {
            get { return false; }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }
    }

    class SelectAllPivotFieldFilter : PivotFieldFilter
    {
        internal SelectAllPivotFieldFilter(PivotFieldFilterViewModel vm, bool? isChecked) : base(vm, isChecked, LocalizersRegistry.Localize("SelectAllValue"))
        {
        }

        /// <summary>
        /// Unlike the IsChecked setter, this raises the entry's own notification first and calls
        /// the view model afterwards.
        /// </summary>
        internal void SetChecked(bool? value)
        {
            if (isChecked != value)
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
                if (vm.TryGetTarget(out PivotFieldFilterViewModel _vm) && (_vm != null))
                {
                    _vm.SetCheckState(this, isChecked, value);
                }
            }
        }
    }
}
