/*
 * Exposes a set of static RoutedCommand properties on the partial ExcelCommands class, covering
 * date and month filters, sorting, shapes, pivot tables, macros, print areas, text rotation and a
 * few worksheet actions. Each getter does no work of its own: it passes a fixed string to
 * EnsureCommand and returns whatever that call gives back. In every getter the string is spelled
 * exactly like the property name, so the property name and the command key are the same text. No
 * state is kept in these members, and the getters neither depend on one another nor need any order
 * of access; whatever lookup or creation happens belongs to EnsureCommand.
 */
namespace ExcelApp
{
    using MSAppNS.ResourceManagement;
    using System.Windows.Input;

    /// <summary>
    /// Add commands to this class.
    /// </summary>
    public partial class ExcelCommands : OfficeCommandsBase
    {
        /// <summary>
        /// The getter calls EnsureCommand on each access instead of reading a field, so any
        /// caching, naming or registration of the command is up to EnsureCommand. Callers should
        /// assume no more than what it returns for the key "DateBetweenFilter".
        /// </summary>
        public static RoutedCommand DateBetweenFilter { get { return EnsureCommand("DateBetweenFilter"); } }
        public static RoutedCommand DateEqualFilter { get { return EnsureCommand("DateEqualFilter"); } }
        /// <summary>
        /// DateFilters sits among the individual period commands, but its key names no period. It
        /// is a separate key from the Between and Equal filters above.
        /// </summary>
        public static RoutedCommand DateFilters { get { return EnsureCommand("DateFilters"); } }
        /// <summary>
        /// The relative-period keys start here: last, this and next week, month, quarter and year,
        /// plus today, tomorrow, yesterday and year to date, each with its own key string.
        /// </summary>
        public static RoutedCommand DateLastMonthFilter { get { return EnsureCommand("DateLastMonthFilter"); } }
        public static RoutedCommand DateLastQuarterFilter { get { return EnsureCommand("DateLastQuarterFilter"); } }
        public static RoutedCommand DateLastWeekFilter { get { return EnsureCommand("DateLastWeekFilter"); } }
        public static RoutedCommand DateLastYearFilter { get { return EnsureCommand("DateLastYearFilter"); } }
        public static RoutedCommand DateNextMonthFilter { get { return EnsureCommand("DateNextMonthFilter"); } }
        public static RoutedCommand DateNextQuarterFilter { get { return EnsureCommand("DateNextQuarterFilter"); } }
        public static RoutedCommand DateNextWeekFilter { get { return EnsureCommand("DateNextWeekFilter"); } }
        public static RoutedCommand DateNextYearFilter { get { return EnsureCommand("DateNextYearFilter"); } }
        public static RoutedCommand DateThisMonthFilter { get { return EnsureCommand("DateThisMonthFilter"); } }
        public static RoutedCommand DateThisQuarterFilter { get { return EnsureCommand("DateThisQuarterFilter"); } }
        public static RoutedCommand DateThisWeekFilter { get { return EnsureCommand("DateThisWeekFilter"); } }
        public static RoutedCommand DateThisYearFilter { get { return EnsureCommand("DateThisYearFilter"); } }
        public static RoutedCommand DateTodayFilter { get { return EnsureCommand("DateTodayFilter"); } }
        public static RoutedCommand DateTomorrowFilter { get { return EnsureCommand("DateTomorrowFilter"); } }
        public static RoutedCommand DateYearToDateFilter { get { return EnsureCommand("DateYearToDateFilter"); } }
        public static RoutedCommand DateYesterdayFilter { get { return EnsureCommand("DateYesterdayFilter"); } }
        /// <summary>
        /// From here the date keys name fixed calendar units, one per month abbreviation and one
        /// per quarter from Q1 to Q4, plus DateAllDatesInPeriodFilter. They are listed
        /// alphabetically, not in calendar order, which is why DateSepFilter comes after the
        /// quarters.
        /// </summary>
        public static RoutedCommand DateAllDatesInPeriodFilter { get { return EnsureCommand("DateAllDatesInPeriodFilter"); } }
        public static RoutedCommand DateAprFilter { get { return EnsureCommand("DateAprFilter"); } }
        public static RoutedCommand DateAugFilter { get { return EnsureCommand("DateAugFilter"); } }
        public static RoutedCommand DateDecFilter { get { return EnsureCommand("DateDecFilter"); } }
        public static RoutedCommand DateFebFilter { get { return EnsureCommand("DateFebFilter"); } }
        public static RoutedCommand DateJanFilter { get { return EnsureCommand("DateJanFilter"); } }
        public static RoutedCommand DateJulFilter { get { return EnsureCommand("DateJulFilter"); } }
        public static RoutedCommand DateJunFilter { get { return EnsureCommand("DateJunFilter"); } }
        public static RoutedCommand DateMarFilter { get { return EnsureCommand("DateMarFilter"); } }
        public static RoutedCommand DateMayFilter { get { return EnsureCommand("DateMayFilter"); } }
        public static RoutedCommand DateNovFilter { get { return EnsureCommand("DateNovFilter"); } }
        public static RoutedCommand DateOctFilter { get { return EnsureCommand("DateOctFilter"); } }
        public static RoutedCommand DateQ1Filter { get { return EnsureCommand("DateQ1Filter"); } }
        public static RoutedCommand DateQ2Filter { get { return EnsureCommand("DateQ2Filter"); } }
        public static RoutedCommand DateQ3Filter { get { return EnsureCommand("DateQ3Filter"); } }
        public static RoutedCommand DateQ4Filter { get { return EnsureCommand("DateQ4Filter"); } }
        public static RoutedCommand DateSepFilter { get { return EnsureCommand("DateSepFilter"); } }
        /// <summary>
        /// ChangePicture is not a filter key even though it sits between the month filters and
        /// DateCustomFilter. Commands here are grouped only by position, and nothing in the getters
        /// ties neighbouring commands together.
        /// </summary>
        public static RoutedCommand ChangePicture { get { return EnsureCommand("ChangePicture"); } }
        public static RoutedCommand DateCustomFilter { get { return EnsureCommand("DateCustomFilter"); } }
        public static RoutedCommand ReapplyFilter { get { return EnsureCommand("ReapplyFilter"); } }
        /// <summary>
        /// The four sort keys form two opposite pairs by name: SortSmallLarge with SortLargeSmall,
        /// and SortOldNew with SortNewOld.
        /// </summary>
        public static RoutedCommand SortLargeSmall { get { return EnsureCommand("SortLargeSmall"); } }
        public static RoutedCommand SortNewOld { get { return EnsureCommand("SortNewOld"); } }
        public static RoutedCommand SortOldNew { get { return EnsureCommand("SortOldNew"); } }
        public static RoutedCommand SortSmallLarge { get { return EnsureCommand("SortSmallLarge"); } }
        public static RoutedCommand InsertShape { get { return EnsureCommand("InsertShape"); } }
        public static RoutedCommand FormatShapeSideBar { get { return EnsureCommand("FormatShapeSideBar"); } }
        public static RoutedCommand InsertTextBox { get { return EnsureCommand("InsertTextBox"); } }
        public static RoutedCommand PasteKeepSrcWidth { get { return EnsureCommand("PasteKeepSrcWidth"); } }
        public static RoutedCommand Thickness { get { return EnsureCommand("Thickness"); } }
        public static RoutedCommand InsertHeaderFooter { get { return EnsureCommand("InsertHeaderFooter"); } }
        /// <summary>
        /// The pivot table keys begin here: inserting a table, showing its sidebar, refreshing a
        /// single table, and actions on the selected field.
        /// </summary>
        public static RoutedCommand InsertPivotTable { get { return EnsureCommand("InsertPivotTable"); } }
        public static RoutedCommand ShowPivotTableSidebar { get { return EnsureCommand("ShowPivotTableSidebar"); } }
        public static RoutedCommand RefreshPivotTable { get { return EnsureCommand("RefreshPivotTable"); } }
        public static RoutedCommand RemoveSelectedPivotField { get { return EnsureCommand("RemoveSelectedPivotField"); } }
        public static RoutedCommand SelectedPivotFieldSettings { get { return EnsureCommand("SelectedPivotFieldSettings"); } }
        public static RoutedCommand MoreSummarizingOptions { get { return EnsureCommand("MoreSummarizingOptions"); } }
        /// <summary>
        /// The spelling Sumbarize is part of the key string as well as the property name. Any code
        /// that refers to these commands by string must use it exactly as written.
        /// </summary>
        public static RoutedCommand SumbarizePivotValueField { get { return EnsureCommand("SumbarizePivotValueField"); } }
        public static RoutedCommand SumbarizePivotValueFieldByAverage { get { return EnsureCommand("SumbarizePivotValueFieldByAverage"); } }
        public static RoutedCommand SumbarizePivotValueFieldByCount { get { return EnsureCommand("SumbarizePivotValueFieldByCount"); } }
        public static RoutedCommand SumbarizePivotValueFieldByMax { get { return EnsureCommand("SumbarizePivotValueFieldByMax"); } }
        public static RoutedCommand SumbarizePivotValueFieldByMin { get { return EnsureCommand("SumbarizePivotValueFieldByMin"); } }
        public static RoutedCommand SumbarizePivotValueFieldByProduct { get { return EnsureCommand("SumbarizePivotValueFieldByProduct"); } }
        public static RoutedCommand SumbarizePivotValueFieldBySum { get { return EnsureCommand("SumbarizePivotValueFieldBySum"); } }
        /// <summary>
        /// Two sets of total keys follow, and their names overlap in meaning. For example,
        /// PivotTableNoGrandTotals and PivotTableGrandTotalsNone, or PivotTableGrandTotalsForRows
        /// and PivotTableGrandTotalsRows, are different strings and therefore different keys passed
        /// to EnsureCommand.
        /// </summary>
        public static RoutedCommand PivotTableAllGrandTotals { get { return EnsureCommand("PivotTableAllGrandTotals"); } }
        public static RoutedCommand PivotTableAllSubtotalsInBottom { get { return EnsureCommand("PivotTableAllSubtotalsInBottom"); } }
        public static RoutedCommand PivotTableAllSubtotalsInTop { get { return EnsureCommand("PivotTableAllSubtotalsInTop"); } }
        public static RoutedCommand PivotTableGrandTotalsForColumns { get { return EnsureCommand("PivotTableGrandTotalsForColumns"); } }
        public static RoutedCommand PivotTableGrandTotalsForRows { get { return EnsureCommand("PivotTableGrandTotalsForRows"); } }
        public static RoutedCommand PivotTableNoGrandTotals { get { return EnsureCommand("PivotTableNoGrandTotals"); } }
        public static RoutedCommand PivotTableNoSubtotals { get { return EnsureCommand("PivotTableNoSubtotals"); } }
        public static RoutedCommand PivotTableSubtotalsNone { get { return EnsureCommand("PivotTableSubtotalsNone"); } }
        /// <summary>
        /// PivotTableGrandTotals and the Columns, None, Rows, Bottom and Top keys after it make up
        /// the second set. A binding must name the exact key it wants from one set or the other.
        /// </summary>
        public static RoutedCommand PivotTableGrandTotals { get { return EnsureCommand("PivotTableGrandTotals"); } }
        public static RoutedCommand PivotTableGrandTotalsColumns { get { return EnsureCommand("PivotTableGrandTotalsColumns"); } }
        public static RoutedCommand PivotTableGrandTotalsNone { get { return EnsureCommand("PivotTableGrandTotalsNone"); } }
        public static RoutedCommand PivotTableGrandTotalsRows { get { return EnsureCommand("PivotTableGrandTotalsRows"); } }
        public static RoutedCommand PivotTableSubtotalsBottom { get { return EnsureCommand("PivotTableSubtotalsBottom"); } }
        public static RoutedCommand PivotTableSubtotalsTop { get { return EnsureCommand("PivotTableSubtotalsTop"); } }
        public static RoutedCommand DeletePivotTable { get { return EnsureCommand("DeletePivotTable"); } }
        public static RoutedCommand ClearPivotTable { get { return EnsureCommand("ClearPivotTable"); } }
        /// <summary>
        /// ImportTextData and the macro keys RecordMacro, ReplayMacro, StopRecordMacro and
        /// MacroDataCheckPoint are declared with no ordering between them. Any rule that recording
        /// must start before it stops lives outside these getters.
        /// </summary>
        public static RoutedCommand ImportTextData { get { return EnsureCommand("ImportTextData"); } }
        public static RoutedCommand RecordMacro { get { return EnsureCommand("RecordMacro"); } }
        public static RoutedCommand ReplayMacro { get { return EnsureCommand("ReplayMacro"); } }
        public static RoutedCommand StopRecordMacro { get { return EnsureCommand("StopRecordMacro"); } }
        public static RoutedCommand MacroDataCheckPoint { get { return EnsureCommand("MacroDataCheckPoint"); } }
        public static RoutedCommand LayoutMenuPageBreaks { get { return EnsureCommand("LayoutMenuPageBreaks"); } }
        /// <summary>
        /// The field-level pivot filter keys cover clearing, label filters and value filters.
        /// PivotFieldGroupBy and PivotFieldUngroup further down belong to the same field-level set.
        /// </summary>
        public static RoutedCommand PivotFieldClearFilters { get { return EnsureCommand("PivotFieldClearFilters"); } }
        public static RoutedCommand PivotFieldLabelFilters { get { return EnsureCommand("PivotFieldLabelFilters"); } }
        public static RoutedCommand PivotFieldValueFilters { get { return EnsureCommand("PivotFieldValueFilters"); } }
        /// <summary>
        /// The print area keys are add, clear, set and a layout menu entry. LayoutMenuPageBreaks
        /// above is the matching page-break menu key.
        /// </summary>
        public static RoutedCommand AddToPrintArea { get { return EnsureCommand("AddToPrintArea"); } }
        public static RoutedCommand ClearPrintArea { get { return EnsureCommand("ClearPrintArea"); } }
        public static RoutedCommand LayoutMenuPrintArea { get { return EnsureCommand("LayoutMenuPrintArea"); } }
        public static RoutedCommand SetPrintArea { get { return EnsureCommand("SetPrintArea"); } }
        /// <summary>
        /// The text angle and rotation keys come in two opposite pairs by name, clockwise with
        /// counterclockwise and down with up. TextOrientationButton is a separate key next to them.
        /// </summary>
        public static RoutedCommand TextAngleClockwise { get { return EnsureCommand("TextAngleClockwise"); } }
        public static RoutedCommand TextAngleCounterclockwise { get { return EnsureCommand("TextAngleCounterclockwise"); } }
        public static RoutedCommand TextRotateDown { get { return EnsureCommand("TextRotateDown"); } }
        public static RoutedCommand TextRotateUp { get { return EnsureCommand("TextRotateUp"); } }
        public static RoutedCommand TextOrientationButton { get { return EnsureCommand("TextOrientationButton"); } }
        /// <summary>
        /// RefreshAllPivotCaches is a separate key from RefreshPivotTable above. By name, one
        /// covers all caches and the other a single table.
        /// </summary>
        public static RoutedCommand RefreshAllPivotCaches { get { return EnsureCommand("RefreshAllPivotCaches"); } }
        public static RoutedCommand MenuGridlines { get { return EnsureCommand("MenuGridlines"); } }
        public static RoutedCommand PageBreakPreview { get { return EnsureCommand("PageBreakPreview"); } }
        public static RoutedCommand DefineNamesFromSelection { get { return EnsureCommand("DefineNamesFromSelection"); } }
        /// <summary>
        /// Find uses the short key "Find" and, like the rest, is reached as the static property
        /// ExcelCommands.Find.
        /// </summary>
        public static RoutedCommand Find { get { return EnsureCommand("Find"); } }
        public static RoutedCommand RemoveDuplicates { get { return EnsureCommand("RemoveDuplicates"); } }
        public static RoutedCommand PivotFieldGroupBy { get { return EnsureCommand("PivotFieldGroupBy"); } }
        public static RoutedCommand PivotFieldUngroup { get { return EnsureCommand("PivotFieldUngroup"); } }
        /// <summary>
        /// ToggleSubscript and ToggleSuperscript are separate keys, so each toggle is bound on its
        /// own.
        /// </summary>
        public static RoutedCommand ToggleSubscript { get { return EnsureCommand("ToggleSubscript"); } }
        public static RoutedCommand ToggleSuperscript { get { return EnsureCommand("ToggleSuperscript"); } }
        /// <summary>
        /// DataRefreshExternalLinks is the last key. A new command follows the same one-line
        /// pattern, with the string matching the property name.
        /// </summary>
        public static RoutedCommand DataRefreshExternalLinks { get { return EnsureCommand("DataRefreshExternalLinks"); } }

    }
}
