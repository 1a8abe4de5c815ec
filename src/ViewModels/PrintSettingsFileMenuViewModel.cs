/*
 * Prints sheets by exporting them to a temporary XPS file and passing that file to the base
 * class's PrintXPS. PrintCore marks the main model busy, turns the selected pages into ranges, and
 * starts Export. Busy is cleared at idle priority once Export completes, or straight away if the
 * page ranges cannot be converted. Export waits on the tracker's completion source, and the file
 * goes to the printer only if that result is true.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Localization;
using Spreadsheet.ProgressTrackers;
using ExcelLibInterop;
using Spreadsheet.LibAsyncs;
using MobiSystems.Logging;

namespace Spreadsheet.ViewModels
{
    public class PrintSettingsFileMenuViewModel : SpreadsheetPrintSettingsFileMenuViewModel
    {
        public PrintSettingsFileMenuViewModel(PageSetupUIOptions options) : base(options) { }

        private async Task Export()
        {
            Log.WriteRelease("Sheets Printing", "Start Export");

            var tracker = new AsyncTaskCallbackPrinting(new PrintProgressTrackerWithDialog(LocalizersRegistry.Localize("PageSetupDialog_Print")));
            _tracker = tracker;
            string tempPath = System.IO.Path.GetTempPath();
            string tempFileName = System.IO.Path.GetRandomFileName();
            // A random file name in the user's temp folder with an .xps extension.
            string tempfile = System.IO.Path.Combine(tempPath, tempFileName + ".xps");
            // The export is flagged as an export exactly when this is not a print job.
            opt.IsExporting = !IsPrinting;
            ExcelLib.ExportToXPSFile(tempfile, opt, _tracker);

            // ExportToXPSFile reports back through the tracker, and this awaits the tracker's
            // boolean result.
            bool exportResult = await tracker.taskCompletionSource.Task;

            Log.WriteRelease("Sheets Printing", "Export finished with result {0}", exportResult);

            if (exportResult)
            {
                string name = string.Empty;
                // The document's file name is passed to PrintXPS; it stays empty if the main
                // window's DataContext is not an OfficeDocumentViewModel.
                var officeDocumentViewModel = MSAppNS.MSApplication.Current.MainWindow.DataContext as MSAppNS.OfficeDocumentViewModel;
                if (officeDocumentViewModel != null)
                {
                    name = officeDocumentViewModel.CurrentFile.FileName;
                }

                Log.WriteRelease("Sheets Printing", "Sending file to printer");
                await PrintXPS(name, tempfile, this);
                Log.WriteRelease("Sheets Printing", "Finished sending file to printer");
            }
        }

        public override Task PrintCore()
        {
            ViewModelsFactory.MainModel.Busy = true;
            System.Collections.Generic.List<Tuple<int, int>> printRanges = new System.Collections.Generic.List<Tuple<int, int>>();
            try
            {
                printRanges = ConvertPrintPages(GetPrintWhatPages(), GetNumberOfPages());
            }
            catch (ArgumentException)
            {
                ViewModelsFactory.MainModel.Busy = false;
                // When ArgumentException is thrown this returns null rather than a Task, so
                // callers must check for null before awaiting.
                return null;
            }

            opt.PrintRanges = printRanges;

            // ContinueWith runs whether Export succeeds or faults, so Busy is reset on the
            // dispatcher in both cases.
            return Export().ContinueWith((ct) =>
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    ViewModelsFactory.MainModel.Busy = false;
                }));
            });
        }
    }
}
