/*
 * Registers the spreadsheet app's command ids by passing each DMSAppIDs member, one call at a
 * time, to EnsureCommandId from the static method EnsureAutomaticCommands. This part of the
 * partial ExcelCommands class holds no fields and no other members, so it shares no state of its
 * own. The list is straight-line code with no branching, loops or early exit. Any caller gets
 * every id registered in the order written, and if one EnsureCommandId call throws, the ids after
 * it are not reached. The ids run roughly by topic: insert, formula, comment, view, formatting,
 * sheet, filter, chart, page layout, pivot table and macro commands.
 */
using System.Linq;
using System.Windows;

using MSAppNS.ResourceManagement;
using OfficeSuite;
using System;

namespace ExcelApp
{
    /// <summary>
    /// Represents the resource manager that manages editing commands and
    /// it is responsible for state and command implementation.
    /// </summary>
    public partial class ExcelCommands : OfficeCommandsBase
    {
        #region Command Binding Management


        /// <summary>
        /// Ensures that automatic commands (commands called from native side)
        /// are added to app command dictionary.
        /// </summary>
        static void EnsureAutomaticCommands()
        {
            // The method has no access modifier, so it is private and static: only code inside
            // ExcelCommands can call it, and no instance is needed. There is one call per id and
            // no loop or table, so any new DMSAppIDs member that must be registered here needs its
            // own line.
            EnsureCommandId(DMSAppIDs.InsertPicture);
            EnsureCommandId(DMSAppIDs.InsertChart);
            EnsureCommandId(DMSAppIDs.InsertChartInNewSheet);
            EnsureCommandId(DMSAppIDs.InsertComment);
            EnsureCommandId(DMSAppIDs.InsertHyperlink);
            EnsureCommandId(DMSAppIDs.InsertLineBreak);
            // InserFunction and InsertFunction, registered further down, are separate DMSAppIDs
            // members and each gets its own call; names in this list are used exactly as they
            // stand in DMSAppIDs, so renaming a member means updating its line here.
            EnsureCommandId(DMSAppIDs.InserFunction);
            EnsureCommandId(DMSAppIDs.AddName);
            EnsureCommandId(DMSAppIDs.CreateNamesFromSelection);
            EnsureCommandId(DMSAppIDs.NameManager);
            EnsureCommandId(DMSAppIDs.Recalculate);
            // Sum and the six category ids after it (Financial, Logical, Text, DateTime,
            // Reference, Math) are separate members from the six ...Formulas ids registered later.
            // Each set is registered on its own.
            EnsureCommandId(DMSAppIDs.Sum);
            EnsureCommandId(DMSAppIDs.Financial);
            EnsureCommandId(DMSAppIDs.Logical);
            EnsureCommandId(DMSAppIDs.Text);
            EnsureCommandId(DMSAppIDs.DateTime);
            EnsureCommandId(DMSAppIDs.Reference);
            EnsureCommandId(DMSAppIDs.Math);
            // These five comment ids stand apart from InsertComment above and from
            // InsertEditDeleteComment and ClearComments further down. Related ids are not always
            // kept together, so search the whole method before assuming one is missing.
            EnsureCommandId(DMSAppIDs.AddComment);
            EnsureCommandId(DMSAppIDs.EditComment);
            EnsureCommandId(DMSAppIDs.DeleteComment);
            EnsureCommandId(DMSAppIDs.PrevComment);
            EnsureCommandId(DMSAppIDs.NextComment);
            // Zoom is one of several zoom ids scattered through the list (ZoomUI, DecreaseZoom,
            // IncreaseZoom, ZoomIn, ZoomOut). Each is registered separately.
            EnsureCommandId(DMSAppIDs.Zoom);
            EnsureCommandId(DMSAppIDs.Freeze);
            EnsureCommandId(DMSAppIDs.Gridlines);
            EnsureCommandId(DMSAppIDs.Headings);
            // A split-button id is registered just before the ids of its entries, so the button
            // and each entry get a registration of their own. Here UnderlineSplitButton is
            // followed by two entries, Underline and DoubleUnderline.
            EnsureCommandId(DMSAppIDs.UnderlineSplitButton);
            EnsureCommandId(DMSAppIDs.Underline);
            EnsureCommandId(DMSAppIDs.DoubleUnderline);
            // BordersSplitButton is followed by six border ids, Bottom, Top, Left, Right, No and
            // All. OutsideBorders and ThickBoxBorders join this family further down.
            EnsureCommandId(DMSAppIDs.BordersSplitButton);
            EnsureCommandId(DMSAppIDs.BottomBorder);
            EnsureCommandId(DMSAppIDs.TopBorder);
            EnsureCommandId(DMSAppIDs.LeftBorder);
            EnsureCommandId(DMSAppIDs.RightBorder);
            EnsureCommandId(DMSAppIDs.NoBorder);
            EnsureCommandId(DMSAppIDs.AllBorders);
            EnsureCommandId(DMSAppIDs.AlignTop);
            EnsureCommandId(DMSAppIDs.AlignVCenter);
            EnsureCommandId(DMSAppIDs.AlignBottom);
            EnsureCommandId(DMSAppIDs.ToggleMergeAndCenter);
            EnsureCommandId(DMSAppIDs.ToggleWrapText);
            EnsureCommandId(DMSAppIDs.AccountingFormatButton);
            EnsureCommandId(DMSAppIDs.PercentageFormatButton);
            // These are the plain clipboard buttons. The paste variants registered under
            // PasteOptions later are separate ids.
            EnsureCommandId(DMSAppIDs.PasteButton);
            EnsureCommandId(DMSAppIDs.CutButton);
            EnsureCommandId(DMSAppIDs.CopyButton);
            // InsertSplitButton is followed by three entries for rows, columns and sheet. The
            // singular InsertRow and InsertColumn are different members registered elsewhere in
            // the list.
            EnsureCommandId(DMSAppIDs.InsertSplitButton);
            EnsureCommandId(DMSAppIDs.InsertRows);
            EnsureCommandId(DMSAppIDs.InsertColumns);
            EnsureCommandId(DMSAppIDs.InsertSheet);
            // DeleteSplitButton has the same three-entry shape as the insert group above: rows,
            // columns and sheet.
            EnsureCommandId(DMSAppIDs.DeleteSplitButton);
            EnsureCommandId(DMSAppIDs.DeleteRows);
            EnsureCommandId(DMSAppIDs.DeleteColumns);
            EnsureCommandId(DMSAppIDs.DeleteSheet);
            EnsureCommandId(DMSAppIDs.AutoFitButton);
            EnsureCommandId(DMSAppIDs.RenameSheet);
            // HideUnhideSplitButton is followed by four entries: hide and unhide for both rows and
            // columns. The singular HideRow, HideColumn, UnHideRow and UnHideColumn are registered
            // separately later.
            EnsureCommandId(DMSAppIDs.HideUnhideSplitButton);
            EnsureCommandId(DMSAppIDs.HideRows);
            EnsureCommandId(DMSAppIDs.HideColumns);
            EnsureCommandId(DMSAppIDs.UnHideRows);
            EnsureCommandId(DMSAppIDs.UnHideColumns);
            // The conditional formatting id comes first, then HighlightCellRulles as a parent id,
            // then four comparison rule ids. The member names are used as they stand.
            EnsureCommandId(DMSAppIDs.ConditionalFormatting);
            EnsureCommandId(DMSAppIDs.HighlightCellRulles);
            EnsureCommandId(DMSAppIDs.GreatherThan);
            EnsureCommandId(DMSAppIDs.LessThan);
            EnsureCommandId(DMSAppIDs.Betweeen);
            EnsureCommandId(DMSAppIDs.EqualTo);
            // AutoSumSplitButton is followed by five aggregate ids: Average, Count, Max, Min and
            // Median. Sum itself was registered near the top, not in this group.
            EnsureCommandId(DMSAppIDs.AutoSumSplitButton);
            EnsureCommandId(DMSAppIDs.Average);
            EnsureCommandId(DMSAppIDs.Count);
            EnsureCommandId(DMSAppIDs.Max);
            EnsureCommandId(DMSAppIDs.Min);
            EnsureCommandId(DMSAppIDs.Median);
            // ClearSplitButton is followed by four entries: all, formats, contents and hyperlinks.
            // ClearComments is registered much later.
            EnsureCommandId(DMSAppIDs.ClearSplitButton);
            EnsureCommandId(DMSAppIDs.ClearAll);
            EnsureCommandId(DMSAppIDs.ClearFormats);
            EnsureCommandId(DMSAppIDs.ClearContents);
            EnsureCommandId(DMSAppIDs.ClearHyperlinks);
            EnsureCommandId(DMSAppIDs.Filter);
            EnsureCommandId(DMSAppIDs.Sort);
            EnsureCommandId(DMSAppIDs.Goto);
            EnsureCommandId(DMSAppIDs.ZoomUI);
            EnsureCommandId(DMSAppIDs.FontIncrease);
            EnsureCommandId(DMSAppIDs.FontDecrease);
            EnsureCommandId(DMSAppIDs.OutsideBorders);
            EnsureCommandId(DMSAppIDs.ThickBoxBorders);
            EnsureCommandId(DMSAppIDs.TopBottomAverageRules);
            EnsureCommandId(DMSAppIDs.ClearRulesFromSheet);
            EnsureCommandId(DMSAppIDs.ManageRules);
            // These editing-state ids sit among unrelated view and formatting commands. Their
            // place in the list affects only when they are registered.
            EnsureCommandId(DMSAppIDs.CancelEditing);
            EnsureCommandId(DMSAppIDs.CommitEditing);
            EnsureCommandId(DMSAppIDs.InsertFunction);
            EnsureCommandId(DMSAppIDs.CancelOperation);
            EnsureCommandId(DMSAppIDs.DecreaseZoom);
            EnsureCommandId(DMSAppIDs.IncreaseZoom);
            // There are four sheet navigation ids: first, previous, next and last. The
            // NavigatePage ids further down follow the same four-way pattern for pages.
            EnsureCommandId(DMSAppIDs.FirstSheet);
            EnsureCommandId(DMSAppIDs.PreviousSheet);
            EnsureCommandId(DMSAppIDs.NextSheet);
            EnsureCommandId(DMSAppIDs.LastSheet);
            EnsureCommandId(DMSAppIDs.ZoomIn);

            // From here the list is split by blank lines into small topical runs, and ids added
            // later tend to sit in a run of their own.
            EnsureCommandId(DMSAppIDs.ColumnWidth);
            EnsureCommandId(DMSAppIDs.RowHeight);
            EnsureCommandId(DMSAppIDs.AddSheet);
            // SaveAsicture and SaveAsPicture, four lines below, are distinct members and both are
            // registered.
            EnsureCommandId(DMSAppIDs.SaveAsicture);
            EnsureCommandId(DMSAppIDs.SaveChartasImage);
            EnsureCommandId(DMSAppIDs.ChangeChartType);
            EnsureCommandId(DMSAppIDs.FormatChart);
            EnsureCommandId(DMSAppIDs.SaveAsPicture);
            // These singular row and column ids are registered alongside the plural ones above.
            // Each form is a separate DMSAppIDs member.
            EnsureCommandId(DMSAppIDs.InsertColumn);
            EnsureCommandId(DMSAppIDs.DeleteColumn);
            EnsureCommandId(DMSAppIDs.HideColumn);
            EnsureCommandId(DMSAppIDs.UnHideColumn);
            EnsureCommandId(DMSAppIDs.HideRow);
            EnsureCommandId(DMSAppIDs.UnHideRow);

            // There are three shape outline ids here: color, style and weight. Thickness is
            // registered separately further down.
            EnsureCommandId(DMSAppIDs.OutlineColor);
            EnsureCommandId(DMSAppIDs.LineStyle);
            EnsureCommandId(DMSAppIDs.LineWeight);

            // Directional insert ids come here: columns left and right, rows above and below, and
            // then the insert-cells dialog.
            EnsureCommandId(DMSAppIDs.InsertColumnsLeft);
            EnsureCommandId(DMSAppIDs.InsertColumnsRight);
            EnsureCommandId(DMSAppIDs.InsertRowsAbove);
            EnsureCommandId(DMSAppIDs.InsertRowsBelow);
            EnsureCommandId(DMSAppIDs.InsertCellsDialog);
            EnsureCommandId(DMSAppIDs.DeleteCells);

            EnsureCommandId(DMSAppIDs.DeleteColumnsCellContext);
            EnsureCommandId(DMSAppIDs.DeleteRowsCellContext);

            EnsureCommandId(DMSAppIDs.InsertEditDeleteComment);

            // The data bar variants run from DataBar0 to DataBar12, which is 13 calls written out
            // one by one. A further variant would need another line, since there is no loop over
            // an index.
            EnsureCommandId(DMSAppIDs.DataBar0);
            EnsureCommandId(DMSAppIDs.DataBar1);
            EnsureCommandId(DMSAppIDs.DataBar2);
            EnsureCommandId(DMSAppIDs.DataBar3);
            EnsureCommandId(DMSAppIDs.DataBar4);
            EnsureCommandId(DMSAppIDs.DataBar5);
            EnsureCommandId(DMSAppIDs.DataBar6);
            EnsureCommandId(DMSAppIDs.DataBar7);
            EnsureCommandId(DMSAppIDs.DataBar8);
            EnsureCommandId(DMSAppIDs.DataBar9);
            EnsureCommandId(DMSAppIDs.DataBar10);
            EnsureCommandId(DMSAppIDs.DataBar11);
            EnsureCommandId(DMSAppIDs.DataBar12);

            // The color scale variants run from ColorScale0 to ColorScale11, which is 12 calls.
            // This is one fewer than the data bars, so the two families do not share a range.
            EnsureCommandId(DMSAppIDs.ColorScale0);
            EnsureCommandId(DMSAppIDs.ColorScale1);
            EnsureCommandId(DMSAppIDs.ColorScale2);
            EnsureCommandId(DMSAppIDs.ColorScale3);
            EnsureCommandId(DMSAppIDs.ColorScale4);
            EnsureCommandId(DMSAppIDs.ColorScale5);
            EnsureCommandId(DMSAppIDs.ColorScale6);
            EnsureCommandId(DMSAppIDs.ColorScale7);
            EnsureCommandId(DMSAppIDs.ColorScale8);
            EnsureCommandId(DMSAppIDs.ColorScale9);
            EnsureCommandId(DMSAppIDs.ColorScale10);
            EnsureCommandId(DMSAppIDs.ColorScale11);

            // These are the first three sort ids. SortLargeSmall, SortNewOld, SortOldNew and
            // SortSmallLarge are registered much later.
            EnsureCommandId(DMSAppIDs.SortAscending);
            EnsureCommandId(DMSAppIDs.SortDescending);
            EnsureCommandId(DMSAppIDs.CustomSort);

            // Filter ids come in several runs: this one holds the parent menus and value
            // comparisons. The text-match filters follow later, then the date filters.
            EnsureCommandId(DMSAppIDs.ClearFilter);
            EnsureCommandId(DMSAppIDs.NumberFilters);
            EnsureCommandId(DMSAppIDs.TextFilters);
            EnsureCommandId(DMSAppIDs.Filters);
            EnsureCommandId(DMSAppIDs.EqualFilter);
            EnsureCommandId(DMSAppIDs.NotEqualFilter);
            EnsureCommandId(DMSAppIDs.GreaterFilter);
            EnsureCommandId(DMSAppIDs.GreaterOrEqualFilter);
            EnsureCommandId(DMSAppIDs.LessFilter);
            EnsureCommandId(DMSAppIDs.LessOrEqualFilter);
            EnsureCommandId(DMSAppIDs.BetweenFilter);
            EnsureCommandId(DMSAppIDs.Top10Filter);
            EnsureCommandId(DMSAppIDs.AboveAverageFilter);
            EnsureCommandId(DMSAppIDs.BelowAverageFilter);
            EnsureCommandId(DMSAppIDs.CustomFilter);

            EnsureCommandId(DMSAppIDs.CopyHyperlink);
            EnsureCommandId(DMSAppIDs.EditHyperlink);
            EnsureCommandId(DMSAppIDs.RemoveHyperlink);

            EnsureCommandId(DMSAppIDs.ToggleStrikethrough);

            // Page navigation uses the same first, previous, next and last pattern as the sheet
            // navigation ids above.
            EnsureCommandId(DMSAppIDs.NavigatePageFirst);
            EnsureCommandId(DMSAppIDs.NavigatePagePrev);
            EnsureCommandId(DMSAppIDs.NavigatePageNext);
            EnsureCommandId(DMSAppIDs.NavigatePageLast);

            // These are the orientation and margin presets. LayoutMenuNarow, registered in the
            // page layout block below, is a different member from LayoutMenuNarrow here.
            EnsureCommandId(DMSAppIDs.LayoutMenuPortrait);
            EnsureCommandId(DMSAppIDs.LayoutMenuLandscape);

            EnsureCommandId(DMSAppIDs.LayoutMenuNormal);
            EnsureCommandId(DMSAppIDs.LayoutMenuNarrow);
            EnsureCommandId(DMSAppIDs.LayoutMenuWide);

            EnsureCommandId(DMSAppIDs.PaperSizeLinked);

            EnsureCommandId(DMSAppIDs.InsertRow);
            EnsureCommandId(DMSAppIDs.DeleteRow);

            // Sheet management ids: HideSheet and HideSheets are two members, and both are
            // registered.
            EnsureCommandId(DMSAppIDs.DuplicateSheet);
            EnsureCommandId(DMSAppIDs.HideSheet);
            EnsureCommandId(DMSAppIDs.UnHideSheets);
            EnsureCommandId(DMSAppIDs.HideSheets);

            // These are the delete-cells shift directions. The insert-cells directions follow, and
            // the paste-driven insert variants are registered later.
            EnsureCommandId(DMSAppIDs.DeleteCellsUp);
            EnsureCommandId(DMSAppIDs.DeleteCellsLeft);

            EnsureCommandId(DMSAppIDs.InsertCellsDown);
            EnsureCommandId(DMSAppIDs.InsertCellsRight);
            EnsureCommandId(DMSAppIDs.InsertCellsBottom);

            EnsureCommandId(DMSAppIDs.DataValidation);
            EnsureCommandId(DMSAppIDs.DVCircles);
            EnsureCommandId(DMSAppIDs.DataValidationSubMenu);

            EnsureCommandId(DMSAppIDs.ProtectSheet);
            EnsureCommandId(DMSAppIDs.UnProtectSheet);

            EnsureCommandId(DMSAppIDs.ParagraphDecreaseIndent);
            EnsureCommandId(DMSAppIDs.ParagraphIncreaseIndent);

            // These are number format ids. AccountingFormatButton and PercentageFormatButton were
            // registered earlier.
            EnsureCommandId(DMSAppIDs.CommaStyle);
            EnsureCommandId(DMSAppIDs.IncreaseDecimal);
            EnsureCommandId(DMSAppIDs.DecreaseDecimal);

            // AutoFitButton was registered earlier; these are the row, column and default-width
            // ids.
            EnsureCommandId(DMSAppIDs.AutoFitRowHeight);
            EnsureCommandId(DMSAppIDs.AutoFitColumnWidth);
            EnsureCommandId(DMSAppIDs.DefaultWidth);

            EnsureCommandId(DMSAppIDs.MoveCopySheet);

            EnsureCommandId(DMSAppIDs.LockCell);

            EnsureCommandId(DMSAppIDs.SortAndFilter);

            // The four text-match filter ids are begins with, ends with, contains and does not
            // contain.
            EnsureCommandId(DMSAppIDs.BeginsWithFilter);
            EnsureCommandId(DMSAppIDs.EndsWithFilter);
            EnsureCommandId(DMSAppIDs.ContainsFilter);
            EnsureCommandId(DMSAppIDs.DoesntContainFilter);


            EnsureCommandId(DMSAppIDs.FormatButton);

            // PasteOptions is followed by seven paste variants: formulas, formulas with number
            // formats, values, values with number formats, formatting, comments and paste special.
            // PasteKeepSrcWidth comes later.
            EnsureCommandId(DMSAppIDs.PasteOptions);
            EnsureCommandId(DMSAppIDs.PasteFormulas);
            EnsureCommandId(DMSAppIDs.PasteFormulaAndNumberFormats);
            EnsureCommandId(DMSAppIDs.PasteValues);
            EnsureCommandId(DMSAppIDs.PasteValuesAndNumberFormats);
            EnsureCommandId(DMSAppIDs.PasteFormatting);
            EnsureCommandId(DMSAppIDs.PasteComments);
            EnsureCommandId(DMSAppIDs.PasteSpecial);

            EnsureCommandId(DMSAppIDs.FormatPainter);

            EnsureCommandId(DMSAppIDs.InsertTable);
            EnsureCommandId(DMSAppIDs.FormatTable);

            // btCellStylesRibbonButton and CellStylesRibbonButton, a few lines below, are two
            // separate members and both are registered.
            EnsureCommandId(DMSAppIDs.btCellStylesRibbonButton);
            EnsureCommandId(DMSAppIDs.FormatChartSideBar);

            EnsureCommandId(DMSAppIDs.ZoomOut);


            EnsureCommandId(DMSAppIDs.CellStylesRibbonButton);

            EnsureCommandId(DMSAppIDs.ClearComments);

            // Chart ids follow the parent-then-entries pattern. ChartAxes has two entries,
            // ChartTitle two, ChartGridlines four and ChartLegend six.
            EnsureCommandId(DMSAppIDs.ChartElements);
            EnsureCommandId(DMSAppIDs.ChartLayout);
            EnsureCommandId(DMSAppIDs.ChartStyles);

            EnsureCommandId(DMSAppIDs.ChartSwitchRowsColumns);

            EnsureCommandId(DMSAppIDs.ChartAxes);
            EnsureCommandId(DMSAppIDs.ChartAxesPrimaryHorizontal);
            EnsureCommandId(DMSAppIDs.ChartAxesPrimaryVertical);

            EnsureCommandId(DMSAppIDs.ChartMoreOptions);

            EnsureCommandId(DMSAppIDs.ChartTitle);
            EnsureCommandId(DMSAppIDs.ChartTitleNone);
            EnsureCommandId(DMSAppIDs.ChartTitleAbove);

            EnsureCommandId(DMSAppIDs.ChartDatalabels);

            EnsureCommandId(DMSAppIDs.ChartGridlines);
            EnsureCommandId(DMSAppIDs.ChartGridlinesHMajor);
            EnsureCommandId(DMSAppIDs.ChartGridlinesVMajor);
            EnsureCommandId(DMSAppIDs.ChartGridlinesHMinor);
            EnsureCommandId(DMSAppIDs.ChartGridlinesVMinor);

            // The six legend entries are none, right, top, top right, left and bottom.
            EnsureCommandId(DMSAppIDs.ChartLegend);
            EnsureCommandId(DMSAppIDs.ChartLegendNone);
            EnsureCommandId(DMSAppIDs.ChartLegendRight);
            EnsureCommandId(DMSAppIDs.ChartLegendTop);
            EnsureCommandId(DMSAppIDs.ChartLegendTopRight);
            EnsureCommandId(DMSAppIDs.ChartLegendLeft);
            EnsureCommandId(DMSAppIDs.ChartLegendBottom);

            // Page layout ids start here and continue through the margins and scaling runs below.
            EnsureCommandId(DMSAppIDs.PageBreaks);
            EnsureCommandId(DMSAppIDs.PageMargins);
            EnsureCommandId(DMSAppIDs.PageOrientation);
            EnsureCommandId(DMSAppIDs.PageSetup);
            EnsureCommandId(DMSAppIDs.PageSize);
            EnsureCommandId(DMSAppIDs.PrintScaling);
            EnsureCommandId(DMSAppIDs.LayoutMenuMargins);

            EnsureCommandId(DMSAppIDs.LayoutPageMargins);
            EnsureCommandId(DMSAppIDs.LayoutMenuNarow);
            EnsureCommandId(DMSAppIDs.LayoutMenuOrientation);
            EnsureCommandId(DMSAppIDs.LayoutMenuPageSetup);
            EnsureCommandId(DMSAppIDs.LayoutMenuScaling);
            EnsureCommandId(DMSAppIDs.LayoutMenuSize);

            // These are the scaling choices. LastCustomScaling, NoPintScaling and
            // CurrentCustomScaling are registered nearby in the runs that follow.
            EnsureCommandId(DMSAppIDs.CustomScalingOptions);
            EnsureCommandId(DMSAppIDs.FitColumnsOnOnePage);
            EnsureCommandId(DMSAppIDs.FitOnOnePage);
            EnsureCommandId(DMSAppIDs.FitRowsOnOnePage);
            EnsureCommandId(DMSAppIDs.InsertPageBreaks);

            EnsureCommandId(DMSAppIDs.LastCustomScaling);
            EnsureCommandId(DMSAppIDs.NoPintScaling);
            EnsureCommandId(DMSAppIDs.RemovePageBreaks);
            EnsureCommandId(DMSAppIDs.ResetAllPageBreaks);
            EnsureCommandId(DMSAppIDs.ViewPageBreaks);
            EnsureCommandId(DMSAppIDs.LayoutCustomMargins);
            EnsureCommandId(DMSAppIDs.ModerateMargins);
            EnsureCommandId(DMSAppIDs.NormalMargins);
            EnsureCommandId(DMSAppIDs.WideMargins);

            EnsureCommandId(DMSAppIDs.LayoutMenuModerate);
            EnsureCommandId(DMSAppIDs.LayoutLastUsedMargins);

            EnsureCommandId(DMSAppIDs.CurrentCustomScaling);

            EnsureCommandId(DMSAppIDs.LayoutCustomPaperSize);

            // These are data outline ids. The finer group and ungroup ids for rows and columns
            // follow further down.
            EnsureCommandId(DMSAppIDs.DataGroup);
            EnsureCommandId(DMSAppIDs.DataHideDetail);
            EnsureCommandId(DMSAppIDs.DataShowDetail);
            EnsureCommandId(DMSAppIDs.DataUngroup);
            EnsureCommandId(DMSAppIDs.DataSubtotal);

            EnsureCommandId(DMSAppIDs.ClearRulesFromSelection);
            EnsureCommandId(DMSAppIDs.CustomFormulaRules);

            EnsureCommandId(DMSAppIDs.AutoFillTap);
            EnsureCommandId(DMSAppIDs.RTLSheetOrientation);

            EnsureCommandId(DMSAppIDs.QuickTextToColumns);

            EnsureCommandId(DMSAppIDs.GroupColumns);
            EnsureCommandId(DMSAppIDs.GroupRows);
            EnsureCommandId(DMSAppIDs.UngroupClearOutlines);
            EnsureCommandId(DMSAppIDs.UngroupColumns);
            EnsureCommandId(DMSAppIDs.UngroupRows);

            EnsureCommandId(DMSAppIDs.InsertOnlinePicture);

            EnsureCommandId(DMSAppIDs.InsertCellsBottomPaste);
            EnsureCommandId(DMSAppIDs.InsertCellsRightPaste);
            EnsureCommandId(DMSAppIDs.PrintGridlines);
            EnsureCommandId(DMSAppIDs.PrintHeadings);

            // These six ...Formulas ids mirror the category ids near the top of the method, but
            // they are different members.
            EnsureCommandId(DMSAppIDs.FinancialFormulas);
            EnsureCommandId(DMSAppIDs.LogicalFormulas);
            EnsureCommandId(DMSAppIDs.MathsFormulas);
            EnsureCommandId(DMSAppIDs.ReferenceFormulas);
            EnsureCommandId(DMSAppIDs.TextFormulas);
            EnsureCommandId(DMSAppIDs.DateTimeFormulas);

            EnsureCommandId(DMSAppIDs.ChangePictureX);
            EnsureCommandId(DMSAppIDs.SaveOriginalPicture);

            // There are four date comparison filters: after, before, between and equal. The
            // relative-period and month filters follow.
            EnsureCommandId(DMSAppIDs.DateAfterFilter);
            EnsureCommandId(DMSAppIDs.DateBeforeFilter);
            EnsureCommandId(DMSAppIDs.DateBetweenFilter);
            EnsureCommandId(DMSAppIDs.DateEqualFilter);

            // DateFilters is followed by sixteen relative-period filters, from last month through
            // yesterday, listed in alphabetical order.
            EnsureCommandId(DMSAppIDs.DateFilters);
            EnsureCommandId(DMSAppIDs.DateLastMonthFilter);
            EnsureCommandId(DMSAppIDs.DateLastQuarterFilter);
            EnsureCommandId(DMSAppIDs.DateLastWeekFilter);
            EnsureCommandId(DMSAppIDs.DateLastYearFilter);
            EnsureCommandId(DMSAppIDs.DateNextMonthFilter);
            EnsureCommandId(DMSAppIDs.DateNextQuarterFilter);
            EnsureCommandId(DMSAppIDs.DateNextWeekFilter);
            EnsureCommandId(DMSAppIDs.DateNextYearFilter);
            EnsureCommandId(DMSAppIDs.DateThisMonthFilter);
            EnsureCommandId(DMSAppIDs.DateThisQuarterFilter);
            EnsureCommandId(DMSAppIDs.DateThisWeekFilter);
            EnsureCommandId(DMSAppIDs.DateThisYearFilter);
            EnsureCommandId(DMSAppIDs.DateTodayFilter);
            EnsureCommandId(DMSAppIDs.DateTomorrowFilter);
            EnsureCommandId(DMSAppIDs.DateYearToDateFilter);
            EnsureCommandId(DMSAppIDs.DateYesterdayFilter);

            // DateAllDatesInPeriodFilter is followed by twelve month ids and four quarter ids, 17
            // in all. They are in alphabetical order, so the quarters sit between October and
            // September.
            EnsureCommandId(DMSAppIDs.DateAllDatesInPeriodFilter);
            EnsureCommandId(DMSAppIDs.DateAprFilter);
            EnsureCommandId(DMSAppIDs.DateAugFilter);
            EnsureCommandId(DMSAppIDs.DateDecFilter);
            EnsureCommandId(DMSAppIDs.DateFebFilter);
            EnsureCommandId(DMSAppIDs.DateJanFilter);
            EnsureCommandId(DMSAppIDs.DateJulFilter);
            EnsureCommandId(DMSAppIDs.DateJunFilter);
            EnsureCommandId(DMSAppIDs.DateMarFilter);
            EnsureCommandId(DMSAppIDs.DateMayFilter);
            EnsureCommandId(DMSAppIDs.DateNovFilter);
            EnsureCommandId(DMSAppIDs.DateOctFilter);
            EnsureCommandId(DMSAppIDs.DateQ1Filter);
            EnsureCommandId(DMSAppIDs.DateQ2Filter);
            EnsureCommandId(DMSAppIDs.DateQ3Filter);
            EnsureCommandId(DMSAppIDs.DateQ4Filter);
            EnsureCommandId(DMSAppIDs.DateSepFilter);

            // ChangePicture is a separate member from ChangePictureX registered above.
            EnsureCommandId(DMSAppIDs.ChangePicture);
            EnsureCommandId(DMSAppIDs.DateCustomFilter);
            EnsureCommandId(DMSAppIDs.ReapplyFilter);
            EnsureCommandId(DMSAppIDs.SortLargeSmall);
            EnsureCommandId(DMSAppIDs.SortNewOld);
            EnsureCommandId(DMSAppIDs.SortOldNew);
            EnsureCommandId(DMSAppIDs.SortSmallLarge);
            EnsureCommandId(DMSAppIDs.InsertShape);
            EnsureCommandId(DMSAppIDs.FormatShapeSideBar);
            EnsureCommandId(DMSAppIDs.InsertTextBox);

            EnsureCommandId(DMSAppIDs.PasteKeepSrcWidth);
            EnsureCommandId(DMSAppIDs.Thickness);

            EnsureCommandId(DMSAppIDs.InsertHeaderFooter);

            // Pivot table ids start here. The Sumbarize... run has seven ids: the base id plus
            // average, count, max, min, product and sum.
            EnsureCommandId(DMSAppIDs.InsertPivotTable);
            EnsureCommandId(DMSAppIDs.ShowPivotTableSidebar);
            EnsureCommandId(DMSAppIDs.RefreshPivotTable);
            EnsureCommandId(DMSAppIDs.RemoveSelectedPivotField);
            EnsureCommandId(DMSAppIDs.SelectedPivotFieldSettings);
            EnsureCommandId(DMSAppIDs.MoreSummarizingOptions);
            EnsureCommandId(DMSAppIDs.SumbarizePivotValueField);
            EnsureCommandId(DMSAppIDs.SumbarizePivotValueFieldByAverage);
            EnsureCommandId(DMSAppIDs.SumbarizePivotValueFieldByCount);
            EnsureCommandId(DMSAppIDs.SumbarizePivotValueFieldByMax);
            EnsureCommandId(DMSAppIDs.SumbarizePivotValueFieldByMin);
            EnsureCommandId(DMSAppIDs.SumbarizePivotValueFieldByProduct);
            EnsureCommandId(DMSAppIDs.SumbarizePivotValueFieldBySum);

            // There are fourteen pivot total and subtotal ids. Several pairs have similar names,
            // such as GrandTotalsForColumns and GrandTotalsColumns, but each is a separate member
            // with its own call.
            EnsureCommandId(DMSAppIDs.PivotTableAllGrandTotals);
            EnsureCommandId(DMSAppIDs.PivotTableAllSubtotalsInBottom);
            EnsureCommandId(DMSAppIDs.PivotTableAllSubtotalsInTop);
            EnsureCommandId(DMSAppIDs.PivotTableGrandTotalsForColumns);
            EnsureCommandId(DMSAppIDs.PivotTableGrandTotalsForRows);
            EnsureCommandId(DMSAppIDs.PivotTableNoGrandTotals);
            EnsureCommandId(DMSAppIDs.PivotTableNoSubtotals);
            EnsureCommandId(DMSAppIDs.PivotTableSubtotalsNone);
            EnsureCommandId(DMSAppIDs.PivotTableGrandTotals);
            EnsureCommandId(DMSAppIDs.PivotTableGrandTotalsColumns);
            EnsureCommandId(DMSAppIDs.PivotTableGrandTotalsNone);
            EnsureCommandId(DMSAppIDs.PivotTableGrandTotalsRows);
            EnsureCommandId(DMSAppIDs.PivotTableSubtotalsBottom);
            EnsureCommandId(DMSAppIDs.PivotTableSubtotalsTop);

            EnsureCommandId(DMSAppIDs.DeletePivotTable);
            EnsureCommandId(DMSAppIDs.ClearPivotTable);
            EnsureCommandId(DMSAppIDs.ImportTextData);

            // There are four macro ids: record, replay, stop and a data checkpoint.
            EnsureCommandId(DMSAppIDs.RecordMacro);
            EnsureCommandId(DMSAppIDs.ReplayMacro);
            EnsureCommandId(DMSAppIDs.StopRecordMacro);
            EnsureCommandId(DMSAppIDs.MacroDataCheckPoint);

            EnsureCommandId(DMSAppIDs.LayoutMenuPageBreaks);

            EnsureCommandId(DMSAppIDs.PivotFieldClearFilters);
            EnsureCommandId(DMSAppIDs.PivotFieldLabelFilters);
            EnsureCommandId(DMSAppIDs.PivotFieldValueFilters);

            // There are four print area ids: add to, clear, the menu and set.
            EnsureCommandId(DMSAppIDs.AddToPrintArea);
            EnsureCommandId(DMSAppIDs.ClearPrintArea);
            EnsureCommandId(DMSAppIDs.LayoutMenuPrintArea);
            EnsureCommandId(DMSAppIDs.SetPrintArea);

            // Text orientation is covered by four direction ids and the parent button.
            EnsureCommandId(DMSAppIDs.TextAngleClockwise);
            EnsureCommandId(DMSAppIDs.TextAngleCounterclockwise);
            EnsureCommandId(DMSAppIDs.TextRotateDown);
            EnsureCommandId(DMSAppIDs.TextRotateUp);
            EnsureCommandId(DMSAppIDs.TextOrientationButton);

            EnsureCommandId(DMSAppIDs.RefreshAllPivotCaches);

            EnsureCommandId(DMSAppIDs.MenuGridlines);

            EnsureCommandId(DMSAppIDs.PageBreakPreview);

            EnsureCommandId(DMSAppIDs.DefineNamesFromSelection);
            EnsureCommandId(DMSAppIDs.Find);

            EnsureCommandId(DMSAppIDs.RemoveDuplicates);

            // There are two pivot field grouping ids, and they are separate from the data outline
            // ids above.
            EnsureCommandId(DMSAppIDs.PivotFieldGroupBy);
            EnsureCommandId(DMSAppIDs.PivotFieldUngroup);

            EnsureCommandId(DMSAppIDs.ToggleSubscript);
            EnsureCommandId(DMSAppIDs.ToggleSuperscript);

            // This is the last call, and the method returns after it with no value. A new id can
            // go in its topical run or here at the end; its position only changes when it is
            // registered in the sequence.
            EnsureCommandId(DMSAppIDs.DataRefreshExternalLinks);
        }


        #endregion
    }
}
