/*
 * Connects the spreadsheet's routed commands (ribbon buttons, menu items, keyboard shortcuts) to
 * handlers that pass each event to the view model that owns that feature. SetupCommandBindings
 * fills one WPF CommandBindingCollection by calling the Init groups in a fixed order, and each
 * group adds its bindings through AddCB, AddPremiumCB or AddChartCB. The private accessors look up
 * view models each time they are called, either from ViewModelsFactory or from the current
 * DocumentViewModel and its Selection, so handlers always reach the live document. If any link in
 * that chain is null, an Executed handler does nothing and a CanExecute handler leaves WPF's
 * default of false. View and Control are read only when an event fires, so they can be assigned
 * before or after the bindings are set up. Several commands are bound twice, and because WPF tries
 * matching bindings in collection order, the earlier group wins whenever it enables the command.
 */
namespace Spreadsheet
{
    using ExcelApp;
    using ExcelLibInterop;
    using global::Spreadsheet.ViewModels;
    using global::Spreadsheet.ViewModels.Ribbon;
    using global::Spreadsheet.ViewModels.SideBars;
    using global::Spreadsheet.Views;
    using MSAppNS;
    using MSAppNS.Commands;
    using MSAppNS.ResourceManagement;
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;

    /// <summary>
    /// Holds the specific methods that are called from a set of <see cref="CommandBinding"/>s.
    /// Local Methods contained in the <see cref="ViewModels"/> can also be used.
    /// Just use the corresponding property.
    /// </summary>
    internal class CommandsDispatcher
    {
        /// <summary>
        /// Ribbon logic related to Font property ViewModel
        /// </summary>
        /// <value>The view model for font properties.</value>
        private FontFormatRibbonViewModel fontProperties() => ViewModelsFactory.FontFormatViewModel;

        /// <summary>
        /// Ribbon logic related to Pattern property ViewModel
        /// </summary>
        /// <value>The view model for pattern properties.</value>
        private PatternFormatRibbonViewModel patternProperties() => ViewModelsFactory.PatternViewModel;

        /// <summary>
        /// Ribbon logic related to Alignment property formatting ViewModel
        /// </summary>
        /// <value>The view model for alignment properties.</value>
        private AlignmentFormatRibbonViewModel alignProperties() => ViewModelsFactory.AlignmentFormatViewModel;

        /// <summary>
        /// Ribbon logic related to Pivot ViewModel
        /// </summary>
        /// <value>The view model for pivot tables.</value>
		private PivotTableSideBarViewModel pivots() => selection()?.PivotsViewModel;

        /// <summary>
        /// Get DocumentViewModel;
        /// Ribbon logic related to sheet ViewModel
        /// </summary>
        /// <value>The view model for the document.</value>
        private DocumentViewModel doc() => ViewModelsFactory.DocumentViewModel;

        /// <summary>
        /// Get DocumentViewModel;
        /// Ribbon logic related to Formula Box ViewModel
        /// </summary>
        /// <value>The view model for the formula box.</value>
        private FormulaBoxViewModel formulaBox() => doc()?.FormulaBoxViewModel;

        /// <summary>
        /// Get DocumentViewModel;
        /// Ribbon logic related to Sheets ViewModel
        /// </summary>
        /// <value>The view model for the sheets.</value>
        private SheetsViewModel sheets() => doc()?.SheetsViewModel;

        /// <summary>
        /// Get DocumentViewModel;
        /// Ribbon logic related to Undo ViewModel
        /// </summary>
        /// <value>The view model for the undo.</value>
        private UndoRedoViewModel undo() => doc()?.UndoRedoViewModel;

        /// <summary>
        /// Get DocumentViewModel;
        /// Ribbon logic related to Zoom ViewModel
        /// </summary>
        /// <value>The view model for the zoom.</value>
        private ZoomViewModel zoom() => doc()?.ZoomViewModel;

        /// <summary>
        /// Get DocumentViewModel;
        /// Ribbon logic related to Page Setup properties ViewModel
        /// </summary>
        /// <value>The view model for the page setup properties.</value>
        private PageSetupPropertiesViewModel pageSetup() => doc()?.PageSetupPropertiesViewModel;

        /// <summary>
        /// Get DocumentViewModel;
        /// Ribbon logic related to Selection ViewModel
        /// </summary>
        /// <value>The view model for the selection.</value>
        private SelectionViewModel selection() => doc()?.Selection;

        /// <summary>
        /// Gets the get selection el;
        /// Ribbon logic related to Border properties ViewModel
        /// </summary>
        /// <value>The view model for the border properties.</value>
        private BordersFormatRibbonViewModel borderProperties() => selection()?.BordersViewModel;

        /// <summary>
        /// Gets the get selection el;
        /// Ribbon logic related to Shape text properties ViewModel
        /// </summary>
        /// <value>The shape text properties.</value>
        private ExcelShapeEditorViewModel shapes() => selection()?.ExcelShapeEditorViewModel;

        /// <summary>
        /// Gets the get selection el;
        /// Ribbon logic related to Number Format properties ViewModel
        /// </summary>
        /// <value>The view model for the number format properties.</value>
        private NumberFormatRibbonViewModel numf() => selection()?.NumFormat;

        /// <summary>
        /// Gets the get selection el;
        /// Ribbon logic related to Protection properties ViewModel
        /// </summary>
        /// <value>The protection properties.</value>
        private ProtectionFormatRibbonViewModel prot() => selection()?.ProtectionViewModel;

        /// <summary>
        /// Gets the get selection el;
        /// Ribbon logic related to chart properties ViewModel
        /// </summary>
        /// <value>The chart properties.</value>
        private ChartFormatViewModel chart() => selection()?.ChartFormatViewModel;

        /// <summary>
        /// Gets the active sheet's view.
        /// </summary>
        /// <value>The view.</value>
        internal ExcelView View { get; set; }

        /// <summary>
        /// Set this property after creating the dispatcher
        /// </summary>
        /// <value>The control.</value>
        internal ExcelControl Control { get; set; }

        /// <summary>
        /// Setup Common Command Bindings
        /// </summary>
        /// <param name="cb">Cb.</param>
        /// <param name="cmd">Cmd.</param>
        /// <param name="executed">Executed.</param>
        /// <param name="canExecute">Can execute.</param>
        private void AddCB(CommandBindingCollection cb, ICommand cmd, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null)
        {
            // When canExecute is left null, WPF treats a binding that has an Executed handler as
            // always enabled; the navigation and developer bindings rely on this.
            cb.Add(new CommandBinding(cmd, executed, canExecute));
        }

        /// <summary>
        /// Same as AddCB, but builds a PremiumFeatureCommandBinding and also gives it an id string.
        /// Callers pass a readable feature label, and some labels are shared: GroupRows,
        /// GroupColumns and DataGroup all pass "Group Data", and both clear-rules commands pass
        /// "Clear Rules".
        /// </summary>
        private void AddPremiumCB(CommandBindingCollection cb, ICommand cmd, string id, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null)
        {
            // The id is carried by this binding only, so a command bound elsewhere through plain
            // AddCB does not get it. CreateNamesFromSelection and DefineNamesFromSelection are an
            // example: both run the same handler, but only the first is bound as premium.
            cb.Add(new PremiumFeatureCommandBinding(cmd, id, executed, canExecute));
        }

        /// <summary>
        /// Sets the command bindings.
        /// </summary>
        /// <param name="cb">Cb.</param>
        internal void SetupCommandBindings(CommandBindingCollection cb)
        {
            // common commands
            InitCommonCbs(cb);

            // The order of these calls matters. WPF tries matching bindings in collection order
            // and stops at the first one that enables the command. Font bindings are added before
            // shapes, so Underline, DoubleUnderline, FontIncrease, FontDecrease and SetFontColor
            // reach the shape text handlers only when FontCommonCanExecute leaves them disabled.
            InitFontCbs(cb);
            // Added before InitSelectionCBs, so SetFillColor goes to the pattern view model first.
            // The selection's fill handler, bound later, runs only when PatternCommonCanExecute
            // declines.
            InitPatternCbs(cb);
            // Border handlers go through doc().Selection, so they do nothing and stay disabled
            // while there is no document or no selection view model.
            InitBorderCBs(cb);
            // Added before the shape bindings, so AlignLeft, AlignCenter, AlignRight, AlignTop,
            // AlignVCenter and AlignBottom go to cell alignment first. They fall through to shape
            // text only when AlignCommonCanExecute declines.
            InitAlignCBs(cb);
            // This group holds the second SetFillColor binding, plus most editing, clipboard,
            // sort, name and conditional-format commands.
            InitSelectionCBs(cb);
            // These bindings are added before InitUndoCbs, so the shape editor's Undo and Redo are
            // tried ahead of the document's.
            InitShapesCBs(cb);
            // Number-format handlers reach their view model through Selection.NumFormat.
            InitNumberFormatCBs(cb);
            InitSheetsCBs(cb);
            InitDevCbs(cb);
            // Document Undo and Redo come after the shape bindings, so they run only when
            // CanShapesUndo or CanShapesRedo leaves the command disabled.
            InitUndoCbs(cb);
            InitZoomCbs(cb);
            InitFormulaBoxCBs(cb);
            InitPageSetupCbs(cb);
            InitPivotCBs(cb);
            InitProtectionCBs(cb);
            // No earlier group binds any of the chart commands, so where this call sits does not
            // change which handler runs.
            InitChartCbs(cb);
            // The document group binds commands that no earlier group uses, so its position at the
            // end changes no routing.
            InitDocumentCbs(cb);
        }

        /// <summary>
        /// Init Common Bindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitCommonCbs(CommandBindingCollection cb)
        {
            // The zoom dialog is opened by Control, but enablement comes from the zoom view model.
            // The button therefore follows CanChangeZoom even while Control is unset, and in that
            // case executing it does nothing.
            AddCB(cb, ExcelCommands.ZoomUI, DoShowZoomUI, CanChangeZoom);
            // The Goto UI is also opened by Control, while the selection view model decides
            // through CanGotoCell whether it is available.
            AddCB(cb, ExcelCommands.Goto, DoShowGotoUI, CanGotoCell);
            // include comments
            AddCB(cb, ExcelCommands.Comment, DoInsertComment, CanInsertComment);
            // Comment, InsertComment and AddComment all run the same handler pair, so a change to
            // DoInsertComment or CanInsertComment affects all three.
            AddCB(cb, ExcelCommands.InsertComment, DoInsertComment, CanInsertComment);
            // Insert-or-edit and edit-only have handler pairs of their own on Control, separate
            // from plain insert.
            AddCB(cb, ExcelCommands.InsertOrEditComment, DoInsertOrEditComment, CanInsertOrEditComment);
            AddCB(cb, ExcelCommands.AddComment, DoInsertComment, CanInsertComment);
            AddCB(cb, ExcelCommands.EditComment, DoEditComment, CanEditComment);

            // None of the reference and selection moves passes a CanExecute handler, so WPF always
            // reports them as enabled. If View is unset, the keystroke is consumed and nothing
            // moves.
            AddCB(cb, ExcelCommands.MoveReferencePageDown, DoMoveReferencePageDown);
            AddCB(cb, ExcelCommands.MoveReferencePageUp, DoMoveReferencePageUp);
            AddCB(cb, ExcelCommands.MoveReferencePageRight, DoMoveReferencePageRight);
            AddCB(cb, ExcelCommands.MoveReferencePageLeft, DoMoveReferencePageLeft);
            AddCB(cb, ExcelCommands.MoveReferenceDown, DoMoveReferenceDown);
            AddCB(cb, ExcelCommands.MoveReferenceUp, DoMoveReferenceUp);
            AddCB(cb, ExcelCommands.MoveReferenceRight, DoMoveReferenceRight);
            AddCB(cb, ExcelCommands.MoveReferenceLeft, DoMoveReferenceLeft);
            AddCB(cb, ExcelCommands.MoveReferenceToBeginOfRow, DoMoveReferenceToBeginOfRow);
            // Expanding to whole rows or columns goes through the same MoveActiveReference entry
            // point as a move; it is just another direction value.
            AddCB(cb, ExcelCommands.ExpandReferenceToRows, DoExpandReferenceToRows);
            AddCB(cb, ExcelCommands.ExpandReferenceToColumns, DoExpandReferenceToColumns);
            AddCB(cb, ExcelCommands.MoveReferenceToBeginSheet, DoMoveReferenceToBeginSheet);
            AddCB(cb, ExcelCommands.MoveReferenceToEndOfSheet, DoMoveReferenceToEndOfSheet);
            AddCB(cb, ExcelCommands.MoveReferenceToTopEdgeOfData, DoMoveReferenceToTopEdgeOfData);
            AddCB(cb, ExcelCommands.MoveReferenceToBottomEdgeOfData, DoMoveReferenceToBottomEdgeOfData);
            AddCB(cb, ExcelCommands.MoveReferenceToLeftEdgeOfData, DoMoveReferenceToLeftEdgeOfData);
            AddCB(cb, ExcelCommands.MoveReferenceToRightEdgeOfData, DoMoveReferenceToRightEdgeOfData);
            // The four selection moves use View.MoveSelection with false as the second argument,
            // unlike the reference moves above, which pass sender and e to MoveActiveReference.
            AddCB(cb, ExcelCommands.MoveSelectionLeft, DoMoveSelectionLeft);
            AddCB(cb, ExcelCommands.MoveSelectionRight, DoMoveSelectionRight);
            AddCB(cb, ExcelCommands.MoveSelectionUp, DoMoveSelectionUp);
            AddCB(cb, ExcelCommands.MoveSelectionDown, DoMoveSelectionDown);
            // OpenDropDown and GotoSelectedCell also have no check and act only through View.
            AddCB(cb, ExcelCommands.OpenDropDown, DoOpenDropDown);
            AddCB(cb, ExcelCommands.GotoSelectedCell, DoGotoSelectedCell);
        }

        /// <summary>
        /// Init Font Command Bindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection.</param>
        private void InitFontCbs(CommandBindingCollection cb)
        {
            // The whole cell font group shares FontCommonCanExecute, so a single method in the
            // font view model decides enablement for all eleven commands.
            AddCB(cb, EditingCommands.ToggleBold, DoToggleBold, FontCommonCanExecute);
            AddCB(cb, EditingCommands.ToggleItalic, DoToggleItalic, FontCommonCanExecute);
            AddCB(cb, ExcelCommands.ToggleStrikethrough, DoToggleStrikethrough, FontCommonCanExecute);
            AddCB(cb, ExcelCommands.Underline, DoToggleUnderline, FontCommonCanExecute);
            AddCB(cb, ExcelCommands.DoubleUnderline, DoToggleDoubleUnderline, FontCommonCanExecute);
            // FontIncrease and FontDecrease, like Underline, DoubleUnderline and SetFontColor, are
            // bound again in InitShapesCBs; these cell bindings are the ones tried first.
            AddCB(cb, ExcelCommands.FontIncrease, DoIncreaseFontSize, FontCommonCanExecute);
            AddCB(cb, ExcelCommands.FontDecrease, DoDecreaseFontSize, FontCommonCanExecute);
            // The name and size setters receive e unchanged, so any value sent as the command
            // parameter reaches the font view model as it is.
            AddCB(cb, ExcelCommands.SetFontName, DoSetFontName, FontCommonCanExecute);
            AddCB(cb, ExcelCommands.SetFontSize, DoSetFontSize, FontCommonCanExecute);
            AddCB(cb, ExcelCommands.SetFontSizeIndex, DoSetFontSizeIndex, FontCommonCanExecute);
            AddCB(cb, ExcelCommands.SetFontColor, DoSetFontColor, FontCommonCanExecute);
        }

        /// <summary>
        /// Init Pattern Command Bindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection.</param>
        private void InitPatternCbs(CommandBindingCollection cb)
        {
            // First of the two SetFillColor bindings. Its check decides whether this handler or
            // the selection's fill handler runs.
            AddCB(cb, ExcelCommands.SetFillColor, DoSetFillColor, PatternCommonCanExecute);
        }

