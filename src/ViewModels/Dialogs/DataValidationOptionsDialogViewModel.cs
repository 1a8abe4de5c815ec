/*
 * Backs a dialog for editing data validation on a sheet selection. It works on a clone of the
 * incoming DataValidationUIOptions and exposes the clone's fields as change-notifying properties
 * for binding. The apply command writes the clone back through ExcelLib. The constructor builds
 * fixed lists of rule types and operators, picks the current entries by casting the clone's enum
 * values to list indexes, then normalizes stored values with PrepareData. Which value boxes,
 * labels and cue texts apply is computed from the selected rule and operator, so changing either
 * selection raises notifications for every dependent property. Applying runs a validator chosen by
 * rule type and shows any exception message in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ExcelLibInterop;
using MobiSystems;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class DataValidationOptionsDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed choice lists filled once in the constructor; their positions are used directly as
        /// enum values when the current rule and operator are looked up.
        /// </summary>
        List<DataValidationRuleItem> rule_items;
        List<DataValidationOperator> operator_items;

        /// <summary>
        /// The current rule and operator entries; most availability and label properties below are
        /// computed from these two, so they must be set before any of those getters run.
        /// </summary>
        private DataValidationRuleItem selected_rule_item;
        private DataValidationOperator selected_operator_item;


        private MSAppNS.DelegateCommand clearAllCommand = null;
        private MSAppNS.DelegateCommand applyChanges = null;

        private bool have_valid_data = false;
        /// <summary>
        /// Working copy every bound property reads and writes; the constructor replaces this
        /// initial instance with a clone, and DoClearAll replaces it again with a fresh one.
        /// </summary>
        private DataValidationUIOptions cloned_data = new DataValidationUIOptions();

        /// <summary>
        /// Exposes the edited clone, not the object passed to the constructor, so callers read the
        /// dialog's result from here.
        /// </summary>
        internal ExcelLibInterop.DataValidationUIOptions ModifiedData
        {
            get
            {
                return cloned_data;
            }
        }

        /// <summary>
        /// Becomes true only after DoApplyChange gets through validation and the write to ExcelLib;
        /// a failed apply leaves it unchanged.
        /// </summary>
        public bool DataAreValid
        {
            get => have_valid_data;
            set
            {
                if (value != have_valid_data)
                {
                    have_valid_data = value;
                    RaisePropertyChange("DataAreValid");
                }
            }
        }

        public string InputMessageTitle
        {
            get { return cloned_data.InputMessageTitle; }
            set
            {
                if (cloned_data.InputMessageTitle != value)
                {
                    cloned_data.InputMessageTitle = value;
                    RaisePropertyChange("InputMessageTitle");
                }
            }
        }

        public string InputMessageBody
        {
            get { return cloned_data.InputMessageBody; }
            set
            {
                if (cloned_data.InputMessageBody != value)
                {
                    cloned_data.InputMessageBody = value;
                    RaisePropertyChange("InputMessageBody");
                }
            }
        }

        /// <summary>
        /// Binds the clone's IsInputMessageVisible flag; the notification uses this property's own
        /// name, not the underlying field's.
        /// </summary>
        public bool IsInputMessageChangeable
        {
            get { return cloned_data.IsInputMessageVisible; }
            set
            {
                if (cloned_data.IsInputMessageVisible != value)
                {
                    cloned_data.IsInputMessageVisible = value;
                    RaisePropertyChange("IsInputMessageChangeable");
                }
            }
        }

        public string ErrorMessageTitle
        {
            get { return cloned_data.ErrorMessageTitle; }
            set
            {
                if (cloned_data.ErrorMessageTitle != value)
                {
                    cloned_data.ErrorMessageTitle = value;
                    RaisePropertyChange("ErrorMessageTitle");
                }
            }
        }

        public string ErrorMessageBody
        {
            get { return cloned_data.ErrorMessageBody; }
            set
            {
                if (cloned_data.ErrorMessageBody != value)
                {
                    cloned_data.ErrorMessageBody = value;
                    RaisePropertyChange("ErrorMessageBody");
                }
            }
        }

        public bool IsErrorMessageChangeable
        {
            get { return cloned_data.IsErrorMessageVisible; }
            set
            {
                if (cloned_data.IsErrorMessageVisible != value)
                {
                    cloned_data.IsErrorMessageVisible = value;
                    RaisePropertyChange("IsErrorMessageChangeable");
                }
            }
        }

        /// <summary>
        /// Static lists are built once per type, so the labels keep the language active at first
        /// use; both lists are indexed by the ErrorStyleValues number and must stay in the same
        /// order.
        /// </summary>
        private static List<string> error_labels = new List<string>() { LocalizersRegistry.Localize("Label_Stop"), LocalizersRegistry.Localize("Label_Warning"), LocalizersRegistry.Localize("Label_Information") };
        private static List<string> icon_names = new List<string>() { "Stop_large", "Warning_large", "Information_large" };
        public List<string> ErrorStyles
        {
            get { return error_labels; }
        }

        /// <summary>
        /// The value is the combo-box index cast to ErrorStyleValues; -1, which a selector reports
        /// when nothing is chosen, is ignored so the stored style is kept.
        /// </summary>
        public int SelectedErrorStyle
        {
            get { return (int)cloned_data.ErrorStyle; }
            set
            {
                if (value != SelectedErrorStyle && value > -1)
                {
                    cloned_data.ErrorStyle = (ErrorStyleValues)value;
                    RaisePropertyChange("SelectedErrorStyle");
                    // The icon is derived from the style, so its binding must be told to refresh
                    // as well.
                    RaisePropertyChange("SelectedErrorIcon");
                }
            }
        }

        public System.Windows.Media.Imaging.BitmapImage SelectedErrorIcon
        {
            // Picks the icon resource name at the style's index and loads that image from the
            // application's resources.
            get => MSAppNS.ResourceImageExtensions.Image(System.Windows.Application.Current.Resources, icon_names[(int)cloned_data.ErrorStyle]);
        }

        public List<DataValidationRuleItem> RuleItems
        {
            get { return rule_items; }
        }
        public List<DataValidationOperator> OperatorItems
        {
            get { return operator_items; }
        }

        /// <summary>
        /// Stores the rule's DVType into the clone, then notifies every property whose value
        /// depends on the selected rule, including which value boxes show and their labels and cue
        /// texts.
        /// </summary>
        public DataValidationRuleItem SelectedRuleItem
        {
            get { return selected_rule_item; }
            set
            {
                if (selected_rule_item != value)
                {
                    selected_rule_item = value;
                    cloned_data.ValidationType = selected_rule_item.DVType;
                    RaisePropertyChange("SelectedRuleItem");
                    RaisePropertyChange("HasOperatorType");
                    RaisePropertyChange("HasValue");
                    RaisePropertyChange("HasValue1");
                    RaisePropertyChange("HasValue2");
                    RaisePropertyChange("ValueName");
                    RaisePropertyChange("Value1Name");
                    RaisePropertyChange("Value2Name");
                    RaisePropertyChange("HasInCellDropdown");
                    RaisePropertyChange("HasIgnoreBlanks");

                    RaisePropertyChange("ValueCueText");
                    RaisePropertyChange("Value1CueText");
                    RaisePropertyChange("Value2CueText");
                }
            }
        }

        /// <summary>
        /// Stores the operator type into the clone and notifies only the value availability and
        /// label properties, because cue texts and HasOperatorType depend on the rule alone.
        /// </summary>
        public DataValidationOperator SelectedOperatorItem
        {
            get { return selected_operator_item; }
            set
            {
                if (selected_operator_item != value)
                {
                    selected_operator_item = value;
                    cloned_data.Operator = selected_operator_item.OperatorType;
                    RaisePropertyChange("SelectedOperatorItem");
                    RaisePropertyChange("HasValue");
                    RaisePropertyChange("HasValue1");
                    RaisePropertyChange("HasValue2");
                    RaisePropertyChange("ValueName");
                    RaisePropertyChange("Value1Name");
                    RaisePropertyChange("Value2Name");
                }
            }
        }

        /// <summary>
        /// False for the none, list and custom rules, which set HasDataOptions to false, so those
        /// rules never show the operator choice or the two-value boxes.
        /// </summary>
        public bool HasOperatorType
        {
            get { return selected_rule_item.HasDataOptions; }
        }

        /// <summary>
        /// With the operators built in the constructor, GreaterThan and GreaterOrEqual use only the
        /// first box, while LessThan and LessOrEqual use only the second.
        /// </summary>
        public bool HasValue1
        {
            get { return HasOperatorType && selected_operator_item.IsUsingValue1; }
        }
        public string Value1NameWord
        {
            get { return selected_rule_item.Value1LabelWord; }
        }
        /// <summary>
        /// The setter stores nothing; any assignment only re-raises the notification, and the
        /// getter keeps returning the selected rule's cue text.
        /// </summary>
        public string Value1CueText
        {
            get => selected_rule_item.Value1CueText;
            set
            {
                RaisePropertyChange("Value1CueText");
            }
        }
        public string Value1Name
        {
            get { return selected_rule_item.Value1Label; }
        }

        public string Value1
        {
            get { return cloned_data.Value1; }
            set
            {
                if (value != cloned_data.Value1)
                {
                    cloned_data.Value1 = value;
                    RaisePropertyChange("Value1");
                }
            }
        }


        public bool HasValue2
        {
            get { return HasOperatorType && selected_operator_item.IsUsingValue2; }
        }
        public string Value2NameWord
        {
            get { return selected_rule_item.Value2LabelWord; }
        }
        public string Value2CueText
        {
            get => selected_rule_item.Value2CueText;
            set
            {
                RaisePropertyChange("Value2CueText");
            }
        }
        public string Value2Name
        {
            get { return selected_rule_item.Value2Label; }
        }

        public string Value2
        {
            get { return cloned_data.Value2; }
            set
            {
                if (value != cloned_data.Value2)
                {
                    cloned_data.Value2 = value;
                    RaisePropertyChange("Value2");
                }
            }
        }


        /// <summary>
        /// List and custom rules always take a single value; other rules take it only when an
        /// operator such as Equal or NotEqual sets IsUsingValue, and the none rule never does.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return selected_rule_item.DVType == DVType.List || selected_rule_item.DVType == DVType.DVFormula ||
                    ((selected_rule_item.DVType != DVType.Any) && selected_operator_item.IsUsingValue);
            }
        }
        public string ValueCueText
        {
            get => selected_rule_item.ValueCueText;
            set
            {
                RaisePropertyChange("ValueCueText");
            }
        }
        public string ValueNameWord
        {
            get { return selected_rule_item.ValueLabelWord; }
        }
        public string ValueName
        {
            get { return selected_rule_item.ValueLabel; }
        }

        /// <summary>
        /// The single-value box shares storage with Value1, so a single entry is stored in the
        /// clone's Value1 field.
        /// </summary>
        public string Value
        {
            get { return Value1; }
            set
            {
                if (value != Value1)
                {
                    // Going through Value1 raises the Value1 notification as well as Value,
                    // keeping both bindings in step.
                    this.Value1 = value;
                    RaisePropertyChange("Value");
                }
            }
        }


        public bool HasInCellDropdown
        {
            get { return selected_rule_item.DVType == DVType.List; }
        }
        /// <summary>
        /// Only shown for list rules (HasInCellDropdown), but the flag stays in the clone whatever
        /// rule is selected.
        /// </summary>
        public bool IsInCellDropdown
        {
            get { return cloned_data.IsDropDownVisible; }
            set
            {
                if (cloned_data.IsDropDownVisible != value)
                {
                    cloned_data.IsDropDownVisible = value;
                    RaisePropertyChange("IsInCellDropdown");
                }
            }
        }

        /// <summary>
        /// Every rule except the none rule offers the blanks option.
        /// </summary>
        public bool HasIgnoreBlanks
        {
            get { return selected_rule_item.DVType != DVType.Any; }
        }
        public bool IsIgnoreBlanks
        {
            get { return cloned_data.IsBlanksAllowed; }
            set
            {
                if (cloned_data.IsBlanksAllowed != value)
                {
                    cloned_data.IsBlanksAllowed = value;
                    RaisePropertyChange("IsIgnoreBlanks");
                }
            }
        }

        /// <summary>
        /// Created lazily on first access and cached; the command argument is ignored.
        /// </summary>
        public System.Windows.Input.ICommand ClearAll
        {
            get
            {
                return clearAllCommand ??
                    (clearAllCommand = new MSAppNS.DelegateCommand(
                        (arg) =>
                        {
                            DoClearAll();
                        }));
            }
        }
        public System.Windows.Input.ICommand ApplyChanges
        {
            get
            {
                return applyChanges ??
                    (applyChanges = new MSAppNS.DelegateCommand(
                        (arg) =>
                        {
                            DoApplyChange();
                        }));
            }
        }



        public DataValidationOptionsDialogViewModel(DataValidationUIOptions dataValidationUIOptions)
        {
            // Edits go to the cloned object so the caller's object is left as passed in until the
            // result is read from ModifiedData.
            cloned_data = (DataValidationUIOptions)dataValidationUIOptions.Clone();


            // The order of this list must match the numeric DVType values, because the current
            // rule is later found by casting ValidationType to an index.
            rule_items = new List<DataValidationRuleItem>();

            // Formats fetched once and used below to render one fixed sample number as an example
            // in the date and time cue texts.
            var date_excel = NumberFormat.Date();
            var time_excel = NumberFormat.Time();


            /// no data available
            rule_items.Add(new DataValidationRuleItem()
            {
                DVType = DVType.Any,
                DisplayText = LocalizersRegistry.Localize("DV_None"),
                HasDataOptions = false
            });
            /// whole numer
            rule_items.Add(new DataValidationRuleItem()
            {
                DVType = DVType.Whole,
                DisplayText = LocalizersRegistry.Localize("DV_Whole"),
                Value1Label = LocalizersRegistry.Localize("Minimum"),
                Value2Label = LocalizersRegistry.Localize("Maximum"),
                ValueLabel = LocalizersRegistry.Localize("Value"),
                Value1LabelWord = LocalizersRegistry.Localize("MinimumWord"),
                Value2LabelWord = LocalizersRegistry.Localize("MaximumWord"),
                ValueLabelWord = LocalizersRegistry.Localize("ValueWord"),
                Value1CueText = LocalizersRegistry.Localize("DV_Whole_Value1_CueText"),
                Value2CueText = LocalizersRegistry.Localize("DV_Whole_Value2_CueText"),
                ValueCueText = LocalizersRegistry.Localize("DV_Whole_Value_CueText")
            });

            /// decimal numer
            rule_items.Add(new DataValidationRuleItem()
            {
                DVType = DVType.Decimal,
                DisplayText = LocalizersRegistry.Localize("DV_Decimal"),
                Value1Label = LocalizersRegistry.Localize("Minimum"),
                Value2Label = LocalizersRegistry.Localize("Maximum"),
                ValueLabel = LocalizersRegistry.Localize("Value"),
                Value1LabelWord = LocalizersRegistry.Localize("MinimumWord"),
                Value2LabelWord = LocalizersRegistry.Localize("MaximumWord"),
                ValueLabelWord = LocalizersRegistry.Localize("ValueWord"),
                Value1CueText = LocalizersRegistry.Localize("DV_Decimal_Value1_CueText"),
                Value2CueText = LocalizersRegistry.Localize("DV_Decimal_Value2_CueText"),
                ValueCueText = LocalizersRegistry.Localize("DV_Decimal_Value_CueText")
            });


            /// dropdown list
            rule_items.Add(new DataValidationRuleItem()
            {
                DVType = DVType.List,
                DisplayText = LocalizersRegistry.Localize("DV_List"),

                ValueLabel = LocalizersRegistry.Localize("Source"),
                ValueLabelWord = LocalizersRegistry.Localize("SourceWord"),
                ValueCueText = LocalizersRegistry.Localize("DV_List_Value_CueText"),

                HasDataOptions = false
            });

            /// date
            rule_items.Add(new DataValidationRuleItem()
            {
                DVType = DVType.Date,
                DisplayText = LocalizersRegistry.Localize("DV_Date"),
                Value1Label = LocalizersRegistry.Localize("StartDate"),
                Value2Label = LocalizersRegistry.Localize("EndDate"),
                ValueLabel = LocalizersRegistry.Localize("DateValue"),
                Value1LabelWord = LocalizersRegistry.Localize("StartDateWord"),
                Value2LabelWord = LocalizersRegistry.Localize("EndDateWord"),
                ValueLabelWord = LocalizersRegistry.Localize("DateValueWord"),
                Value1CueText = string.Format(LocalizersRegistry.Localize("DV_Date_Value1_CueText"), NumberFormat.FormatNumber(42177.5625, date_excel)),
                Value2CueText = string.Format(LocalizersRegistry.Localize("DV_Date_Value2_CueText"), NumberFormat.FormatNumber(42177.5625, date_excel)),
                ValueCueText = string.Format(LocalizersRegistry.Localize("DV_Date_Value_CueText"), NumberFormat.FormatNumber(42177.5625, date_excel))
            });

            /// time
            rule_items.Add(new DataValidationRuleItem()
            {
                DVType = DVType.Time,
                DisplayText = LocalizersRegistry.Localize("DV_Time"),
                Value1Label = LocalizersRegistry.Localize("StartTime"),
                Value2Label = LocalizersRegistry.Localize("EndTime"),
                ValueLabel = LocalizersRegistry.Localize("TimeValue"),


                Value1LabelWord = LocalizersRegistry.Localize("StartTimeWord"),
                Value2LabelWord = LocalizersRegistry.Localize("EndTimeWord"),
                ValueLabelWord = LocalizersRegistry.Localize("TimeValueWord"),

                Value1CueText = string.Format(LocalizersRegistry.Localize("DV_Time_Value1_CueText"), NumberFormat.FormatNumber(42177.5625, time_excel)),
                Value2CueText = string.Format(LocalizersRegistry.Localize("DV_Time_Value2_CueText"), NumberFormat.FormatNumber(42177.5625, time_excel)),
                ValueCueText = string.Format(LocalizersRegistry.Localize("DV_Time_Value_CueText"), NumberFormat.FormatNumber(42177.5625, time_excel))
            });


            /// text length
            rule_items.Add(new DataValidationRuleItem()
            {
                DVType = DVType.TextLength,
                DisplayText = LocalizersRegistry.Localize("DV_TextLength"),
                ValueLabel = LocalizersRegistry.Localize("LengthValue"),
                Value1Label = LocalizersRegistry.Localize("Minimum"),
                Value2Label = LocalizersRegistry.Localize("Maximum"),
                ValueLabelWord = LocalizersRegistry.Localize("LengthValueWord"),
                Value1LabelWord = LocalizersRegistry.Localize("MinimumWord"),
                Value2LabelWord = LocalizersRegistry.Localize("MaximumWord"),
                Value1CueText = LocalizersRegistry.Localize("DV_TextLength_Value1_CueText"),
                Value2CueText = LocalizersRegistry.Localize("DV_TextLength_Value2_CueText"),
                ValueCueText = LocalizersRegistry.Localize("DV_TextLength_Value_CueText")
            });
            /// custom
            rule_items.Add(new DataValidationRuleItem()
            {
                DVType = DVType.DVFormula,
                DisplayText = LocalizersRegistry.Localize("DV_Custom"),
                HasDataOptions = false,
                ValueLabel = LocalizersRegistry.Localize("FormulaValue"),
                ValueLabelWord = LocalizersRegistry.Localize("FormulaValuedWord"),
                ValueCueText = LocalizersRegistry.Localize("DV_Custom_Value_CueText")
            });



            // Also indexed by casting the operator enum, so the list order must follow the numeric
            // OperatorType values.
            operator_items = new List<DataValidationOperator>();

            operator_items.Add(new DataValidationOperator()
            {
                OperatorType = ExcelLibInterop.OperatorType.Between,
                DisplayText = LocalizersRegistry.Localize("Excel_CF_Between"),
            });
            operator_items.Add(new DataValidationOperator()
            {
                OperatorType = ExcelLibInterop.OperatorType.NotBetween,
                DisplayText = LocalizersRegistry.Localize("Excel_CF_NotBetween"),
            });
            // Equality operators compare against the single value box, so both range boxes are
            // turned off here.
            operator_items.Add(new DataValidationOperator()
            {
                OperatorType = ExcelLibInterop.OperatorType.Equal,
                DisplayText = LocalizersRegistry.Localize("Excel_CF_EqualTo"),
                IsUsingValue1 = false,
                IsUsingValue2 = false,
                IsUsingValue = true
            });
            operator_items.Add(new DataValidationOperator()
            {
                OperatorType = ExcelLibInterop.OperatorType.NotEqual,
                DisplayText = LocalizersRegistry.Localize("Excel_CF_NotEqualTo"),
                IsUsingValue1 = false,
                IsUsingValue2 = false,
                IsUsingValue = true
            });
            // Lower-bound comparisons read the first box only.
            operator_items.Add(new DataValidationOperator()
            {
                OperatorType = ExcelLibInterop.OperatorType.GreaterThan,
                DisplayText = LocalizersRegistry.Localize("Excel_CF_GreaterThan"),
                IsUsingValue1 = true,
                IsUsingValue2 = false
            });
            // Upper-bound comparisons read the second box only, so Value1 is cleared on apply when
            // one of these is selected.
            operator_items.Add(new DataValidationOperator()
            {
                OperatorType = ExcelLibInterop.OperatorType.LessThan,
                DisplayText = LocalizersRegistry.Localize("Excel_CF_LessThan"),
                IsUsingValue1 = false,
                IsUsingValue2 = true
            });

            operator_items.Add(new DataValidationOperator()
            {
                OperatorType = ExcelLibInterop.OperatorType.GreaterOrEqual,
                DisplayText = LocalizersRegistry.Localize("Excel_CF_GreaterEqual"),
                IsUsingValue1 = true,
                IsUsingValue2 = false
            });

            operator_items.Add(new DataValidationOperator()
            {
                OperatorType = ExcelLibInterop.OperatorType.LessOrEqual,
                DisplayText = LocalizersRegistry.Localize("Excel_CF_LessEqual"),
                IsUsingValue1 = false,
                IsUsingValue2 = true
            });


            // Throws if the stored enum value falls outside the list; the backing fields are set
            // directly so no notifications fire during construction.
            selected_rule_item = rule_items[(int)cloned_data.ValidationType];
            selected_operator_item = operator_items[(int)cloned_data.Operator];


            // Must run after both selections are set, because PrepareData reads HasValue1 and
            // HasValue2, which dereference them.
            PrepareData();
        }


        /// <summary>
        /// Asks for confirmation only when the selection carries more than one rule; any answer
        /// other than Yes returns false, and a single-rule selection returns true without a prompt.
        /// </summary>
        internal bool ContinueWithTheSelection()
        {
            if (cloned_data.IsMultipleRules)
            {
                if (MSAppNS.MSMessageBoxResult.Yes != MSAppNS.MSMessageBox.Show(
                    LocalizersRegistry.Localize("Confirm_EraseDataValidation"),
                    LocalizersRegistry.Localize("Sheets"),
                    MSAppNS.MSMessageBoxButton.YesNo))
                    return false;
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChange(string property_name)
        {
            // Copies the handler to a local first, so a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            var ev = PropertyChanged;
            if (ev != null)
                ev(this, new PropertyChangedEventArgs(property_name));
        }

        private void DoApplyChange()
        {
            try
            {
                // When the current rule and operator use neither Value1 nor the single value, for
                // example with LessThan, a leftover Value1 is dropped so it is not written with
                // the rule.
                if (!HasValue1 && !HasValue)
                    cloned_data.Value1 = null;
                // Throws with a readable message on bad input, which skips the write below and
                // lands in the catch.
                ValidateData();


                ExcelLib.SetDataValidation(cloned_data);
                // Raises a selection-changed notification right after the new rule is written.
                GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, false));

                /// getting here means have valid data
                DataAreValid = true;
            }
            catch (Exception ex)
            {
                // Every failure, from validation or from the write, is reported by its message
                // text; DataAreValid keeps its previous value.
                MSAppNS.MSMessageBox.Show(ex.Message, LocalizersRegistry.Localize("Sheets"), MSAppNS.MSMessageBoxButton.OK);
            }
        }

        private void DoClearAll()
        {
            // Only the multiple-rules flag and the target ranges survive the reset, so a later
            // apply still targets the same cells.
            var is_multi = cloned_data.IsMultipleRules;
            var ranges = cloned_data.Ranges; //different ranges but all have the same data validations

            cloned_data = new DataValidationUIOptions();

            cloned_data.IsMultipleRules = is_multi;
            cloned_data.Ranges = ranges;

            // Resets to the first rule entry, the none rule, and the first operator, Between,
            // without using the setters.
            this.selected_rule_item = rule_items[0];
            this.selected_operator_item = operator_items[0];


            // The backing object was swapped without going through any setter, so every bound
            // property has to be notified by hand, including the values, labels and cue texts.
            this.RaisePropertyChange("InputMessageTitle");
            this.RaisePropertyChange("InputMessageBody");
            this.RaisePropertyChange("IsInputMessageChangeable");
            this.RaisePropertyChange("ErrorMessageTitle");
            this.RaisePropertyChange("ErrorMessageBody");
            this.RaisePropertyChange("IsErrorMessageChangeable");
            this.RaisePropertyChange("SelectedErrorStyle");
            this.RaisePropertyChange("SelectedErrorIcon");


            this.RaisePropertyChange("SelectedRuleItem");
            this.RaisePropertyChange("SelectedOperatorItem");
            this.RaisePropertyChange("SelectedOperatorItem");
            this.RaisePropertyChange("HasValue");
            this.RaisePropertyChange("HasValue1");
            this.RaisePropertyChange("HasValue2");
            this.RaisePropertyChange("ValueName");
            this.RaisePropertyChange("Value1Name");
            this.RaisePropertyChange("Value2Name");
            this.RaisePropertyChange("Value");
            this.RaisePropertyChange("Value1");
            this.RaisePropertyChange("Value2");

            RaisePropertyChange("ValueCueText");
            RaisePropertyChange("Value1CueText");
            RaisePropertyChange("Value2CueText");

            this.RaisePropertyChange("HasInCellDropdown");
            this.RaisePropertyChange("HasIgnoreBlanks");
        }

        /// <summary>
        /// Whole and TextLength also satisfy RequiresNumValues, so the int check must come before
        /// the number check or those rules would get the double validator; the none rule falls
        /// through to the formula validator.
        /// </summary>
        private DataValidationValidationBase CreateValidator()
        {
            DataValidationValidationBase ret;
            if (RequiresDateValues())
                ret = new DataValidationValidationDate(true);
            else if (RequiresTimeValues())
                ret = new DataValidationValidationDate(false);
            else if (RequiresIntValues())
                ret = new DataValidationValidationInt(selected_rule_item.DisplayText);
            else if (RequiresNumValues())
                ret = new DataValidationValidationDouble();
            else if (RequiresListValues())
                ret = new DataValidationValidationList() { opt = cloned_data };
            else
                ret = new DataValidationValidationFormula() { opt = cloned_data };
            return ret;
        }

        private void PrepareData()
        {
            var validator = CreateValidator();
            // List and custom values are stored without the leading equals sign and always get it
            // prepended for editing; the return skips the per-value checks below.
            if (cloned_data.ValidationType == DVType.DVFormula || cloned_data.ValidationType == DVType.List)
            {
                Value = "=" + Value1;
                return;
            }
            if (HasValue1)
                try
                {
                    // A stored value the type validator rejects is treated as a formula: if
                    // checkValue throws for a Value1 of A1, it becomes =A1.
                    validator.checkValue(cloned_data.Value1, String.Empty);
                }
                catch
                {
                    Value1 = "=" + Value1;
                }
            if (HasValue2)
                try
                {
                    validator.checkValue(cloned_data.Value2, String.Empty);
                }
                catch
                {
                    Value2 = "=" + Value2;
                }

        }
        /// <summary>
        /// returns false if we can not validate anything because there is no data validation selected, 
        /// true if we could validate something
        /// </summary>
        /// <returns> </returns>
        /// <exception cref="Exception"> throws an exception with a meniengfu message if any validation fails </exception>
        private bool ValidateData()
        {
            // Checks pairs before single values: with both range boxes in use, checkTwoValues gets
            // the two values and their label words for its message; with Equal, only the single
            // Value is checked.
            var validator = CreateValidator();

            if (HasValue1 && HasValue2)
            {
                validator.checkTwoValues(Value1, Value2, Value1NameWord, Value2NameWord);
                return true;
            }
            else if (HasValue)
            {
                validator.checkValue(Value, ValueNameWord);
                return true;
            }
            else if (HasValue1)
            {
                validator.checkValue(Value1, Value1NameWord);
                return true;
            }
            else if (HasValue2)
            {
                validator.checkValue(Value2, Value2NameWord);
                return true;
            }
            // Reached for the none rule, where HasOperatorType and HasValue are both false, so
            // nothing is checked and no exception is thrown.
            return false;
        }


        private bool RequiresTimeValues()
        {
            return cloned_data.ValidationType == DVType.Time;
        }
        private bool RequiresDateValues()
        {
            return cloned_data.ValidationType == DVType.Date;
        }

        private bool RequiresListValues()
        {
            return cloned_data.ValidationType == DVType.List;
        }

        private bool RequiresNumValues()
        {
            return cloned_data.ValidationType == DVType.Decimal
                || cloned_data.ValidationType == DVType.Whole
                || cloned_data.ValidationType == DVType.TextLength;
        }

        /// <summary>
        /// TextLength lengths are checked as integers like whole numbers.
        /// </summary>
        private bool RequiresIntValues()
        {
            return cloned_data.ValidationType == DVType.Whole
                || cloned_data.ValidationType == DVType.TextLength;
        }
    }
}
