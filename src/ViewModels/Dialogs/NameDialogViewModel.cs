/*
 * Backs the dialog for adding or editing a defined name, with fields for name, comment, reference
 * and scope. The parameterless constructor starts a new name whose reference is the active range's
 * absolute address. The NameData constructor copies an existing name and turns on edit mode. The
 * scope list is built lazily as the workbook entry followed by each sheet name, so a list position
 * minus one gives the sheet index stored in NameData. ApplyChanges either adds a new name or
 * modifies the existing one, checking table names first, and then raises the defined-names event.
 */
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class NameDialogViewModel : INotifyPropertyChanged
    {
        
        /// <summary>
        /// Holds the name being edited; it stays null for a new name, which IsReffernceModeEnabled
        /// relies on.
        /// </summary>
        private NameData data;
        private bool isEditing = false;

        // Name Text box 
        private string name;

        // Comment Text Box
        private string comment;

        // Reference Text Box
        private string reference;

        
        // The scope ComboBox
        private List<string> scopes;
        private string selectedScope;

        // Command for buttons on the dialog.
        private DelegateCommand cmdApplyChanges;

        // Notifications
        public event PropertyChangedEventHandler PropertyChanged;

        #region Ctors
        /// <summary>
        /// Constructor for new name.
        /// </summary>
        internal NameDialogViewModel()
        {
            this.isEditing = false;
            // The active range's absolute address is prefixed with '=' to form the reference text.
            this.reference = "=" + ExcelLib.ActiveRange.AbsoluteFullAddress;
        }

        /// <summary>
        /// Constructor for selected name.
        /// </summary>
        internal NameDialogViewModel(NameData data)
        {
            this.isEditing = true;
            this.data = data;
            this.reference = data.Range;
            this.name = data.Name;
            this.comment = data.Comment;

            // The index is offset by one because Scopes[0] is the workbook entry, so SheetIndex 0
            // selects Scopes[1], the first sheet. Reading Scopes here first runs InitScopes, which
            // defaults to the workbook entry before this line overwrites it. A negative index
            // leaves selectedScope null until Scopes is first read.
            if (data.SheetIndex > -1) {
                this.selectedScope = Scopes[(int)data.SheetIndex + 1];
            }
        }

        #endregion
        #region Properies
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        public string Comment
        {
            get { return comment; }
            set
            {
                if (comment != value)
                {
                    comment = value;
                    this.RaisePropertyChanged("Comment");
                }
            }
        }

        public string DialogName
        {
            get
            {
                if (isEditing)
                    return LocalizersRegistry.Localize("EditName");
                else
                    return LocalizersRegistry.Localize("NewName");
            }
        }

        public string Reference
        {
            get
            {
                return this.reference;
            }
            set
            {
                if (reference != value)
                {
                    reference = value;
                    this.RaisePropertyChanged("Reference");
                }
            }
        }

        public List<string> Scopes
        {
            get
            {
                // The list is built on first read, and building it also sets SelectedScope to the
                // workbook entry if no scope is set yet.
                return scopes ?? (scopes = this.InitScopes());
            }
        }

        public string SelectedScope
        {
            get
            {
                return selectedScope;
            }

            set
            {
                if (selectedScope != value)
                {
                    selectedScope = value;
                    this.RaisePropertyChanged("SelectedScope");
                }
            }
        }

        public bool IsReffernceModeEnabled
        {
            get
            {
                // Returns false only when editing a table name; a new name has null data and gets
                // true.
                return this.data == null || !this.data.IsTableName;
            }
        }

        #endregion
        #region DataModel

        /// <summary>
        /// Returns a NameData instance built from the values in the UI.
        /// </summary>
        internal NameData GetModifiedData()
        {
            // IndexOf minus one reverses the scope offset. The workbook entry at 0 gives -1 and
            // the first sheet gives 0, while a scope missing from the list gives -2.
            return new NameData
            {
                SheetIndex = this.Scopes.IndexOf(this.selectedScope) - 1,
                Name = this.Name,
                Comment = this.Comment,
                Range = this.Reference
            };
        }
        #endregion


        #region Commands
        public ICommand ApplyChanges
        {
            get
            {
                return cmdApplyChanges ?? (cmdApplyChanges = new DelegateCommand(delegate
                {
                    DoApplyChanges();
                }));
            }
        }

        private void DoApplyChanges()
        {
            if (this.isEditing)
            {
                NameData modifiedData = GetModifiedData();
                // The table flag is copied from the original data because GetModifiedData does not
                // set it.
                modifiedData.IsTableName = data.IsTableName;
                if (modifiedData.IsTableName)
                {
                    bool isValidname = ExcelLib.IsValidTableName(modifiedData.Name);
                    if (!isValidname)
                    {
                        Dispatcher dispatcher = MSApplication.CurrentMSApp.Dispatcher; ;

                        // The error box is queued at ApplicationIdle on the application dispatcher
                        // rather than shown inline. The early return skips both the modification
                        // and the names-changed event.
                        dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                            delegate
                            {
                                var caption = MSApplication.ApplicationName;
                                MSMessageBox.Show(LocalizersRegistry.Localize("InvalidTableName"), caption, MSMessageBoxButton.OK, MSMessageBoxImage.Error);
                            }));
                        return;
                    }
                    else
                        ExcelLib.ModifyName(data, modifiedData);
                }
                else
                    ExcelLib.ModifyName(data, modifiedData);
            }
            else
            {
                // A new name is passed to ExcelLib with no local validation.
                ExcelLib.AddName(GetModifiedData());
            }

            // This event is raised after an add or a modify, but not after a rejected table name.
            GlobalControlEvents.OnDefinedNamesChanged(this, EventArgs.Empty);
        }

        protected void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        private List<string> InitScopes()
        {
            List<string> res = new List<string>();
            res.Add(LocalizersRegistry.Localize("Workbook"));

            foreach (SheetTabItem sheetTabItem in ViewModelsFactory.SheetsViewModel.SheetNames)
            {
                res.Add(sheetTabItem.Name);
            }

            // Only fills a missing selection; a scope the constructor sets after this runs
            // replaces it.
            if (string.IsNullOrEmpty(selectedScope))
            {
                this.SelectedScope = res[0];
            }

            return res;
        }

        #endregion
    }
}