        /// <summary>
        /// Init Border Format CommandBiding
        /// </summary>
        /// <param name="cb">CommandBindingCollection.</param>
        private void InitBorderCBs(CommandBindingCollection cb)
        {
            // All eight border commands share BorderCommonCanExecute. NoBorder runs DoClearBorders
            // and ThickBoxBorders runs DoSetThickOutsideBorders, so command and handler names do
            // not always match.
            AddCB(cb, ExcelCommands.BottomBorder, DoSetBottomBorder, BorderCommonCanExecute);
            AddCB(cb, ExcelCommands.TopBorder, DoSetTopBorder, BorderCommonCanExecute);
            AddCB(cb, ExcelCommands.LeftBorder, DoSetLeftBorder, BorderCommonCanExecute);
            AddCB(cb, ExcelCommands.RightBorder, DoSetRightBorder, BorderCommonCanExecute);
            AddCB(cb, ExcelCommands.AllBorders, DoSetAllBorders, BorderCommonCanExecute);
            AddCB(cb, ExcelCommands.NoBorder, DoClearBorders, BorderCommonCanExecute);
            AddCB(cb, ExcelCommands.OutsideBorders, DoSetOutsideBorders, BorderCommonCanExecute);
            AddCB(cb, ExcelCommands.ThickBoxBorders, DoSetThickOutsideBorders, BorderCommonCanExecute);
        }

        /// <summary>
        /// Init Alignment CommandBinding
        /// </summary>
        /// <param name="cb">CommandBindingCollection.</param>
        private void InitAlignCBs(CommandBindingCollection cb)
        {
            // Vertical alignment uses ExcelCommands, while horizontal alignment reuses WPF's
            // EditingCommands.AlignLeft, AlignCenter and AlignRight. Both sets are bound again for
            // shape text.
            AddCB(cb, ExcelCommands.AlignTop, DoSetTopVerticalTextAlignment, AlignCommonCanExecute);
            AddCB(cb, ExcelCommands.AlignVCenter, DoSetCenterVerticalTextAlignment, AlignCommonCanExecute);
            AddCB(cb, ExcelCommands.AlignBottom, DoSetBottomVerticalTextAlignment, AlignCommonCanExecute);
            AddCB(cb, EditingCommands.AlignLeft, DoSetLeftHorizontalTextAlignment, AlignCommonCanExecute);
            AddCB(cb, EditingCommands.AlignCenter, DoSetCenterHorizontalTextAlignment, AlignCommonCanExecute);
            AddCB(cb, EditingCommands.AlignRight, DoSetRightHorizontalTextAlignment, AlignCommonCanExecute);
            // Wrap, angle, rotation and indent commands go to the same alignment view model and
            // share its common check.
            AddCB(cb, ExcelCommands.ToggleWrapText, DoToggleWrapText, AlignCommonCanExecute);
            AddCB(cb, ExcelCommands.TextAngleClockwise, DoTextAngleClockwise, AlignCommonCanExecute);
            AddCB(cb, ExcelCommands.TextAngleCounterclockwise, DoTextAngleCounterclockwise, AlignCommonCanExecute);
            AddCB(cb, ExcelCommands.TextRotateDown, DoTextRotateDown, AlignCommonCanExecute);
            AddCB(cb, ExcelCommands.TextRotateUp, DoTextRotateUp, AlignCommonCanExecute);
            AddCB(cb, ExcelCommands.ParagraphIncreaseIndent, DoParagraphIncreaseIndent, AlignCommonCanExecute);
            AddCB(cb, ExcelCommands.ParagraphDecreaseIndent, DoParagraphDecreaseIndent, AlignCommonCanExecute);
            // TextOrientationButton is a drop-down parent. DoNothing consumes execution, while the
            // alignment check still enables or disables the button.
            AddCB(cb, ExcelCommands.TextOrientationButton, DoNothing, AlignCommonCanExecute);
        }

        /// <summary>
        /// Init Selected Dropdown CommandBinding
        /// </summary>
        /// <param name="cb">CommandBindingCollection.</param>
        private void InitSelectionCBs(CommandBindingCollection cb)
        {
            // Enter-key processing is bound as a command, so only the selection view model's
            // common check decides whether Enter is handled here.
            AddCB(cb, ExcelCommands.ProcessEnterKey, DoProcessEnterKey, SelectionCommonCanExecute);
            // A single toggle handler backs this command; which way it goes (merge or split) is
            // decided inside the selection view model.
            AddCB(cb, ExcelCommands.ToggleMergeAndCenter, DoToggleMergeAndSplit, CanMergeAndCenter);
            // AutoFitButton and AutoFitColumnWidth are aliases, so the button fits columns; rows
            // have their own command below.
            AddCB(cb, ExcelCommands.AutoFitButton, DoAutoFitSelectedColumns, CanAutoFitColumns);
            AddCB(cb, ExcelCommands.AutoFitColumnWidth, DoAutoFitSelectedColumns, CanAutoFitColumns);
            AddCB(cb, ExcelCommands.AutoFitRowHeight, DoAutoFitSelectedRows, CanAutoFitRows);
            // HideRows and UnHideRows use dedicated checks. The HideRow and UnHideRow aliases
            // further down run the same handlers but use SelectionCommonCanExecute, so the two
            // pairs can differ in enablement.
            AddCB(cb, ExcelCommands.HideRows, DoHideRows, CanHideRows);
            AddCB(cb, ExcelCommands.UnHideRows, DoUnhideRows, CanUnhideRows);
            AddCB(cb, ExcelCommands.HideColumns, DoHideColumns, CanHideColumns);
            AddCB(cb, ExcelCommands.UnHideColumns, DoUnHideColumns, CanUnhideColumns);
            // Both insert directions share CanInsertCells, so they enable and disable together.
            AddCB(cb, ExcelCommands.InsertCellsBottom, DoInsertCellsBottom, CanInsertCells);
            AddCB(cb, ExcelCommands.InsertCellsRight, DoInsertCellsRight, CanInsertCells);
            // InsertRowsAbove, InsertRows and InsertRow all run DoInsertRowsTop with
            // CanInsertRowsTop. Likewise, InsertColumnsLeft, InsertColumns and InsertColumn all
            // run DoInsertColumnsLeft.
            AddCB(cb, ExcelCommands.InsertRowsAbove, DoInsertRowsTop, CanInsertRowsTop);
            AddCB(cb, ExcelCommands.InsertRows, DoInsertRowsTop, CanInsertRowsTop);
            AddCB(cb, ExcelCommands.InsertColumnsLeft, DoInsertColumnsLeft, CanInsertColumnsLeft);
            AddCB(cb, ExcelCommands.InsertColumns, DoInsertColumnsLeft, CanInsertColumnsLeft);
            // Delete rows and delete columns each have a context-menu alias and a singular alias
            // that share one handler pair.
            AddCB(cb, ExcelCommands.DeleteRows, DoDeleteRows, CanDeleteRows);
            AddCB(cb, ExcelCommands.DeleteRowsCellContext, DoDeleteRows, CanDeleteRows);
            AddCB(cb, ExcelCommands.DeleteColumnsCellContext, DoDeleteColumns, CanDeleteColumns);
            AddCB(cb, ExcelCommands.DeleteColumns, DoDeleteColumns, CanDeleteColumns);
            // Delete-left and delete-up share CanDeleteCells.
            AddCB(cb, ExcelCommands.DeleteCellsLeft, DoDeleteCellsLeft, CanDeleteCells);
            AddCB(cb, ExcelCommands.DeleteCellsUp, DoDeleteCellsUp, CanDeleteCells);
            // The split button's main part calls ExcelLib.AutoSum("Sum") directly instead of going
            // through a view model. It is enabled by the general selection check, not by the
            // CanInsertFunction check used by the drop-down items.
            AddCB(cb, ExcelCommands.AutoSumSplitButton, (sender, e) => { ExcelLib.AutoSum("Sum"); }, SelectionCommonCanExecute);
            // Sum, Average, Count, Max, Min and Median each have their own handler but share
            // CanInsertFunction.
            AddCB(cb, ExcelCommands.Sum, DoAutoSum, CanInsertFunction);
            AddCB(cb, ExcelCommands.Average, DoAutoAverage, CanInsertFunction);
            AddCB(cb, ExcelCommands.Count, DoAutoCount, CanInsertFunction);
            AddCB(cb, ExcelCommands.Max, DoAutoMax, CanInsertFunction);
            AddCB(cb, ExcelCommands.Min, DoAutoMin, CanInsertFunction);
            AddCB(cb, ExcelCommands.Median, DoAutoMedian, CanInsertFunction);
            // Each clear command has its own check, so for example Clear Formats can be enabled
            // while Clear Comments is not.
            AddCB(cb, ExcelCommands.ClearAll, DoClearAll, CanClearAll);
            AddCB(cb, ExcelCommands.ClearFormats, DoClearFormats, CanClearFormats);
            AddCB(cb, ExcelCommands.ClearContents, DoClearContents, CanClearContents);
            AddCB(cb, ExcelCommands.ClearHyperlinks, DoClearHyperlinks, CanClearHyperlinks);
            AddCB(cb, ExcelCommands.ClearComments, DoClearComments, CanClearComments);
            AddCB(cb, ExcelCommands.Copy, DoCopy, CanCopy);
            AddCB(cb, ExcelCommands.Cut, DoCut, CanCut);
            // PasteOptions is the parent of the paste menu and runs nothing, but it shares
            // CanDoPaste with Paste so the whole menu greys out together.
            AddCB(cb, ExcelCommands.Paste, DoPasteNormal, CanDoPaste);
            AddCB(cb, ExcelCommands.PasteOptions, DoNothing, CanDoPaste);
            // Every paste-special variant, including the PasteSpecial dialog command, is gated by
            // the one CanPasteSpecial check.
            AddCB(cb, ExcelCommands.PasteFormulas, DoPasteFormulas, CanPasteSpecial);
            AddCB(cb, ExcelCommands.PasteFormulaAndNumberFormats, DoPasteFormulaAndNumberFormats, CanPasteSpecial);
            AddCB(cb, ExcelCommands.PasteValues, DoPasteValues, CanPasteSpecial);
            AddCB(cb, ExcelCommands.PasteValuesAndNumberFormats, DoPasteValuesAndNumberFormats, CanPasteSpecial);
            AddCB(cb, ExcelCommands.PasteFormatting, DoPasteFormatting, CanPasteSpecial);
            AddCB(cb, ExcelCommands.PasteKeepSrcWidth, DoPasteKeepSrcWidth, CanPasteSpecial);
            AddCB(cb, ExcelCommands.PasteComments, DoPasteComments, CanPasteSpecial);
            AddCB(cb, ExcelCommands.PasteSpecial, DoPasteSpecial, CanPasteSpecial);
            AddCB(cb, ExcelCommands.InsertColumn, DoInsertColumnsLeft, CanInsertColumnsLeft);
            AddCB(cb, ExcelCommands.DeleteColumn, DoDeleteColumns, CanDeleteColumns);
            AddCB(cb, ExcelCommands.HideColumn, DoHideColumns, CanHideColumns);
            AddCB(cb, ExcelCommands.UnHideColumn, DoUnHideColumns, CanUnhideColumns);
            AddCB(cb, ExcelCommands.InsertRow, DoInsertRowsTop, CanInsertRowsTop);
            AddCB(cb, ExcelCommands.DeleteRow, DoDeleteRows, CanDeleteRows);
            AddCB(cb, ExcelCommands.HideRow, DoHideRows, SelectionCommonCanExecute);
            AddCB(cb, ExcelCommands.UnHideRow, DoUnhideRows, SelectionCommonCanExecute);
            // Most conditional-format commands share CanApplyConditionalFormat.
            // HighlightCellRulles, TopBottomAverageRules and ManageRules are premium bindings,
            // while CustomFormulaRules, data bars and color scales are plain ones.
            AddPremiumCB(cb, ExcelCommands.HighlightCellRulles, "Highlight Cell Rules",  DoHighlightCellRulles, CanApplyConditionalFormat);
            AddCB(cb, ExcelCommands.CustomFormulaRules, DoCustomFormulaRules, CanApplyConditionalFormat);
            AddPremiumCB(cb, ExcelCommands.TopBottomAverageRules, "Top Bottom Average Rules", DoTopBottomAverageRules, CanApplyConditionalFormat);
            AddCB(cb, ExcelCommands.PredefinedDataBarCF, DoPredefinedDataBarCF, CanApplyConditionalFormat);
            AddCB(cb, ExcelCommands.PredefinedColorScaleCF, DoPredefinedColorScaleCF, CanApplyConditionalFormat);
            // The two clear-rules commands have their own sheet and selection checks but share the
            // "Clear Rules" id.
            AddPremiumCB(cb, ExcelCommands.ClearRulesFromSheet, "Clear Rules", DoClearRulesFromSheet, CanClearRulesFromSheet);
            AddPremiumCB(cb, ExcelCommands.ClearRulesFromSelection, "Clear Rules", DoClearRulesFromSelection, CanClearRulesFromSelection);
            AddPremiumCB(cb, ExcelCommands.ManageRules, "Manage Rules", DoManageRules, CanApplyConditionalFormat);
            // Sort is the drop-down parent and runs nothing; all four sort commands share CanSort.
            AddCB(cb, ExcelCommands.SortAscending, DoSortAscending, CanSort);
            AddCB(cb, ExcelCommands.Sort, DoNothing, CanSort);
            AddCB(cb, ExcelCommands.SortDescending, DoSortDescending, CanSort);
            AddCB(cb, ExcelCommands.CustomSort, DoCustomSort, CanSort);
            AddCB(cb, ExcelCommands.RemoveDuplicates, DoRemoveDuplicates, CanRemoveDuplicates);
            // Deleting and moving between comments go through the selection view model. This is a
            // different path from insert and edit, which go through Control.
            AddCB(cb, ExcelCommands.DeleteComment, DoDeleteComment, CanDeleteComment);
            AddCB(cb, ExcelCommands.PrevComment, DoPrevComment, CanPrevComment);
            AddCB(cb, ExcelCommands.NextComment, DoNextComment, CanNextComment);
            // InsertHyperlink and EditHyperlink run the same handler and check, so any difference
            // between inserting and editing is resolved inside the selection view model.
            AddCB(cb, ExcelCommands.InsertHyperlink, DoInsertHyperlink, CanInsertHyperlink);
            AddCB(cb, ExcelCommands.EditHyperlink, DoInsertHyperlink, CanInsertHyperlink);
            // RemoveHyperlink reuses DoClearHyperlinks but is gated by the common selection check,
            // not CanClearHyperlinks.
            AddCB(cb, ExcelCommands.RemoveHyperlink, DoClearHyperlinks, SelectionCommonCanExecute);
            AddPremiumCB(cb, ExcelCommands.AddName, "Define Names", DoAddName, CanAddName);
            // CreateNamesFromSelection is premium, while DefineNamesFromSelection, bound near the
            // end of this group, is plain; both run the same handler pair.
            AddPremiumCB(cb, ExcelCommands.CreateNamesFromSelection, "Create Names from Selection", DoDefineNamesFromSelection, CanDefineNamesFromSelection);
            AddCB(cb, ExcelCommands.NameManager, DoNameManager, CanShowNameManager);
            AddCB(cb, ExcelCommands.RowHeight, DoRowHeight, CanSetRowHeight);
            AddCB(cb, ExcelCommands.ColumnWidth, DoColumnWidth, CanSetColumnWidth);
            // Data validation and starting the format painter are premium bindings with their own
            // checks.
            AddPremiumCB(cb, ExcelCommands.DataValidation,"Data Validation", DoDataValidation, CanDoDataValidation);
            AddPremiumCB(cb, ExcelCommands.FormatPainter, "Format Painter", DoFormatPainter, CanDoFormatPainter);
            // Applying the painter is a plain binding with its own check, separate from the
            // premium binding that starts it.
            AddCB(cb, ExcelCommands.ApplyFormatPainter, DoApplyFormatPainter, CanApplyFormatPainter);
            AddCB(cb, ExcelCommands.AutoFillTap, DoAutoFillTap, CanAutoFillTap);
            AddCB(cb, ExcelCommands.QuickTextToColumns, DoTextToColumns, CanDoTextToColumns);
            // The date, time and copy-from-above shortcuts write into the active cell and need
            // only the common selection check.
            AddCB(cb, ExcelCommands.CurrentDateFormulaBox, DoCurrentDateInActiveSell, SelectionCommonCanExecute);
            AddCB(cb, ExcelCommands.CurrentTimeFormulaBox, DoCurrentTimeInActiveSell, SelectionCommonCanExecute);
            AddCB(cb, ExcelCommands.CopyValueFromCellAboveInActiveCell, DoCopyValueFromCellAboveInActiveCell, SelectionCommonCanExecute);
            AddCB(cb, ExcelCommands.SelectionEnclosedByEmptyCells, DoSelectionEnclosedByEmptyCells, SelectionCommonCanExecute);
            // The insert and delete split buttons run handlers and checks of their own, while
            // FormatButton is a parent that runs nothing.
            AddCB(cb, ExcelCommands.InsertSplitButton, DoInsertSplitButton, CanDoInsertSplitButton);
            AddCB(cb, ExcelCommands.DeleteSplitButton, DoDeleteSplitButton, CanDoDeleteSplitButton);
            AddCB(cb, ExcelCommands.FormatButton, DoNothing, CanDoFormatButton);
            AddCB(cb, ExcelCommands.CopyFormulaFromCellAboveInActiveCell, DoCopyFormulaFromCellAboveInActiveCell, SelectionCommonCanExecute);

            // These paste-option variants share CanDoPaste, not the CanPasteSpecial check used by
            // the paste-special list above.
            AddCB(cb, ExcelCommands.PasteUseThemeFormatting, DoPasteUseThemeFormatting, CanDoPaste);
            AddCB(cb, ExcelCommands.PasteUseDestinationFormatting, DoPasteUseDestinationFormatting, CanDoPaste);
            AddCB(cb, ExcelCommands.PasteKeepSourceFormatting, DoPasteKeepSourceFormatting, CanDoPaste);
            AddCB(cb, ExcelCommands.PastePicture, DoPastePicture, CanDoPaste);
            AddCB(cb, ExcelCommands.PasteKeepTextOnly, DoPasteKeepTextOnly, CanDoPaste);

            // PasteSpecialOptions is a parent that runs nothing. Each clipboard-format paste below
            // has its own check, except EMF2PNG.
            AddCB(cb, ExcelCommands.PasteSpecialOptions, DoNothing, CanDoPaste);
            AddCB(cb, ExcelCommands.PasteDOCXformat, DoPasteDOCXformat, CanDoPasteDOCXformat);
            AddCB(cb, ExcelCommands.PasteRTFformat, DoPasteRTFformat, CanDoPasteRTFformat);
            AddCB(cb, ExcelCommands.PasteTEXTformat, DoPasteTEXTformat, CanDoPasteTEXTformat);
            AddCB(cb, ExcelCommands.PasteHTMLformat, DoPasteHTMLformat, CanDoPasteHTMLformat);
            AddCB(cb, ExcelCommands.PastePNGformat, DoPastePNGformat, CanDoPastePNGformat);
            AddCB(cb, ExcelCommands.PasteJPGformat, DoPasteJPGformat, CanDoPasteJPGformat);
            AddCB(cb, ExcelCommands.PasteGIFformat, DoPasteGIFformat, CanDoPasteGIFformat);
            AddCB(cb, ExcelCommands.PasteBMPformat, DoPasteBMPformat, CanDoPasteBMPformat);
            AddCB(cb, ExcelCommands.PasteEMFformat, DoPasteEMFformat, CanDoPasteEMFformat);
            // EMF-to-PNG reuses CanDoPasteEMFformat, so it is offered exactly when EMF content can
            // be pasted.
            AddCB(cb, ExcelCommands.PasteEMF2PNGformat, DoPasteEMF2PNGformat, CanDoPasteEMFformat);

            AddCB(cb, ExcelCommands.FindNextShortcut, DoFindNextShortcut, SelectionCommonCanExecute);

            // The two insert-and-paste directions share CanDoInsertPaste.
            AddCB(cb, ExcelCommands.InsertCellsRightPaste, DoInsertCellsRightPaste, CanDoInsertPaste);
            AddCB(cb, ExcelCommands.InsertCellsBottomPaste, DoInsertCellsBottomPaste, CanDoInsertPaste);

            // Second SetFillColor binding. It runs only when the pattern binding added earlier
            // leaves the command disabled.
            AddCB(cb, ExcelCommands.SetFillColor, DoSetSelectionFillColor, SelectionCommonCanExecute);

            // Plain-binding alias of the premium CreateNamesFromSelection binding above; both call
            // DoDefineNamesFromSelection.
            AddCB(cb, ExcelCommands.DefineNamesFromSelection, DoDefineNamesFromSelection, CanDefineNamesFromSelection);
            // The filter toggle is premium and is checked by CanToggleFilters.
            AddPremiumCB(cb, ExcelCommands.Filter, "Filter", DoToggleFilters, CanToggleFilters);
        }

