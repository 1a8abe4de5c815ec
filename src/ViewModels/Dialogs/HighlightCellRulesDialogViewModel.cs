/*
 * Defines the choices of a highlight-cells conditional-format dialog and the view model that edits
 * a ConditionalFormatData through them. HighlightCellRule is a rule type with an optional list of
 * HighlightCellRank operators; each carries an engine enum value as an int and says which value
 * boxes it needs. CommonInit builds the fixed catalog, and the constructors then either select the
 * first rule or map incoming data back to a rule and operator through SetData. Selecting a rule
 * writes data.RuleType and cascades to RankItems and SelectedRankItem, which writes
 * data.OperatorType, and the visibility properties follow. UpdateData stores a Specific Text
 * operator as the rule type. Validation requires each needed value to be non-empty and, when it
 * starts with '=', a valid formula.
 */
using ExcelLibInterop;
using MSAppNS;
using MSAppNS.Commands;
using OfficeSuite.Localization;
using Spreadsheet.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// One operator choice under a rule: localized text, whether the first and second value boxes
    /// are needed, and the engine enum value as an int in NativeData.
    /// </summary>
    public class HighlightCellRank
    {
        public HighlightCellRank(string DisplayTextId, bool hasFirstValue, bool hasSecondValue, int NativeData)
        {
            DisplayText = LocalizersRegistry.Localize(DisplayTextId);
            HasFirstValue = hasFirstValue;
            HasSecondValue = hasSecondValue;
            this.NativeData = NativeData;
        }
        public string DisplayText { get; set; }
        public bool HasFirstValue{ get; set; }
        public bool HasSecondValue { get; set; }
        internal int NativeData { get; set; }
    }

    /// <summary>
    /// A top-level rule type. Ranks is null when the rule takes no operator and no values.
    /// </summary>
    public class HighlightCellRule
    {
        public HighlightCellRule(string displayTextId, List<HighlightCellRank> ranks, int NativeData)
        {
            DisplayText = LocalizersRegistry.Localize(displayTextId);
            Ranks = ranks;
            this.NativeData = NativeData;
        }
        public string DisplayText { get; set; }
        public List<HighlightCellRank> Ranks { get; set; }

        internal int NativeData { get; set; }
    }

    internal class HighlightCellRulesDialogViewModel : BaseConditionalFormatDialogViewModel
    {
        #region Private Fields 
        private HighlightCellRule selectedRule;

        private List<HighlightCellRule> rules= new List<HighlightCellRule>(); 
        private List<HighlightCellRank> rankItems;

        private HighlightCellRank selectedRankItem;

        #endregion
        /// <summary>
        /// CommonInit has to run first because SetData searches the rule list it fills.
        /// </summary>
        public HighlightCellRulesDialogViewModel(ConditionalFormatData data) : base()
        {            
            CommonInit();
            SetData(data);
        }        
        public HighlightCellRulesDialogViewModel() : base()
        {
            CommonInit();
            // Picks Cell Value, which cascades to its first operator, Between. The SelectedRule
            // setter writes data.RuleType, so data must already be set here.
            SelectedRule = rules[0];
        }
        /// <summary>
        /// Appends to rules, so it must run only once per instance. A second run would duplicate
        /// every rule and make SetData's Single and SingleOrDefault lookups throw.
        /// </summary>
        internal void CommonInit()
        {
            List<HighlightCellRank> ranks = new List<HighlightCellRank>() {
                    new HighlightCellRank("Excel_CF_Between",           true, true,  (int)ERuleEntryOpType.BetweenOp),
                    new HighlightCellRank("Excel_CF_NotBetween",        true, true,  (int)ERuleEntryOpType.NotBetweenOp),
                    new HighlightCellRank("Excel_CF_EqualTo",           true, false, (int)ERuleEntryOpType.EqualsOp),
                    new HighlightCellRank("Excel_CF_NotEqualTo",        true, false, (int)ERuleEntryOpType.NotEqualsOp),
                    new HighlightCellRank("Excel_CF_GreaterThan",       true, false, (int)ERuleEntryOpType.GreaterThenOp),
                    new HighlightCellRank("Excel_CF_LessThan",          true, false, (int)ERuleEntryOpType.LessThenOp),
                    new HighlightCellRank("Excel_CF_GreaterEqual",      true, false, (int)ERuleEntryOpType.GreaterEqOp),
                    new HighlightCellRank("Excel_CF_LessEqual",         true, false, (int)ERuleEntryOpType.LessEqOp)
            };
            rules.Add(new HighlightCellRule("Excel_CF_CellValue", ranks, (int)ERuleEntryType.CellIsTest));


            // Specific Text operators carry ERuleEntryType values, not ERuleEntryOpType ones.
            // UpdateData and SetData rely on this to store the operator as the rule type.
            ranks = new List<HighlightCellRank>(){
                    new HighlightCellRank("Excel_CF_Contains",       true, false, (int)ERuleEntryType.ContainedInTextTest),
                    new HighlightCellRank("Excel_CF_NotContains",    true, false, (int)ERuleEntryType.NotContainedInTextTest),
                    new HighlightCellRank("Excel_CF_BeginsWith",     true, false, (int)ERuleEntryType.BeginsWithTest),
                    new HighlightCellRank("Excel_CF_EndsWith",       true, false, (int)ERuleEntryType.EndWithTest)
            };
            rules.Add(new HighlightCellRule("Excel_CF_SpecificText", ranks, (int)ERuleEntryType.SpecificText));
            ranks = new List<HighlightCellRank>()
            {
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_yesterday",   false,false, (int)ERuleEntryType.YesterdayTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_today",       false,false, (int)ERuleEntryType.TodayTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_tomorrow",    false,false, (int)ERuleEntryType.TomorrowTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_last_7_days", false,false, (int)ERuleEntryType.LastSevenDaysTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_last_week",   false,false, (int)ERuleEntryType.LastWeekTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_this_week",   false,false, (int)ERuleEntryType.ThisWeekTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_next_week",   false,false, (int)ERuleEntryType.NextWeekTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_last_month",  false,false, (int)ERuleEntryType.LastMonthTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_this_month",  false,false, (int)ERuleEntryType.ThisMonthTest),
                new HighlightCellRank( "Excel_CFDescr_dates_occurring_next_month",  false,false, (int)ERuleEntryType.NextMonthTest)
            };
            
            rules.Add(new HighlightCellRule("Excel_CF_DatesOccurring", ranks, (int)ERuleEntryType.DatesOccurring));

            // The remaining rules share a null operator list, so choosing one of them hides the
            // operator list and both value boxes.
            ranks = null;
            rules.Add(new HighlightCellRule("Excel_CF_Blanks"   ,       ranks, (int)ERuleEntryType.Blanks));
            rules.Add(new HighlightCellRule("Excel_CF_NoBlanks" ,       ranks, (int)ERuleEntryType.NoBlanks));
            rules.Add(new HighlightCellRule("Excel_CF_Errors"   ,       ranks, (int)ERuleEntryType.Errors));
            rules.Add(new HighlightCellRule("Excel_CF_NoErrors"   ,     ranks, (int)ERuleEntryType.NoErrors));
            rules.Add(new HighlightCellRule("Excel_CF_Unique",          ranks, (int)ERuleEntryType.Unique));
            rules.Add(new HighlightCellRule("Excel_CF_Duplicate",       ranks, (int)ERuleEntryType.Duplicate));            
        }
        #region Public Bindings
        public List<HighlightCellRule> Rules
        {
            get
            {
                return this.rules;
            }

        }

        public Visibility RankItemsVisibility
        {
            get
            {
                // Collapsed both with no rule selected and for rules without operators.
                if (SelectedRule?.Ranks == null)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility Value1ItemVisibility
        {
            get
            {                
                // Shown only when the selected operator needs a first value: Between shows both
                // boxes, Equal To only the first, and any date test none.
                if (!(SelectedRankItem?.HasFirstValue?? false))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility Value2ItemVisibility
        {
            get
            {
                if (!(SelectedRankItem?.HasSecondValue?? false))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility ValuesLabelVisibility
        {
            get
            {
                int nativeIndex = -1;
                if (SelectedRule != null)
                    nativeIndex = SelectedRule.NativeData;

                // Visible only for the Unique and Duplicate rules.
                if (nativeIndex!= (int) ERuleEntryType.Unique  && 
                    nativeIndex!= (int)ERuleEntryType.Duplicate )
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public string Value1Text
        {
            get
            {
                // Reads and writes data directly, so typed values go into the conditional format
                // data at once.
                return data.Value1;
            }
            set
            {
                if (value != data.Value1)
                {
                    data.Value1 = value;
                    NotifyPropertyChanged("Value1Text");
                }
            }
        }

        public string Value2Text
        {
            get
            {
                return data.Value2;
            }
            set
            {
                if (value != data.Value2)
                {
                    data.Value2 = value;
                    NotifyPropertyChanged("Value2Text");
                }
            }
        }

        public List<HighlightCellRank> RankItems
        {
            get
            {
                return rankItems;
            }
            private set
            {
                // The comparison is by reference, so switching between two operator-less rules
                // finds both lists null and changes nothing.
                if (value != rankItems)
                {
                    rankItems = value;
                    // A new list selects its first operator, which writes that operator's
                    // NativeData to data.OperatorType; a null list clears the selection. Every
                    // list built in CommonInit is non-empty, so index 0 is in range.
                    SelectedRankItem = rankItems?[0];
                    NotifyPropertyChanged("RankItems");
                    NotifyPropertyChanged("RankItemsVisibility");
                }
            }
        }

        public HighlightCellRank SelectedRankItem
        {
            get
            {
                return selectedRankItem;
            }
            set
            {
                if (selectedRankItem != value)
                {
                    // Clearing the selection leaves the last OperatorType in data.
                    if(value!=null )
                        data.OperatorType = value.NativeData;
                    selectedRankItem = value;
                    NotifyPropertyChanged("SelectedRankItem");
                    NotifyPropertyChanged("Value1ItemVisibility");
                    NotifyPropertyChanged("Value2ItemVisibility");
                }
            }
        }

        public HighlightCellRule SelectedRule
        {
            get
            {
                return selectedRule;
            }
            set
            {
                if (selectedRule != value)
                {
                    // value is dereferenced without a null check, so it must not be null.
                    // RankItems is set last, which resets the operator to the new rule's first one
                    // and overwrites data.OperatorType.
                    data.RuleType = value.NativeData;
                    selectedRule = value;
                    NotifyPropertyChanged("SelectedRule");
                    NotifyPropertyChanged("ValuesLabelVisibility");
                    RankItems = SelectedRule?.Ranks;
                }
            }
        }
        #endregion

        internal void SetupCommandBindings(CommandBindingCollection commandBindings)
        {
            // Routes the conditional-format-cells command to EditFormat and keeps it always
            // enabled.
            commandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.ConditionalFormatCellsDialog, OnConditionalFormatCellsDialog, CanExecuteConditionalFormatCellsDialog));
        }

        private void OnConditionalFormatCellsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            EditFormat.Execute(null);
        }

        /// <summary>
        /// The dialog's OK runs this after its click has checked the values and shown any message.
        /// </summary>
        protected override void DoApplyChanges()
        {
            // Runs the silent check again, so an invalid value makes apply do nothing without
            // showing a second message.
            if (IsValid())
                base.DoApplyChanges();
        }

        protected override void FormatChanged()
        {
            this.PreviewImage = null;
        }
        private void CanExecuteConditionalFormatCellsDialog(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void SetData(ConditionalFormatData data)
        {
            this.data = data;

            //let s determine what we have int the data (what rule we have)
            HighlightCellRule r = rules.SingleOrDefault((rule) => {
                return rule.NativeData == data.RuleType;
            });

            if (r != null)
            {
                // An operator not in the list clears the operator selection, which hides both
                // value boxes. The lookup must read data.OperatorType before SelectedRule
                // overwrites it with the first operator.
                HighlightCellRank rank = r.Ranks?.SingleOrDefault((p) => { return p.NativeData == data.OperatorType;});
                SelectedRule = r;
                SelectedRankItem = rank;
            }
            else //we have an rule type 18 (specific text) so set accordingly
            {
                // RuleType matched no rule. This happens after UpdateData has stored a Specific
                // Text operator as the rule type; for example, BeginsWithTest selects Specific
                // Text with Begins With. If this lookup also fails, the selection is left as it
                // was.
                r = rules.Single((rule) => {
                    return rule.NativeData == (int)ERuleEntryType.SpecificText;
                });
                HighlightCellRank rank = r.Ranks?.SingleOrDefault((p) => { return p.NativeData == data.RuleType; });
                if (rank != null)
                {
                    SelectedRule = r;
                    SelectedRankItem = rank;
                }
            }
         }

        protected override void UpdateData()
        {
            //unele tipe posibile in cf au acelasi enum la engine si la UI 
            //pentru cele cu rules trebuie re mapati
            if (SelectedRule?.NativeData == (int)ERuleEntryType.SpecificText)
            {
                // Every read takes the selected Specific Text operator, for example BeginsWithTest,
                // as the RuleType, so an operator changed after a read still counts.
                data.RuleType = data.OperatorType;
            }      
        }

        /// <summary>
        /// Calls Validate, which shows a message box for a bad value, so each read of this property
        /// can bring up a message.
        /// </summary>
        public bool CanApplyChanges
        {
            get{
                return Validate();
            }
        }
        #region Validation
        /// <summary>
        /// Silently checks only the values the selected operator needs. With no operator selected,
        /// or one that needs no values, it passes.
        /// </summary>
        internal override bool IsValid()
        {
            if ((SelectedRankItem?.HasFirstValue ?? false )&& !Check(Value1Text))
                return false;
            if ((SelectedRankItem?.HasSecondValue ?? false) && !Check(Value2Text))
                return false;
            return true;
        }
        /// <summary>
        /// Null or empty fails. Text starting with '=' and longer than one character must pass
        /// ExcelLib.IsValidFormulaString, so "=A1+" is tested. Plain text and a lone "=" pass
        /// without a formula check.
        /// </summary>
        private bool Check(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;

            //este valida formula? 
            //doar daca este de forma = formula 
            //daca e doar de tip text atunci , pozi nu trbuie pusa formula valida
            if (val[0] == '=' && val.Length >1)
            {
                if (!ExcelLib.IsValidFormulaString(val))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Follows the same rules as Check but shows a localized message before failing, so the two
        /// must be kept in step.
        /// </summary>
        private bool CheckAndReport(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                MSMessageBox.Show(LocalizersRegistry.Localize("CF_Err_Empty_Value"), LocalizersRegistry.Localize("SheetsApplicationName"), MSMessageBoxButton.OK);
                return false;
            }

            //este valida formula? 
            //doar daca este de forma = formula 
            //daca e doar de tip text atunci , pozi nu trbuie pusa formula valida
            if (val[0] == '=' && val.Length > 1)
            {
                if (!ExcelLib.IsValidFormulaString(val))
                {
                    MSMessageBox.Show(LocalizersRegistry.Localize("ErrFormula_NotAFormulaString"), LocalizersRegistry.Localize("SheetsApplicationName"), MSMessageBoxButton.OK);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Stops at the first bad value, so each call shows at most one message.
        /// </summary>
        internal override bool Validate()
        {
            if ((SelectedRankItem?.HasFirstValue ?? false) && !CheckAndReport(Value1Text))
                return false;
            if ((SelectedRankItem?.HasSecondValue ?? false) && !CheckAndReport(Value2Text))
                return false;            
            return true;
        }
        #endregion
    }
}
