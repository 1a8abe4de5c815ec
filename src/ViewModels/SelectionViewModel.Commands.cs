/*
 * Handles the commands that act on the cell selection: whether each may run and what it does.
 * Every can-execute check goes through Gate, which starts from the document's shared check and
 * then requires this model to be enabled and a document to be open. Allow adds one library query,
 * asked only when the gate passes. Most handlers call one library operation and then Changed. Copy
 * and cut store copyObject and copyAddress; a later whole paste of a cut uses them to clear the
 * source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ExcelApp;
using ExcelLibInterop;
using ExcelLibInterop.WpfPort;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Dialogs;
using MediaColor = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Command handlers on the cell selection. Every check starts from the document's shared gate
    /// (no long operation, no argument browsing, no formula box editing); a structural change
    /// announces an updated selection afterwards so cached geometry and the ribbon refresh.
    /// </summary>
    public partial class SelectionViewModel
    {
        #region Helpers

        /// <summary>
        /// Sets e.CanExecute from the document-wide check first, then narrows it. The result is
        /// true only when that check passed, this model is Enabled and the library holds a
        /// document.
        /// </summary>
        bool Gate(object sender, CanExecuteRoutedEventArgs e)
        {
            ViewModelsFactory.DocumentViewModel.CommonCanExecute(sender, e);
            return e.CanExecute && Enabled && ExcelLib.HasDocument;
        }

        void Allow(object sender, CanExecuteRoutedEventArgs e, Func<bool> check)
        {
            // && short-circuits, so the library query in check is not called when the gate fails,
            // for example with no document open.
            e.CanExecute = Gate(sender, e) && check();
        }

        void Changed()
        {
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
        }

        /// <summary>
        /// Sets the model before showing, so the dialog's bindings see it from the start. Callers
        /// act only on true; false and null both count as cancelled.
        /// </summary>
        static bool? ShowDialog(Window dialog, object model, object sender)
        {
            dialog.DataContext = model;
            return DialogService.ShowDialog(dialog, sender);
        }

        /// <summary>
        /// Whether the library still holds a copy or cut range from this document.
        /// </summary>
        static bool HasInternalCopy() => ExcelLib.hasCopyCutRange(false);

        /// <summary>
        /// Offers paste for the same three sources that Paste tries, in the same order: a copy from
        /// this document, Unicode text, then an image.
        /// </summary>
        static bool HasClipboardContent() =>
            HasInternalCopy() || ExcelClipboard.containsText(TextDataFormat.UnicodeText) || ExcelClipboard.containsImage();

        #endregion

        #region General

        /// <summary>
        /// The gate alone, for commands that need no further condition.
        /// </summary>
        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Gate(sender, e);
        }

        /// <summary>
        /// Enter on the sheet moves the active cell the way the view is set up to; with Shift it
        /// moves back.
        /// </summary>
        internal void DoProcessEnterKey(object sender, ExecutedRoutedEventArgs e)
        {
            // The flag test holds with other modifiers down too, so Ctrl+Shift+Enter still moves
            // back.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                ExcelCommands.MoveCellOnShiftEnterKey.Execute(e.Parameter, null);
            else
                ExcelCommands.MoveCellOnEnterKey.Execute(e.Parameter, null);
        }

        /// <summary>
        /// Reached only when cell formatting declines the colour, that is for a selected shape.
        /// </summary>
        internal void DoSetFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a colour parameter counts, and only while a shape editor is shown; anything
            // else is ignored.
            if (e.Parameter is MediaColor color && ShapeEditorVisible == Visibility.Visible && ExcelShapeEditorViewModel != null)
                ExcelShapeEditorViewModel.LastUsedCellColor = color;
        }

        internal void CanGotoCell(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanGotoCell);

        internal void CanInsertFunction(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanInsertFunction);

        internal void DoSelectionEnclosedByEmptyCells(object sender, ExecutedRoutedEventArgs e)
        {
            // Selecting the current region changes the selection, so Changed follows.
            ExcelLib.SelectCurrentRegion();
            Changed();
        }

        internal void DoFindNextShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            // The find command is asked with the same argument it runs with, so the shortcut does
            // nothing while find cannot run.
            ICommand find = ViewModelsFactory.FindAndReplaceViewModel.FindCommand;
            if (find.CanExecute("true"))
                find.Execute("true");
        }

        internal void CanDoFormatButton(object sender, CanExecuteRoutedEventArgs e) => CommonCanExecute(sender, e);

        #endregion

        #region Rows, columns and cells

        internal void CanMergeAndCenter(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanApplyCellFormat);

        internal void DoToggleMergeAndSplit(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes the opposite of HasMerged, so the same command switches the selection between
            // the two states.
            ExcelLib.MergeCells(!HasMerged);
            Changed();
        }

        /// <summary>
        /// Fitting, hiding and sizing rows and columns all hang on the same library query,
        /// CanResizeRowColumn.
        /// </summary>
        internal void CanAutoFitColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanResizeRowColumn);

        internal void CanAutoFitRows(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanResizeRowColumn);

        /// <summary>
        /// A double-click on a header border passes that column's index: the column is fitted and
        /// the selection kept.
        /// </summary>
        internal void DoAutoFitSelectedColumns(object sender, ExecutedRoutedEventArgs e)
        {
            // Saved so that a header double-click, which selects one column, can put the user's
            // selection back.
            var selection = ExcelLib.ActiveRange;
            if (e.Parameter is int col)
            {
                // For example, col 2 gives the address of that column's cell in row 0. If it reads
                // "C1", trimming the trailing 1 leaves "C", and the range becomes "C:C".
                string name = new ExcelRange(new CellAddress(0, col)).Address.TrimEnd('1');
                ExcelLib.ActiveRange = new ExcelRange(name + ":" + name);
            }
            ExcelLib.AutoFitColumns();
            // Restores only when an index was passed; a ribbon call fits the selection as it
            // stands.
            if (e.Parameter is int)
                ExcelLib.ActiveRange = selection;
            Changed();
        }

        internal void DoAutoFitSelectedRows(object sender, ExecutedRoutedEventArgs e)
        {
            var selection = ExcelLib.ActiveRange;
            // The index counts from 0 while row ranges count from 1, so row 3 selects "4:4".
            if (e.Parameter is int row)
                ExcelLib.ActiveRange = new ExcelRange((row + 1) + ":" + (row + 1));
            ExcelLib.AutoFitRows();
            if (e.Parameter is int)
                ExcelLib.ActiveRange = selection;
            Changed();
        }

        internal void CanHideRows(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanResizeRowColumn);

        internal void CanUnhideRows(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanResizeRowColumn);

        internal void CanHideColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanResizeRowColumn);

        internal void CanUnhideColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanResizeRowColumn);

        internal void DoHideRows(object sender, ExecutedRoutedEventArgs e) => HideRows(true);

        internal void DoUnhideRows(object sender, ExecutedRoutedEventArgs e) => HideRows(false);

        internal void DoHideColumns(object sender, ExecutedRoutedEventArgs e) => HideColumns(true);

        internal void DoUnHideColumns(object sender, ExecutedRoutedEventArgs e) => HideColumns(false);

        /// <summary>
        /// The same library call hides (true) or unhides (false); a Changed event follows either
        /// way.
        /// </summary>
        void HideRows(bool hide)
        {
            ExcelLib.HideRows(hide);
            Changed();
        }

        void HideColumns(bool hide)
        {
            ExcelLib.HideColumns(hide);
            Changed();
        }

        /// <summary>
        /// Every insert and delete check, including the split buttons, uses CanEditCell.
        /// </summary>
        internal void CanInsertCells(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanInsertRowsTop(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanInsertColumnsLeft(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanDeleteRows(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanDeleteColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanDeleteCells(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanDoInsertSplitButton(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanDoDeleteSplitButton(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void DoInsertCellsBottom(object sender, ExecutedRoutedEventArgs e) => InsertCells(true);

        internal void DoInsertCellsRight(object sender, ExecutedRoutedEventArgs e) => InsertCells(false);

        internal void DoInsertRowsTop(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.InsertRows();
            Changed();
        }

        internal void DoInsertColumnsLeft(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.InsertColumns();
            Changed();
        }

        internal void DoDeleteRows(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.DeleteRows();
            Changed();
        }

        internal void DoDeleteColumns(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.DeleteColumns();
            Changed();
        }

        internal void DoDeleteCellsLeft(object sender, ExecutedRoutedEventArgs e) => DeleteCells(false);

        internal void DoDeleteCellsUp(object sender, ExecutedRoutedEventArgs e) => DeleteCells(true);

        /// <summary>
        /// The split buttons act on whole rows or columns when those are selected, and otherwise
        /// shift cells down (insert) or up (delete).
        /// </summary>
        internal void DoInsertSplitButton(object sender, ExecutedRoutedEventArgs e)
        {
            // Entire rows are tested first, so a range that is both entire rows and entire columns
            // is handled as rows.
            if (ExcelLib.ActiveRange.IsEntireRow)
                DoInsertRowsTop(sender, e);
            else if (ExcelLib.ActiveRange.IsEntireColumn)
                DoInsertColumnsLeft(sender, e);
            else
                InsertCells(true);
        }

        internal void DoDeleteSplitButton(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelLib.ActiveRange.IsEntireRow)
                DoDeleteRows(sender, e);
            else if (ExcelLib.ActiveRange.IsEntireColumn)
                DoDeleteColumns(sender, e);
            else
                DeleteCells(true);
        }

        void InsertCells(bool shiftDown)
        {
            ExcelLib.InsertCells(shiftDown);
            Changed();
        }

        void DeleteCells(bool shiftUp)
        {
            ExcelLib.DeleteCells(shiftUp);
            Changed();
        }

        internal void CanSetRowHeight(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanResizeRowColumn);

        internal void CanSetColumnWidth(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanResizeRowColumn);

        internal void OnRowHeight(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog opens on the selection's current height. The new height is written, and
            // Changed raised, only when the dialog returns true.
            var model = new RowHeightDialogViewModel { Height = ExcelLib.GetSelectionRowHeight() };
            if (ShowDialog(new RowHeightDialog(), model, sender) == true)
            {
                ExcelLib.SetSelectionRowHeight(model.Height);
                Changed();
            }
        }

        internal void OnColumnWidth(object sender, ExecutedRoutedEventArgs e)
        {
            // Same flow as row height, with the selection's column width.
            var model = new ColumnSizeDialogViewModel { Width = ExcelLib.GetSelectionColumnWidth() };
            if (ShowDialog(new ColumnSizeDialog(), model, sender) == true)
            {
                ExcelLib.SetSelectionColumnWidth(model.Width);
                Changed();
            }
        }

        #endregion

        #region Clear

        internal void CanClearAll(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanClearContents(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void CanClearFormats(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanApplyCellFormat);

        /// <summary>
        /// Clearing hyperlinks also needs the selection to contain one.
        /// </summary>
        internal void CanClearHyperlinks(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, () => ExcelLib.CanEditCell() && ExcelLib.ContainsHyperlinks());

        internal void CanClearComments(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanSetComment);

        internal void DoClearAll(object sender, ExecutedRoutedEventArgs e)
        {
            // Runs the four single clears in this order and raises one Changed at the end instead
            // of one per step.
            ExcelLib.ClearContents();
            ExcelLib.ClearFormats();
            ExcelLib.ClearHyperlinks();
            ExcelLib.ClearComments();
            Changed();
        }

        internal void DoClearFormats(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ClearFormats();
            Changed();
        }

        internal void DoClearContents(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ClearContents();
            Changed();
        }

        internal void DoClearHyperlinks(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ClearHyperlinks();
            Changed();
        }

        internal void DoClearComments(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ClearComments();
            // Unlike the other clears, no selection change is raised; only HasActiveCellComment is
            // re-read by its bindings.
            OnPropertyChanged(nameof(HasActiveCellComment));
        }

        #endregion

        #region Copy and paste

        /// <summary>
        /// Copy needs only the gate. Cut also needs CanEditCell, because a whole paste of a cut
        /// clears its source.
        /// </summary>
        internal void CanCopy(object sender, CanExecuteRoutedEventArgs e) => CommonCanExecute(sender, e);

        internal void CanCut(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void DoCopy(object sender, ExecutedRoutedEventArgs e) => CopyToClipboard(false);

        internal void DoCut(object sender, ExecutedRoutedEventArgs e) => CopyToClipboard(true);

        /// <summary>
        /// Marks the selection as the copy range and puts a data object on the clipboard whose
        /// formats the library renders on demand.
        /// </summary>
        void CopyToClipboard(bool cut)
        {
            // Drops any earlier copy before the library marks the new copy range.
            DoClearClipboardObject();
            ExcelLib.setCopyCutRange(false);
            var copy = new ExcelCopyObject(cut);
            var data = new DataObject(copy);
            // The copy object learns its data object only when the clipboard accepted it.
            // copyObject and copyAddress are stored either way.
            if (ExcelClipboard.setDataObject(data))
                copy.setClipboardDataObject(data);
            copyObject = copy;
            // The absolute address with its sheet; ClearCutSource later splits off the sheet at
            // the last '!'.
            copyAddress = ExcelLib.ActiveRange.AbsoluteFullAddress;
        }

        internal void CanDoPaste(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, () => ExcelLib.CanEditCell() && HasClipboardContent());

        /// <summary>
        /// Needs a copy from this document whose data object is still current. Text or pictures
        /// from elsewhere do not qualify.
        /// </summary>
        internal void CanPasteSpecial(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, () => ExcelLib.CanEditCell() && copyObject?.isCurrent() == true && HasInternalCopy());

        internal void CanDoInsertPaste(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, () => ExcelLib.CanEditCell() && HasInternalCopy());

        internal void DoPasteNormal(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcAll);

        /// <summary>
        /// Keep-source and theme formatting paste the same components as a normal paste.
        /// </summary>
        internal void DoPasteKeepSourceFormatting(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcAll);

        internal void DoPasteUseThemeFormatting(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcAll);

        /// <summary>
        /// Pastes formulas only, so the target cells keep their own formats.
        /// </summary>
        internal void DoPasteUseDestinationFormatting(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcFormula);

        internal void DoPasteFormulas(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcFormula);

        internal void DoPasteFormulaAndNumberFormats(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcFormula | EDocComponent.edcNumberFormat);

        internal void DoPasteValues(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcValue);

        internal void DoPasteValuesAndNumberFormats(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcValue | EDocComponent.edcNumberFormat);

        internal void DoPasteFormatting(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcFormat);

        internal void DoPasteKeepSrcWidth(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcAll | EDocComponent.edcColWidth);

        internal void DoPasteComments(object sender, ExecutedRoutedEventArgs e) => Paste(EDocComponent.edcComment);

        /// <summary>
        /// Goes straight to the system clipboard's text, even when a copy from this document
        /// exists.
        /// </summary>
        internal void DoPasteKeepTextOnly(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(DataFormats.UnicodeText, "TEXT");

        internal void DoPastePicture(object sender, ExecutedRoutedEventArgs e) => PasteImage(DataFormats.Bitmap, ".png");

        internal void DoPasteSpecial(object sender, ExecutedRoutedEventArgs e)
        {
            // Returns without a dialog when no current copy is left, for example after another
            // program replaced the clipboard.
            if (!HasCurrentInternalCopy())
                return;
            var model = new PasteSpecialDialogViewModel();
            if (ShowDialog(new PasteSpecialDialog(), model, sender) == true)
                PasteInternal(model.Options);
        }

        internal void DoInsertCellsBottomPaste(object sender, ExecutedRoutedEventArgs e)
        {
            // Cells are shifted down first, then the paste runs through the usual source order.
            ExcelLib.InsertCells(true);
            Paste(EDocComponent.edcAll);
        }

        internal void DoInsertCellsRightPaste(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.InsertCells(false);
            Paste(EDocComponent.edcAll);
        }

        /// <summary>
        /// Cells copied in this document are pasted by the library while their data object is still
        /// on the clipboard; otherwise the copy is dropped and the system clipboard's text or
        /// picture is pasted.
        /// </summary>
        void Paste(EDocComponent what)
        {
            // A copy from this document wins. Text is preferred over a picture when the clipboard
            // holds both.
            if (HasCurrentInternalCopy())
                PasteInternal(new PasteOptions(what));
            else if (ExcelClipboard.containsText(TextDataFormat.UnicodeText))
                PasteClipboardFormat(DataFormats.UnicodeText, "TEXT");
            else if (ExcelClipboard.containsImage())
                PasteImage(DataFormats.Bitmap, ".png");
        }

        /// <summary>
        /// Drops the copy once its data object has left the clipboard, and tells whether one is left.
        /// </summary>
        bool HasCurrentInternalCopy()
        {
            // Also runs when copyObject is null, so a library copy range without a copy object is
            // dropped rather than pasted.
            if (copyObject?.isCurrent() != true)
                DoClearClipboardObject();
            return HasInternalCopy();
        }

        void PasteInternal(PasteOptions options)
        {
            // Taken before pasting; it is the top-left corner of the pasted area for
            // ClearCutSource.
            var at = ExcelLib.ActiveRange.ActiveCell;
            ExcelLib.Paste(options);
            // HasFlag needs every bit of edcAll, so a paste of fewer components leaves the cut's
            // source and the copy in place.
            if (copyObject?.Cutting == true && options.component.HasFlag(EDocComponent.edcAll))
                ClearCutSource(at, options.transpose);
            Changed();
        }

        /// <summary>
        /// A cut pasted whole clears its cells outside the pasted area (contents, formats and comments)
        /// and drops the copy, so it pastes once. The cleared parts are the cut's rows above and
        /// below the pasted area and its columns left and right of it; the selection is restored.
        /// </summary>
        void ClearCutSource(CellAddress at, bool transpose)
        {
            // Saved because ClearCutPart moves the selection with Goto, and the selection is
            // restored at the end.
            var back = ExcelLib.ActiveRange.AbsoluteFullAddress;
            var cut = new ExcelRange(copyAddress);
            // The sheet prefix up to and including the last '!', put in front of each cleared
            // band's address.
            string sheet = copyAddress.Substring(0, copyAddress.LastIndexOf('!') + 1);
            int top = cut.TopLeft.Row;
            int left = cut.TopLeft.Col;
            int bottom = top + cut.RowsCount - 1;
            int right = left + cut.ColumnsCount - 1;
            int pasteTop = at.Row;
            int pasteLeft = at.Col;
            // Transposing swaps the pasted area's size: a cut of 2 rows by 5 columns pasted
            // transposed covers 5 rows and 2 columns.
            int pasteBottom = pasteTop + (transpose ? cut.ColumnsCount : cut.RowsCount) - 1;
            int pasteRight = pasteLeft + (transpose ? cut.RowsCount : cut.ColumnsCount) - 1;
            if (!back.StartsWith(sheet))
            {
                // Pasted on another sheet: the whole cut is cleared.
                pasteLeft = right + 1;
            }
            // Each call clears one band of the cut outside the pasted area; bands may overlap, and
            // empty ones are skipped. Example: cut rows 0-2, cols 0-2, pasted at row 1, col 1,
            // covers rows 1-3, cols 1-3. The bands are row 0 above, none below, column 0 on the
            // left and none on the right. Rows 1-2, cols 1-2 keep the pasted content. A paste
            // lying wholly below the cut makes the first band the whole cut.
            ClearCutPart(sheet, top, left, Math.Min(bottom, pasteTop - 1), right);
            ClearCutPart(sheet, Math.Max(top, pasteBottom + 1), left, bottom, right);
            ClearCutPart(sheet, top, left, bottom, Math.Min(right, pasteLeft - 1));
            ClearCutPart(sheet, top, Math.Max(left, pasteRight + 1), bottom, right);
            // Restores the selection, then drops the copy so the cut cannot be pasted again.
            ExcelLib.Goto(back);
            DoClearClipboardObject();
        }

        static void ClearCutPart(string sheet, int top, int left, int bottom, int right)
        {
            // A band that the pasted area covers entirely comes out with top > bottom or left >
            // right.
            if (top > bottom || left > right)
            {
                return;
            }
            string from = new ExcelRange(new CellAddress(top, left)).Address;
            string to = new ExcelRange(new CellAddress(bottom, right)).Address;
            // Goto with the sheet prefix selects the band on the cut's sheet, and the three clears
            // act on that selection. If Goto fails, the band stays as it is.
            if (ExcelLib.Goto(sheet + from + ":" + to))
            {
                ExcelLib.ClearContents();
                ExcelLib.ClearFormats();
                ExcelLib.ClearComments();
            }
        }

        void PasteClipboardFormat(string clipboardFormat, string libraryFormat)
        {
            // Data that is missing or not a string pastes nothing and raises no change.
            string data = ExcelClipboard.getData(clipboardFormat) as string;
            if (data != null)
            {
                ExcelLib.PasteData(libraryFormat, data);
                Changed();
            }
        }

        /// <summary>
        /// Pictures go through a temporary file, the way pictures are inserted from disk.
        /// </summary>
        void PasteImage(string clipboardFormat, string extension)
        {
            // A new file name for each paste, with the extension the caller gives.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            // For Bitmap the clipboard's decoded image is read; for other formats, the raw data.
            object data = clipboardFormat == DataFormats.Bitmap ? ExcelClipboard.getImage() : ExcelClipboard.getData(clipboardFormat);
            // A stream is saved byte for byte under the given extension. A decoded bitmap is
            // re-encoded as PNG. Anything else ends the paste with nothing inserted.
            if (data is MemoryStream stream)
            {
                File.WriteAllBytes(path, stream.ToArray());
            }
            else if (data is BitmapSource bitmap)
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var file = File.Create(path))
                    encoder.Save(file);
            }
            else
            {
                return;
            }

            // Only a successful insert raises the object selection event; no selection change is
            // raised here.
            if (ExcelLib.InsertImage(path))
                GlobalControlEvents.OnObjectSelected(this, int.MaxValue);
        }

        /// <summary>
        /// Each check asks for exactly the clipboard format that its Do handler reads, for example
        /// "JFIF" for JPG.
        /// </summary>
        internal void CanDoPasteDOCXformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, "DOCX");

        internal void CanDoPasteRTFformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, DataFormats.Rtf);

        internal void CanDoPasteTEXTformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, DataFormats.UnicodeText);

        internal void CanDoPasteHTMLformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, DataFormats.Html);

        internal void CanDoPastePNGformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, "PNG");

        internal void CanDoPasteJPGformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, "JFIF");

        internal void CanDoPasteGIFformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, "GIF");

        internal void CanDoPasteBMPformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, DataFormats.Bitmap);

        internal void CanDoPasteEMFformat(object sender, CanExecuteRoutedEventArgs e) => CanPasteFormat(sender, e, DataFormats.EnhancedMetafile);

        void CanPasteFormat(object sender, CanExecuteRoutedEventArgs e, string format)
        {
            Allow(sender, e, () => ExcelLib.CanEditCell() && ExcelClipboard.containsData(format));
        }

        internal void DoPasteDOCXformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat("DOCX", "DOCX");

        internal void DoPasteRTFformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(DataFormats.Rtf, "RTF");

        internal void DoPasteTEXTformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(DataFormats.UnicodeText, "TEXT");

        internal void DoPasteHTMLformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(DataFormats.Html, "HTML");

        internal void DoPastePNGformat(object sender, ExecutedRoutedEventArgs e) => PasteImage("PNG", ".png");

        internal void DoPasteJPGformat(object sender, ExecutedRoutedEventArgs e) => PasteImage("JFIF", ".jpg");

        internal void DoPasteGIFformat(object sender, ExecutedRoutedEventArgs e) => PasteImage("GIF", ".gif");

        /// <summary>
        /// BMP is inserted as PNG because the Bitmap path re-encodes the decoded image.
        /// </summary>
        internal void DoPasteBMPformat(object sender, ExecutedRoutedEventArgs e) => PasteImage(DataFormats.Bitmap, ".png");

        /// <summary>
        /// The metafile becomes an .emf file only when the clipboard hands it over as a stream.
        /// </summary>
        internal void DoPasteEMFformat(object sender, ExecutedRoutedEventArgs e) => PasteImage(DataFormats.EnhancedMetafile, ".emf");

        /// <summary>
        /// The metafile as the clipboard renders it, inserted as a PNG picture.
        /// </summary>
        internal void DoPasteEMF2PNGformat(object sender, ExecutedRoutedEventArgs e) => PasteImage(DataFormats.Bitmap, ".png");

        #endregion

        #region Conditional formatting

        internal void CanApplyConditionalFormat(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanApplyCellFormat);

        internal void OnHighlightCellRulles(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new HighlightCellRulesDialogViewModel();
            var dialog = new HighlightCellRulesDialog();
            // Bindings are set before showing, so the dialog's commands reach the model.
            model.SetupCommandBindings(dialog.CommandBindings);
            ShowDialog(dialog, model, sender);
        }

        internal void OnCustomFormulaRules(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new ExpressionConditionalRuleDialogViewModel();
            ShowDialog(new ExpressionConditionalFormatDialog(), model, sender);
        }

        internal void OnTopBottomAverageRules(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new TopBottomAverageRulesViewModel();
            var dialog = new TopBottomAverageRulesDialog();
            model.SetupCommandBindings(dialog.CommandBindings);
            // The rule is applied only after the dialog returns true.
            if (ShowDialog(dialog, model, sender) == true)
                model.ApplyChanges.Execute(null);
        }

        /// <summary>
        /// A gallery preset (named like "RedDataBarSmall") is applied at once; without one the
        /// dialog lets the user pick.
        /// </summary>
        internal void OnPredefinedDataBarCF(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new DataBarsDialogViewModel();
            string preset = PresetText(e);
            // Searches every category for the preset's display text; the first match wins.
            var rule = model.Categories.SelectMany(c => c.Rules).FirstOrDefault(r => r.DisplayText == preset);
            if (rule != null)
            {
                model.DataItem = rule;
                model.ApplyChanges.Execute(null);
            }
            else if (ShowDialog(new DataBarsDialog(), model, sender) == true)
            {
                model.ApplyChanges.Execute(null);
            }
        }

        internal void OnPredefinedColorScaleCF(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new ColorScalesDialogViewModel();
            string preset = PresetText(e);
            var rule = model.Categories.SelectMany(c => c.Rules).FirstOrDefault(r => r.DisplayText == preset);
            if (rule != null)
            {
                model.DataItem = rule;
                model.ApplyChanges.Execute(null);
            }
            else if (ShowDialog(new ColorScalesDialog(), model, sender) == true)
            {
                model.ApplyChanges.Execute(null);
            }
        }

        /// <summary>
        /// The preset's display text: its gallery name without the "Small" suffix, localized the
        /// way the dialog's rule items are.
        /// </summary>
        static string PresetText(ExecutedRoutedEventArgs e)
        {
            // The command parameter comes first, then the name of the clicked element. For
            // example, "RedDataBarSmall" becomes "RedDataBar" and is then localized.
            string name = e.Parameter as string ?? (e.OriginalSource as FrameworkElement)?.Name;
            // With no name there is no preset, so the dialog is shown.
            if (string.IsNullOrEmpty(name))
                return null;
            if (name.EndsWith("Small", StringComparison.Ordinal))
                name = name.Substring(0, name.Length - "Small".Length);
            return LocalizersRegistry.Localize(name);
        }

        internal void CanClearRulesFromSheet(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(sender, e, () => ExcelLib.CanApplyCellFormat() && ExcelLib.GetAllConditionalFormatsIds(false).Count > 0);

        internal void CanClearRulesFromSelection(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(sender, e, () => ExcelLib.CanApplyCellFormat() && ExcelLib.GetAllConditionalFormatsIds(true).Count > 0);

        internal void OnClearRulesFromSheet(object sender, ExecutedRoutedEventArgs e) => ClearRules(false);

        internal void OnClearRulesFromSelection(object sender, ExecutedRoutedEventArgs e) => ClearRules(true);

        void ClearRules(bool onlyInSelection)
        {
            // The ids are fetched once and each rule is deleted; one Changed follows.
            foreach (var ruleId in ExcelLib.GetAllConditionalFormatsIds(onlyInSelection))
                ExcelLib.DeleteCFRule(ruleId);
            Changed();
        }

        internal void OnManageRules(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new ConditionalRulesManagerDialogViewModel(true);
            var dialog = new ConditionalRulesManagerDialog();
            // Init runs before the bindings are set and the dialog is shown.
            model.Init();
            model.SetupCommandBindings(dialog.CommandBindings);
            ShowDialog(dialog, model, sender);
        }

        #endregion

        #region Sort, filter and data tools

        internal void CanSort(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void OnSortAscending(object sender, ExecutedRoutedEventArgs e) => SortByActiveColumn(true);

        internal void OnSortDescending(object sender, ExecutedRoutedEventArgs e) => SortByActiveColumn(false);

        void SortByActiveColumn(bool ascending)
        {
            // A single-key sort over the whole active range, keyed on the active cell's sheet
            // column.
            var options = new SortStoreOptionsNET { Selection = ExcelLib.ActiveRange };
            options.criteria.Add(new SortCriteria { Index = ExcelLib.ActiveRange.ActiveCell.Col, IsAscending = ascending });
            ExcelLib.Sort(options);
            Changed();
        }

        /// <summary>
        /// The dialog's keys are positions inside the selection; the library takes sheet
        /// columns (or rows when sorting by rows).
        /// </summary>
        internal void OnCustomSort(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new CustomSortDialogViewModel();
            if (ShowDialog(new CustomSortDialog(), model, sender) != true)
                return;

            var range = ExcelLib.ActiveRange;
            var options = new SortStoreOptionsNET
            {
                IsRow = model.IsByRows(),
                HasHeaders = model.HasHeaders,
                CaseSensitive = model.IsCaseSensitive,
                Selection = range
            };
            // The dialog's key positions are shifted to sheet indexes. A selection starting at
            // column 3 with a key at position 1 sorts on sheet column 4.
            int offset = options.IsRow ? range.TopLeft.Row : range.TopLeft.Col;
            foreach (var item in model.Items.Where(i => i.SelectedItem != null))
                options.criteria.Add(new SortCriteria { Index = item.SelectedItem.Index + offset, IsAscending = item.SelectedOrderItem?.Order ?? item.Order });
            ExcelLib.Sort(options);
            Changed();
        }

        internal void CanToggleFilters(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        internal void OnToggleFilters(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ToggleAutoFilter();
            // The autofilter event goes out before the selection change.
            GlobalControlEvents.OnAutoFilterChanged(this, EventArgs.Empty);
            Changed();
        }

        internal void CanRemoveDuplicates(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(sender, e, () => ExcelLib.CanEditCell() && !ExcelLib.IsSelectionEmpty());

        internal void OnRemoveDuplicates(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new RemoveDuplicatesViewModel();
            // Needs both a true result and at least one chosen column.
            if (ShowDialog(new RemoveDuplicatesDialog(), model, sender) == true && model.GetColumns().Count > 0)
            {
                ExcelLib.RemoveDuplicates(model.GetColumns(), model.HasHeaders);
                Changed();
            }
        }

        internal void CanDoDataValidation(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        /// <summary>
        /// The rules of the whole selection are edited; several different rules there are only
        /// replaced once the user agrees.
        /// </summary>
        internal void OnDataValidation(object sender, ExecutedRoutedEventArgs e)
        {
            DataValidationUIOptions options = ExcelLib.GetDataValidation();
            // Without options there is nothing to edit, and no dialog opens.
            if (options == null)
                return;
            var model = new DataValidationOptionsDialogViewModel(options);
            // When the user declines to replace mixed rules, no dialog is shown.
            if (model.ContinueWithTheSelection())
                ShowDialog(new DataValidationOptionsDialog(), model, sender);
        }

        internal void CanDoTextToColumns(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(sender, e, () => ExcelLib.CanEditCell() && !QuickTextToColumsViewModel.IsCommandExecuting);

        internal void DoTextToColumns(object sender, ExecutedRoutedEventArgs e)
        {
            // Only requests the mode; the work happens in that mode.
            GlobalControlEvents.OnEnterModeRequested(this, new ModeEventArgs { mode = CurrentMode.QuickTextToColumns });
        }

        /// <summary>
        /// Each auto function passes its function name to the same library call.
        /// </summary>
        internal void DoAutoSum(object sender, ExecutedRoutedEventArgs e) => ExcelLib.AutoSum("Sum");

        internal void DoAutoAverage(object sender, ExecutedRoutedEventArgs e) => ExcelLib.AutoSum("Average");

        internal void DoAutoCount(object sender, ExecutedRoutedEventArgs e) => ExcelLib.AutoSum("Count");

        internal void DoAutoMax(object sender, ExecutedRoutedEventArgs e) => ExcelLib.AutoSum("Max");

        internal void DoAutoMin(object sender, ExecutedRoutedEventArgs e) => ExcelLib.AutoSum("Min");

        internal void DoAutoMedian(object sender, ExecutedRoutedEventArgs e) => ExcelLib.AutoSum("Median");

        #endregion

        #region Format painter and fill

        internal void CanDoFormatPainter(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanApplyCellFormat);

        internal void DoFormatPainter(object sender, ExecutedRoutedEventArgs e)
        {
            // The format is picked up before the mode request, from the current selection.
            ExcelLib.StartFormatPainter();
            GlobalControlEvents.OnEnterModeRequested(this, new ModeEventArgs { mode = CurrentMode.FormatPainter });
        }

        internal void CanApplyFormatPainter(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.IsInFormatPainterMode);

        /// <summary>
        /// Pastes the picked-up format on the new selection and leaves painter mode.
        /// </summary>
        internal void DoApplyFormatPainter(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ApplyFormatPainter();
            // Painter mode ends after one use, so each application needs a new start.
            GlobalControlEvents.OnCancelModeRequested(this, new ModeEventArgs { mode = CurrentMode.FormatPainter });
            Changed();
        }

        internal void CanAutoFillTap(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanEditCell);

        /// <summary>
        /// Arms fill by tap; the overlay's fill handle then extends the selection and ends it.
        /// </summary>
        internal void DoAutoFillTap(object sender, ExecutedRoutedEventArgs e)
        {
            // Only sets the flag; nothing changes in the sheet yet.
            IsInFillTapMode = true;
        }

        internal void DoCurrentDateInActiveSell(object sender, ExecutedRoutedEventArgs e)
        {
            // "d" is the current culture's short date pattern and "t" its short time pattern; the
            // result is entered as cell text.
            SetActiveCellText(DateTime.Now.ToString("d", CultureInfo.CurrentCulture));
        }

        internal void DoCurrentTimeInActiveSell(object sender, ExecutedRoutedEventArgs e)
        {
            SetActiveCellText(DateTime.Now.ToString("t", CultureInfo.CurrentCulture));
        }

        internal void DoCopyValueFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            CellAddress above = ExcelLib.ActiveRange.ActiveCell;
            // The row is decremented, and the copy happens only while the result stays above 0;
            // otherwise nothing is entered.
            if (--above.Row > 0)
                SetActiveCellText(ExcelLib.GetCellTextDisplayValue(above));
        }

        /// <summary>
        /// Enters the formula of the cell above instead of its displayed text.
        /// </summary>
        internal void DoCopyFormulaFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            CellAddress above = ExcelLib.ActiveRange.ActiveCell;
            if (--above.Row > 0)
                SetActiveCellText(ExcelLib.GetCellFormulaValue(above));
        }

        void SetActiveCellText(string text)
        {
            // Returns silently when the active cell cannot be edited.
            if (!ExcelLib.CanEditCell())
                return;
            // Recorded before the text is written.
            ViewModelsFactory.FormulaBoxViewModel.LastEditedCell = ExcelLib.ActiveRange.ActiveCell;
            ExcelLib.SetActiveCellText(text);
            // Raises the "did change" selection event, not the one that Changed raises.
            GlobalControlEvents.OnSelectionDidChanged(this, new SelectionChangedEventArgs(true, true));
        }

        #endregion

        #region Comments, hyperlinks and names

        internal void CanDeleteComment(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(sender, e, () => HasActiveCellComment && ExcelLib.CanSetComment());

        /// <summary>
        /// Delete goes through clear comments, which acts on the whole selection.
        /// </summary>
        internal void OnDeleteComment(object sender, ExecutedRoutedEventArgs e) => DoClearComments(sender, e);

        internal void CanPrevComment(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, () => ExcelLib.CanGotoComment(false));

        internal void CanNextComment(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, () => ExcelLib.CanGotoComment(true));

        internal void OnPrevComment(object sender, ExecutedRoutedEventArgs e) => GotoComment(false);

        internal void OnNextComment(object sender, ExecutedRoutedEventArgs e) => GotoComment(true);

        void GotoComment(bool next)
        {
            // true moves to the next comment, false to the previous one.
            ExcelLib.GotoComment(next);
            Changed();
        }

        internal void CanInsertHyperlink(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanSetHyperlink);

        /// <summary>
        /// Edits the active cell's hyperlink, or starts a new one; the dialog writes it back.
        /// </summary>
        internal void OnInsertHyperlink(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.GetHyperlink(out HyperlinkProperties hyperlink);
            ShowDialog(new InsertHyperlinkDialog(), new InsertHyperlinkDialogViewModel(hyperlink), sender);
        }

        internal void CanAddName(object sender, CanExecuteRoutedEventArgs e) => Allow(sender, e, ExcelLib.CanAddName);

        internal void OnAddName(object sender, ExecutedRoutedEventArgs e)
        {
            ShowDialog(new NameDialog(), new NameDialogViewModel(), sender);
        }

        internal void CanDefineNamesFromSelection(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(sender, e, () => ExcelLib.CanAddName() && !ExcelLib.IsSelectionEmpty());

        internal void DoDefineNamesFromSelection(object sender, ExecutedRoutedEventArgs e)
        {
            // This dialog gets no model here, unlike the other name dialogs.
            DialogService.ShowDialog(new DefineNamesFromSelectionDialog(), sender);
        }

        /// <summary>
        /// The name manager needs only the gate, so it opens even when adding names is not allowed.
        /// </summary>
        internal void CanShowNameManager(object sender, CanExecuteRoutedEventArgs e) => CommonCanExecute(sender, e);

        internal void OnNameManager(object sender, ExecutedRoutedEventArgs e)
        {
            ShowDialog(new NamesManagerDialog(), new NameManagerDialogViewModel(), sender);
        }

        #endregion
    }
}