        /// <summary>
        /// Init Shapes CommandBinding
        /// </summary>
        /// <param name="cb"> CommandBindingCollection.</param>
        private void InitShapesCBs(CommandBindingCollection cb)
        {
            // Each command here was already bound for cells. For example, Underline runs
            // DoToggleShapesUnderline only if FontCommonCanExecute did not enable it.
            AddCB(cb, ExcelCommands.Underline, DoToggleShapesUnderline, ShapesCommonCanExecute);
            AddCB(cb, ExcelCommands.DoubleUnderline, DoToggleShapesDoubleUnderline, ShapesCommonCanExecute);
            AddCB(cb, ExcelCommands.FontDecrease, DoShapesFontDecrease, ShapesCommonCanExecute);
            AddCB(cb, ExcelCommands.FontIncrease, DoShapesFontIncrease, ShapesCommonCanExecute);
            AddCB(cb, ExcelCommands.SetFontColor, DoSetShapesFontColor, ShapesCommonCanExecute);

            // Horizontal shape alignment shares ShapesCommonCanExecute with the shape font
            // commands.
            AddCB(cb, EditingCommands.AlignLeft, DoShapesAlignLeft, ShapesCommonCanExecute);
            AddCB(cb, EditingCommands.AlignCenter, DoShapesAlignHCenter, ShapesCommonCanExecute);
            AddCB(cb, EditingCommands.AlignRight, DoShapesAlignRight, ShapesCommonCanExecute);

            // Vertical shape alignment uses its own ShapesCanDoVAlign check, so it can be disabled
            // while horizontal alignment is enabled.
            AddCB(cb, ExcelCommands.AlignBottom, DoShapesAlignBottom, ShapesCanDoVAlign);
            AddCB(cb, ExcelCommands.AlignVCenter, DoShapesAlignVCenter, ShapesCanDoVAlign);
            AddCB(cb, ExcelCommands.AlignTop, DoShapesAlignTop, ShapesCanDoVAlign);

            // Bound before InitUndoCbs adds the document's Undo and Redo, so shape undo wins
            // whenever CanShapesUndo enables it.
            AddCB(cb, ExcelCommands.Undo, DoShapesUndo, CanShapesUndo);
            AddCB(cb, ExcelCommands.Redo, DoShapesRedo, CanShapesRedo);
        }

        /// <summary>
        /// Init Number Format CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitNumberFormatCBs(CommandBindingCollection cb)
        {
            // All fifteen number-format commands share NFCommonCanExecute and reach their view
            // model through Selection.NumFormat.
            AddCB(cb, ExcelCommands.AccountingFormatButton, DoSetDefaultAccountingFormat, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.PercentageFormatButton, DoSetPercentageFormat, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.MoreAccounting, DoMoreAccounting, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.AccountingFormat, DoSetPredefinedAccounting, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.CommaStyle, DoSetPredefinedCommaStyle, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.IncreaseDecimal, DoIncreaseDecimal, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.DecreaseDecimal, DoDecreaseDecimal, NFCommonCanExecute);

            // ApplyPredefinedNumberFormat is the only generic entry here; which format it applies
            // depends on what its handler reads from e.
            AddCB(cb, ExcelCommands.ApplyPredefinedNumberFormat, DoApplyPredefinedNumberFormat, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.ApplyDefaultPercentageFormat, DoApplyDefaultPercentageFormat, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.NumberFormatWTwoPlaces, DoNumberFormatWTwoPlaces, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.ApplyDefaultTimeFormat, DoApplyDefaultTimeFormat, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.DateFormatDDMMYYYY, DoDateFormatDDMMYYYY, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.ApplyDefaultCurrencyFormat, DoApplyDefaultCurrencyFormat, NFCommonCanExecute);
            AddCB(cb, ExcelCommands.ApplyDefaultScientificFormat, DoApplyDefaultScientificFormat, NFCommonCanExecute);

            AddCB(cb, ExcelCommands.ApplyGeneralFormat, DoApplyGeneralFormat, NFCommonCanExecute);
        }

        /// <summary>
        /// Init Sheet CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitSheetsCBs(CommandBindingCollection cb)
        {
            // InsertSheet and AddSheet run one handler pair; HideSheets and HideSheet do too.
            AddCB(cb, ExcelCommands.InsertSheet, DoInsertSheet, CanInsertSheet);
            AddCB(cb, ExcelCommands.DeleteSheet, DoDeleteActiveSheet, CanDeleteActiveSheet);
            // First, next, previous and last sheet share SheetsCommonCanExecute.
            AddCB(cb, ExcelCommands.FirstSheet, GotoFirstSheet, SheetsCommonCanExecute);
            AddCB(cb, ExcelCommands.NextSheet, GotoNextSheet, SheetsCommonCanExecute);
            AddCB(cb, ExcelCommands.PreviousSheet, GotoPrevSheet, SheetsCommonCanExecute);
            AddCB(cb, ExcelCommands.LastSheet, GotoLastSheet, SheetsCommonCanExecute);
            AddCB(cb, ExcelCommands.AddSheet, DoInsertSheet, CanInsertSheet);
            AddCB(cb, ExcelCommands.DuplicateSheet, DoDuplicateSheet, CanDuplicateSheet);
            AddCB(cb, ExcelCommands.HideSheets, DoHideSheet, CanHideSheet);
            AddCB(cb, ExcelCommands.HideSheet, DoHideSheet, CanHideSheet);
            AddCB(cb, ExcelCommands.UnHideSheets, DoUnHideSheets, CanUnHideSheets);
            AddCB(cb, ExcelCommands.RenameSheet, DoRenameSheet, CanRenameSheet);
        }

        /// <summary>
        /// Init Dev Command Bindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitDevCbs(CommandBindingCollection cb)
        {
            // The developer tools pass a null check, so they are always enabled. Their handlers go
            // through the sheets view model and do nothing while there is no document.
            AddCB(cb, ExcelCommands.LiveLibLog, DoShowLiveLibLog, null);
            AddCB(cb, ExcelCommands.MacroWindow, DoShowMacroWindow, null);
            AddCB(cb, ExcelCommands.UndoWindow, DoShowUndoWindow, null);
            AddCB(cb, ExcelCommands.FormulaDeps, DoShowFormulaDeps, null);
            AddCB(cb, ExcelCommands.HTMLPasteBar, DoShowHtmlPasteBar, null);
            AddCB(cb, ExcelCommands.DevFileStats, DoShowDevFileStats, null);
        }

        /// <summary>
        /// Init Undo CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitUndoCbs(CommandBindingCollection cb)
        {
            AddCB(cb, ExcelCommands.Undo, DoUndo, CanUndo);
            AddCB(cb, ExcelCommands.Redo, DoRedo, CanRedo);
            // Repeat comes from OfficeCommandsBase rather than ExcelCommands, but it is served by
            // the same undo view model.
            AddCB(cb, OfficeCommandsBase.Repeat, DoRepeat, CanRepeatCommand);
            AddCB(cb, ExcelCommands.RepeatRedo, DoRepeatRedo, CanRepeatRedo);
        }

