// Stand-in for the spreadsheet engine interop (ExcelAppCommon.Graphics): the document viewer the engine calls back.
using System.Windows.Media.Imaging;
using ExcelLibInterop;

namespace ExcelAppCommon.Graphics
{
    public abstract class Viewer
    {
        public abstract int SelectedSheet { get; set; }
        public abstract void addDrawablesToActiveSheet();
        public abstract void allowSave(bool allow);
        public abstract void analyticsLogAddName();
        public abstract void analyticsLogDeleteName();
        public abstract void analyticsLogModifyName();
        public abstract void analyticsLogFilterAction(bool addFilter);
        public abstract void analyticsLogOpenChart(int chartType);
        public abstract void analyticsLogDocLoadedProps(LoadedDocumentData data);
        public abstract void analyticsLogInsertPivotTable();
        public abstract void cfRulesChanged();
        public abstract void chartInserted(int chartIndex);
        public abstract void chartRemoved(int chartIndex);
        public abstract void redrawChart(int chartIndex);
        public abstract void closeSheet(int index);
        public abstract void insertSheet(int index, string name);
        public abstract void renameSheet(int index, string name);
        public abstract void commandDidExecute(int cmdType);
        public abstract void documentModified(int numExecutes);
        public abstract string getLocalizedString(string key);
        public abstract void reportError(string message, string title);
        public abstract void getPropsForLoadedFile(ref string path, ref string displayName);
        public abstract void getCurrentFileProps(ref string a_fpath, ref string a_fname);
        public abstract int getPropsForSaveFile(ref string path);
        public abstract void setPropsForLoadedFile(string path, string displayName, int fileFormat, bool isNewFile, int size);
        public abstract void setLoadedFormat(int fileFormat);
        public abstract int setPropsForSaveFile(string path, int fileFormat);
        public abstract void imageInserted(int imgIndex);
        public abstract void imagePositionChanged(int imgIndex);
        public abstract void imageRemoved(int imgIndex);
        public abstract void imageRotationChanged(int imgIndex, int angle);
        public abstract bool centerActiveCell();
        public abstract void makeSelectionVisible();
        public abstract void makeSelectionVisible(TableSelection selection);
        public abstract void makeShapesVisible();
        public abstract void recalculateSelectionRect();
        public abstract void recreateSheetsScrollBar();
        public abstract void redrawViewItem(CellAddress cell);
        public abstract void refreshTable();
        public abstract void refreshButtons();
        public abstract void setBarFieldStringAndRefresh(string txt, bool bRefreshUI);
        public abstract void updateBarFieldString();
        public abstract bool setSelection(TableSelection sel, bool refreshInlineEdit);
        public abstract void showHeaders(bool show);
        public abstract void toggleCloseSheetVisibility(bool visible);
        public abstract void updateDrawingsPositions();
        public abstract void updateTablePropsAndRefresh(bool recalcSheetSize);
        public abstract int showMessage(int messageIndex);
        public abstract BitmapImage getResourceImage(string key);
        public abstract PasswordProviderBase getPasswordProvider();
        public abstract void addedDataValidation();
        public abstract void cellsReplaced(int NumberOfReplacemnts);
        public abstract void askQuestion(string message, string title, EQuestionButtons buttons, NBIntAsyncResult res);
        public abstract void showValidationError(int errorType, string title, string message, string failed_text, NBBoolAsyncResult res);
        public abstract void structuredTableChanged(int table_index);
        public abstract void activeSheetTabColorChanged();
        public abstract void activeSheetProtectionChanged();
        public abstract bool isLoadedHtmlTableWithExcelExt();
        public abstract void setLoadedHtmlTableWithExcelExt(bool val);
        public abstract void executeOnMainThread(MainThreadTask task);
        public abstract void setAutoSumFormula(string formula);
    }
}
