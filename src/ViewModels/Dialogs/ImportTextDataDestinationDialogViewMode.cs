/*
 * Collects where imported text goes: as a table or not, into a new or an existing sheet, and at
 * which range. The constructor reads the starting values from TextImportOptions. The ApplyChanges
 * command writes them back and then runs ExcelLib.DoImport with the file name and the current
 * document view model, so applying starts the import itself. IsInExistingSheet is the negation of
 * _isInNewSheet, and both setters notify both properties so bound controls stay in step.
 */
using System;
using System.ComponentModel;
using ExcelLibInterop;
using MSAppNS;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class ImportTextDataDestinationDialogViewMode : INotifyPropertyChanged
    {
        private string _fileName;
        private TextImportOptions _opts;

        private string _destinationRange;
        private bool _isTable;
        private ICommand _applyChanges;
        private bool _isInNewSheet;

        public ImportTextDataDestinationDialogViewMode(string fileName, TextImportOptions options)
        {
            _opts = options;
            _fileName = fileName;
            _applyChanges = new DelegateCommand(new Action<object>((object obj) => { DoApplyChanges(); }));
            _isInNewSheet = _opts.TableAsNewSheet;
            _isTable = _opts.ImportAsTable;
            // The range is taken as plain text and is not checked here.
            _destinationRange = _opts.TableLocation;
        }

        public ICommand ApplyChanges
        {
            get
            {
                return _applyChanges;
            }
        }

        public bool IsTable
        {
            get
            {
                return _isTable;
            }
            set
            {
                if(value!=_isTable)
                {
                    _isTable = value;
                    RaisePropertyChanged("IsTable");
                }
            }
        }

        public bool IsInNewSheet
        {
            get
            {
                return _isInNewSheet;
            }
            set
            {
                if (value != _isInNewSheet)
                {
                    _isInNewSheet = value;
                    RaisePropertyChanged("IsInNewSheet");
                    RaisePropertyChanged("IsInExistingSheet");
                }
            }
        }

        public bool IsInExistingSheet
        {
            get
            {
                return !_isInNewSheet;
            }
            set
            {
                // Equality here means the requested state differs from the current one. With a new
                // sheet chosen, setting this true flips _isInNewSheet to false, while setting it
                // false changes nothing.
                if(value == _isInNewSheet)
                {
                    _isInNewSheet = !value;
                    RaisePropertyChanged("IsInNewSheet");
                    RaisePropertyChanged("IsInExistingSheet");
                }
            }
        }

        /// <summary>
        /// Destination range if IsInExistingSheet and IsTable are true
        /// </summary>
        public string DestinationRange
        {
            get
            {
                return _destinationRange;
            }
            set
            {
                if(_destinationRange != value)
                {
                    _destinationRange = value;
                    RaisePropertyChanged("DestinationRange");
                }
            }
        }
        private void DoApplyChanges()
        {
            // The options are written before DoImport, which receives _opts, so the import uses
            // the dialog's choices rather than the starting values.
            _opts.TableAsNewSheet = _isInNewSheet;
            _opts.ImportAsTable = _isTable;
            _opts.TableLocation = _destinationRange;

            ExcelLib.DoImport(_fileName, _opts, ViewModelsFactory.DocumentViewModel );
        }
        #region INotifiPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