        /// <summary>
        /// Init View | Sheet | Select all Command Bindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitDocumentCbs(CommandBindingCollection cb)
        {
            // Gridline and heading visibility, freeze and cancel each have a check of their own on
            // the document view model.
            AddCB(cb, ExcelCommands.Gridlines, DoToggleGridlinesVisibility, CanToggleGridlinesVisibility);
            AddCB(cb, ExcelCommands.Headings, DoToggleHeadingsVisibility, CanToggleHeadingsVisibility);
            AddCB(cb, ExcelCommands.Freeze, DoToggleFreeze, CanToggleFreeze);
            AddCB(cb, ExcelCommands.CancelOperation, DoCancelOperation, CanCancelOperation);

            // InsertChart, InsertChartInNewSheet and InsertDefaultChart share CanInsertChart.
            AddCB(cb, ExcelCommands.InsertChart, DoInsertChart, CanInsertChart);
            // The three side-bar commands each have their own show method and check on the
            // document view model.
            AddCB(cb, ExcelCommands.FormatChartSideBar, DoShowFormatChartSideBar, CanShowFormatChartSideBar);
            AddCB(cb, ExcelCommands.FormatShapeSideBar, DoShowFormatShapeSideBar, CanShowFormatShapeSideBar);
            AddCB(cb, ExcelCommands.ShowPivotTableSidebar, DoShowPivotTableSidebar, CanShowPivotTableSidebar);

            AddCB(cb, ExcelCommands.InsertChartInNewSheet, DoInsertChartInNewSheet, CanInsertChart);
            AddCB(cb, ExcelCommands.InsertDefaultChart, DoInsertDefaultChart, CanInsertChart);
            AddCB(cb, ExcelCommands.InsertPicture, DoInsertPicture, CanInsertPicture);
            AddCB(cb, ExcelCommands.SaveAsPicture, SaveAsPicture, CanSaveSelectedAsImage);
            AddCB(cb, ExcelCommands.InsertShape, InsertShapeSelected, CanInsertShape);
            AddCB(cb, ExcelCommands.InsertTextBox, InsertTextBoxSelected, CanInsertShape);
            AddCB(cb, ExcelCommands.SaveOriginalPicture, SaveOriginalPicture, CanSaveSelectedImage);
            // The file and online picture-change commands come from OfficeCommandsBase and share
            // CanChangePicture.
            AddCB(cb, OfficeCommandsBase.ChangePictureFile, ChangePictureFile, CanChangePicture);
            AddCB(cb, OfficeCommandsBase.ChangePictureOnline, ChangePictureOnline, CanChangePicture);
            // ChangePictureX is bound with no Executed handler. Its enablement follows
            // CanChangePicture, and executing it runs nothing from this binding.
            AddCB(cb, ExcelCommands.ChangePictureX, null, CanChangePicture);
            // ApplicationCommands.Find, ExcelCommands.Find and SelectCells all run DoFind with
            // CanFind, so the standard Find gesture and the ribbon item share one path.
            AddCB(cb, ApplicationCommands.Find, DoFind, CanFind);
            AddCB(cb, ExcelCommands.Find, DoFind, CanFind);
            AddCB(cb, ExcelCommands.SelectCells, DoFind, CanFind);
            AddCB(cb, ApplicationCommands.Replace, DoReplace, CanReplace);
            AddCB(cb, ExcelCommands.Recalculate, DoRecalculate, CanRecalculate);
            AddCB(cb, ExcelCommands.DVCircles, DoDVCircles, CanDoDVCircles);
            // Protect and unprotect each have their own check, so the document view model can
            // offer only one of them at a time.
            AddCB(cb, ExcelCommands.ProtectSheet, DoProtectSheet, CanProtectSheet);
            AddCB(cb, ExcelCommands.UnProtectSheet, DoUnProtectSheet, CanUnProtectSheet);
            AddCB(cb, ExcelCommands.GotoName, DoGotoName, CanGotoName);

            // Table insertion is premium; pivot-table insertion is a plain binding.
            AddPremiumCB(cb, ExcelCommands.InsertTable,"Insert Table", DoInsertTable, CanInsertTable);
            AddCB(cb, ExcelCommands.InsertPivotTable, DoInsertPivotTable, CanInsertPivotTable);
            // FormatTable and EditObject are gated by the document's CommonCanExecute rather than
            // by dedicated checks.
            AddCB(cb, ExcelCommands.FormatTable, DoFormatTable, CanFormatTable);
            AddCB(cb, ExcelCommands.EditObject, DoEditObject, CanEditObject);

            // The row, column and generic DataGroup commands share CanGroup and the "Group Data"
            // id; the three ungroup commands share CanUngroup and "Ungroup Data".
            AddPremiumCB(cb, ExcelCommands.GroupRows, "Group Data", DoGroupRows, CanGroup);
            AddPremiumCB(cb, ExcelCommands.UngroupRows, "Ungroup Data", DoUngroupRows, CanUngroup);
            AddPremiumCB(cb, ExcelCommands.GroupColumns, "Group Data", DoGroupColumns, CanGroup);
            AddPremiumCB(cb, ExcelCommands.UngroupColumns, "Ungroup Data", DoUngroupColumns, CanUngroup);
            AddPremiumCB(cb, ExcelCommands.DataGroup, "Group Data", DoDataGroup, CanGroup);
            AddPremiumCB(cb, ExcelCommands.DataUngroup, "Ungroup Data",  DoDataUngroup, CanUngroup);
            // Clear outlines, show detail and hide detail are plain bindings, each with its own
            // outline check.
            AddCB(cb, ExcelCommands.UngroupClearOutlines, DoUngroupClearOutlines, CanUngroupClearOutlines);
            AddCB(cb, ExcelCommands.DataShowDetail, DoDataShowDetail, CanOutlineShowDetails);
            AddCB(cb, ExcelCommands.DataHideDetail, DoDataHideDetail, CanOutlineHideDetails);
            AddPremiumCB(cb, ExcelCommands.DataSubtotal, "Data Subtotal", DoDataSubTotal, CanDataSubTotal);

            AddCB(cb, ExcelCommands.RTLSheetOrientation, DoToggleRTLSheetOrientation, CanToggleRTLSheetOrientation);
            // Online pictures reuse CanInsertPicture, so they enable together with local picture
            // insertion.
            AddCB(cb, ExcelCommands.InsertOnlinePicture, DoInsertOnlinePictures, CanInsertPicture);
            AddCB(cb, ExcelCommands.ImportTextData, DoImportTextData, CanImportTextData);

            // The three chart-macro commands share CanDoChartMacro; the four general macro
            // commands share CanDoMacro.
            AddCB(cb, ExcelCommands.RecordChartEditor, DoRecordChartMacro, CanDoChartMacro);
            AddCB(cb, ExcelCommands.StopRecordChartEditor, DoStopRecordChartMacro, CanDoChartMacro);
            AddCB(cb, ExcelCommands.ShowChartMacroSideBar, DoShowChartMacroSideBar, CanDoChartMacro);
            AddCB(cb, ExcelCommands.RecordMacro, DoRecordMacro, CanDoMacro);
            AddCB(cb, ExcelCommands.StopRecordMacro, DoStopRecordMacro, CanDoMacro);
            AddCB(cb, ExcelCommands.ReplayMacro, DoReplayMacro, CanDoMacro);
            AddCB(cb, ExcelCommands.MacroDataCheckPoint, DoMacroDataCheckPoint, CanDoMacro);
            AddCB(cb, ExcelCommands.DeveloperRestore, DoDeveloperRestore, CanDeveloprRestore);
            // CanEnterArrayFormula asks the document's CanDeveloprRestore, so array-formula entry
            // follows the same check as DeveloperRestore.
            AddCB(cb, ExcelCommands.EnterArrayFormula, DoEnterArrayFormula, CanEnterArrayFormula);
            AddCB(cb, ExcelCommands.DataRefreshExternalLinks, DoDataRefreshExternalLinks, CanDataRefreshExternalLinks);
        }

        /// <summary>
        /// Init Zoom CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitZoomCbs(CommandBindingCollection cb)
        {
            // ChangeZoom, IncreaseZoom, DecreaseZoom, ZoomIn and ZoomOut all run DoChangeZoom, so
            // the handler can tell them apart only through e (its Command or Parameter). Only Zoom
            // runs DoSetZoom.
            AddCB(cb, ExcelCommands.ChangeZoom, DoChangeZoom, CanChangeZoom);
            AddCB(cb, ExcelCommands.Zoom, DoSetZoom, CanChangeZoom);
            AddCB(cb, ExcelCommands.IncreaseZoom, DoChangeZoom, CanChangeZoom);
            AddCB(cb, ExcelCommands.DecreaseZoom, DoChangeZoom, CanChangeZoom);
            AddCB(cb, ExcelCommands.ZoomIn, DoChangeZoom, CanChangeZoom);
            AddCB(cb, ExcelCommands.ZoomOut, DoChangeZoom, CanChangeZoom);
        }

        /// <summary>
        /// Init FormulaBox CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitFormulaBoxCBs(CommandBindingCollection cb)
        {
            // These six formula-box commands share FBCommonCanExecute. ApplyTextChanges reuses the
            // apply-and-move handler.
            AddCB(cb, ExcelCommands.ApplyChangesAndMoveActiveCellOnEnter, DoApplyTextChangesAndMoveActiveCellOnEnter, FBCommonCanExecute);
            AddCB(cb, ExcelCommands.SetRangeText, DoSetRangeText, FBCommonCanExecute);
            AddCB(cb, ExcelCommands.ApplyChangesAndMoveActiveCell, DoApplyTextChangesAndMoveActiveCell, FBCommonCanExecute);
            AddCB(cb, ExcelCommands.CancelChanges, DoCancelChanges, FBCommonCanExecute);
            AddCB(cb, ExcelCommands.ApplyTextChanges, DoApplyTextChangesAndMoveActiveCell, FBCommonCanExecute);
            AddCB(cb, ExcelCommands.EditCell, DoEditCell, FBCommonCanExecute);
            // CancelEditing runs the same DoCancelChanges as CancelChanges but is gated by
            // CanCancelChanges instead of the common formula-box check.
            AddCB(cb, ExcelCommands.CancelEditing, DoCancelChanges, CanCancelChanges);
            AddCB(cb, ExcelCommands.CommitEditing, DoCommitEditing, CanCommitChanges);
            // InserFunction and InsertFunction are two command names for one handler pair.
            AddCB(cb, ExcelCommands.InserFunction, DoInsertFunction, CanDoInsertFunction);
            AddCB(cb, ExcelCommands.InsertFunction, DoInsertFunction, CanDoInsertFunction);
            AddCB(cb, ExcelCommands.InsertAutoSumFunction, DoInsertAutoSumFunction, CanInsertAutoSumFunction);
            // The formula-category drop-down parents run nothing and are enabled by the
            // insert-function check.
            AddCB(cb, ExcelCommands.FinancialFormulas, DoNothing , CanDoInsertFunction);
            AddCB(cb, ExcelCommands.LogicalFormulas, DoNothing, CanDoInsertFunction);
            AddCB(cb, ExcelCommands.TextFormulas, DoNothing, CanDoInsertFunction);
            AddCB(cb, ExcelCommands.DateTimeFormulas, DoNothing, CanDoInsertFunction);
            AddCB(cb, ExcelCommands.ReferenceFormulas, DoNothing, CanDoInsertFunction);
            AddCB(cb, ExcelCommands.MathsFormulas, DoNothing, CanDoInsertFunction);            
            AddCB(cb, ExcelCommands.FBToggleExpandCommand, DoFBToggleExpand, CanDoFBToggleExpand);
        }

        /// <summary>
        /// Init Protection CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitProtectionCBs(CommandBindingCollection cb)
        {
            // Enablement comes from the protection view model's CommonCanExecute, reached through
            // the selection.
            AddCB(cb, ExcelCommands.LockCell, DoLockCell, CanLockCell);
        }

