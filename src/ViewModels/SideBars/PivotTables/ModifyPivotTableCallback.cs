/*
 * Wraps another AsyncTaskCallback for a pivot table edit and passes Start, Progress and End
 * through to it. When End reports failure, the side bar is reloaded from ExcelLib's current build
 * data on the UI thread, undoing the edits that were not applied.
 */
using ExcelLibInterop;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    public class ModifyPivotTableCallback : AsyncTaskCallback
    {
        AsyncTaskCallback _parent;
        FieldsViewModel _fieldsVm;

        public int Error { get; private set; }

        public ModifyPivotTableCallback(AsyncTaskCallback parent, FieldsViewModel fieldsVm)
        {
            _parent = parent;
            _fieldsVm = fieldsVm;
        }

        public void End(bool result)
        {
            // The reload is queued, so the wrapped End runs before it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                if (!result)
                    _fieldsVm.UpdateFromModel(ExcelLib.GetSelectedPivotBuildData());
            }));

            _parent.End(result);
        }

        public ProgressBar Progress()
        {
            return _parent.Progress();
        }

        public bool Start()
        {
            return _parent.Start();
        }

        public void SetError(int error)
        {
            this.Error = error;
        }
    }
}
