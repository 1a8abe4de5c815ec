// Stand-in for the host application framework (commonDotNet): routed command registry, ribbon descriptors and command helpers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using MSAppNS.LockedFeatures;

namespace OfficeSuite.Services
{
    public delegate void OfficeCallBack();
}

namespace MSAppNS.ResourceManagement
{
    public abstract class OfficeCommandsBase
    {
        static readonly Dictionary<string, RoutedCommand> commands = new Dictionary<string, RoutedCommand>();

        protected OfficeSuite.Services.OfficeCallBack EnsureManualCommandsDelegate { get; set; }
        protected OfficeSuite.Services.OfficeCallBack EnsureAutomaticCommandsDelegate { get; set; }

        public abstract string ApplicationCommandsName { get; }
        public virtual string CodeFilePrefix => null;
        public abstract void InitializeCommandDescriptors();

        /// <summary>Runs the registered manual and automatic command setups, then the descriptor setup.</summary>
        public void Initialize()
        {
            EnsureManualCommandsDelegate?.Invoke();
            EnsureAutomaticCommandsDelegate?.Invoke();
            InitializeCommandDescriptors();
        }

        public static RoutedCommand EnsureCommand([CallerMemberName] string name = null)
        {
            if (!commands.TryGetValue(name, out var command))
                commands[name] = command = new RoutedCommand(name, typeof(OfficeCommandsBase));
            return command;
        }

        public static RoutedCommand EnsureManualCommand(string name, RoutedCommand command = null)
        {
            if (command != null)
                return commands[name] = command;
            return EnsureCommand(name);
        }

        protected static void EnsureCommandId(DMSAppIDs id) => EnsureCommand(id.ToString());

        public static RoutedCommand Repeat => EnsureCommand();
        public static RoutedCommand SelectAll => EnsureCommand();
        public static RoutedCommand ChangePictureFile => EnsureCommand();
        public static RoutedCommand ChangePictureOnline => EnsureCommand();
        public static RoutedCommand DuplicateShape => EnsureCommand();
        public static RoutedCommand FileMenuPrint => EnsureCommand();
    }

    public class RibbonControlDescriptor
    {
        public RibbonControlDescriptor(string id, string toolTipKey, string descriptionKey, string buttonTextKey, string menuTextKey,
            string smallIcon, string largeIcon, string accessKey, bool isShortcut = false) { }
    }

    public static class ControlsManager
    {
        public static bool DescriptorsManualByDefault { get; private set; } = true;

        public static void AddDescriptor(string id, RibbonControlDescriptor descriptor, bool isOverridable = false) { }

        /// <summary>Sets the manual-by-default mode and returns the previous one.</summary>
        public static bool SetDescriptorsManualByDefault(bool value)
        {
            bool old = DescriptorsManualByDefault;
            DescriptorsManualByDefault = value;
            return old;
        }
    }

