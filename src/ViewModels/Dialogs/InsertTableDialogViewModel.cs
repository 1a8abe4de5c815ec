/*
 * Backs a dialog that turns a typed range into a table, optionally treating its first row as
 * headers. ApplyChanges passes the range and header flag to ExcelLib and announces the
 * defined-name change. When ExcelLib then reports a non-negative current table index, it enables
 * and opens the table formatting sidebar and raises a selection change.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using ExcelLibInterop;
using MSAppNS;
using Spreadsheet.EventSources;
using Spreadsheet.Services;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class InsertTableDialogViewModel : INotifyPropertyChanged
    {
        private string table_range;
        public string TableRange
        {
            get { return table_range; }
            set
            {
                if (table_range != value)
                {
                    table_range = value;
                    RaisePropertyChanged(nameof(TableRange));
                }
            }
        }

        private bool has_headers;
        public bool HasHeaders
        {
            get { return has_headers; }
            set
            {
                if (has_headers != value)
                {
                    has_headers = value;
                    RaisePropertyChanged(nameof(HasHeaders));
                }
            }
        }

        private ICommand cmdApplyChanges;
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

        public event PropertyChangedEventHandler PropertyChanged;

        private void DoApplyChanges()
        {
            // No validation happens here; the bound range text goes to ExcelLib as it is.
            ExcelLib.InsertTable(TableRange, HasHeaders);
            GlobalControlEvents.OnDefinedNamesChanged(this, EventArgs.Empty);
            // The names event is raised before the table index is read, and a negative index skips
            // all three sidebar steps.
            int curr_table = ExcelLib.GetTablePropsAndIndex().index;
            if (curr_table > -1)
            {
                // The sidebar view model is enabled before the sidebar is shown, and the selection
                // event is raised last, after the sidebar is open.
                ViewModelsFactory.FormatTableSideBarViewModel.IsEnabled = true;
                SideBarsService.ShowSideBar("FormatTableSideBar", MSAppNS.SideBarPosition.Left);
                GlobalControlEvents.OnSelectionDidChanged(this, new SelectionChangedEventArgs(true, false));
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