        /// <summary>
        /// Init Chart CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitChartCbs(CommandBindingCollection cb)
        {
            // More Options is the only chart binding that calls a chart format view model method
            // directly rather than a section's command.
            AddCB(cb, ExcelCommands.ChartMoreOptions, DoChartMoreOptions, CanDoChartMoreOptions);
            // The title, legend, data label, axes and gridlines menu headers run nothing and are
            // enabled with their section's commands.
            AddChartCB(cb, ExcelCommands.ChartTitle, c => c.TitleViewModel?.SetChartTitleNone, true);
            // Item bindings pass header as false, so executing them forwards e.Parameter to the
            // section command that pick returns.
            AddChartCB(cb, ExcelCommands.ChartTitleNone, c => c.TitleViewModel?.SetChartTitleNone);
            AddChartCB(cb, ExcelCommands.ChartTitleAbove, c => c.TitleViewModel?.SetChartTitleAbove);
            // A header borrows one item's CanExecute as the state for its whole section.
            // ChartLegend follows SetChartLegendNone, and ChartDatalabels follows
            // SetChartDLabelShow.
            AddChartCB(cb, ExcelCommands.ChartLegend, c => c.LegendViewModel?.SetChartLegendNone, true);
            AddChartCB(cb, ExcelCommands.ChartLegendNone, c => c.LegendViewModel?.SetChartLegendNone);
            AddChartCB(cb, ExcelCommands.ChartLegendRight, c => c.LegendViewModel?.SetChartLegendRight);
            AddChartCB(cb, ExcelCommands.ChartLegendTop, c => c.LegendViewModel?.SetChartLegendTop);
            AddChartCB(cb, ExcelCommands.ChartLegendTopRight, c => c.LegendViewModel?.SetChartLegendTopRight);
            AddChartCB(cb, ExcelCommands.ChartLegendLeft, c => c.LegendViewModel?.SetChartLegendLeft);
            AddChartCB(cb, ExcelCommands.ChartLegendBottom, c => c.LegendViewModel?.SetChartLegendBottom);
            AddChartCB(cb, ExcelCommands.ChartDatalabels, c => c.ChartDataLabelsViewModel?.SetChartDLabelShow, true);
            AddChartCB(cb, ExcelCommands.ChartDLabelShow, c => c.ChartDataLabelsViewModel?.SetChartDLabelShow);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionCenter, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionCenter);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionLeft, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionLeft);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionRight, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionRight);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionAbove, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionAbove);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionBelow, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionBelow);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionInsideEnd, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionInsideEnd);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionInsideBase, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionInsideBase);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionOutsideEnd, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionOutsideEnd);
            AddChartCB(cb, ExcelCommands.ChartDLabelPositionBestFit, c => c.ChartDataLabelsViewModel?.SetChartDLabelPositionBestFit);
            // The axes header uses the horizontal axis view model. When HorizontalAxisViewModel is
            // null, it falls back to the vertical axis toggle, so the header can stay enabled with
            // only one axis view model present.
            AddChartCB(cb, ExcelCommands.ChartAxes, c => (c.HorizontalAxisViewModel ?? c.VerticalAxisViewModel)?.ToggleAxisCommand, true);
            AddChartCB(cb, ExcelCommands.ChartAxesPrimaryHorizontal, c => c.HorizontalAxisViewModel?.ToggleAxisCommand);
            AddChartCB(cb, ExcelCommands.ChartAxesPrimaryVertical, c => c.VerticalAxisViewModel?.ToggleAxisCommand);
            // The gridlines header follows RemoveAllGridlinesCommand from the gridlines view
            // model, while the four items toggle major or minor gridlines on the axis view models.
            AddChartCB(cb, ExcelCommands.ChartGridlines, c => c.GridlinesViewModel?.RemoveAllGridlinesCommand, true);
            AddChartCB(cb, ExcelCommands.ChartGridlinesHMajor, c => c.HorizontalAxisViewModel?.ToggleMajorGridlinesCommand);
            AddChartCB(cb, ExcelCommands.ChartGridlinesHMinor, c => c.HorizontalAxisViewModel?.ToggleMinorGridlinesCommand);
            AddChartCB(cb, ExcelCommands.ChartGridlinesVMajor, c => c.VerticalAxisViewModel?.ToggleMajorGridlinesCommand);
            AddChartCB(cb, ExcelCommands.ChartGridlinesVMinor, c => c.VerticalAxisViewModel?.ToggleMinorGridlinesCommand);
            // Switching rows/columns and changing the type need a chart the side bar could format.
            AddCB(cb, ExcelCommands.ChartSwitchRowsColumns, (sender, e) => chart()?.ChartDataOptionsViewModel.SwitchRowsColumns.Execute(null), CanShowFormatChartSideBar);
            // Each time, builds a new DialogWindow with a ChartType page as its content, sized to
            // that content, and hands it to DialogService.ShowDialog with the command's sender.
            // Enablement is shared with the chart side bar.
            AddCB(cb, ExcelCommands.ChangeChartType, (sender, e) => global::Spreadsheet.Services.DialogService.ShowDialog(
                new MobiSystems.Wpf.Dialogs.DialogWindow { Content = new global::Spreadsheet.Dialogs.ChartType(), SizeToContent = SizeToContent.WidthAndHeight }, sender), CanShowFormatChartSideBar);
        }

        /// <summary>
        /// Binds a chart command to the command that pick takes from the chart format view model's
        /// sections; it is disabled while that section is missing. A menu header runs nothing.
        /// </summary>
        private void AddChartCB(CommandBindingCollection cb, ICommand cmd, Func<ChartFormatViewModel, ICommand> pick, bool header = false)
        {
            // Evaluated again on every call, so the binding always targets the chart format view
            // model of the current selection. The pattern test gives null when chart() is null,
            // and pick may also return null when a section view model is missing.
            ICommand target() => chart() is ChartFormatViewModel c ? pick(c) : null;
            // Headers get DoNothing, so execution is consumed and nothing runs; items forward
            // e.Parameter. CanExecute is set explicitly to false when there is no target. For
            // example, ChartLegendRight is enabled only if LegendViewModel exists and its
            // SetChartLegendRight.CanExecute returns true.
            AddCB(cb, cmd, header ? DoNothing : (sender, e) => target()?.Execute(e.Parameter),
                (sender, e) => e.CanExecute = target()?.CanExecute(e.Parameter) ?? false);
        }

        /// <summary>
        /// Init Page Setup CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitPageSetupCbs(CommandBindingCollection cb)
        {
            // LayoutMenuPageBreaks, MenuGridlines and LayoutMenuPrintArea are menu parents that
            // run nothing. Each has its own check, so the whole submenu can be disabled at once.
            AddCB(cb, ExcelCommands.LayoutMenuPageBreaks, DoNothing, CanUsePageBreaks);
            AddCB(cb, ExcelCommands.InsertPageBreaks, DoInsertPageBreaks, CanInsertPageBreaks);
            AddCB(cb, ExcelCommands.RemovePageBreaks, DoRemovePageBreaks, CanRemovePageBreaks);
            AddCB(cb, ExcelCommands.ResetAllPageBreaks, DoResetAllPageBreaks, CanResetPageBreaks);
            // Viewing page breaks and switching to page-break preview are separate toggles with
            // separate checks.
            AddCB(cb, ExcelCommands.ViewPageBreaks, DoToggleViewPageBreaks, CanToggleViewPageBreaks);
            AddCB(cb, ExcelCommands.MenuGridlines, DoNothing, CanMenuGridlines);
            AddCB(cb, ExcelCommands.PageBreakPreview, DoTogglePageBreakPreviewMode, CanPageBreakPreview);
            AddCB(cb, ExcelCommands.LayoutMenuPrintArea, DoNothing, CanUsePrintArea);
            // Set, clear and add-to print area each have a check of their own.
            AddCB(cb, ExcelCommands.SetPrintArea, DoSetPrintArea, CanSetPrintArea);
            AddCB(cb, ExcelCommands.ClearPrintArea, DoClearPrintArea, CanClearPrintArea);
            AddCB(cb, ExcelCommands.AddToPrintArea, DoAddToPrintArea, CanAddToPrintArea);
            // Print gridlines and headings, orientation, the margin presets, page setup, header
            // and footer, page size and custom paper size all share CanSetPageSetupOptions.
            AddCB(cb, ExcelCommands.PrintGridlines, DoTogglePrintGridlines, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.PrintHeadings, DoTogglePrintHeadings, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutMenuLandscape, DoSetLandscape, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutMenuPortrait, DoSetPortrait, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutMenuNormal, DoSetNormalMargins, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutMenuWide, DoSetWideMargins, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutMenuNarrow, DoSetNarrowMargins, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutLastUsedMargins, DoSetLastMargins, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutCustomMargins, DoShowCustomMargins, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutMenuPageSetup, DoShowPageSetupDialog, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.InsertHeaderFooter, DoInsertHeaderFooter, CanSetPageSetupOptions);
            AddCB(cb, ExcelCommands.LayoutMenuSize, DoSetPageSize, CanSetPageSetupOptions);
            // The six print-scaling commands share CanSetPrintScaleOptions instead of the page
            // setup check.
            AddCB(cb, ExcelCommands.NoPintScaling, DoSetNoPintScaling, CanSetPrintScaleOptions);
            AddCB(cb, ExcelCommands.FitOnOnePage, DoSetPrintFitOnOnePageScaling, CanSetPrintScaleOptions);
            AddCB(cb, ExcelCommands.FitRowsOnOnePage, DoSetPrintFitRowsOnOnePageScaling, CanSetPrintScaleOptions);
            AddCB(cb, ExcelCommands.FitColumnsOnOnePage, DoSetPrintFitColumnsOnOnePageScaling, CanSetPrintScaleOptions);
            AddCB(cb, ExcelCommands.CustomScalingOptions, DoShowCustomScalingOptions, CanSetPrintScaleOptions);
            AddCB(cb, ExcelCommands.LastCustomScaling, DoSetLastCustomScaling, CanSetPrintScaleOptions);
            AddCB(cb, ExcelCommands.LayoutCustomPaperSize, DoShowCustomPaperSize, CanSetPageSetupOptions);
        }

        /// <summary>
        /// Init Pivot CommandBindings
        /// </summary>
        /// <param name="cb">CommandBindingCollection</param>
        private void InitPivotCBs(CommandBindingCollection cb)
        {
            // All six summarize-by commands, and MoreSummarizingOptions further down, share
            // CanSumbarizePivotValueFieldBySum, so the Sum check gates every aggregate.
            AddCB(cb, ExcelCommands.SumbarizePivotValueFieldBySum, DoSumbarizePivotValueFieldBySum, CanSumbarizePivotValueFieldBySum);
            AddCB(cb, ExcelCommands.SumbarizePivotValueFieldByCount, DoSumbarizePivotValueFieldByCount, CanSumbarizePivotValueFieldBySum);
            AddCB(cb, ExcelCommands.SumbarizePivotValueFieldByAverage, DoSumbarizePivotValueFieldByAverage, CanSumbarizePivotValueFieldBySum);
            AddCB(cb, ExcelCommands.SumbarizePivotValueFieldByMax, DoSumbarizePivotValueFieldByMax, CanSumbarizePivotValueFieldBySum);
            AddCB(cb, ExcelCommands.SumbarizePivotValueFieldByMin, DoSumbarizePivotValueFieldByMin, CanSumbarizePivotValueFieldBySum);
            AddCB(cb, ExcelCommands.SumbarizePivotValueFieldByProduct, DoSumbarizePivotValueFieldByProduct, CanSumbarizePivotValueFieldBySum);
            // Delete and clear act on the pivot table, each with its own check.
            AddCB(cb, ExcelCommands.DeletePivotTable, DoDeletePivotTable, CanDeletePivotTable);
            AddCB(cb, ExcelCommands.ClearPivotTable, DoClearPivotTable, CanClearPivotTable);
            AddCB(cb, ExcelCommands.MoreSummarizingOptions, DoMoreSummarizingOptions, CanSumbarizePivotValueFieldBySum);
            // Removing a field and opening its settings apply to the currently selected pivot
            // field.
            AddCB(cb, ExcelCommands.RemoveSelectedPivotField, DoRemoveSelectedPivotField, CanRemoveSelectedPivotField);
            AddCB(cb, ExcelCommands.SelectedPivotFieldSettings, DoSelectedPivotFieldSettings, CanChangeSelectePivotFieldSettings);
            // Refreshing one pivot table and refreshing all pivot caches have separate handlers
            // and checks.
            AddCB(cb, ExcelCommands.RefreshPivotTable, DoRefreshSelectedPivotTable, CanRefreshSelectedPivotTable);
            AddCB(cb, ExcelCommands.RefreshAllPivotCaches, RefreshAllPivotCaches, CanRefreshAllPivotDataSources);
            // Date grouping and ungrouping of a pivot field are paired here, each with its own
            // check.
            AddCB(cb, ExcelCommands.PivotFieldGroupBy, CreatePivotDateGrouping, CanCreatePivotDateGrouping);
            AddCB(cb, ExcelCommands.PivotFieldUngroup, UngroupPivotField, CanUngroupPivotField);
            // Both sets of subtotal and grand-total commands run the pivot style view model's commands.
            AddCB(cb, ExcelCommands.PivotTableNoSubtotals, (sender, e) => pivots()?.PivotStyle.HideSubtotalsCommand.Execute(null), CanDeletePivotTable);
            // Each subtotal and grand-total option has two command names, such as
            // PivotTableNoSubtotals and PivotTableSubtotalsNone, bound to the same call. All of
            // them are enabled by CanDeletePivotTable.
            AddCB(cb, ExcelCommands.PivotTableSubtotalsNone, (sender, e) => pivots()?.PivotStyle.HideSubtotalsCommand.Execute(null), CanDeletePivotTable);
            // Top placement passes the string "true" and bottom placement passes "false" to
            // SetSubtotalsCommand; the argument is a string, not a bool.
            AddCB(cb, ExcelCommands.PivotTableAllSubtotalsInTop, (sender, e) => pivots()?.PivotStyle.SetSubtotalsCommand.Execute("true"), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableSubtotalsTop, (sender, e) => pivots()?.PivotStyle.SetSubtotalsCommand.Execute("true"), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableAllSubtotalsInBottom, (sender, e) => pivots()?.PivotStyle.SetSubtotalsCommand.Execute("false"), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableSubtotalsBottom, (sender, e) => pivots()?.PivotStyle.SetSubtotalsCommand.Execute("false"), CanDeletePivotTable);
            // The grand-total commands take no argument: hiding, showing all, by rows and by
            // columns each have their own pivot style command.
            AddCB(cb, ExcelCommands.PivotTableNoGrandTotals, (sender, e) => pivots()?.PivotStyle.HideGrandTotalsCommand.Execute(null), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableGrandTotalsNone, (sender, e) => pivots()?.PivotStyle.HideGrandTotalsCommand.Execute(null), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableAllGrandTotals, (sender, e) => pivots()?.PivotStyle.SetAllGrandTotalsCommand.Execute(null), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableGrandTotals, (sender, e) => pivots()?.PivotStyle.SetAllGrandTotalsCommand.Execute(null), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableGrandTotalsForRows, (sender, e) => pivots()?.PivotStyle.SetGrandTotalsByRowsCommand.Execute(null), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableGrandTotalsRows, (sender, e) => pivots()?.PivotStyle.SetGrandTotalsByRowsCommand.Execute(null), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableGrandTotalsForColumns, (sender, e) => pivots()?.PivotStyle.SetGrandTotalsByColumnsCommand.Execute(null), CanDeletePivotTable);
            AddCB(cb, ExcelCommands.PivotTableGrandTotalsColumns, (sender, e) => pivots()?.PivotStyle.SetGrandTotalsByColumnsCommand.Execute(null), CanDeletePivotTable);
        }

        /// <summary>
        /// Page left. sender and e are passed to the view unchanged. Because this binding has no
        /// check, it reports enabled even when View is null, and then does nothing.
        /// </summary>
        private void DoMoveReferencePageLeft(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.pageLeft, sender, e);
        }

        /// <summary>
        /// The one-cell moves differ only in the SelectionMoveDirection value they pass.
        /// </summary>
        private void DoMoveReferenceDown(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.down, sender, e);
        }

        private void DoMoveReferenceUp(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.up, sender, e);
        }

        private void DoMoveReferenceRight(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.right, sender, e);
        }

        private void DoMoveReferenceLeft(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.left, sender, e);
        }

        /// <summary>
        /// Moves to the start of the current row through the startOfRow direction.
        /// </summary>
        private void DoMoveReferenceToBeginOfRow(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.startOfRow, sender, e);
        }

        /// <summary>
        /// Grows the active reference to whole rows; this is a direction value, not a separate view
        /// method.
        /// </summary>
        private void DoExpandReferenceToRows(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.entireRow, sender, e);
        }

        /// <summary>
        /// Grows the active reference to whole columns through the entireColumn direction.
        /// </summary>
        private void DoExpandReferenceToColumns(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.entireColumn, sender, e);
        }

        /// <summary>
        /// Jumps to the start of the sheet; the end-of-sheet handler below is its counterpart.
        /// </summary>
        private void DoMoveReferenceToBeginSheet(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.startOfSheet, sender, e);
        }

        private void DoMoveReferenceToEndOfSheet(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.endOfSheet, sender, e);
        }

        /// <summary>
        /// Top edge of the data block; the four edge-of-data handlers differ only in their
        /// direction value.
        /// </summary>
        private void DoMoveReferenceToTopEdgeOfData(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.topEdgeOfData, sender, e);
        }

        private void DoMoveReferenceToBottomEdgeOfData(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.bottomEdgeOfData, sender, e);
        }

        private void DoMoveReferenceToLeftEdgeOfData(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.leftEdgeOfData, sender, e);
        }

        /// <summary>
        /// Uses the direction member rightEdfeOfData exactly as the enum spells it.
        /// </summary>
        private void DoMoveReferenceToRightEdgeOfData(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.rightEdfeOfData, sender, e);
        }

        /// <summary>
        /// Opens the drop-down attached to the active cell through the view. It has no check of its
        /// own, so it is always enabled.
        /// </summary>
        private void DoOpenDropDown(object sender, ExecutedRoutedEventArgs e)
        {
            View?.OpenDropDown();
        }

        /// <summary>
        /// The selection moves pass false as the second argument and, unlike the reference moves,
        /// do not pass sender or e along.
        /// </summary>
        private void DoMoveSelectionLeft(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveSelection(SelectionMoveDirection.left, false);
        }

        private void DoMoveSelectionRight(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveSelection(SelectionMoveDirection.right, false);
        }

        private void DoMoveSelectionDown(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveSelection(SelectionMoveDirection.down, false);
        }

        private void DoMoveSelectionUp(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveSelection(SelectionMoveDirection.up, false);
        }

        /// <summary>
        /// Page right; it pairs with DoMoveReferencePageLeft above and uses the same
        /// MoveActiveReference call.
        /// </summary>
        private void DoMoveReferencePageRight(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.pageRight, sender, e);
        }

        private void DoMoveReferencePageUp(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.pageUp, sender, e);
        }

        private void DoMoveReferencePageDown(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(SelectionMoveDirection.pageDown, sender, e);
        }

        /// <summary>
        /// Brings the selected cell into view through View; it does nothing while View is unset.
        /// </summary>
        private void DoGotoSelectedCell(object sender, ExecutedRoutedEventArgs e)
        {
            View?.GotoSelectedCell();
        }

        /// <summary>
        /// Each summarize handler passes its own SubtotalType to one shared view-model method; this
        /// one passes SubtotalType.Sum.
        /// </summary>
        private void DoSumbarizePivotValueFieldBySum(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.Sum);
        }

        private void DoSumbarizePivotValueFieldByCount(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.Count);
        }

        private void DoSumbarizePivotValueFieldByMin(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.Min);
        }

        private void DoSumbarizePivotValueFieldByProduct(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.Product);
        }

        /// <summary>
        /// Opens the wider summarizing choices and is gated by the same Sum check as the fixed
        /// aggregates.
        /// </summary>
        private void DoMoreSummarizingOptions(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.MoreSummarizingOptions(sender, e);
        }

        private void DoSumbarizePivotValueFieldByMax(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.Max);
        }

        private void DoSumbarizePivotValueFieldByAverage(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.Average);
        }

        /// <summary>
        /// Shared by every summarize command. With no pivots view model, e.CanExecute keeps WPF's
        /// default of false and the whole group is disabled.
        /// </summary>
        private void CanSumbarizePivotValueFieldBySum(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanSumbarizePivotValueFieldBySum(sender, e);
        }

        private void DoDeletePivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.DeletePivotTable(sender, e);
        }

        /// <summary>
        /// Also the enablement source for every subtotal and grand-total option bound in
        /// InitPivotCBs, so changing it changes all of them.
        /// </summary>
        private void CanDeletePivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanDeletePivotTable(sender, e);
        }

        private void DoClearPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.ClearPivotTable(sender, e);
        }

        /// <summary>
        /// Clearing has its own check, separate from deleting, so a pivot table can be clearable
        /// while deletion is disabled.
        /// </summary>
        private void CanClearPivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanClearPivotTable(sender, e);
        }

        private void DoRemoveSelectedPivotField(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.RemoveSelectedPivotField(sender, e);
        }

        private void CanRemoveSelectedPivotField(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanRemoveSelectedPivotField(sender, e);
        }

        private void DoSelectedPivotFieldSettings(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SelectedPivotFieldSettings(sender, e);
        }

        private void CanChangeSelectePivotFieldSettings(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanChangeSelectePivotFieldSettings(sender, e);
        }

        private void DoRefreshSelectedPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.RefreshSelectedPivotTable(sender, e);
        }

        private void CanRefreshSelectedPivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanRefreshSelectedPivotTable(sender, e);
        }

        /// <summary>
        /// Refreshes every pivot cache through the pivots view model, which is itself reached
        /// through the current selection.
        /// </summary>
        private void RefreshAllPivotCaches(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.RefreshAllPivotCaches(sender, e);
        }

        private void CanRefreshAllPivotDataSources(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanRefreshAllPivotDataSources(sender, e);
        }

        /// <summary>
        /// pivots() comes from the current selection, so grouping acts on whatever pivot field the
        /// selection points at when the command fires.
        /// </summary>
        private void CreatePivotDateGrouping(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.CreatePivotDateGrouping(sender, e);
        }

        private void CanCreatePivotDateGrouping(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanCreatePivotDateGrouping(sender, e);
        }

        private void UngroupPivotField(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.UngroupPivotField(sender, e);
        }

        private void CanUngroupPivotField(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanUngroupPivotField(sender, e);
        }

        /// <summary>
        /// Used by menu headers and drop-down parents. Its non-null Executed lets WPF mark
        /// execution handled here, while enablement still comes from the CanExecute handler paired
        /// with it.
        /// </summary>
        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {}

        /// <summary>
        /// Enablement for the page breaks submenu parent; with no document, the menu stays
        /// disabled.
        /// </summary>
        private void CanUsePageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanUsePageBreaks(sender, e);
        }

        /// <summary>
        /// Page-break handlers call Do-prefixed methods on the page setup view model, which is
        /// taken from doc() each time.
        /// </summary>
        private void DoInsertPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoInsertPageBreaks(sender, e);
        }

        private void CanInsertPageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanInsertPageBreaks(sender, e);
        }

        private void DoRemovePageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoRemovePageBreaks(sender, e);
        }

        private void CanRemovePageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanRemovePageBreaks(sender, e);
        }

        private void DoResetAllPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoResetAllPageBreaks(sender, e);
        }

        private void CanResetPageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanResetPageBreaks(sender, e);
        }

        /// <summary>
        /// The view-model method here is named ToggleViewPageBreaks, without the Do prefix this
        /// handler has.
        /// </summary>
        private void DoToggleViewPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ToggleViewPageBreaks(sender, e);
        }

        private void CanToggleViewPageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanToggleViewPageBreaks(sender, e);
        }

        /// <summary>
        /// Gates the gridlines menu parent, which runs DoNothing.
        /// </summary>
        private void CanMenuGridlines(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanMenuGridlines(sender, e);
        }

        private void DoTogglePageBreakPreviewMode(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.TogglePageBreakPreviewMode(sender, e);
        }

        private void CanPageBreakPreview(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanPageBreakPreview(sender, e);
        }

        /// <summary>
        /// Gates the print area menu parent; its three items have checks of their own.
        /// </summary>
        private void CanUsePrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanUsePrintArea(sender, e);
        }

        private void DoSetPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoSetPrintArea(sender, e);
        }

        private void CanSetPrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanSetPrintArea(sender, e);
        }

        private void DoClearPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoClearPrintArea(sender, e);
        }

        private void CanClearPrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanClearPrintArea(sender, e);
        }

        private void DoAddToPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoAddToPrintArea(sender, e);
        }

        private void CanAddToPrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanAddToPrintArea(sender, e);
        }

        /// <summary>
        /// The print toggles share CanSetPageSetupOptions with the orientation and margin commands.
        /// </summary>
        private void DoTogglePrintGridlines(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.TogglePrintGridlines(sender, e);
        }

        private void DoTogglePrintHeadings(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.TogglePrintHeadings(sender, e);
        }

        private void DoSetLandscape(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetLandscape(sender, e);
        }

        private void DoSetPortrait(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPortrait(sender, e);
        }

        /// <summary>
        /// The margin presets (normal, wide, narrow and last used) each call their own setter, all
        /// under the page setup check.
        /// </summary>
        private void DoSetNormalMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetNormalMargins(sender, e);
        }

        private void DoSetWideMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetWideMargins(sender, e);
        }

        private void DoSetNarrowMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetNarrowMargins(sender, e);
        }

        private void DoSetLastMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetLastMargins(sender, e);
        }

        /// <summary>
        /// Custom margins and the page setup dialog are opened through the view model, not through
        /// Control.
        /// </summary>
        private void DoShowCustomMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ShowCustomMargins(sender, e);
        }

        private void DoShowPageSetupDialog(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ShowPageSetupDialog(sender, e);
        }

        private void DoInsertHeaderFooter(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.InsertHeaderFooter(sender, e);
        }

        private void DoSetPageSize(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPageSize(sender, e);
        }

        /// <summary>
        /// Gates thirteen page setup bindings; with no document, all thirteen stay disabled.
        /// </summary>
        private void CanSetPageSetupOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanSetPageSetupOptions(sender, e);
        }

        /// <summary>
        /// Uses the view-model method name SetNoPintScaling as it is spelled.
        /// </summary>
        private void DoSetNoPintScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetNoPintScaling(sender, e);
        }

        private void DoSetPrintFitOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPrintFitOnOnePageScaling(sender, e);
        }

        private void DoSetPrintFitRowsOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPrintFitRowsOnOnePageScaling(sender, e);
        }

        private void DoSetPrintFitColumnsOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPrintFitColumnsOnOnePageScaling(sender, e);
        }

        private void DoShowCustomScalingOptions(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ShowCustomScalingOptions(sender, e);
        }

        private void DoSetLastCustomScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetLastCustomScaling(sender, e);
        }

        private void DoShowCustomPaperSize(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ShowCustomPaperSize(sender, e);
        }

        /// <summary>
        /// Gates the six print-scaling bindings, separately from the page setup options.
        /// </summary>
        private void CanSetPrintScaleOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanSetPrintScaleOptions(sender, e);
        }

        /// <summary>
        /// Font handlers use the factory's font view model directly, so they do not depend on a
        /// document selection being present.
        /// </summary>
        private void DoToggleBold(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleBold(sender, e);
        }

        private void DoToggleItalic(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleItalic(sender, e);
        }

        private void DoToggleStrikethrough(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleStrikethrough(sender, e);
        }

        /// <summary>
        /// Only reached for Underline when this binding is tried first and FontCommonCanExecute
        /// enables it; otherwise WPF moves on to the shape binding.
        /// </summary>
        private void DoToggleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleUnderline(sender, e);
        }

        private void DoToggleDoubleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleDoubleUnderline(sender, e);
        }

        private void DoIncreaseFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoIncreaseFontSize(sender, e);
        }

        private void DoDecreaseFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoDecreaseFontSize(sender, e);
        }

        private void DoSetFontName(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoSetFontName(sender, e);
        }

        private void DoSetFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoSetFontSize(sender, e);
        }

        /// <summary>
        /// Size-by-index is bound separately from size-by-value; both receive e unchanged.
        /// </summary>
        private void DoSetFontSizeIndex(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoSetFontSizeIndex(sender, e);
        }

        private void DoSetFontColor(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoSetFontColor(sender, e);
        }

        /// <summary>
        /// Enablement for all eleven cell font commands. A false answer for a command that shapes
        /// also bind lets WPF move on to the shape binding.
        /// </summary>
        private void FontCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            fontProperties()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Runs first for SetFillColor. The pattern view model comes from the factory, not from the
        /// selection.
        /// </summary>
        private void DoSetFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            patternProperties().DoSetFillColor(sender, e);
        }

        /// <summary>
        /// This is the first SetFillColor binding, so its answer decides which of the two fill
        /// handlers runs.
        /// </summary>
        private void PatternCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            patternProperties().CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Border handlers go through doc().Selection.BordersViewModel on every call, so they
        /// always act on the current selection's view model.
        /// </summary>
        private void DoSetBottomBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBottomBorder(sender, e);
        }

        private void DoSetTopBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetTopBorder(sender, e);
        }

        private void DoSetLeftBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetLeftBorder(sender, e);
        }

        private void DoSetRightBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetRightBorder(sender, e);
        }

        private void DoSetAllBorders(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetAllBorders(sender, e);
        }

        private void DoClearBorders(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoClearBorders(sender, e);
        }

        private void DoSetOutsideBorders(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetOutsideBorders(sender, e);
        }

        private void DoSetThickOutsideBorders(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetThickOutsideBorders(sender, e);
        }

        /// <summary>
        /// Shared by all eight border commands; if the selection is missing, e.CanExecute stays
        /// false.
        /// </summary>
        private void BorderCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            borderProperties()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// The alignment view model comes straight from ViewModelsFactory, so these handlers do not
        /// depend on doc() or its Selection being present.
        /// </summary>
        private void DoSetTopVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetTopVerticalTextAlignment(sender, e);
        }

        private void DoSetCenterVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetCenterVerticalTextAlignment(sender, e);
        }

        private void DoSetBottomVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetBottomVerticalTextAlignment(sender, e);
        }

        /// <summary>
        /// Bound to WPF's EditingCommands.AlignLeft, which shape text also binds; this cell handler
        /// is tried first.
        /// </summary>
        private void DoSetLeftHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetLeftHorizontalTextAlignment(sender, e);
        }

        private void DoSetCenterHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetCenterHorizontalTextAlignment(sender, e);
        }

        private void DoSetRightHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetRightHorizontalTextAlignment(sender, e);
        }

        /// <summary>
        /// Wrap text is a toggle, so running it twice returns the cells to their earlier wrap state
        /// only if the view model flips a single flag each time.
        /// </summary>
        private void DoToggleWrapText(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoToggleWrapText(sender, e);
        }

        private void DoTextAngleClockwise(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoTextAngleClockwise(sender, e);
        }

        private void DoTextAngleCounterclockwise(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoTextAngleCounterclockwise(sender, e);
        }

        private void DoTextRotateDown(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoTextRotateDown(sender, e);
        }

        private void DoTextRotateUp(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoTextRotateUp(sender, e);
        }

        private void DoParagraphIncreaseIndent(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoParagraphIncreaseIndent(sender, e);
        }

        private void DoParagraphDecreaseIndent(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoParagraphDecreaseIndent(sender, e);
        }

        /// <summary>
        /// Gates all fourteen alignment bindings, including the TextOrientationButton parent.
        /// Declining lets WPF fall through to the shape alignment bindings.
        /// </summary>
        private void AlignCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            alignProperties()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Enter handling goes through the selection view model under the common check; when there
        /// is no selection, the key is not handled here.
        /// </summary>
        private void DoProcessEnterKey(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoProcessEnterKey(sender, e);
        }

        /// <summary>
        /// Fallback handler for SetFillColor, reached only after the pattern binding declines.
        /// </summary>
        private void DoSetSelectionFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoSetFillColor(sender, e);
        }

        /// <summary>
        /// A common check reused by many selection commands (HideRow, UnHideRow, RemoveHyperlink,
        /// the date and time shortcuts, the AutoSum split button and others), so changing it
        /// affects all of them.
        /// </summary>
        private void SelectionCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CommonCanExecute(sender, e);
        }

        private void DoToggleMergeAndSplit(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoToggleMergeAndSplit(sender, e);
        }

        private void CanMergeAndCenter(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanMergeAndCenter(sender, e);
        }

        /// <summary>
        /// Serves both AutoFitButton and AutoFitColumnWidth.
        /// </summary>
        private void DoAutoFitSelectedColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoFitSelectedColumns(sender, e);
        }

        private void CanAutoFitColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanAutoFitColumns(sender, e);
        }

        private void DoAutoFitSelectedRows(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoFitSelectedRows(sender, e);
        }

        private void CanAutoFitRows(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanAutoFitRows(sender, e);
        }

        /// <summary>
        /// Serves HideRows and the HideRow alias; only HideRows uses CanHideRows below.
        /// </summary>
        private void DoHideRows(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoHideRows(sender, e);
        }

        private void CanHideRows(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanHideRows(sender, e);
        }

        /// <summary>
        /// Serves UnHideRows and the UnHideRow alias.
        /// </summary>
        private void DoUnhideRows(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoUnhideRows(sender, e);
        }

        private void CanUnhideRows(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanUnhideRows(sender, e);
        }

        /// <summary>
        /// Serves HideColumns and HideColumn, both gated by CanHideColumns.
        /// </summary>
        private void DoHideColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoHideColumns(sender, e);
        }

        private void CanHideColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanHideColumns(sender, e);
        }

        private void DoUnHideColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoUnHideColumns(sender, e);
        }

        private void CanUnhideColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanUnhideColumns(sender, e);
        }

        /// <summary>
        /// The bottom and right insert handlers call separate view-model methods but share the
        /// CanInsertCells check.
        /// </summary>
        private void DoInsertCellsBottom(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertCellsBottom(sender, e);
        }

        private void DoInsertCellsRight(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertCellsRight(sender, e);
        }

        private void CanInsertCells(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertCells(sender, e);
        }

        /// <summary>
        /// Serves InsertRowsAbove, InsertRows and InsertRow.
        /// </summary>
        private void DoInsertRowsTop(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertRowsTop(sender, e);
        }

        private void CanInsertRowsTop(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertRowsTop(sender, e);
        }

        /// <summary>
        /// Serves InsertColumnsLeft, InsertColumns and InsertColumn.
        /// </summary>
        private void DoInsertColumnsLeft(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertColumnsLeft(sender, e);
        }

        private void CanInsertColumnsLeft(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertColumnsLeft(sender, e);
        }

        /// <summary>
        /// Serves DeleteRows, DeleteRowsCellContext and DeleteRow.
        /// </summary>
        private void DoDeleteRows(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteRows(sender, e);
        }

        private void CanDeleteRows(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDeleteRows(sender, e);
        }

        /// <summary>
        /// Serves DeleteColumns, DeleteColumnsCellContext and DeleteColumn.
        /// </summary>
        private void DoDeleteColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteColumns(sender, e);
        }

        private void CanDeleteColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDeleteColumns(sender, e);
        }

        private void DoDeleteCellsLeft(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteCellsLeft(sender, e);
        }

        private void DoDeleteCellsUp(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteCellsUp(sender, e);
        }

        private void CanDeleteCells(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDeleteCells(sender, e);
        }

        /// <summary>
        /// Each clear handler pairs with a check of its own below it.
        /// </summary>
        private void DoClearAll(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearAll(sender, e);
        }

        private void CanClearAll(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearAll(sender, e);
        }

        private void DoClearFormats(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearFormats(sender, e);
        }

        private void CanClearFormats(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearFormats(sender, e);
        }

        private void DoClearContents(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearContents(sender, e);
        }

        private void CanClearContents(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearContents(sender, e);
        }

        /// <summary>
        /// Serves ClearHyperlinks and RemoveHyperlink, which differ only in their enablement check.
        /// </summary>
        private void DoClearHyperlinks(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearHyperlinks(sender, e);
        }

        private void CanClearHyperlinks(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearHyperlinks(sender, e);
        }

        private void DoClearComments(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearComments(sender, e);
        }

        private void CanClearComments(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearComments(sender, e);
        }

        /// <summary>
        /// Copy and cut go to the selection view model, not to a clipboard helper here.
        /// </summary>
        private void DoCopy(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoCopy(sender, e);
        }

        private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanCopy(sender, e);
        }

        private void DoCut(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoCut(sender, e);
        }

        private void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanCut(sender, e);
        }

        /// <summary>
        /// Plain paste; its CanDoPaste check below also gates the paste-option variants.
        /// </summary>
        private void DoPasteNormal(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteNormal(sender, e);
        }

        private void DoPasteUseThemeFormatting(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteUseThemeFormatting(sender, e);
        }

        private void DoPasteUseDestinationFormatting(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteUseDestinationFormatting(sender, e);
        }

        private void DoPasteKeepSourceFormatting(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteKeepSourceFormatting(sender, e);
        }

        private void DoPastePicture(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPastePicture(sender, e);
        }

        private void DoPasteKeepTextOnly(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteKeepTextOnly(sender, e);
        }

        /// <summary>
        /// Gates Paste, PasteOptions, PasteSpecialOptions and the five paste-option variants
        /// (theme, destination, source formatting, picture and text only).
        /// </summary>
        private void CanDoPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPaste(sender, e);
        }

        private void DoPasteFormulas(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteFormulas(sender, e);
        }

        private void DoPasteFormulaAndNumberFormats(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteFormulaAndNumberFormats(sender, e);
        }

        private void DoPasteValues(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteValues(sender, e);
        }

        private void DoPasteValuesAndNumberFormats(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteValuesAndNumberFormats(sender, e);
        }

        private void DoPasteFormatting(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteFormatting(sender, e);
        }

        private void DoPasteKeepSrcWidth(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteKeepSrcWidth(sender, e);
        }

        private void DoPasteComments(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteComments(sender, e);
        }

        private void DoPasteSpecial(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteSpecial(sender, e);
        }

        /// <summary>
        /// Gates the eight paste-special bindings, from PasteFormulas through the PasteSpecial
        /// dialog command.
        /// </summary>
        private void CanPasteSpecial(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanPasteSpecial(sender, e);
        }

        /// <summary>
        /// Conditional-format handlers call On-prefixed methods on the selection view model rather
        /// than Do-prefixed ones.
        /// </summary>
        private void DoHighlightCellRulles(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnHighlightCellRulles(sender, e);
        }

        private void DoCustomFormulaRules(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnCustomFormulaRules(sender, e);
        }

        private void DoTopBottomAverageRules(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnTopBottomAverageRules(sender, e);
        }

        private void DoPredefinedDataBarCF(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnPredefinedDataBarCF(sender, e);
        }

        private void DoPredefinedColorScaleCF(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnPredefinedColorScaleCF(sender, e);
        }

        /// <summary>
        /// Gates six conditional-format bindings: highlight, custom formula, top/bottom, data bars,
        /// color scales and manage rules.
        /// </summary>
        private void CanApplyConditionalFormat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanApplyConditionalFormat(sender, e);
        }

        /// <summary>
        /// Clearing rules from the whole sheet still goes through the selection view model.
        /// </summary>
        private void DoClearRulesFromSheet(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnClearRulesFromSheet(sender, e);
        }

        private void CanClearRulesFromSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearRulesFromSheet(sender, e);
        }

        private void DoClearRulesFromSelection(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnClearRulesFromSelection(sender, e);
        }

        private void CanClearRulesFromSelection(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearRulesFromSelection(sender, e);
        }

        private void DoManageRules(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnManageRules(sender, e);
        }

        /// <summary>
        /// Ascending and descending sort have separate handlers but share CanSort with custom sort
        /// and the Sort parent.
        /// </summary>
        private void DoSortAscending(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnSortAscending(sender, e);
        }

        private void DoSortDescending(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnSortDescending(sender, e);
        }

        private void DoCustomSort(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnCustomSort(sender, e);
        }

        private void CanSort(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanSort(sender, e);
        }

        /// <summary>
        /// Remove duplicates is gated by its own check, not by CanSort.
        /// </summary>
        private void DoRemoveDuplicates(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnRemoveDuplicates(sender, e);
        }

        private void CanRemoveDuplicates(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanRemoveDuplicates(sender, e);
        }

        /// <summary>
        /// Comment deletion and navigation go through the selection view model; inserting and
        /// editing comments go through Control.
        /// </summary>
        private void DoDeleteComment(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnDeleteComment(sender, e);
        }

        private void CanDeleteComment(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDeleteComment(sender, e);
        }

        private void DoPrevComment(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnPrevComment(sender, e);
        }

        private void CanPrevComment(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanPrevComment(sender, e);
        }

        private void DoNextComment(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnNextComment(sender, e);
        }

        private void CanNextComment(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanNextComment(sender, e);
        }

        /// <summary>
        /// Serves both InsertHyperlink and EditHyperlink.
        /// </summary>
        private void DoInsertHyperlink(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnInsertHyperlink(sender, e);
        }
        private void CanInsertHyperlink(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertHyperlink(sender, e);
        }

        /// <summary>
        /// Define name is bound as premium with the "Define Names" id.
        /// </summary>
        private void DoAddName(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnAddName(sender, e);
        }

        private void CanAddName(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanAddName(sender, e);
        }

        /// <summary>
        /// Serves CreateNamesFromSelection (premium) and DefineNamesFromSelection (plain).
        /// </summary>
        private void DoDefineNamesFromSelection(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDefineNamesFromSelection(sender, e);
        }

        private void CanDefineNamesFromSelection(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDefineNamesFromSelection(sender, e);
        }

        private void DoNameManager(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnNameManager(sender, e);
        }

        private void CanShowNameManager(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanShowNameManager(sender, e);
        }

        /// <summary>
        /// Row height and column width each open their own view-model flow under separate checks.
        /// </summary>
        private void DoRowHeight(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnRowHeight(sender, e);
        }

        private void CanSetRowHeight(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanSetRowHeight(sender, e);
        }

        private void DoColumnWidth(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnColumnWidth(sender, e);
        }

        private void CanSetColumnWidth(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanSetColumnWidth(sender, e);
        }

        private void DoDataValidation(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnDataValidation(sender, e);
        }

        private void CanDoDataValidation(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoDataValidation(sender, e);
        }

        /// <summary>
        /// Starting the painter and applying it are two steps with separate handlers; only starting
        /// is bound as premium.
        /// </summary>
        private void DoFormatPainter(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoFormatPainter(sender, e);
        }

        private void CanDoFormatPainter(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoFormatPainter(sender, e);
        }

        private void DoApplyFormatPainter(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoApplyFormatPainter(sender, e);
        }

        private void CanApplyFormatPainter(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanApplyFormatPainter(sender, e);
        }

        /// <summary>
        /// Auto-fill tap has a check of its own.
        /// </summary>
        private void DoAutoFillTap(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoFillTap(sender, e);
        }

        private void CanAutoFillTap(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanAutoFillTap(sender, e);
        }        

        private void DoTextToColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoTextToColumns(sender, e);
        }

        private void CanDoTextToColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoTextToColumns(sender, e);
        }

        /// <summary>
        /// Writes into the active cell through the selection view model; bound to
        /// CurrentDateFormulaBox with the common check.
        /// </summary>
        private void DoCurrentDateInActiveSell(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoCurrentDateInActiveSell(sender, e);
        }

        private void DoCurrentTimeInActiveSell(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoCurrentTimeInActiveSell(sender, e);
        }

        private void DoCopyValueFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoCopyValueFromCellAboveInActiveCell(sender, e);
        }

        private void DoCopyFormulaFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoCopyFormulaFromCellAboveInActiveCell(sender, e);
        }

        /// <summary>
        /// Selects the block enclosed by empty cells; it needs only the common selection check.
        /// </summary>
        private void DoSelectionEnclosedByEmptyCells(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoSelectionEnclosedByEmptyCells(sender, e);
        }

        /// <summary>
        /// Insert split button parent with a real handler and check, unlike FormatButton, which
        /// runs nothing.
        /// </summary>
        private void DoInsertSplitButton(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertSplitButton(sender, e);
        }
        private void CanDoInsertSplitButton(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoInsertSplitButton(sender, e);
        }

        private void DoDeleteSplitButton(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteSplitButton(sender, e);
        }
        private void CanDoDeleteSplitButton(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoDeleteSplitButton(sender, e);
        }

        /// <summary>
        /// Gates the FormatButton parent, whose Executed is DoNothing.
        /// </summary>
        private void CanDoFormatButton(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoFormatButton(sender, e);
        }

        /// <summary>
        /// The clipboard-format pastes below each pair a handler with a check of their own, one per
        /// format.
        /// </summary>
        private void DoPasteDOCXformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteDOCXformat(sender, e);
        }

        private void CanDoPasteDOCXformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPasteDOCXformat(sender, e);
        }
        private void DoPasteRTFformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteRTFformat(sender, e);
        }

        private void CanDoPasteRTFformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPasteRTFformat(sender, e);
        }

        private void DoPasteTEXTformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteTEXTformat(sender, e);
        }

        private void CanDoPasteTEXTformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPasteTEXTformat(sender, e);
        }

        private void DoPasteHTMLformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteHTMLformat(sender, e);
        }

        private void CanDoPasteHTMLformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPasteHTMLformat(sender, e);
        }

        private void DoPastePNGformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPastePNGformat(sender, e);
        }

        private void CanDoPastePNGformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPastePNGformat(sender, e);
        }

        private void DoPasteJPGformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteJPGformat(sender, e);
        }

        private void CanDoPasteJPGformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPasteJPGformat(sender, e);
        }

        private void DoPasteGIFformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteGIFformat(sender, e);
        }

        private void CanDoPasteGIFformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPasteGIFformat(sender, e);
        }

        private void DoPasteBMPformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteBMPformat(sender, e);
        }

        private void CanDoPasteBMPformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPasteBMPformat(sender, e);
        }

        private void DoPasteEMFformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteEMFformat(sender, e);
        }

        /// <summary>
        /// EMF-to-PNG has its own handler but is enabled by the EMF check below.
        /// </summary>
        private void DoPasteEMF2PNGformat(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteEMF2PNGformat(sender, e);
        }

        /// <summary>
        /// Shared by PasteEMFformat and PasteEMF2PNGformat.
        /// </summary>
        private void CanDoPasteEMFformat(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPasteEMFformat(sender, e);
        }

        /// <summary>
        /// Find-next as a shortcut goes through the selection view model, separately from the
        /// document's Find.
        /// </summary>
        private void DoFindNextShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoFindNextShortcut(sender, e);
        }

        private void DoInsertCellsRightPaste(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertCellsRightPaste(sender, e);
        }

        private void DoInsertCellsBottomPaste(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertCellsBottomPaste(sender, e);
        }

        /// <summary>
        /// Shared by the right and bottom insert-and-paste commands.
        /// </summary>
        private void CanDoInsertPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoInsertPaste(sender, e);
        }

        /// <summary>
        /// Toggles filters through the selection view model; the binding that calls this is
        /// premium, with the "Filter" id.
        /// </summary>
        private void DoToggleFilters(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.OnToggleFilters(sender, e);
        }

        private void CanToggleFilters(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanToggleFilters(sender, e);
        }

        /// <summary>
        /// The AutoSum drop-down items run these handlers; the split button's main part calls
        /// ExcelLib.AutoSum directly instead.
        /// </summary>
        private void DoAutoSum(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoSum(sender, e);
        }

        private void DoAutoAverage(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoAverage(sender, e);
        }

        private void DoAutoCount(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoCount(sender, e);
        }

        private void DoAutoMax(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoMax(sender, e);
        }

        private void DoAutoMin(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoMin(sender, e);
        }

        private void DoAutoMedian(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoMedian(sender, e);
        }
        /// <summary>
        /// Gates the six AutoSum drop-down items (Sum, Average, Count, Max, Min, Median).
        /// </summary>
        private void CanInsertFunction(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertFunction(sender, e);
        }

        /// <summary>
        /// Shape text handlers go through doc().Selection.ExcelShapeEditorViewModel and are reached
        /// only after the cell binding for the same command declined.
        /// </summary>
        private void DoToggleShapesUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoToggleUnderline(sender, e);
        }

        private void DoToggleShapesDoubleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoToggleDoubleUnderline(sender, e);
        }

        private void DoShapesFontDecrease(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoFontDecrease(sender, e);
        }

        private void DoShapesFontIncrease(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoFontIncrease(sender, e);
        }

        private void DoSetShapesFontColor(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoSetFontColor(sender, e);
        }

        private void DoShapesAlignLeft(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoAlignLeft(sender, e);
        }

        private void DoShapesAlignHCenter(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoAlignHCenter(sender, e);
        }

        private void DoShapesAlignRight(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoAlignRight(sender, e);
        }

        /// <summary>
        /// Gates eight shape bindings: underline, double underline, font size up and down, font
        /// color and the three horizontal alignments.
        /// </summary>
        private void ShapesCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            shapes()?.CommonCanExecute(sender, e);
        }

        private void DoShapesAlignBottom(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoAlignBottom(sender, e);
        }

        private void DoShapesAlignVCenter(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoAlignVCenter(sender, e);
        }

        private void DoShapesAlignTop(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoAlignTop(sender, e);
        }

        /// <summary>
        /// Gates the three vertical shape alignments separately from the common shape check.
        /// </summary>
        private void ShapesCanDoVAlign(object sender, CanExecuteRoutedEventArgs e)
        {
            shapes()?.CanDoVAlign(sender, e);
        }

        /// <summary>
        /// Reached for Undo only when CanShapesUndo enables it; otherwise WPF moves on to the
        /// document undo binding.
        /// </summary>
        private void DoShapesUndo(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoUndo(sender, e);
        }

        private void CanShapesUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            shapes()?.CanUndo(sender, e);
        }

        /// <summary>
        /// Same fallback rule for Redo with CanShapesRedo.
        /// </summary>
        private void DoShapesRedo(object sender, ExecutedRoutedEventArgs e)
        {
            shapes()?.DoRedo(sender, e);
        }

        private void CanShapesRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            shapes()?.CanRedo(sender, e);
        }

        /// <summary>
        /// Number-format handlers go through doc().Selection.NumFormat, so they do nothing while
        /// there is no selection.
        /// </summary>
        private void DoSetDefaultAccountingFormat(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoSetDefaultAccountingFormat(sender, e);
        }

        private void DoSetPercentageFormat(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoSetPercentageFormat(sender, e);
        }

        private void DoMoreAccounting(object sender, ExecutedRoutedEventArgs e)
        {
             numf()?.DoMoreAccounting(sender, e);
        }

        private void DoSetPredefinedAccounting(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoSetPredefinedAccounting(sender, e);
        }

        private void DoSetPredefinedCommaStyle(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoSetPredefinedCommaStyle(sender, e);
        }

        private void DoIncreaseDecimal(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoIncreaseDecimal(sender, e);
        }

        private void DoDecreaseDecimal(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoDecreaseDecimal(sender, e);
        }

        /// <summary>
        /// The one generic number-format entry; the fixed formats below each have their own method.
        /// </summary>
        private void DoApplyPredefinedNumberFormat(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoApplyPredefinedNumberFormat(sender, e);
        }

        private void DoApplyDefaultPercentageFormat(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoApplyDefaultPercentageFormat(sender, e);
        }

        private void DoNumberFormatWTwoPlaces(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoNumberFormatWTwoPlaces(sender, e);
        }

        private void DoApplyDefaultTimeFormat(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoApplyDefaultTimeFormat(sender, e);
        }

        private void DoDateFormatDDMMYYYY(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoDateFormatDDMMYYYY(sender, e);
        }

        private void DoApplyDefaultCurrencyFormat(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoApplyDefaultCurrencyFormat(sender, e);
        }

        private void DoApplyDefaultScientificFormat(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoApplyDefaultScientificFormat(sender, e);
        }

        private void DoApplyGeneralFormat(object sender, ExecutedRoutedEventArgs e)
        {
            numf()?.DoApplyGeneralFormat(sender, e);
        }

        /// <summary>
        /// Gates all fifteen number-format bindings.
        /// </summary>
        private void NFCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            numf()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Serves InsertSheet and AddSheet.
        /// </summary>
        private void DoInsertSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.DoInsertSheet(sender, e);
        }

        private void CanInsertSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            sheets()?.CanInsertSheet(sender, e);
        }

        private void DoDeleteActiveSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.DoDeleteActiveSheet(sender, e);
        }

        private void CanDeleteActiveSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            sheets()?.CanDeleteActiveSheet(sender, e);
        }

        private void GotoFirstSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.GotoFirstSheet(sender, e);
        }

        private void GotoNextSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.GotoNextSheet(sender, e);
        }

        private void GotoPrevSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.GotoPrevSheet(sender, e);
        }

        private void GotoLastSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.GotoLastSheet(sender, e);
        }

        /// <summary>
        /// Gates the first, next, previous and last sheet navigation bindings.
        /// </summary>
        private void SheetsCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            sheets()?.CommonCanExecute(sender, e);
        }

        private void DoDuplicateSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.DoDuplicateSheet(sender, e);
        }

        private void CanDuplicateSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            sheets()?.CanDuplicateSheet(sender, e);
        }

        /// <summary>
        /// Serves HideSheets and HideSheet.
        /// </summary>
        private void DoHideSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.DoHideSheet(sender, e);
        }

        private void CanHideSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            sheets()?.CanHideSheet(sender, e);
        }

        private void DoUnHideSheets(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.DoUnHideSheets(sender, e);
        }

        private void CanUnHideSheets(object sender, CanExecuteRoutedEventArgs e)
        {
            sheets()?.CanUnHideSheets(sender, e);
        }

        private void DoRenameSheet(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.DoRenameSheet(sender, e);
        }

        private void CanRenameSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            sheets()?.CanRenameSheet(sender, e);
        }

        /// <summary>
        /// Developer tools go through the sheets view model. They are bound without a check, so
        /// they stay enabled and do nothing while there is no document.
        /// </summary>
        private void DoShowLiveLibLog(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.ShowLiveLibLog(sender, e);
        }

        private void DoShowDevFileStats(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.ShowDevFileStats(sender, e);
        }

        private void DoShowMacroWindow(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.ShowMacroWindow(sender, e);
        }

        private void DoShowUndoWindow(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.ShowUndoWindow(sender, e);
        }

        private void DoShowFormulaDeps(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.ShowFormulaDeps(sender, e);
        }

        private void DoShowHtmlPasteBar(object sender, ExecutedRoutedEventArgs e)
        {
            sheets()?.ShowHtmlPasteBar(sender, e);
        }

        /// <summary>
        /// Document undo. Routing reaches it only after the shape undo binding declines.
        /// </summary>
        private void DoUndo(object sender, ExecutedRoutedEventArgs e)
        {
            undo()?.DoUndo(sender, e);
        }

        private void CanUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            undo()?.CanUndo(sender, e);
        }

        private void DoRedo(object sender, ExecutedRoutedEventArgs e)
        {
            undo()?.DoRedo(sender, e);
        }

        private void CanRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            undo()?.CanRedo(sender, e);
        }

        /// <summary>
        /// Repeat is bound to OfficeCommandsBase.Repeat but handled by the same undo view model.
        /// </summary>
        private void DoRepeat(object sender, ExecutedRoutedEventArgs e)
        {
            undo()?.DoRepeat(sender, e);
        }

        private void CanRepeatCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            undo()?.CanRepeatCommand(sender, e);
        }

        private void DoRepeatRedo(object sender, ExecutedRoutedEventArgs e)
        {
            undo()?.DoRepeatRedo(sender, e);
        }

        private void CanRepeatRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            undo()?.CanRepeatRedo(sender, e);
        }

        /// <summary>
        /// Runs for ChangeZoom, IncreaseZoom, DecreaseZoom, ZoomIn and ZoomOut alike.
        /// </summary>
        private void DoChangeZoom(object sender, ExecutedRoutedEventArgs e)
        {
            zoom()?.DoChangeZoom(sender, e);
        }

        private void DoSetZoom(object sender, ExecutedRoutedEventArgs e)
        {
            zoom()?.DoSetZoom(sender, e);
        }

        /// <summary>
        /// The only zoom handler that uses Control instead of the zoom view model.
        /// </summary>
        private void DoShowZoomUI(object sender, ExecutedRoutedEventArgs e)
        {
            Control?.ShowZoomUI(sender, e);
        }

        /// <summary>
        /// Gates seven bindings: ZoomUI plus the six zoom commands.
        /// </summary>
        private void CanChangeZoom(object sender, CanExecuteRoutedEventArgs e)
        {
            zoom()?.CanChangeZoom(sender, e);
        }

        /// <summary>
        /// Formula-box handlers reach their view model through doc().FormulaBoxViewModel, not
        /// through the selection.
        /// </summary>
        private void DoApplyTextChangesAndMoveActiveCellOnEnter(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.DoApplyTextChangesAndMoveActiveCellOnEnter(sender, e);
        }

        private void DoSetRangeText(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.DoSetRangeText(sender, e);
        }

        /// <summary>
        /// Serves ApplyChangesAndMoveActiveCell and ApplyTextChanges.
        /// </summary>
        private void DoApplyTextChangesAndMoveActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.DoApplyTextChangesAndMoveActiveCell(sender, e);
        }

        private void DoEditCell(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.DoEditCell(sender, e);
        }

        /// <summary>
        /// Gates six formula-box bindings.
        /// </summary>
        private void FBCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            formulaBox()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Serves CancelChanges and CancelEditing, which use different checks.
        /// </summary>
        private void DoCancelChanges(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.DoCancelChanges(sender, e);
        }

        private void CanCancelChanges(object sender, CanExecuteRoutedEventArgs e)
        {
            formulaBox()?.CanCancelChanges(sender, e);
        }
        private void DoCommitEditing(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.DoCommitEditing(sender, e);
        }

        private void CanCommitChanges(object sender, CanExecuteRoutedEventArgs e)
        {
            formulaBox()?.CanCommitChanges(sender, e);
        }
        /// <summary>
        /// Serves InserFunction and InsertFunction.
        /// </summary>
        private void DoInsertFunction(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.DoInsertFunction(sender, e);
        }

        /// <summary>
        /// Gates the two insert-function commands and the six formula-category parents.
        /// </summary>
        private void CanDoInsertFunction(object sender, CanExecuteRoutedEventArgs e)
        {
            formulaBox()?.CanDoInsertFunction(sender, e);
        }

        private void DoInsertAutoSumFunction(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.DoInsertAutoSumFunction(sender, e);
        }
        private void CanInsertAutoSumFunction(object sender, CanExecuteRoutedEventArgs e)
        {
            formulaBox()?.CanInsertAutoSumFunction(sender, e);
        }

        /// <summary>
        /// The view-model methods here are ToggleExpand and CanToggleExpand, without a Do prefix.
        /// </summary>
        private void DoFBToggleExpand(object sender, ExecutedRoutedEventArgs e)
        {
            formulaBox()?.ToggleExpand(sender, e);
        }
        private void CanDoFBToggleExpand(object sender, CanExecuteRoutedEventArgs e)
        {
            formulaBox()?.CanToggleExpand(sender, e);
        }

        /// <summary>
        /// Document-level toggles act on the DocumentViewModel itself rather than on one of its
        /// child view models.
        /// </summary>
        private void DoToggleGridlinesVisibility(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoToggleGridlinesVisibility(sender, e);
        }

        private void CanToggleGridlinesVisibility(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanToggleGridlinesVisibility(sender, e);
        }

        private void DoToggleHeadingsVisibility(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoToggleHeadingsVisibility(sender, e);
        }

        private void CanToggleHeadingsVisibility(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanToggleHeadingsVisibility(sender, e);
        }
        private void DoToggleFreeze(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoToggleFreeze(sender, e);
        }

        private void CanToggleFreeze(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanToggleFreeze(sender, e);
        }

        private void DoCancelOperation(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoCancelOperation(sender, e);
        }

        private void CanCancelOperation(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanCancelOperation(sender, e);
        }        

        private void DoInsertChart(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoInsertChart(sender, e);
        }

        private void DoInsertChartInNewSheet(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoInsertChartInNewSheet(sender, e);
        }

        private void DoInsertDefaultChart(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoInsertDefaultChart(sender, e);
        }

        /// <summary>
        /// Calls IsInsertChartEnabled; shared by InsertChart, InsertChartInNewSheet and
        /// InsertDefaultChart.
        /// </summary>
        private void CanInsertChart(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.IsInsertChartEnabled(sender, e);
        }

        private void DoShowFormatChartSideBar(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoShowFormatChartSideBar(sender, e);
        }

        /// <summary>
        /// Also gates ChartSwitchRowsColumns and ChangeChartType.
        /// </summary>
        private void CanShowFormatChartSideBar(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanShowFormatChartSideBar(sender, e);
        }

        private void DoShowFormatShapeSideBar(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoShowFormatShapeSideBar(sender, e);
        }

        private void CanShowFormatShapeSideBar(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanShowFormatShapeSideBar(sender, e);
        }

        private void DoShowPivotTableSidebar(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoShowPivotTableSidebar(sender, e);
        }

        private void CanShowPivotTableSidebar(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanShowPivotTableSidebar(sender, e);
        }

        private void DoInsertPicture(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoInsertPicture(sender, e);
        }

        private void DoInsertOnlinePictures(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.InsertOnlinePictures(sender, e);
        }

        /// <summary>
        /// Gates InsertPicture and InsertOnlinePicture.
        /// </summary>
        private void CanInsertPicture(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanInsertPicture(sender, e);
        }
        private void SaveAsPicture(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.SaveAsPicture(sender, e);
        }

        private void CanSaveSelectedAsImage(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanSaveSelectedAsImage(sender, e);
        }

        private void InsertShapeSelected(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.InsertShapeSelected(sender, e);
        }

        private void InsertTextBoxSelected(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.InsertTextBoxSelected(sender, e);
        }

        /// <summary>
        /// Gates InsertShape and InsertTextBox.
        /// </summary>
        private void CanInsertShape(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanInsertShape(sender, e);
        }

        private void SaveOriginalPicture(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.SaveOriginalPicture(sender, e);
        }

        private void CanSaveSelectedImage(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanSaveSelectedImage(sender, e);
        }

        private void ChangePictureFile(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.ChangePictureFile(sender, e);
        }

        private void ChangePictureOnline(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.ChangePictureOnline(sender, e);
        }

        /// <summary>
        /// Gates the three picture-change bindings, including ChangePictureX, which has no Executed
        /// handler.
        /// </summary>
        private void CanChangePicture(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanChangePicture(sender, e);
        }
        /// <summary>
        /// Serves ApplicationCommands.Find, ExcelCommands.Find and SelectCells.
        /// </summary>
        private void DoFind(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoFind(sender, e);
        }

        private void CanFind(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanFind(sender, e);
        }

        private void DoReplace(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoReplace(sender, e);
        }

        private void CanReplace(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanReplace(sender, e);
        }

        private void DoRecalculate(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoRecalculate(sender, e);
        }

        private void CanRecalculate(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanRecalculate(sender, e);
        }

        /// <summary>
        /// Enablement for the data validation circles comes from the document's check, not from the
        /// selection.
        /// </summary>
        private void DoDVCircles(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoDVCircles(sender, e);
        }

        private void CanDoDVCircles(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanDoDVCircles(sender, e);
        }

        private void DoProtectSheet(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoProtectSheet(sender, e);
        }

        private void CanProtectSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanProtectSheet(sender, e);
        }

        private void DoUnProtectSheet(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoUnProtectSheet(sender, e);
        }

        private void CanUnProtectSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanUnProtectSheet(sender, e);
        }

        /// <summary>
        /// Goto-name is a document command, separate from the Goto UI that Control opens.
        /// </summary>
        private void DoGotoName(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoGotoName(sender, e);
        }

        private void CanGotoName(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanGotoName(sender, e);
        }

        /// <summary>
        /// The view-model method is InsertTable; the binding that calls it is premium, with the
        /// "Insert Table" id.
        /// </summary>
        private void DoInsertTable(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.InsertTable(sender, e);
        }

        private void CanInsertTable(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanInsertTable(sender, e);
        }

        private void DoInsertPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.InsertPivotTable(sender, e);
        }

        private void CanInsertPivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanInsertPivotTable(sender, e);
        }

        private void DoFormatTable(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.FormatTable(sender, e);
        }

        /// <summary>
        /// Format-table and edit-object enablement both use the document's CommonCanExecute, so
        /// they enable and disable together.
        /// </summary>
        private void CanFormatTable(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CommonCanExecute(sender, e);
        }

        private void DoEditObject(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.EditObject(sender, e);
        }

        private void CanEditObject(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CommonCanExecute(sender, e);
        }

        private void DoGroupRows(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.GroupRows(sender, e);
        }

        private void DoGroupColumns(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.GroupColumns(sender, e);
        }

        private void DoDataGroup(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DataGroup(sender, e);
        }

        /// <summary>
        /// Gates GroupRows, GroupColumns and DataGroup.
        /// </summary>
        private void CanGroup(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanGroup(sender, e);
        }

        private void DoUngroupRows(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.UngroupRows(sender, e);
        }
        private void DoUngroupColumns(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.UngroupColumns(sender, e);
        }
        private void DoDataUngroup(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DataUngroup(sender, e);
        }
        /// <summary>
        /// Gates UngroupRows, UngroupColumns and DataUngroup.
        /// </summary>
        private void CanUngroup(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanUngroup(sender, e);
        }

        private void DoUngroupClearOutlines(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.UngroupClearOutlines(sender, e);
        }

        private void CanUngroupClearOutlines(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanUngroupClearOutlines(sender, e);
        }

        private void DoDataShowDetail(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DataShowDetail(sender, e);
        }

        private void CanOutlineShowDetails(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanOutlineShowDetails(sender, e);
        }

        private void DoDataHideDetail(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DataHideDetail(sender, e);
        }

        private void CanOutlineHideDetails(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanOutlineHideDetails(sender, e);
        }

        /// <summary>
        /// Subtotals are bound as premium with the "Data Subtotal" id.
        /// </summary>
        private void DoDataSubTotal(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DataSubTotal(sender, e);
        }

        private void CanDataSubTotal(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanDataSubTotal(sender, e);
        }

        private void DoToggleRTLSheetOrientation(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.ToggleRTLSheetOrientation(sender, e);
        }

        private void CanToggleRTLSheetOrientation(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanToggleRTLSheetOrientation(sender, e);
        }
        private void DoImportTextData(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoImportTextData(sender, e);
        }

        private void CanImportTextData(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanImportTextData(sender, e);
        }

        private void DoRecordMacro(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoRecordMacro(sender, e);
        }

        private void DoStopRecordMacro(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoStopRecordMacro(sender, e);
        }

        private void DoRecordChartMacro(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoRecordChartMacro(sender, e);
        }

        private void DoStopRecordChartMacro(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoStopRecordChartMacro(sender, e);
        }

        private void DoShowChartMacroSideBar(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoShowChartMacroSideBar(sender, e);
        }

        private void DoReplayMacro(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoReplayMacro(sender, e);
        }

        private void DoMacroDataCheckPoint(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoMacroDataCheckPoint(sender, e);
        }

        /// <summary>
        /// Gates RecordMacro, StopRecordMacro, ReplayMacro and MacroDataCheckPoint.
        /// </summary>
        private void CanDoMacro(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanDoMacro(sender, e);
        }
        /// <summary>
        /// Gates the three chart-macro bindings.
        /// </summary>
        private void CanDoChartMacro(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanDoChartMacro(sender, e);
        }

        private void DoDeveloperRestore(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DeveloperRestore(sender, e);
        }

        private void CanDeveloprRestore(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanDeveloprRestore(sender, e);
        }

        private void DoEnterArrayFormula(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.EnterArrayFormula(sender, e);
        }

        /// <summary>
        /// Delegates to CanDeveloprRestore, so array-formula entry follows the same document check
        /// as DeveloperRestore.
        /// </summary>
        private void CanEnterArrayFormula(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanDeveloprRestore(sender, e);
        }

        private void DoDataRefreshExternalLinks(object sender, ExecutedRoutedEventArgs e)
        {
            doc()?.DoDataRefreshExternalLinks(sender, e);
        }

        private void CanDataRefreshExternalLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            doc()?.CanDataRefreshExternalLinks(sender, e);
        }

        /// <summary>
        /// Cell locking goes through Selection.ProtectionViewModel.
        /// </summary>
        private void DoLockCell(object sender, ExecutedRoutedEventArgs e)
        {
            prot()?.DoLockCell(sender, e);
        }

        private void CanLockCell(object sender, CanExecuteRoutedEventArgs e)
        {
            prot()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// chart() comes from the current selection, so this does nothing while no chart format
        /// view model is present.
        /// </summary>
        private void DoChartMoreOptions(object sender, ExecutedRoutedEventArgs e)
        {
            chart()?.DoChartMoreOptions(sender, e);
        }

        private void CanDoChartMoreOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            chart()?.CanDoChartMoreOptions(sender, e);
        }

        /// <summary>
        /// Opened through Control; enablement comes from CanGotoCell on the selection view model.
        /// </summary>
        private void DoShowGotoUI(object sender, ExecutedRoutedEventArgs e)
        {
            Control?.ShowGotoUI(sender, e);
        }

        private void CanGotoCell(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanGotoCell(sender, e);
        }

        /// <summary>
        /// Serves Comment, InsertComment and AddComment.
        /// </summary>
        private void DoInsertComment(object sender, ExecutedRoutedEventArgs e)
        {
            Control?.OnInsertComment(sender, e);
        }

        /// <summary>
        /// Control also decides enablement here, so while Control is unset all three insert-comment
        /// commands stay disabled.
        /// </summary>
        private void CanInsertComment(object sender, CanExecuteRoutedEventArgs e)
        {
            Control?.CanInsertComment(sender, e);
        }

        /// <summary>
        /// Insert-or-edit is a separate pair on Control, so its enablement can differ from plain
        /// insert.
        /// </summary>
        private void DoInsertOrEditComment(object sender, ExecutedRoutedEventArgs e)
        {
            Control?.OnInsertOrEditComment(sender, e);
        }

        private void CanInsertOrEditComment(object sender, CanExecuteRoutedEventArgs e)
        {
            Control?.CanInsertOrEditComment(sender, e);
        }


        /// <summary>
        /// Edit-only comment handling, also answered by Control for both execution and enablement.
        /// </summary>
        private void DoEditComment(object sender, ExecutedRoutedEventArgs e)
        {
            Control?.OnEditComment(sender, e);
        }

        private void CanEditComment(object sender, CanExecuteRoutedEventArgs e)
        {
            Control?.CanEditComment(sender, e);
        }
    }
}