    public static class RibbonControl
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached("Id", typeof(string), typeof(RibbonControl));
        public static string GetId(DependencyObject element) => (string)element.GetValue(IdProperty);
        public static void SetId(DependencyObject element, string value) => element.SetValue(IdProperty, value);
    }

    public enum DMSAppIDs
    {
        InsertPicture, InsertChart, InsertChartInNewSheet, InsertComment, InsertHyperlink, InsertLineBreak,
        InserFunction, AddName, CreateNamesFromSelection, NameManager, Recalculate, Sum, Financial, Logical,
        Text, DateTime, Reference, Math, AddComment, EditComment, DeleteComment, PrevComment, NextComment, Zoom,
        Freeze, Gridlines, Headings, UnderlineSplitButton, Underline, DoubleUnderline, BordersSplitButton,
        BottomBorder, TopBorder, LeftBorder, RightBorder, NoBorder, AllBorders, AlignTop, AlignVCenter,
        AlignBottom, ToggleMergeAndCenter, ToggleWrapText, AccountingFormatButton, PercentageFormatButton,
        PasteButton, CutButton, CopyButton, InsertSplitButton, InsertRows, InsertColumns, InsertSheet,
        DeleteSplitButton, DeleteRows, DeleteColumns, DeleteSheet, AutoFitButton, RenameSheet,
        HideUnhideSplitButton, HideRows, HideColumns, UnHideRows, UnHideColumns, ConditionalFormatting,
        HighlightCellRulles, GreatherThan, LessThan, Betweeen, EqualTo, AutoSumSplitButton, Average, Count, Max,
        Min, Median, ClearSplitButton, ClearAll, ClearFormats, ClearContents, ClearHyperlinks, Filter, Sort,
        Goto, ZoomUI, FontIncrease, FontDecrease, OutsideBorders, ThickBoxBorders, TopBottomAverageRules,
        ClearRulesFromSheet, ManageRules, CancelEditing, CommitEditing, InsertFunction, CancelOperation,
        DecreaseZoom, IncreaseZoom, FirstSheet, PreviousSheet, NextSheet, LastSheet, ZoomIn, ColumnWidth,
        RowHeight, AddSheet, SaveAsicture, SaveChartasImage, ChangeChartType, FormatChart, SaveAsPicture,
        InsertColumn, DeleteColumn, HideColumn, UnHideColumn, HideRow, UnHideRow, OutlineColor, LineStyle,
        LineWeight, InsertColumnsLeft, InsertColumnsRight, InsertRowsAbove, InsertRowsBelow, InsertCellsDialog,
        DeleteCells, DeleteColumnsCellContext, DeleteRowsCellContext, InsertEditDeleteComment, DataBar0,
        DataBar1, DataBar2, DataBar3, DataBar4, DataBar5, DataBar6, DataBar7, DataBar8, DataBar9, DataBar10,
        DataBar11, DataBar12, ColorScale0, ColorScale1, ColorScale2, ColorScale3, ColorScale4, ColorScale5,
        ColorScale6, ColorScale7, ColorScale8, ColorScale9, ColorScale10, ColorScale11, SortAscending,
        SortDescending, CustomSort, ClearFilter, NumberFilters, TextFilters, Filters, EqualFilter,
        NotEqualFilter, GreaterFilter, GreaterOrEqualFilter, LessFilter, LessOrEqualFilter, BetweenFilter,
        Top10Filter, AboveAverageFilter, BelowAverageFilter, CustomFilter, CopyHyperlink, EditHyperlink,
        RemoveHyperlink, ToggleStrikethrough, NavigatePageFirst, NavigatePagePrev, NavigatePageNext,
        NavigatePageLast, LayoutMenuPortrait, LayoutMenuLandscape, LayoutMenuNormal, LayoutMenuNarrow,
        LayoutMenuWide, PaperSizeLinked, InsertRow, DeleteRow, DuplicateSheet, HideSheet, UnHideSheets,
        HideSheets, DeleteCellsUp, DeleteCellsLeft, InsertCellsDown, InsertCellsRight, InsertCellsBottom,
        DataValidation, DVCircles, DataValidationSubMenu, ProtectSheet, UnProtectSheet, ParagraphDecreaseIndent,
        ParagraphIncreaseIndent, CommaStyle, IncreaseDecimal, DecreaseDecimal, AutoFitRowHeight,
        AutoFitColumnWidth, DefaultWidth, MoveCopySheet, LockCell, SortAndFilter, BeginsWithFilter,
        EndsWithFilter, ContainsFilter, DoesntContainFilter, FormatButton, PasteOptions, PasteFormulas,
        PasteFormulaAndNumberFormats, PasteValues, PasteValuesAndNumberFormats, PasteFormatting, PasteComments,
        PasteSpecial, FormatPainter, InsertTable, FormatTable, btCellStylesRibbonButton, FormatChartSideBar,
        ZoomOut, CellStylesRibbonButton, ClearComments, ChartElements, ChartLayout, ChartStyles,
        ChartSwitchRowsColumns, ChartAxes, ChartAxesPrimaryHorizontal, ChartAxesPrimaryVertical,
        ChartMoreOptions, ChartTitle, ChartTitleNone, ChartTitleAbove, ChartDatalabels, ChartGridlines,
        ChartGridlinesHMajor, ChartGridlinesVMajor, ChartGridlinesHMinor, ChartGridlinesVMinor, ChartLegend,
        ChartLegendNone, ChartLegendRight, ChartLegendTop, ChartLegendTopRight, ChartLegendLeft,
        ChartLegendBottom, PageBreaks, PageMargins, PageOrientation, PageSetup, PageSize, PrintScaling,
        LayoutMenuMargins, LayoutPageMargins, LayoutMenuNarow, LayoutMenuOrientation, LayoutMenuPageSetup,
        LayoutMenuScaling, LayoutMenuSize, CustomScalingOptions, FitColumnsOnOnePage, FitOnOnePage,
        FitRowsOnOnePage, InsertPageBreaks, LastCustomScaling, NoPintScaling, RemovePageBreaks,
        ResetAllPageBreaks, ViewPageBreaks, LayoutCustomMargins, ModerateMargins, NormalMargins, WideMargins,
        LayoutMenuModerate, LayoutLastUsedMargins, CurrentCustomScaling, LayoutCustomPaperSize, DataGroup,
        DataHideDetail, DataShowDetail, DataUngroup, DataSubtotal, ClearRulesFromSelection, CustomFormulaRules,
        AutoFillTap, RTLSheetOrientation, QuickTextToColumns, GroupColumns, GroupRows, UngroupClearOutlines,
        UngroupColumns, UngroupRows, InsertOnlinePicture, InsertCellsBottomPaste, InsertCellsRightPaste,
        PrintGridlines, PrintHeadings, FinancialFormulas, LogicalFormulas, MathsFormulas, ReferenceFormulas,
        TextFormulas, DateTimeFormulas, ChangePictureX, SaveOriginalPicture, DateAfterFilter, DateBeforeFilter,
        DateBetweenFilter, DateEqualFilter, DateFilters, DateLastMonthFilter, DateLastQuarterFilter,
        DateLastWeekFilter, DateLastYearFilter, DateNextMonthFilter, DateNextQuarterFilter, DateNextWeekFilter,
        DateNextYearFilter, DateThisMonthFilter, DateThisQuarterFilter, DateThisWeekFilter, DateThisYearFilter,
        DateTodayFilter, DateTomorrowFilter, DateYearToDateFilter, DateYesterdayFilter,
        DateAllDatesInPeriodFilter, DateAprFilter, DateAugFilter, DateDecFilter, DateFebFilter, DateJanFilter,
        DateJulFilter, DateJunFilter, DateMarFilter, DateMayFilter, DateNovFilter, DateOctFilter, DateQ1Filter,
        DateQ2Filter, DateQ3Filter, DateQ4Filter, DateSepFilter, ChangePicture, DateCustomFilter, ReapplyFilter,
        SortLargeSmall, SortNewOld, SortOldNew, SortSmallLarge, InsertShape, FormatShapeSideBar, InsertTextBox,
        PasteKeepSrcWidth, Thickness, InsertHeaderFooter, InsertPivotTable, ShowPivotTableSidebar,
        RefreshPivotTable, RemoveSelectedPivotField, SelectedPivotFieldSettings, MoreSummarizingOptions,
        SumbarizePivotValueField, SumbarizePivotValueFieldByAverage, SumbarizePivotValueFieldByCount,
        SumbarizePivotValueFieldByMax, SumbarizePivotValueFieldByMin, SumbarizePivotValueFieldByProduct,
        SumbarizePivotValueFieldBySum, PivotTableAllGrandTotals, PivotTableAllSubtotalsInBottom,
        PivotTableAllSubtotalsInTop, PivotTableGrandTotalsForColumns, PivotTableGrandTotalsForRows,
        PivotTableNoGrandTotals, PivotTableNoSubtotals, PivotTableSubtotalsNone, PivotTableGrandTotals,
        PivotTableGrandTotalsColumns, PivotTableGrandTotalsNone, PivotTableGrandTotalsRows,
        PivotTableSubtotalsBottom, PivotTableSubtotalsTop, DeletePivotTable, ClearPivotTable, ImportTextData,
        RecordMacro, ReplayMacro, StopRecordMacro, MacroDataCheckPoint, LayoutMenuPageBreaks,
        PivotFieldClearFilters, PivotFieldLabelFilters, PivotFieldValueFilters, AddToPrintArea, ClearPrintArea,
        LayoutMenuPrintArea, SetPrintArea, TextAngleClockwise, TextAngleCounterclockwise, TextRotateDown,
        TextRotateUp, TextOrientationButton, RefreshAllPivotCaches, MenuGridlines, PageBreakPreview,
        DefineNamesFromSelection, Find, RemoveDuplicates, PivotFieldGroupBy, PivotFieldUngroup, ToggleSubscript,
        ToggleSuperscript, DataRefreshExternalLinks
    }
}

