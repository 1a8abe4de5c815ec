/*
 * Backs the dialog that lists conditional format rules for either the selection or the whole
 * worksheet and lets the user edit, delete, reorder and apply them. Choosing a scope in
 * RulesInSelectedItem loads that scope's rule ids from ExcelLib once, wraps each id in a
 * CondtionalFormatRule through rulesStore, and publishes the list through ConditionalFormatRules.
 * Each scope's list stays cached until ConditionalFormatsChanged drops both caches and reloads the
 * shown one. Init must be called to receive that event and Shutdown to detach from it. The
 * selected rule's IndexInArray decides which move commands are enabled.
 */
using ExcelLibInterop;
using ExcelLibInterop.WpfPort;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class ConditionalRulesManagerDialogViewModel : INotifyPropertyChanged
    {
        private List<string> rulesInItems;

        /// <summary>
        /// The list currently shown; it is one of the two cached scope lists below.
        /// </summary>
        private List<CondtionalFormatRule> conditionalFormatRules;
        /// <summary>
        /// Filled lazily per scope; null means the ids must be fetched again.
        /// </summary>
        private List<CondtionalFormatRule> conditionalFormatRulesInSelection;
        private List<CondtionalFormatRule> conditionalFormatRulesInSheet;
        /// <summary>
        /// Maps a rule id to the one object built for it, so both scope lists hold the same object
        /// for a rule that appears in each. It is cleared after a delete or a priority change, so
        /// later conversions build new objects for every id.
        /// </summary>
        private Dictionary<nuint, CondtionalFormatRule> rulesStore = new();

        private bool onlyRulesInSelection = false;
        private CondtionalFormatRule selectedConditionalFormatRule = null;

        private DelegateCommand editSelectedRule;
        private DelegateCommand applyChangesCommand;
        private string rulesInSelectedItem;
        private DelegateCommand deleteSelectedRule;
        private bool isMoveRuleUpEnabled;
        private bool isMoveRuleDownEnabled;
        private ICommand moveRuleUp;
        private ICommand moveRuleDown;

        public event PropertyChangedEventHandler PropertyChanged;

        public ConditionalRulesManagerDialogViewModel(bool onlyRulesInSelection)
        {
            this.rulesInItems = new List<string>();
            this.rulesInItems.Add(LocalizersRegistry.Localize("Label_Selection"));
            this.rulesInItems.Add(LocalizersRegistry.Localize("Label_Worksheet"));
            // Goes through the property setter, so the chosen scope's rules are loaded here. Index
            // 0 is the selection scope and index 1 the worksheet.
            this.RulesInSelectedItem = this.rulesInItems[onlyRulesInSelection ? 0 : 1];
        }

        internal void Init()
        {
            // The handler stays attached to this static event until Shutdown removes it.
            GlobalControlEvents.ConditionalFormatsChanged += OnConditionalFormatsChanged;
        }
        internal void Shutdown()
        {
            GlobalControlEvents.ConditionalFormatsChanged -= OnConditionalFormatsChanged;
        }

        public List<string> RulesInItems
        {
            get
            {
                return rulesInItems;
            }
        }

        public ICommand ApplyChangesCommand
        {
            get
            {
                return applyChangesCommand ?? (applyChangesCommand = new DelegateCommand(arg =>
                {
                    DoApplyChanges(arg);
                }));
            }
        }
        
        private void UpdateConditionalFormatRules()
        {
            List<CondtionalFormatRule> rules;
            // Each branch fetches ids only when its cache is null, so switching back and forth
            // between scopes reuses the cached lists without asking the library.
            if (onlyRulesInSelection)
            {
                if (this.conditionalFormatRulesInSelection == null)
                {
                    this.conditionalFormatRulesInSelection = ConvertLibData(ExcelLib.GetAllConditionalFormatsIds(this.onlyRulesInSelection));
                }
                rules = this.conditionalFormatRulesInSelection;
            }
            else
            {
                if (this.conditionalFormatRulesInSheet == null)
                {
                    this.conditionalFormatRulesInSheet = ConvertLibData(ExcelLib.GetAllConditionalFormatsIds(this.onlyRulesInSelection));
                }
                rules = this.conditionalFormatRulesInSheet;
            }
            // Each rule's position in the list goes into IndexInArray before the list is shown,
            // since the move commands and the up/down enabling rely on it. It is written for every
            // fetch and every scope change, because a rule object shared by both scopes has another
            // position in each. For example, rules [7, 3] give rule 7 index 0 and rule 3 index 1.
            for (int idx = 0; idx < rules.Count; idx++)
            {
                rules[idx].IndexInArray = idx;
            }
            this.ConditionalFormatRules = rules;
        }

        /// <summary>
        /// Reuses stored rule objects by id, so one rule object can stand in both scopes' lists.
        /// </summary>
        private List<CondtionalFormatRule> ConvertLibData(List<nuint> list)
        {
            List<CondtionalFormatRule> ret = new();

            for (int idx = 0; idx < list.Count; idx++)
            {
                var ruleId = list[idx];

                if (rulesStore.ContainsKey(ruleId))
                {
                    ret.Add(rulesStore[ruleId]);
                }
                else
                {
                    CondtionalFormatRule c = new CondtionalFormatRule(ruleId);
                    rulesStore[ruleId] = c;
                    ret.Add(c);
                }
            }

            return ret; 
        }

        public ICommand DeleteSelectedRule
        {
            get
            {
                // Enabled only when a non-null parameter is passed; the parameter is the rule to
                // act on, and EditSelectedRule below uses the same check.
                return deleteSelectedRule ?? (deleteSelectedRule = new DelegateCommand(arg =>
                {
                    DoDeleteSelectedRule(arg);
                }, arg => arg != null));
            }
        }

        public ICommand EditSelectedRule
        {
            get
            {
                return editSelectedRule ?? (editSelectedRule = new DelegateCommand(arg =>
                {
                    DoEditSelectedRule(arg);
                }, arg => arg != null));
            }
        }

        public bool HasSelectedRule
        {
            get
            {
                return selectedConditionalFormatRule != null;
            }
        }

        public CondtionalFormatRule SelectedConditionalFormatRule
        {
            get
            {
                return selectedConditionalFormatRule;
            }
            set
            {
                if (value != selectedConditionalFormatRule)
                {
                    selectedConditionalFormatRule = value;
                    // Up is enabled unless the rule is first and down unless it is last. For
                    // example, with three rules, index 0 enables only down, index 1 both and index
                    // 2 only up; clearing the selection disables both.
                    if (HasSelectedRule == true)
                    {
                        if (selectedConditionalFormatRule.IndexInArray == 0)
                        {
                            IsMoveRuleUpEnabled = false;
                        }
                        else
                        {
                            IsMoveRuleUpEnabled = true;
                        }

                        if (selectedConditionalFormatRule.IndexInArray == ConditionalFormatRules.Count - 1)
                        {
                            IsMoveRuleDownEnabled = false;
                        }
                        else
                        {
                            IsMoveRuleDownEnabled = true;
                        }
                    }
                    else
                    {
                        IsMoveRuleUpEnabled = false;
                        IsMoveRuleDownEnabled = false;
                    }

                    NotifyPropertyChanged("SelectedConditionalFormatRule");
                    NotifyPropertyChanged("HasSelectedRule");
                }
            }
        }

        public List<CondtionalFormatRule> ConditionalFormatRules
        {
            get
            {
                return conditionalFormatRules;
            }
            private set
            {
                // Compared by reference, so passing the list that is already shown raises no
                // notification.
                if (value != conditionalFormatRules)
                {
                    conditionalFormatRules = value;

                    NotifyPropertyChanged("ConditionalFormatRules");
                }
            }
        }

        public string RulesInSelectedItem
        {
            get
            {
                return this.rulesInSelectedItem;
            }
            set
            {
                if (value != this.rulesInSelectedItem)
                {
                    this.rulesInSelectedItem = value;
                    // The scope comes from comparing the chosen text with the first, selection,
                    // label; any other text means the whole worksheet.
                    this.onlyRulesInSelection = this.rulesInSelectedItem == this.rulesInItems[0];
                    
                    NotifyPropertyChanged("RulesInSelectedItem");
                    UpdateConditionalFormatRules();
                }
            }
        }    

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        internal void SetupCommandBindings(CommandBindingCollection commandBindings)
        {
        }

        private void DoDeleteSelectedRule(object arg)
        {
            CondtionalFormatRule data = arg as CondtionalFormatRule;

            // Emptying the store makes the next conversion build fresh rule objects for every id
            // rather than reuse the current ones.
            rulesStore.Clear();
            ExcelLib.DeleteCFRule(data.RuleId);
        }

        private void DoEditSelectedRule(object arg)
        {
            CondtionalFormatRule data = arg as CondtionalFormatRule;

            EditConditionalRuleDialog r = new EditConditionalRuleDialog();
         
            // The dialog edits a clone of the rule's data, so a cancelled dialog leaves the rule
            // untouched.
            EditConditionalRuleDialogViewModel vm = new EditConditionalRuleDialogViewModel(data.Data.Clone() as ConditionalFormatData, false);
            r.DataContext = vm;
            vm.SetupCommandBindings(r.CommandBindings);

            if (DialogService.ShowDialog(r, Application.Current.MainWindow) == true)
            {
                ConditionalFormatData nd = vm.CFData;
                ErrorInfo err = new ErrorInfo();
                // On OK the edited data goes to the library first and then replaces the rule's
                // Data.
                ExcelLib.ModifyConditionalFormat(nd, err);

                data.Data = nd;

                // force property changed call so the UI will pick the modifications
                var it = this.SelectedConditionalFormatRule;
                // Going through null makes the setter see two changes, so it recomputes the move
                // flags as well as raising its notifications.
                this.SelectedConditionalFormatRule = null;
                this.SelectedConditionalFormatRule = it;
            }
        }

        private void DoApplyChanges(object arg)
        {
            // Walks only the list that is shown; each modified rule is written back to the library
            // and then Reset.
            foreach (var item in conditionalFormatRules)
            {
                if (item.IsModified)
                {
                    ErrorInfo err = new ErrorInfo();
                    ExcelLib.ModifyConditionalFormat(item.Data, err);
                    item.Reset();
                }
            }
        }


        private void OnConditionalFormatsChanged(object sender, System.EventArgs args)
        {
            // Dropping both caches means each scope's ids are fetched again: the shown one at once
            // and the other when it is next chosen.
            this.conditionalFormatRulesInSelection = null;
            this.conditionalFormatRulesInSheet = null;

            UpdateConditionalFormatRules();
        }

        public bool IsMoveRuleUpEnabled
        {
            get
            {
                return this.isMoveRuleUpEnabled;
            }
            set
            {
                if (value != this.isMoveRuleUpEnabled)
                {
                    this.isMoveRuleUpEnabled = value;
                    NotifyPropertyChanged("IsMoveRuleUpEnabled");
                }
            }
        }

        public bool IsMoveRuleDownEnabled
        {
            get
            {
                return isMoveRuleDownEnabled;
            }
            set
            {
                if (value != isMoveRuleDownEnabled)
                {
                    isMoveRuleDownEnabled = value;
                    NotifyPropertyChanged("IsMoveRuleDownEnabled");
                }
            }
        }

        public ICommand MoveRuleUp
        {
            get
            {
                // Has no CanExecute, so it expects a selected rule that is not first, the case
                // IsMoveRuleUpEnabled reports. It swaps the priorities of the selected rule and
                // the one above, then selects whatever entry sits one position higher in
                // ConditionalFormatRules after the call; for a rule at index 2 that is the entry
                // at index 1.
                return this.moveRuleUp ?? (this.moveRuleUp = new DelegateCommand(p =>
                {
                    int which = this.SelectedConditionalFormatRule.IndexInArray;
                    var prevRuleId = this.SelectedConditionalFormatRule.RuleId;
                    var nextRuleId = this.ConditionalFormatRules[which - 1].RuleId;
                    this.rulesStore.Clear();

                    ExcelLib.ChangeCFRulePriority(prevRuleId, nextRuleId);

                    this.SelectedConditionalFormatRule = this.ConditionalFormatRules[which - 1];
                }));
            }
        }

        public ICommand MoveRuleDown
        {
            get
            {
                // Mirror of MoveRuleUp: it expects a selected rule that is not last, swaps
                // priority with the rule below and selects the entry one position lower, so a rule
                // at index 0 leads to the entry at index 1.
                return this.moveRuleDown ?? (this.moveRuleDown = new DelegateCommand(p =>
                {
                    int which = this.SelectedConditionalFormatRule.IndexInArray;
                    var prevRuleId = this.SelectedConditionalFormatRule.RuleId;
                    var nextRuleId = this.ConditionalFormatRules[which + 1].RuleId;
                    this.rulesStore.Clear();

                    ExcelLib.ChangeCFRulePriority(prevRuleId, nextRuleId);

                    this.SelectedConditionalFormatRule = this.ConditionalFormatRules[which + 1];
                }));
            }
        }

    }
}
