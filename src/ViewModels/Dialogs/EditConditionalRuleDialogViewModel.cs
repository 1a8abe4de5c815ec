/*
 * Backs the dialog that creates or edits one conditional formatting rule. The constructor builds
 * five rule-type entries and picks the one matching the incoming rule's type. It attaches a child
 * view model for that entry, filled with the incoming data; other entries get their child only
 * when they are first selected or their typed accessor is first read. Selecting an entry raises
 * change notifications for the Is...Rule flags, which decide the section shown. The cell format
 * lives in its own field, is edited on a clone through a child dialog, and is copied onto the
 * selected child's data in UpdateData. ModifyRule validates the selected child, then either
 * modifies the existing rule or applies a new one to the selection.
 */
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class EditConditionalRuleDialogViewModel : BaseConditionalFormatDialogViewModel
    {
        /// <summary>
        /// Holds exactly five entries, and the typed accessors below read it by position (0
        /// highlight, 1 top/bottom, 2 expression, 3 data bars, 4 color scales), so reordering the
        /// initializer changes which child each accessor returns.
        /// </summary>
        private List<RuleTypeItem>       ruleItems;
        private RuleTypeItem             selectedRuleItem;
        /// <summary>
        /// Cell format put onto the rule in UpdateData; for data bar and color scale rules it
        /// starts as a new Format instead of the incoming rule's format.
        /// </summary>
        private ExcelLibInterop.Format   format;
        private MSAppNS.DelegateCommand  cmdModifyRule;
        /// <summary>
        /// Chooses the window title and whether ModifyRule modifies the existing rule or applies a
        /// new rule to the current selection.
        /// </summary>
        private bool                     is_new;

        public bool CanApplyChanges
        {
            // False when nothing is selected or the selected entry has no child yet; otherwise the
            // selected child's IsValid decides.
            get { return selectedRuleItem?.vm?.IsValid() ?? false; }
        }

        public EditConditionalRuleDialogViewModel(ExcelLibInterop.ConditionalFormatData data, bool is_new = false)
        {
            this.is_new = is_new;
            this.data = data;

            ruleItems = new List<RuleTypeItem>
            {
                new RuleTypeItem("HighLightComboItem",          RuleType.RT_CellIs),
                new RuleTypeItem("TopBottomComboItem",          RuleType.RT_TopN),
                new RuleTypeItem("CustomFormulaCombItem",       RuleType.RT_Expression),
                new RuleTypeItem("DataBars",                    RuleType.RT_DataBar),
                new RuleTypeItem("ColorScales",                 RuleType.RT_ColorScale)
            };

            // RT_Average shares the top/bottom entry, and any type not listed, including
            // RT_CellIs, falls to the highlight entry.
            switch((RuleType)this.data.RuleType)
            {
                case RuleType.RT_DataBar:
                {
                    selectedRuleItem = ruleItems[3];
                    format           = new Format();
                    // Reading DataBarsDialogVM has already created the child and stored it on
                    // entry 3 through EnsureViewModel, so this assigns the same instance again.
                    selectedRuleItem.vm = DataBarsDialogVM;
                    DataBarsDialogVM.data = this.data;
                    // Picks the option whose Data equals the rule's Rank; SingleOrDefault yields
                    // null when none matches and throws if more than one does.
                    DataBarsDialogVM.DataItem = DataBarsDialogVM.DataItems.SingleOrDefault(p => p.Data == data.Rank);
                }
                break;

                case RuleType.RT_ColorScale:
                {
                    selectedRuleItem = ruleItems[4];
                    format           = new Format();
                    selectedRuleItem.vm = ColorScalesDialogVM;
                    ColorScalesDialogVM.data = this.data;
                    ColorScalesDialogVM.DataItem = ColorScalesDialogVM.DataItems.SingleOrDefault(p => p.Data == data.Rank);
                }
                break;

                case RuleType.RT_Average:
                case RuleType.RT_TopN:
                {
                    selectedRuleItem = ruleItems[1];
                    format           = data.Format;
                    selectedRuleItem.vm = TopBottomAverageRulesVM;
                    // Top/bottom and highlight children receive the data through SetData, while
                    // the data bar, color scale and expression children get their data field
                    // assigned directly.
                    TopBottomAverageRulesVM.SetData(this.data);
                }
                break;

                case RuleType.RT_Expression:
                {
                    selectedRuleItem = ruleItems[2];
                    format           = data.Format;
                    selectedRuleItem.vm = ExpressionConditionalRuleVM;
                    ExpressionConditionalRuleVM.data = this.data;
                }
                break;

                default:
                {
                    selectedRuleItem = ruleItems[0];
                    format           = data.Format;
                    selectedRuleItem.vm = HighlightCellRulesDialogVM;
                    HighlightCellRulesDialogVM.SetData(this.data);
                }
                break;

            }
        }

        public List<RuleTypeItem> RuleItems
        {
            get { return ruleItems; }
        }

        public RuleTypeItem SelectedRuleItem
        {
            get { return selectedRuleItem; }

            set
            {
                // Setting the entry that is already selected does nothing and raises no
                // notifications.
                if (selectedRuleItem != value)
                {
                    selectedRuleItem = value;

                    if (value != null &&
                        selectedRuleItem.vm == null)
                    {
                        // A child is created only on first selection, so a child made earlier
                        // keeps its state when the user switches back to its entry.
                        selectedRuleItem.vm = CreateViewModel(selectedRuleItem.DefaultType);
                    }

                    UpdateSectionsVisibility();

                    NotifyPropertyChanged(nameof(SelectedRuleItem));
                    // Runs after the notifications, so PreviewImage is reset on every change of
                    // rule type.
                    PreviewImage = null;
                }
            }
        }

        /// <summary>
        /// All six flags are computed from selectedRuleItem and not stored, so each one must be
        /// announced whenever the selection changes.
        /// </summary>
        private void UpdateSectionsVisibility()
        {
            NotifyPropertyChanged(nameof(IsTopBottomRule));
            NotifyPropertyChanged(nameof(IsExpressionRule));
            NotifyPropertyChanged(nameof(IsHighlightRule));
            NotifyPropertyChanged(nameof(IsDataBarsRule));
            NotifyPropertyChanged(nameof(IsColorScalesRule));
            NotifyPropertyChanged(nameof(HasCellFormatting));
        }

        /// <summary>
        /// Builds a new child for a rule type, subscribes to its property changes and copies this
        /// dialog's target ranges into the child's data. It groups types as the constructor does:
        /// RT_Average goes to top/bottom, unlisted types go to highlight.
        /// </summary>
        private BaseConditionalFormatDialogViewModel CreateViewModel(int defaultType)
        {
            BaseConditionalFormatDialogViewModel vm;

            switch((ExcelLibInterop.RuleType)defaultType)
            {
                case ExcelLibInterop.RuleType.RT_ColorScale:
                    vm = new ColorScalesDialogViewModel();
                break;

                case ExcelLibInterop.RuleType.RT_DataBar:
                    vm = new DataBarsDialogViewModel();
                break;

                case ExcelLibInterop.RuleType.RT_Average:
                case ExcelLibInterop.RuleType.RT_TopN:
                    vm = new TopBottomAverageRulesViewModel();
                break;

                case ExcelLibInterop.RuleType.RT_Expression:
                    vm = new ExpressionConditionalRuleDialogViewModel();
                break;

                default:
                    vm = new HighlightCellRulesDialogViewModel();
                break;
            }

            vm.PropertyChanged                  += OnChildViewModelPropertyChanged;
            vm.data.RangesToApplyTo = data.RangesToApplyTo;
            return vm;
        }

        /// <summary>
        /// Only PreviewImage changes coming from a child are acted on; every other property name is
        /// ignored.
        /// </summary>
        private void OnChildViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PreviewImage))
            {
                //forward the PreviewImage change
                PreviewImage = null;
            }
        }

        /// <summary>
        /// Replaces data with the selected child's CFData and then puts the separately edited
        /// format onto it, so edits made through the cell format dialog reach the rule.
        /// </summary>
        protected override void UpdateData()
        {
            data = selectedRuleItem?.vm.CFData;
            data.Format = format;
        }


        /// <summary>
        /// Returns the entry's child, creating it on the first call; a null entry gives null.
        /// </summary>
        protected internal object EnsureViewModel(RuleTypeItem item)
        {
            if (item != null)
            {
                if (item.vm == null)
                {
                    item.vm = CreateViewModel(item.DefaultType);
                }

                return item.vm;
            }

            return null;
        }

        public HighlightCellRulesDialogViewModel HighlightCellRulesDialogVM
        {
            get { return (HighlightCellRulesDialogViewModel)EnsureViewModel(ruleItems[0]); }
        }

        public TopBottomAverageRulesViewModel TopBottomAverageRulesVM
        {
            get { return (TopBottomAverageRulesViewModel)EnsureViewModel(ruleItems[1]); }
        }

        public ExpressionConditionalRuleDialogViewModel ExpressionConditionalRuleVM
        {
            get { return (ExpressionConditionalRuleDialogViewModel)EnsureViewModel(ruleItems[2]); }
        }

        public DataBarsDialogViewModel DataBarsDialogVM
        {
            get { return (DataBarsDialogViewModel)EnsureViewModel(ruleItems[3]); }
        }

        public ColorScalesDialogViewModel ColorScalesDialogVM
        {
            get { return (ColorScalesDialogViewModel)EnsureViewModel(ruleItems[4]); }
        }

        public string OperationTitle
        {
            get { return LocalizersRegistry.Localize(is_new ? "NewFormattingRule" : "EditFormattingRule"); }
        }

        public bool HasCellFormatting
        {
            // True only for highlight, top/bottom and expression rules, the kinds for which this
            // dialog shows cell formatting.
            get { return IsHighlightRule || IsTopBottomRule || IsExpressionRule;  }
        }

        public bool IsHighlightRule
        {
            // Also true when nothing is selected, since every other flag is then false.
            get { return !IsTopBottomRule && !IsDataBarsRule && !IsColorScalesRule && !IsExpressionRule; }
        }

        public bool IsExpressionRule
        {
            get
            {
                bool res = false;

                if(selectedRuleItem!=null )
                    res = selectedRuleItem.DefaultType == (int)RuleType.RT_Expression;

                return res;
            }
        }

        public bool IsTopBottomRule
        {
            get
            {
                bool res = false;

                if(selectedRuleItem!=null )
                    res = selectedRuleItem.DefaultType == (int)RuleType.RT_Average   ||
                          selectedRuleItem.DefaultType == (int)RuleType.RT_TopN;

                return res;
            }
        }

        public bool IsDataBarsRule
        {
            get
            {
                bool res = false;

                if(selectedRuleItem!=null )
                    res = selectedRuleItem.DefaultType == (int)RuleType.RT_DataBar;

                return res;
            }
        }

        public bool IsColorScalesRule
        {
            get
            {
                bool res = false;

                if(selectedRuleItem!=null )
                    res = selectedRuleItem.DefaultType == (int)RuleType.RT_ColorScale;

                return res;
            }
        }

        public ICommand ModifyRule
        {
            get
            {
                // Created on first read and reused afterwards.
                return cmdModifyRule ?? (cmdModifyRule = new MSAppNS.DelegateCommand(arg => {DoModifyRule() ;}));
            }
        }

        private void DoModifyRule()
        {
            // Nothing reaches the library unless the selected child's Validate returns true.
            if(selectedRuleItem.vm.Validate())
            {
                ErrorInfo info = new ErrorInfo();
                // Existing rules are modified in place; a new rule is applied to the current
                // selection.
                if (!is_new)
                    ExcelLib.ModifyConditionalFormat(CFData, info);
                else
                    ExcelLib.ApplyConditionalFormatToSelection(CFData, info);
            }
        }

        internal void SetupCommandBindings(CommandBindingCollection commandBindings)
        {
            commandBindings.Add(new CommandBinding(ExcelApp.ExcelCommands.ConditionalFormatCellsDialog, OnConditionalFormatCellsDialog, CanExecuteConditionalFormatCellsDialog));
        }


        private void OnConditionalFormatCellsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // Editing a clone leaves format untouched when the child dialog is cancelled; only a
            // true result replaces it.
            Format dataClone = format.Clone();

            var dlg = new ConditionalFormatCellsdialog(dataClone);
            var vm = new ConditionalFormatCellsdialogViewModel();
            dlg.DataContext = vm;

            bool? result = DialogService.ShowChildDialog(dlg, null);

            if (result == true)
                format = dataClone;
        }

        private void CanExecuteConditionalFormatCellsDialog(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled.
            e.CanExecute = true;
        }

        /// <summary>
        /// Left empty here, because this dialog keeps the format in its own field and applies it in
        /// UpdateData.
        /// </summary>
        protected override void FormatChanged()
        {
            //do nothing here
        }
    }
}