namespace MSAppNS
{
    public static class CommandExtensions
    {
        /// <summary>Runs a routed command on the element that has the keyboard focus.</summary>
        public static void Execute(this RoutedCommand command, object parameter) => ((ICommand)command).Execute(parameter);
    }

    public class DelegateCommand : ICommand
    {
        readonly Action<object> execute;
        readonly Predicate<object> canExecute;

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => execute?.Invoke(parameter);
    }
}

namespace MSAppNS.Commands
{
    /// <summary>Runs the wrapped command only when the feature is unlocked; otherwise the locked-feature flow answers.</summary>
    public class PremiumFeatureCommand : ICommand
    {
        readonly ICommand command;
        readonly string featureId;

        public PremiumFeatureCommand(ICommand command, string featureId)
        {
            this.command = command;
            this.featureId = featureId;
        }

        internal static bool Unlocked(string featureId)
            => LockedFeaturesDialogService.Default.ShowLockedFeatureDialogIfNeeded(featureId, null, MSAppNS.Utils.Analytics.TriggeredBySource.Ribbon).Continue;

        public event EventHandler CanExecuteChanged
        {
            add => command.CanExecuteChanged += value;
            remove => command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => command.CanExecute(parameter);

        public void Execute(object parameter)
        {
            if (Unlocked(featureId))
                command.Execute(parameter);
        }
    }

    public class PremiumFeatureCommandBinding : CommandBinding
    {
        public PremiumFeatureCommandBinding(ICommand command, string featureId, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null)
            : base(command, (s, e) => { if (PremiumFeatureCommand.Unlocked(featureId)) executed(s, e); }, canExecute) { }
    }
}
