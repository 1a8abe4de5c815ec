/*
 * Implements the Viewer callbacks on top of WPF. Each one redraws excelView, raises a
 * GlobalControlEvents event, updates a view model or shows a message box or dialog. Many callbacks
 * queue their work on Application.Current.Dispatcher with BeginInvoke, so the effect happens after
 * the call returns; the rest run on the calling thread. The class keeps the current file's state
 * (fileName, format, fpath, fname, isHtmlFile): the setPropsFor... methods store it and the
 * getPropsFor... and getCurrentFileProps methods read it back. askQuestion and showValidationError
 * return before the user answers, and hand the answer back later through the result object they
 * were given.
 */
using ExcelApp;
using ExcelAppCommon.Graphics;
using ExcelLibInterop;
using MSAppNS;
using MSAppNS.ViewModels;
using OfficeSuite;
using OfficeSuite.Localization;
using Spreadsheet.Services;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.Views;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Spreadsheet.EventSources
{
    class ExcelViewerBridge : Viewer
    {
        internal bool modified;
        /// <summary>
        /// Path stored by setPropsForLoadedFile and setPropsForSaveFile, and handed back by
        /// getPropsForLoadedFile and getPropsForSaveFile.
        /// </summary>
        internal String fileName;
        /// <summary>
        /// File format code paired with fileName; getPropsForSaveFile returns it, and
        /// setLoadedFormat replaces it only when the value differs.
        /// </summary>
        internal int format;
        internal int selectedSheet = -1;
        /// <summary>
        /// Written only through allowSave.
        /// </summary>
        internal bool m_allowSave = false;
        /// <summary>
        /// View redrawn by the refresh callbacks; most calls use ?., so when it is null the redraw
        /// is skipped without an error.
        /// </summary>
        internal ExcelView excelView = null;
        /// <summary>
        /// Read and written only through isLoadedHtmlTableWithExcelExt and
        /// setLoadedHtmlTableWithExcelExt.
        /// </summary>
        internal bool isHtmlFile = false;
        /// <summary>
        /// Folder prefix and file name of the current document, filled in by updateCurrentFilename
        /// and read by getCurrentFileProps.
        /// </summary>
        internal String fpath;
        internal String fname;

        /// <summary>
        /// Holds no local state: both get and set go straight to the sheets view model.
        /// </summary>
        public override int SelectedSheet
        {
            get => ViewModelsFactory.SheetsViewModel.SelectedSheet;          
            set
            {                
                ViewModelsFactory.SheetsViewModel.ChangeSelectedSheet(value);
            }
        }
        override public void addDrawablesToActiveSheet()
        {
        }


        internal ExcelViewerBridge(ExcelView view)
        {
            excelView = view;
        }
        override public void allowSave(bool allow)
        {
            m_allowSave = allow;
        }

        public override void analyticsLogAddName()
        {
            
        }

        public override void analyticsLogDeleteName()
        {
            
        }

        public override void analyticsLogFilterAction(bool addFilter)
        {
            
        }

        public override void analyticsLogOpenChart(int chartType)
        {
            
        }

        public override void analyticsLogModifyName()
        {
            
        }

        /// <summary>
        /// Does nothing when ExcelLib.baseView is null. Otherwise it clears the conditional-format
        /// cache before the redraw and the event, so neither one works from formats cached under
        /// the old rules; all of this runs on the calling thread.
        /// </summary>
        override public void cfRulesChanged()
        {
            if (ExcelLib.baseView != null)
            {
                ExcelLib.baseView.clearCFCache();
                excelView.UpdateDisplay(ExcelView.RenderReason.TableAndSelectionChanged);
                GlobalControlEvents.OnConditionalFormatsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Redraws at once on the calling thread, while chartRemoved queues its redraw on the
        /// dispatcher.
        /// </summary>
        override public void chartInserted(int chartIndex)
        {            
            refreshTable();            
        }

        /// <summary>
        /// The redraw and the OnObjectRemoved event share one queued action, so listeners run after
        /// the table has been redrawn.
        /// </summary>
        override public void chartRemoved(int chartIndex)
        {            
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {                    
                    // Code to run on the GUI thread.
                    refreshTable();
                    GlobalControlEvents.OnObjectRemoved(this, chartIndex);
                }));
        }

        override public void closeSheet(int index)
        {
            
        }

        override public void commandDidExecute(int cmdType)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    // Code to run on the GUI thread.                                        
                    GlobalControlEvents.OnCommandDidExecute(this, cmdType);
                }));
        }

        /// <summary>
        /// Raised at once on the calling thread and passes the count of executed operations to
        /// listeners.
        /// </summary>
        override public void documentModified(int numExecutes)
        {
            GlobalControlEvents.OnDocumentModified(this, new DocumentModifiedEventArgs() { numberOfOperations = numExecutes });
        }

        override public string getLocalizedString(string key)
        {
            return LocalizersRegistry.Localize(key);
        }

        /// <summary>
        /// Off the dispatcher thread, the error event is queued and this method returns before any
        /// handler runs. On the dispatcher thread, handlers run before it returns. The event
        /// arguments are the same in both cases.
        /// </summary>
        override public void reportError(string message, string title)
        {
            if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
            {
                Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal, new Action(() =>
                    {
                        // Code to run on the GUI thread.    
                        GlobalControlEvents.OnExcelError(this, new ExcelErrorEventArgs { Message = message, Title = title });
                    }));

                return;
            }

            GlobalControlEvents.OnExcelError(this, new ExcelErrorEventArgs { Message = message, Title = title });
        }

        /// <summary>
        /// The display name comes from MainModel.DocumentName, not from the fname field.
        /// </summary>
        override public void getPropsForLoadedFile(ref string path, ref string displayName)
        {
            path = fileName;
            displayName = ViewModelsFactory.MainModel.DocumentName;
        }

        override public void getCurrentFileProps(ref string a_fpath, ref string a_fname)
        {
            // On the interface thread fpath and fname are refreshed before they are read. From any
            // other thread the refresh is only queued, as in reportError, so the out values can
            // still hold earlier results.
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                updateCurrentFilename();
            }
            else
            {
                setCurrentFilename();
            }
            a_fpath = fpath;
            a_fname = fname;
        }

        /// <summary>
        /// The path is returned through the ref parameter and the format code as the return value.
        /// </summary>
        override public int getPropsForSaveFile(ref string path)
        {
            path = fileName;
            return format;
        }

        override public void imageInserted(int imgIndex)
        {
            refreshTable();            
        }

        /// <summary>
        /// Redraws first, on the calling thread, so position listeners run after the table is up to
        /// date.
        /// </summary>
        override public void imagePositionChanged(int imgIndex)
        {
            refreshTable();
            GlobalControlEvents.OnObjectPositionChanged(this, imgIndex);
        }

        override public void imageRemoved(int imgIndex)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    // Code to run on the GUI thread.
                    refreshTable();
                    GlobalControlEvents.OnObjectRemoved(this, imgIndex);
                }));
        }

        /// <summary>
        /// Passes the angle to ExcelLib before the redraw and before listeners are told.
        /// </summary>
        override public void imageRotationChanged(int imgIndex, int angle)
        {
            ExcelLib.SetObjectRotation(imgIndex, angle);
            refreshTable();
            GlobalControlEvents.OnObjectRotatitionChanged(this, imgIndex);
        }

        /// <summary>
        /// Queued, so the sheets view model gets the new sheet after this call returns.
        /// </summary>
        override public void insertSheet(int index, string name)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    // Code to run on the GUI thread.
                    ViewModelsFactory.SheetsViewModel.InsertSheet(index, name);
                }));
        }

        /// <summary>
        /// Needs ExcelLib.baseView to be set, as do the other direct baseView calls below; there is
        /// no null check here.
        /// </summary>
        override public bool centerActiveCell()
        {
            return ExcelLib.baseView.centerActiveCell();
        }

        override public void makeSelectionVisible()
        {
            ExcelLib.baseView.makeSelectionVisible();
        }

        override public void recalculateSelectionRect()
        {
            excelView?.recalculateSelectionRect();
        }

        /// <summary>
        /// ApplicationIdle is a lower priority than Normal, so pending Normal work, such as a
        /// queued insertSheet, runs before listeners rebuild the sheet tabs.
        /// </summary>
        override public void recreateSheetsScrollBar()
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle, new Action(() =>
                 {
                     GlobalControlEvents.OnSheetsChanged(this, EventArgs.Empty);
                 }));
        }

        /// <summary>
        /// Queued at ApplicationIdle, like recreateSheetsScrollBar, so the chart is redrawn after
        /// pending Normal-priority work.
        /// </summary>
        override public void redrawChart(int chartIndex)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    excelView?.UpdateDisplay(ExcelView.RenderReason.DrawingObjectChanged);
                    GlobalControlEvents.OnSelectedObjectNeedsRedraw(this, new IntEventArgs(chartIndex));
                }));
        }

        /// <summary>
        /// Redraws the whole table with TableAndSelectionChanged; the cell argument does not narrow
        /// the redraw.
        /// </summary>
        override public void redrawViewItem(CellAddress cell)
        {
            excelView?.UpdateDisplay(ExcelView.RenderReason.TableAndSelectionChanged);
        }

        /// <summary>
        /// Shared redraw used by the chart and image callbacks.
        /// </summary>
        override public void refreshTable()
        {
            excelView?.UpdateDisplay(ExcelView.RenderReason.TableAndSelectionChanged);
        }        

        override public void renameSheet(int index, string name)
        {            
            
        }

        override public void setBarFieldStringAndRefresh(string txt, bool bRefreshUI)
        {
            // The second argument is always false here.
            ViewModelsFactory.FormulaBoxViewModel.SetFormulaText(txt, false);


        }

        /// <summary>
        /// Runs asynchronously at Background priority, so fpath and fname are not yet updated when
        /// this method returns. Callers reading them immediately after may see the values from the
        /// previous run; getCurrentFileProps refreshes them at once when it runs on the interface
        /// thread.
        /// </summary>
        void setCurrentFilename()
        {
            Application.Current.Dispatcher.BeginInvoke(
               DispatcherPriority.Background, new Action(updateCurrentFilename));
        }

        /// <summary>
        /// Touches MainWindow, so it must run on the dispatcher thread; getCurrentFileProps calls
        /// it directly only there. With no document it leaves fpath and fname unchanged. With a
        /// document it turns fpath into a folder prefix that ends in a separator.
        /// </summary>
        private void updateCurrentFilename()
        {
            OfficeWindowViewModel mainWin = ((MSApplication)MSAppNS.MSApplication.Current).MainWindow.DataContext as OfficeWindowViewModel;
            if (mainWin?.Document != null)
            {
                fpath = mainWin.Document.CurrentFile.FilePath;
                fname = mainWin.Document.CurrentFile.FileName;
                // If either value is empty, the raw values are kept as they are.
                if (!string.IsNullOrEmpty(fpath) && !string.IsNullOrEmpty(fname))
                {
                    // Removes the name and keeps the separator before it, for example
                    // "C:\Docs\Book.xlsx" with "Book.xlsx" gives "C:\Docs\". The checks run in
                    // order, so a path containing both ">" and "\" gets " > ".
                    if (fpath.EndsWith(fname))
                        fpath = fpath.Substring(0, fpath.Length - fname.Length);
                    else if (fpath.Contains(">"))
                    {
                        // TrimEnd lets "Cloud > " count as already ending in ">", so no second
                        // separator is added; "Cloud > Docs" becomes "Cloud > Docs > ".
                        if (!fpath.TrimEnd().EndsWith(">"))
                            fpath = fpath + " > ";
                    }
                    else if (fpath.Contains("\\"))
                    {
                        // For example "C:\Docs" becomes "C:\Docs\".
                        if (!fpath.TrimEnd().EndsWith("\\"))
                            fpath = fpath + "\\";
                    }
                    else if (fpath.Contains("/"))
                    {
                        if (!fpath.TrimEnd().EndsWith("/"))
                            fpath = fpath + "/";
                    }
                }
            }
        }

        /// <summary>
        /// Stores the path and format and sets the file extension at once; the fpath and fname
        /// refresh is only queued and happens later.
        /// </summary>
        override public void setPropsForLoadedFile(string path, string displayName, int fileFormat, bool isNewFile, int size)
        {            
            fileName = path;
            format = fileFormat;            
            ViewModelsFactory.MainModel.FileExtension = ExcelUtils.FileTypeToFileExt(fileFormat);
            setCurrentFilename();            
        }

        /// <summary>
        /// When the format changes, only the format and the file extension are updated; fileName
        /// stays as it was.
        /// </summary>
        override public void setLoadedFormat(int fileFormat)
        {
            if (format != fileFormat)
            {
                format = fileFormat;
                ViewModelsFactory.MainModel.FileExtension = ExcelUtils.FileTypeToFileExt(fileFormat);
            }   
        }

        /// <summary>
        /// Unlike setPropsForLoadedFile, this leaves MainModel.FileExtension unchanged. It always
        /// returns 0.
        /// </summary>
        override public int setPropsForSaveFile(string path, int fileFormat)
        {            
            fileName = path;
            format = fileFormat;

            setCurrentFilename();

            return 0;
        }

        /// <summary>
        /// Always passes true to baseView.setSelection, scrolls the selection into view and raises
        /// SelectionChanged(true, true); it returns baseView.setSelection's result.
        /// </summary>
        override public bool setSelection(TableSelection sel, bool refreshInlineEdit)
        {
            bool ret = ExcelLib.baseView.setSelection(sel, true);
            ExcelLib.baseView.makeSelectionVisible();
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
            return ret;
        }

        override public void showHeaders(bool show)
        {
            ExcelLib.baseView.showHeaders(show);
        }

        override public void toggleCloseSheetVisibility(bool visible)
        {
        }

        /// <summary>
        /// While QuickTextToColumsViewModel.IsCommandExecuting is true, no SelectionChanged event
        /// is raised; instead the active cell's formula is written straight into the formula box.
        /// </summary>
        override public void updateBarFieldString()
        {
            if (!ViewModels.QuickTextToColumsViewModel.IsCommandExecuting)
                GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, false));
            else
                ViewModelsFactory.FormulaBoxViewModel.FormulaText = ExcelLib.GetCellFormulaValue(ExcelLib.ActiveRange.ActiveCell);


        }

        override public void updateDrawingsPositions()
        {
        }

        /// <summary>
        /// The optional sheet-size recalculation runs first, then the scroll, freeze and selection
        /// updates, and only after those the event and the redraw, so both see the updated state.
        /// </summary>
        override public void updateTablePropsAndRefresh(bool recalcSheetSize)
        {
            if (recalcSheetSize)
                ExcelLib.baseView.recalculateSheetSize();
            ExcelLib.baseView.updateScrollAndFreeze();
            ExcelLib.baseView.recalculateSelection();
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
            excelView?.UpdateDisplay(ExcelView.RenderReason.TableAndSelectionChanged);
        }

        override public void makeSelectionVisible(TableSelection selection)
        {
            ExcelLib.baseView.makeSelectionVisible(selection);
        }

        override public void makeShapesVisible()
        {
            ExcelLib.baseView.makeShapesVisible();
        }

        override public void refreshButtons()
        {
            GlobalControlEvents.OnUpdateButtons(this, EventArgs.Empty);
        }
        override public int showMessage(int messageIndex)
        {
            return MessageService.ShowMessage(messageIndex);
        }
        override public BitmapImage getResourceImage(string key)
        {
            return Application.Current.Resources.Image(key);
        }
        /// <summary>
        /// Returns a new provider on every call.
        /// </summary>
        override public PasswordProviderBase getPasswordProvider()
        {
            return new PasswordProvider();
        }
        override public void addedDataValidation()
        {
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
        }
        /// <summary>
        /// Queued on the dispatcher. A count of 0 shows a fixed message; any other count is
        /// formatted into the localized text, for example 3 becomes that text with 3 filled in.
        /// </summary>
        override public void cellsReplaced(int NumberOfReplacemnts)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    if (NumberOfReplacemnts == 0)
                    {                                                
                        MSMessageBox.Show(LocalizersRegistry.Localize("SheetsDidntReplaceAnything"));
                    }
                    else
                    {
                       MSMessageBox.Show(string.Format(LocalizersRegistry.Localize("SheetsNumberOfrReplacements"), NumberOfReplacemnts));
                    }                    
                }));
        }
        /// <summary>
        /// An empty or null title becomes the application name. The method returns before the user
        /// answers: the box is shown on the dispatcher and the answer goes to res.
        /// </summary>
        override public void askQuestion(string message, string title, EQuestionButtons buttons, NBIntAsyncResult res)
        {            
            if (string.IsNullOrEmpty(title))
                title = MSApplication.ApplicationName;
            // Any EQuestionButtons value not matched below keeps the OK button.
            MSMessageBoxButton btn = MSMessageBoxButton.OK;
            switch (buttons)
            {
                case EQuestionButtons.Ok:
                    btn = MSMessageBoxButton.OK;
                    break;
                case EQuestionButtons.OkCancel:
                    btn = MSMessageBoxButton.OKCancel;
                    break;
                case EQuestionButtons.YesNo:
                    btn = MSMessageBoxButton.YesNo;
                    break;
                case EQuestionButtons.YesNoCancel:
                    btn = MSMessageBoxButton.YesNoCancel;
                    break;
            }

            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    // Every result other than OK, Yes or No, Cancel included, is reported as
                    // Cancel.
                    switch (MSMessageBox.Show(message, title, btn))
                    {
                        case MSMessageBoxResult.Cancel:
                            res.SetResult(ExcelLibInterop.EMessageBoxResult.Cancel);
                            break;
                        case MSMessageBoxResult.OK:
                            res.SetResult(ExcelLibInterop.EMessageBoxResult.OK);
                            break;
                        case MSMessageBoxResult.Yes:
                            res.SetResult(ExcelLibInterop.EMessageBoxResult.Yes);
                            break;
                        case MSMessageBoxResult.No:
                            res.SetResult(ExcelLibInterop.EMessageBoxResult.No);
                            break;
                        default:
                            res.SetResult(ExcelLibInterop.EMessageBoxResult.Cancel);
                            break;
                    }

                }));
        }
        /// <summary>
        /// Queued on the dispatcher. res gets the dialog's CancelChanges value after
        /// DialogService.ShowDialog returns, and editing is updated only after that.
        /// </summary>
        override public void showValidationError(int errorType, string title, string message, string failed_text, NBBoolAsyncResult res)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                var valErrDialogViewModel = new ValidationErrorDialogViewModel(errorType, title, message, failed_text);
                ValidationErrorDialog dlg = new ValidationErrorDialog();
                dlg.DataContext = valErrDialogViewModel;
                DialogService.ShowDialog(dlg);
                res.SetResult(valErrDialogViewModel.CancelChanges);
                ViewModelsFactory.DocumentViewModel.UpdateEditing();
            }));
        }

        /// <summary>
        /// Queued on the dispatcher, so listeners run after this call returns.
        /// </summary>
        override public void structuredTableChanged(int table_index)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    GlobalControlEvents.OnStructuredTableChanged(this, new IntEventArgs(table_index));
                }));
        }

        /// <summary>
        /// Queued on the dispatcher at Normal priority.
        /// </summary>
        override public void activeSheetTabColorChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    GlobalControlEvents.OnActiveSheetColorChanged(this, EventArgs.Empty);
                }));
        }

        override public bool isLoadedHtmlTableWithExcelExt()
        {
            return isHtmlFile;
        }

        override public void setLoadedHtmlTableWithExcelExt(bool val)
        {
            isHtmlFile = val;
        }

        /// <summary>
        /// Queued on the dispatcher at Normal priority.
        /// </summary>
        override public void activeSheetProtectionChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    GlobalControlEvents.OnActiveSheetProtectionChanged(this, EventArgs.Empty);
                }));
        }

        public override void analyticsLogDocLoadedProps(LoadedDocumentData data)
        {
            
        }

        public override void analyticsLogInsertPivotTable()
        {
            
        }

        /// <summary>
        /// Returns before the task runs. An exception thrown by task.Run is raised on the
        /// dispatcher thread, not to the caller.
        /// </summary>
        public override void executeOnMainThread(MainThreadTask task)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    task.Run();
                }));
        }

        /// <summary>
        /// Queued. A missing closing parenthesis is added, for example "=SUM(A1:A5" becomes
        /// "=SUM(A1:A5)". A null or empty formula is passed to the command unchanged.
        /// </summary>
        public override void setAutoSumFormula(string formula)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new Action(() =>
                {
                    if (!string.IsNullOrEmpty(formula) && !formula.EndsWith(")"))
                        formula += ")";

                    ExcelApp.ExcelCommands.InsertAutoSumFunction.Execute(formula, null);
                }));
        }
    }
}
