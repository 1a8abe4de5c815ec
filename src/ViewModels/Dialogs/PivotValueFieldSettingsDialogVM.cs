/*
 * Holds the state of the value-field settings dialog for a pivot table: a working copy of an
 * AxisField, the summarizing functions to choose from, and the name being edited. Picking a
 * function clears any custom name and asks the field's owner for a unique generated name, which
 * becomes the edited name. ValidateChanges rejects a name already shown by another field in
 * actualFields. ApplyChanges stores the edited name as a custom name when it differs from the
 * generated one, and the number-format command edits the copy's format through a nested dialog.
 * Result returns the copy.
 */
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// Pairs a localized label with the subtotal type it selects in the function list.
    /// </summary>
    internal class SummarizingFunction
    {
        public String DisplayName { get; set; }

        public SubtotalType SubtotalType { get; set; }
    }

    internal class PivotValueFieldSettingsDialogViewModel : INotifyPropertyChanged
    {
        AxisField field;
        List<SummarizingFunction> sumarizing_functions;
        DelegateCommand number_format_command;
        DelegateCommand apply_changes_command;
        private ObservableCollection<AxisField> _actualFields;
        private AxisField _originalField;
        private String _name;

        public PivotValueFieldSettingsDialogViewModel(AxisField fld, ObservableCollection<AxisField> actualFields)
        {
            _originalField = fld;
            _actualFields = actualFields;
            // Edits go to this copy; the original field is kept for the name checks that must skip
            // it.
            field = new AxisField();
            field.Index = fld.Index;
            field.Name = fld.Name;
            field.Owner = fld.Owner;
            field.SubtotalKind = fld.SubtotalKind;
            field.UseKindForName = fld.UseKindForName;
            field.CustomName = fld.CustomName;
            field.NumberFormat = fld.NumberFormat;

            sumarizing_functions = new List<SummarizingFunction>();
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = LocalizersRegistry.Localize("pivotSum"),
                SubtotalType = SubtotalType.SumFunction
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = LocalizersRegistry.Localize("pivotCount"),
                SubtotalType = SubtotalType.CountFunction
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = LocalizersRegistry.Localize("pivotAverage"),
                SubtotalType = SubtotalType.AverageFunction
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = LocalizersRegistry.Localize("pivotMax"),
                SubtotalType = SubtotalType.MaxFunction
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = LocalizersRegistry.Localize("pivotMin"),
                SubtotalType = SubtotalType.MinFunction
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = LocalizersRegistry.Localize("pivotProduct"),
                SubtotalType = SubtotalType.ProductFunction
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = LocalizersRegistry.Localize("pivotCountNumbers"),
                SubtotalType = SubtotalType.CountNumberFunction
            });

            number_format_command = new DelegateCommand(
                delegate (Object arg)
                {
                    DoFormatNumber();
                });

            apply_changes_command = new DelegateCommand(
                delegate (Object arg)
                {
                    DoApplyChanges();
                });

            // The edited name starts as the copy's display name, whether that comes from a custom
            // name or is generated.
            _name = field.DisplayName;

        }

        public ICommand ApplyChanges => apply_changes_command;

        public ICommand NumberFormatCommand => number_format_command;

        public AxisField Result => field;

        public String SourceName => field.Name;

        public List<SummarizingFunction> Functions => sumarizing_functions;

        public SummarizingFunction SelectedFunction
        {
            get
            {
                // Returns the listed entry whose type equals the field's kind, or null when the
                // kind is none of the seven listed.
                return sumarizing_functions.Find(arg => arg.SubtotalType == field.SubtotalKind);
            }
            set
            {
                if (value.SubtotalType != field.SubtotalKind)
                {
                    // Clearing CustomName first lets the display name follow the new function.
                    // GenerateUniqueName gets the other fields and the original field, and its
                    // result is copied into Name; with no Owner, the display name is used as it
                    // stands.
                    field.CustomName = null;
                    field.SubtotalKind = value.SubtotalType;
                    field.Owner?.GenerateUniqueName(field, _actualFields, _originalField);
                    Name = field.DisplayName;
                    RaisePropertyChanged("SelectedFunction");
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if(value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public bool ValidateChanges()
        {
            foreach (var item in _actualFields)
            {
                // The original field is skipped so the field may keep its own current name; the
                // comparison is exact and case-sensitive.
                if (_originalField != item && item.DisplayName == _name)
                {
                    MSMessageBox.Show(LocalizersRegistry.Localize("Err_DuplicatedPivotFieldName"));
                    return false;
                }
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string property_name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));

        private void DoFormatNumber()
        {
            var dlg = new PivotFieldNumberFormatDialog(field.NumberFormat);
            // ShowDialog returns a nullable bool, and only an explicit true takes the new format.
            if (dlg.ShowDialog() == true)
            {
                field.NumberFormat = dlg.Data;
            }
        }

        private void DoApplyChanges()
        {
            // Only a name that differs from the generated one is stored as custom, so an unchanged
            // name stays tied to the chosen function.
            if (field.DisplayName != _name)
            {
                field.CustomName = _name;
            }
        }
    }
}
