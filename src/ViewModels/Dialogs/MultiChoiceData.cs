/*
 * Holds a tree of checkable filter choices with three-state checks, where null means mixed.
 * Setting IsChecked first pushes the value down to every descendant, then works out the node's own
 * state from its children and passes it up through _parent. A node without a parent reports a real
 * change to the SingleFilterViewModel through SetCheckState. A node created with children starts
 * with a placeholder child until real children are inserted. SelectAllChoicesData changes its
 * check without spreading it, and OperatorData pairs an operator code with a localized label.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class MultiChoiceData : INotifyPropertyChanged
    {
        /// <summary>
        /// Held weakly, so the choices do not keep the view model alive; only a node without a
        /// parent reads it.
        /// </summary>
        protected WeakReference<SingleFilterViewModel> _vm;
        protected bool? _isChecked;
        public int Level { get; set; }
        private string _displayText;
        private bool _hasChild;
        private double _value;
        /// <summary>
        /// Null marks a top-level node, which reports to the view model instead of to a parent.
        /// </summary>
        internal MultiChoiceData _parent;
        public string DisplayText { get { return _displayText; }
            set
            {
                if(value != _displayText)
                {
                    _displayText = value;
                    RaisePropertyChanged("DisplayText");
                    // AutomationId returns DisplayText, so both names are raised together.
                    RaisePropertyChanged("AutomationId");
                }
            }
        }

        public string AutomationId { get { return DisplayText; } }

        /// <summary>
        /// InsertRangeMultiChoiceChildren swaps this collection out, so the swap reaches the view
        /// only through the Children notification.
        /// </summary>
        public ObservableCollection<MultiChoiceData> ChoiceData = new ObservableCollection<MultiChoiceData>();

        protected MultiChoiceData()
        {           
        }

        internal MultiChoiceData(SingleFilterViewModel vm, bool? isChecked, string stringId)
        {
            _vm = new WeakReference<SingleFilterViewModel>(vm);
            _isChecked = isChecked;
            _hasChild = false;
            DisplayText = stringId;
        }

        internal MultiChoiceData(SingleFilterViewModel vm, bool? isChecked, string stringId, bool hasChild, double val, int level = 0, MultiChoiceData parent = null)
        {
            _vm = new WeakReference<SingleFilterViewModel>(vm);
            _isChecked = isChecked;
            _hasChild = hasChild;
            // The placeholder starts with a null check state, but UpdateChildren overwrites it
            // like any other child.
            if (_hasChild)
            {
                MultiChoicerPlaceHolder placeHolder = new MultiChoicerPlaceHolder();
                ChoiceData.Add(placeHolder);
            }

            _value = val;
            _parent = parent;
            Level = level;
            DisplayText = stringId;
        }

        public double Value
        {
            get
            {
                return _value;
            }
        }

        public ObservableCollection<MultiChoiceData> Children
        {
            get
            {
                return ChoiceData;
            }
        }

        public void InsertMultiChoiceChildren(MultiChoiceData d)
        {
            ChoiceData.Add(d);
            RaisePropertyChanged("Children");
        }

        public void InsertRangeMultiChoiceChildren(ObservableCollection<MultiChoiceData> d)
        {
            // Replacing the collection drops the placeholder and every child added before.
            ChoiceData = d;
            RaisePropertyChanged("Children");
        }

        public virtual bool? IsChecked
        {
            get
            {
                return this._isChecked;
            }

            set
            {
                if (value != _isChecked)
                {
                    // Children must be set first, because UpdateCheckBox judges this node by them:
                    // checking a node whose children are all false sets each to true, and then
                    // every child agrees, so the node becomes true.
                    UpdateChildren(value);
                    UpdateCheckBox(value);                   
                }
            }
        }

        private void UpdateChildren(bool? val)
        {
            // A mixed state is never pushed down; the children keep their own states.
            if (val != null)
            {
                foreach (MultiChoiceData c in this.Children)
                {
                    c._isChecked = val;
                    c.RaisePropertyChanged("IsChecked");
                    c.UpdateChildren(val);
                }
            }
        }

        private void UpdateCheckBox(bool? val)
        {
            // A value holds only if every child already has it. A node with no children always
            // keeps it, since All is true on an empty list. For example, if one child turns false
            // while its siblings stay true, the parent becomes null.
            if (val != null)
            {
                if (!this.Children.All(c => c._isChecked != null && c._isChecked.Value == val.Value))
                    val = null;
            }
            // Only a real change goes further up; IsChecked is still raised for this node either
            // way.
            if (_isChecked != val)
            {
                bool? oldValue = _isChecked;
                _isChecked = val;
                if (_parent != null)
                {
                    // The parent checks this value against all of its own children, so the change
                    // can go up several levels.
                    _parent.UpdateCheckBox(val);
                }
                else
                {
                    SingleFilterViewModel tgt;
                    if (_vm.TryGetTarget(out tgt))
                    {
                        if (tgt != null)
                        {
                            tgt.SetCheckState(this, oldValue, val);
                        }
                    }
                }
            }
            RaisePropertyChanged("IsChecked");
        }

        public bool HasChild { 
            get
            {
                return _hasChild;
            }
            set
            {
                if(_hasChild != value)
                {
                    _hasChild = value;
                    RaisePropertyChanged("HasChild");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string v)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(v));
        }
    }
    }

    public class MultiChoicerPlaceHolder : MultiChoiceData
    {
        internal MultiChoicerPlaceHolder() : base() { }
    }

    internal class SelectAllChoicesData : MultiChoiceData
    {
        internal SelectAllChoicesData(SingleFilterViewModel vm, bool? isChecked) : 
            base(vm, isChecked, LocalizersRegistry.Localize("SelectAllValue"))
        {
        }

        /// <summary>
        /// Only raises IsChecked; children, parents and the view model are not updated.
        /// </summary>
        internal void SetChecked(bool? value)
        {
            if (value!=_isChecked)
            {
                _isChecked = value;
                this.RaisePropertyChanged("IsChecked");
            }
        }
    }

    public class OperatorData
    {
        internal OperatorData()
        {
        }

        /// <summary>
        /// textId is a localization key, looked up once here.
        /// </summary>
        internal OperatorData(int type, string textId, bool isNegative = false)
        {
            OperatorType = type;
            DisplayText = LocalizersRegistry.Localize(textId);
            Negative = isNegative;
        }

        public string DisplayText { get; set; }
        internal int OperatorType { get; set; }
        internal bool Negative { get; set; }
    }
}
