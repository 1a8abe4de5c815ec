/*
 * Models the paste-special choices as one PasteOptions value. The component options behave as a
 * radio group: each getter is true only when component matches its value exactly, and each setter
 * replaces component and then re-announces the group, so the option that was selected before shows
 * as cleared. SkipBlanks and Transpose are separate flags that sit beside the chosen component.
 * The Options property gives the finished choice to internal callers.
 */
using ExcelLibInterop;
using MSAppNS.Utils.AttachedBehaviors;
using System.ComponentModel;
using System.Windows;

namespace Spreadsheet.ViewModels.Dialogs
{
    class PasteSpecialDialogViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts with everything selected, so All reads as true before the user changes anything.
        /// </summary>
        PasteOptions options = new PasteOptions(EDocComponent.edcAll);

        internal PasteOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                options = value;
            }
        }

        public bool All
        {
            get
            {
                // The comparison is exact equality, not a flag test, so a combined value such as
                // Formulas plus number formats does not count as All.
                return Options.component == (EDocComponent.edcAll);
            }
            set
            {
                if (All != value)
                {
                    Options.component = EDocComponent.edcAll;
                    UpdateAllProperties();
                }

            }
        }

        public bool Formulas
        {
            get
            {
                return Options.component == (EDocComponent.edcFormula);
            }
            set
            {
                if (Formulas != value)
                {
                    Options.component = EDocComponent.edcFormula;
                    UpdateAllProperties();
                }

            }
        }

        public bool Values
        {
            get
            {
                return Options.component == (EDocComponent.edcValue);
            }
            set
            {
                if (Values != value)
                {
                    Options.component = EDocComponent.edcValue;
                    UpdateAllProperties();
                }
            }
        }

        public bool Formats
        {
            get
            {
                return Options.component == (EDocComponent.edcFormat);
            }
            set
            {
                if (Formats != value)
                {
                    Options.component = EDocComponent.edcFormat;
                    UpdateAllProperties();
                }
            }
        }

        public bool Comments
        {
            get
            {
                return Options.component == (EDocComponent.edcComment);
            }
            set
            {
                if (Comments != value)
                {
                    Options.component = EDocComponent.edcComment;
                    UpdateAllProperties();
                }
            }
        }

        public bool Validations
        {
            get
            {
                return Options.component == EDocComponent.edcValidationRules;
            }
            set
            {
                if (Validations != value)
                {
                    Options.component = EDocComponent.edcValidationRules;
                    UpdateAllProperties();
                }
            }
        }

        public bool ColumnWidths
        {
            get
            {
                return Options.component == EDocComponent.edcColWidth;
            }
            set
            {
                if (ColumnWidths != value)
                {
                    Options.component = EDocComponent.edcColWidth;
                    UpdateAllProperties();
                }
            }
        }

        public bool FormualsAndNF
        {
            get
            {
                // Requires exactly edcFormula | edcNumberFormat; while that value is set,
                // FormualsAndNF reads true and Formulas reads false, because the comparisons are
                // exact.
                return Options.component == (EDocComponent.edcFormula | EDocComponent.edcNumberFormat);
            }
            set
            {
                if (FormualsAndNF != value)
                {
                    Options.component = EDocComponent.edcFormula | EDocComponent.edcNumberFormat;
                    UpdateAllProperties();
                }
            }
        }

        public bool ValuesAndNF
        {
            get
            {
                return Options.component == (EDocComponent.edcValue | EDocComponent.edcNumberFormat);
            }
            set
            {
                if (ValuesAndNF != value)
                {
                    Options.component = EDocComponent.edcValue | EDocComponent.edcNumberFormat;
                    UpdateAllProperties();
                }
            }
        }

        /// <summary>
        /// Independent of the component choice; changing it leaves component as it is.
        /// </summary>
        public bool SkipBlanks
        {
            get
            {
                return Options.skipBlanks;
            }

            set
            {
                if (SkipBlanks != value)
                {
                    Options.skipBlanks = value;
                    UpdateAllProperties();
                }
            }
        }

        public bool Transpose
        {
            get
            {
                return Options.transpose;
            }

            set
            {
                if (Transpose != value)
                {
                    Options.transpose = value;
                    UpdateAllProperties();
                }
            }
        }
        /// <summary>
        /// Changing component turns one option on and another off, so this re-announces the
        /// component properties it lists and lets the bindings read their new state.
        /// </summary>
        private void UpdateAllProperties()
        {
            RaisePropertyChanged("All");
            RaisePropertyChanged("Formulas");
            RaisePropertyChanged("Values");
            RaisePropertyChanged("Formats");
            RaisePropertyChanged("Comments");
            RaisePropertyChanged("FormualsAndNF");
            RaisePropertyChanged("ValuesAndNF");
            RaisePropertyChanged("Validations");
        }

        private void RaisePropertyChanged(string property_name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
    }
}
