/*
 * Edits the number-parsing options of a text import: decimal and thousands separators, trailing
 * minus, and negatives in brackets. The constructor copies these from the given TextImportOptions
 * into its own fields. Nothing is written back until ApplyCommand runs DoApply, and ResetCommand
 * changes only the view model's values. The separator choice lists come from a TextDataSeparators
 * instance, and each property setter raises a notification only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ExcelLibInterop;
using MSAppNS;
using System.Windows.Input;
using System.Globalization;


namespace Spreadsheet.ViewModels.Dialogs
{
    internal class ImportTextDataAdvancedOptionsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _trailingMinus = false;
        private bool _negativeInBrackets = false;
        private ICommand _resetCommand;
        private ICommand _applyCommand;
        private string _decimalSeparator;
        private string _thousandSeparator;
        private TextImportOptions _data;
        private TextDataSeparators _separators = new TextDataSeparators();


        public ImportTextDataAdvancedOptionsViewModel(TextImportOptions data) : base()
        {
            // Both commands are created once here. Their actions ignore the parameter and use
            // whatever the properties hold when they run.
            _resetCommand = new DelegateCommand( new Action< object>((object arg)=> { DoReset(); }));
            _applyCommand = new DelegateCommand(new Action<object>((object arg) => { DoApply(); }));
            _data = data;
            // An empty stored separator falls back to the current culture's separator. Otherwise
            // only the first character is kept, so ", " becomes ",".
            if (string.IsNullOrEmpty(_data.DecimalSeparator))
            {
                DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }
            else
            {
                DecimalSeparator = _data.DecimalSeparator.Substring(0, 1);
            }

            if (string.IsNullOrEmpty(_data.ThousandsSeparator))
            {
                ThousandSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            }
            else
            {
                ThousandSeparator = _data.ThousandsSeparator.Substring(0, 1);
            }
            TrailingMinus = _data.TrailingMinus;
            NegativeInBrackets = _data.NegativeInBrackets;
        }

        private void DoReset()
        {
            // Restores culture defaults and clears both flags only in these properties; _data
            // keeps its values until ApplyCommand runs, so closing without apply leaves the
            // options as they were.
            DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            ThousandSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            TrailingMinus = false;

            NegativeInBrackets = false;
        }
        private void DoApply()
        {
            // Writes all four values back, including culture separators the user never changed.
            _data.DecimalSeparator = DecimalSeparator;
            _data.ThousandsSeparator = ThousandSeparator;
            _data.TrailingMinus = TrailingMinus;
            _data.NegativeInBrackets = NegativeInBrackets;
        }
        public ICommand ResetCommand
        {
            get { return _resetCommand; }
        }
        public ICommand ApplyCommand
        {
            get { return _applyCommand; }
        }

        /// <summary>
        /// The choice list comes from TextDataSeparators; the selected separator is held separately
        /// and is not checked against it.
        /// </summary>
        public List<string> DecimalSeparators { get { return _separators.DecimalSeparators; } }
        /// <summary>
        /// It is made of only one character. The value is part of the Excel Regional settings section
        /// and it is retrieved from control panel value
        /// </summary>
        public string DecimalSeparator
        {
            get { return _decimalSeparator; }
            set
            {
                if(value!=_decimalSeparator)
                {
                    _decimalSeparator = value;
                    RaisePropertyChanged("DecimalSeparator");
                }
            }
        }

        public List<string> ThousandSeparators { get { return _separators.ThousandSeparators; } }
        /// <summary>
        /// Thousand separator is made of only one character. The value is part of the Excel Regional settings section
        /// and it is retrieved from control panel value
        /// </summary>
        public string ThousandSeparator
        {
            get { return _thousandSeparator; }
            set
            {
                if (value != _thousandSeparator)
                {
                    _thousandSeparator = value;
                    RaisePropertyChanged("ThousandSeparator");
                }
            }
        }
        /// <summary>
        /// Part of the advance options of importing text.
        /// True if the minus is placed after the number in text file.
        /// </summary>
        public bool TrailingMinus
        {
            get { return _trailingMinus; }
            set
            {
                if (value != _trailingMinus)
                {
                    _trailingMinus = value;
                    RaisePropertyChanged("TrailingMinus");
                }
            }
        }
        /// <summary>
        /// Consider negative value a value in brackets
        /// </summary>
        public bool NegativeInBrackets
        {
            get { return _negativeInBrackets; }
            set
            {
                if (value != _negativeInBrackets)
                {
                    _negativeInBrackets = value;
                    RaisePropertyChanged("NegativeInBrackets");
                }
            }
        }
        #region INotifiPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
