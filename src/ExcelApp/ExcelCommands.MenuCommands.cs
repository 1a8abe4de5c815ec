/*
 * Exposes a long list of static WPF RoutedCommand properties on ExcelCommands, with no fields and
 * no methods of its own. Each getter is an expression body that calls EnsureCommand on every read,
 * so whether two reads return the same object is decided entirely by EnsureCommand. The properties
 * carry no behaviour. Executing one raises WPF's routed Executed event from the command target,
 * and a CommandBinding on that element route must handle it for anything to happen.
 */
#region Using Directives

using System.Windows.Input;
using MSAppNS.ResourceManagement;

#endregion Using Directives

namespace ExcelApp
{
    public partial class ExcelCommands : OfficeCommandsBase
    {
        /// <summary>
        /// Every property below follows this same pattern. EnsureCommand is called with no explicit
        /// argument, so the call text is identical on each line, and anything that makes one
        /// command differ from another has to come from inside EnsureCommand.
        /// </summary>
        public static RoutedCommand LessFilter => EnsureCommand();
        public static RoutedCommand LessOrEqualFilter => EnsureCommand();
        public static RoutedCommand BetweenFilter => EnsureCommand();
        public static RoutedCommand Top10Filter => EnsureCommand();
        public static RoutedCommand AboveAverageFilter => EnsureCommand();
        public static RoutedCommand BelowAverageFilter => EnsureCommand();
        public static RoutedCommand CustomFilter => EnsureCommand();
        /// <summary>
        /// WPF matches a CommandBinding to its command by object identity, so handlers registered
        /// for CopyHyperlink only fire if EnsureCommand hands back the same instance that the
        /// binding was created with.
        /// </summary>
        public static RoutedCommand CopyHyperlink => EnsureCommand();
        public static RoutedCommand EditHyperlink => EnsureCommand();
        public static RoutedCommand RemoveHyperlink => EnsureCommand();

        /// <summary>
        /// RoutedCommand.CanExecute returns false when no CommandBinding on the route answers
        /// CanExecute, so a button bound to ToggleStrikethrough stays disabled until a handler
        /// exists. Declaring the property alone does not enable it.
        /// </summary>
        public static RoutedCommand ToggleStrikethrough => EnsureCommand();

        //mobile file navigation

        public static RoutedCommand NavigatePageFirst => EnsureCommand();
        /// <summary>
        /// Because these are static members, XAML can reference them through x:Static on
        /// ExcelCommands without creating an instance.
        /// </summary>
        public static RoutedCommand NavigatePagePrev => EnsureCommand();
        public static RoutedCommand NavigatePageNext => EnsureCommand();
        public static RoutedCommand NavigatePageLast => EnsureCommand();

        /// <summary>
        /// Portrait and Landscape are separate commands, so a shared handler tells them apart by
        /// comparing the executed command, or by a CommandParameter supplied at execute time.
        /// </summary>
        public static RoutedCommand LayoutMenuPortrait => EnsureCommand();
        public static RoutedCommand LayoutMenuLandscape => EnsureCommand();
        public static RoutedCommand LayoutMenuNormal => EnsureCommand();
        public static RoutedCommand LayoutMenuNarrow => EnsureCommand();
        public static RoutedCommand LayoutMenuWide => EnsureCommand();

        public static RoutedCommand PaperSizeLinked => EnsureCommand();

        public static RoutedCommand InsertRow => EnsureCommand();
        public static RoutedCommand DeleteRow => EnsureCommand();

        public static RoutedCommand DuplicateSheet => EnsureCommand();
        public static RoutedCommand HideSheet => EnsureCommand();
        public static RoutedCommand UnHideSheets => EnsureCommand();
        public static RoutedCommand HideSheets => EnsureCommand();

        /// <summary>
        /// Each getter is re-evaluated on every access, so reading DeleteCellsUp repeatedly repeats
        /// the EnsureCommand call each time. Holding the value in a local avoids that.
        /// </summary>
        public static RoutedCommand DeleteCellsUp => EnsureCommand();
        public static RoutedCommand DeleteCellsLeft => EnsureCommand();
        public static RoutedCommand InsertCellsDown => EnsureCommand();
        public static RoutedCommand InsertCellsRight => EnsureCommand();
        public static RoutedCommand InsertCellsBottom => EnsureCommand();

        public static RoutedCommand DataValidation => EnsureCommand();

        /// <summary>
        /// DVCircles and DataValidationSubMenu are independent of DataValidation, and routing one
        /// of them does not raise Executed for the others.
        /// </summary>
        public static RoutedCommand DVCircles => EnsureCommand();
        public static RoutedCommand DataValidationSubMenu => EnsureCommand();
        /// <summary>
        /// ProtectSheet and UnProtectSheet are distinct commands rather than one toggle, so each
        /// needs its own CommandBinding, or a handler that checks which command arrived.
        /// </summary>
        public static RoutedCommand ProtectSheet => EnsureCommand();
        public static RoutedCommand UnProtectSheet => EnsureCommand();

        public static RoutedCommand ParagraphDecreaseIndent => EnsureCommand();
        public static RoutedCommand ParagraphIncreaseIndent => EnsureCommand();

        public static RoutedCommand CommaStyle => EnsureCommand();
        public static RoutedCommand IncreaseDecimal => EnsureCommand();
        public static RoutedCommand DecreaseDecimal => EnsureCommand();

        public static RoutedCommand AutoFitRowHeight => EnsureCommand();
        public static RoutedCommand AutoFitColumnWidth => EnsureCommand();
        public static RoutedCommand DefaultWidth => EnsureCommand();

        public static RoutedCommand MoveCopySheet => EnsureCommand();
        public static RoutedCommand LockCell => EnsureCommand();

        //filter
        public static RoutedCommand SortAndFilter => EnsureCommand();
        /// <summary>
        /// The text filter commands sit apart from the comparison filters at the top of the class.
        /// Their position in the file has no effect, since each getter runs on its own when it is
        /// read.
        /// </summary>
        public static RoutedCommand BeginsWithFilter => EnsureCommand();
        public static RoutedCommand EndsWithFilter => EnsureCommand();
        public static RoutedCommand ContainsFilter => EnsureCommand();
        public static RoutedCommand DoesntContainFilter => EnsureCommand();

        public static RoutedCommand FormatButton => EnsureCommand();
        //paste
        public static RoutedCommand PasteOptions => EnsureCommand();
        /// <summary>
        /// The paste variants are separate commands, so a menu built from them gets a separate
        /// CanExecute query for each one. This lets a handler disable formats that do not apply at
        /// the moment.
        /// </summary>
        public static RoutedCommand PasteFormulas => EnsureCommand();
        public static RoutedCommand PasteFormulaAndNumberFormats => EnsureCommand();
        public static RoutedCommand PasteValues => EnsureCommand();
        public static RoutedCommand PasteValuesAndNumberFormats => EnsureCommand();
        public static RoutedCommand PasteFormatting => EnsureCommand();
        public static RoutedCommand PasteComments => EnsureCommand();
        public static RoutedCommand PasteSpecial => EnsureCommand();
        public static RoutedCommand FormatPainter => EnsureCommand();
        public static RoutedCommand InsertTable => EnsureCommand();
        public static RoutedCommand FormatTable => EnsureCommand();
        public static RoutedCommand btCellStylesRibbonButton => EnsureCommand();

        public static RoutedCommand FormatChartSideBar => EnsureCommand();

        //view

        public static RoutedCommand ZoomOut => EnsureCommand();
        public static RoutedCommand CellStylesRibbonButton => EnsureCommand();
        public static RoutedCommand ClearComments => EnsureCommand();

        //chart

        public static RoutedCommand ChartElements => EnsureCommand();
        /// <summary>
        /// When no CommandTarget is set, WPF routes these chart commands from the element with
        /// keyboard focus. A chart handler only runs if its binding sits on the route from that
        /// element.
        /// </summary>
        public static RoutedCommand ChartLayout => EnsureCommand();
        public static RoutedCommand ChartStyles => EnsureCommand();
        public static RoutedCommand ChartSwitchRowsColumns => EnsureCommand();
        public static RoutedCommand ChartAxes => EnsureCommand();
        public static RoutedCommand ChartAxesPrimaryHorizontal => EnsureCommand();
        public static RoutedCommand ChartAxesPrimaryVertical => EnsureCommand();
        public static RoutedCommand ChartMoreOptions => EnsureCommand();

        public static RoutedCommand ChartTitle => EnsureCommand();
        public static RoutedCommand ChartTitleNone => EnsureCommand();
        public static RoutedCommand ChartTitleAbove => EnsureCommand();
        public static RoutedCommand ChartDatalabels => EnsureCommand();

        public static RoutedCommand ChartGridlines => EnsureCommand();
        public static RoutedCommand ChartGridlinesHMajor => EnsureCommand();
        public static RoutedCommand ChartGridlinesVMajor => EnsureCommand();
        public static RoutedCommand ChartGridlinesHMinor => EnsureCommand();
        public static RoutedCommand ChartGridlinesVMinor => EnsureCommand();
        public static RoutedCommand ChartLegend => EnsureCommand();
        public static RoutedCommand ChartLegendNone => EnsureCommand();
        public static RoutedCommand ChartLegendRight => EnsureCommand();
        public static RoutedCommand ChartLegendTop => EnsureCommand();
        public static RoutedCommand ChartLegendTopRight => EnsureCommand();
        public static RoutedCommand ChartLegendLeft => EnsureCommand();
        public static RoutedCommand ChartLegendBottom => EnsureCommand();

        /// <summary>
        /// The page setup commands go through the same EnsureCommand path as every other property
        /// here. A failure inside EnsureCommand therefore surfaces as an exception from the
        /// property getter, including during XAML loading when x:Static resolves it.
        /// </summary>
        public static RoutedCommand PageBreaks => EnsureCommand();
        public static RoutedCommand PageMargins => EnsureCommand();
        public static RoutedCommand PageOrientation => EnsureCommand();
        public static RoutedCommand PageSetup => EnsureCommand();
        public static RoutedCommand PageSize => EnsureCommand();
        public static RoutedCommand PrintScaling => EnsureCommand();

        public static RoutedCommand LayoutMenuMargins => EnsureCommand();
        public static RoutedCommand LayoutPageMargins => EnsureCommand();
        public static RoutedCommand LayoutMenuNarow => EnsureCommand();
        public static RoutedCommand LayoutMenuOrientation => EnsureCommand();
        public static RoutedCommand LayoutMenuPageSetup => EnsureCommand();
        public static RoutedCommand LayoutMenuScaling => EnsureCommand();
        public static RoutedCommand LayoutMenuSize => EnsureCommand();
        public static RoutedCommand CustomScalingOptions => EnsureCommand();
        public static RoutedCommand FitColumnsOnOnePage => EnsureCommand();
        public static RoutedCommand FitOnOnePage => EnsureCommand();
        public static RoutedCommand FitRowsOnOnePage => EnsureCommand();
        public static RoutedCommand InsertPageBreaks => EnsureCommand();
        public static RoutedCommand LastCustomScaling => EnsureCommand();
        public static RoutedCommand NoPintScaling => EnsureCommand();
        public static RoutedCommand RemovePageBreaks => EnsureCommand();
        public static RoutedCommand ResetAllPageBreaks => EnsureCommand();
        public static RoutedCommand ViewPageBreaks => EnsureCommand();
        public static RoutedCommand LayoutCustomMargins => EnsureCommand();
        public static RoutedCommand ModerateMargins => EnsureCommand();
        public static RoutedCommand NormalMargins => EnsureCommand();
        public static RoutedCommand WideMargins => EnsureCommand();
        public static RoutedCommand LayoutMenuModerate => EnsureCommand();
        public static RoutedCommand LayoutLastUsedMargins => EnsureCommand();
        public static RoutedCommand CurrentCustomScaling => EnsureCommand();
        public static RoutedCommand LayoutCustomPaperSize => EnsureCommand();

        /// <summary>
        /// DataGroup and DataUngroup are not linked in this code. A handler that wants them enabled
        /// in turn must compute both CanExecute answers itself.
        /// </summary>
        public static RoutedCommand DataGroup => EnsureCommand();
        public static RoutedCommand DataHideDetail => EnsureCommand();
        public static RoutedCommand DataShowDetail => EnsureCommand();
        public static RoutedCommand DataUngroup => EnsureCommand();
        public static RoutedCommand DataSubtotal => EnsureCommand();
        public static RoutedCommand ClearRulesFromSelection => EnsureCommand();
        public static RoutedCommand CustomFormulaRules => EnsureCommand();

        public static RoutedCommand AutoFillTap => EnsureCommand();
        public static RoutedCommand RTLSheetOrientation => EnsureCommand();
        public static RoutedCommand QuickTextToColumns => EnsureCommand();
        public static RoutedCommand GroupColumns => EnsureCommand();
        public static RoutedCommand GroupRows => EnsureCommand();

        public static RoutedCommand UngroupClearOutlines => EnsureCommand();
        public static RoutedCommand UngroupColumns => EnsureCommand();
        public static RoutedCommand UngroupRows => EnsureCommand();

        public static RoutedCommand InsertOnlinePicture => EnsureCommand();

        public static RoutedCommand InsertCellsBottomPaste => EnsureCommand();
        public static RoutedCommand InsertCellsRightPaste => EnsureCommand();

        /// <summary>
        /// PrintGridlines and PrintHeadings are ordinary routed commands. Any checked state shown
        /// in a menu has to be kept by the control or the handler, since RoutedCommand stores no
        /// on/off value.
        /// </summary>
        public static RoutedCommand PrintGridlines => EnsureCommand();
        public static RoutedCommand PrintHeadings => EnsureCommand();
        /// <summary>
        /// The formula category commands differ only by property name. A handler that opens a
        /// category list must switch on the received command to know which list was asked for.
        /// </summary>
        public static RoutedCommand FinancialFormulas => EnsureCommand();
        public static RoutedCommand LogicalFormulas => EnsureCommand();
        public static RoutedCommand MathsFormulas => EnsureCommand();
        public static RoutedCommand ReferenceFormulas => EnsureCommand();
        public static RoutedCommand TextFormulas => EnsureCommand();
        public static RoutedCommand DateTimeFormulas => EnsureCommand();


        public static RoutedCommand ChangePictureX => EnsureCommand();
        public static RoutedCommand SaveOriginalPicture => EnsureCommand();

        /// <summary>
        /// DateAfterFilter and DateBeforeFilter end the list, but like all the others they can be
        /// declared in any order, because no getter depends on another having run first.
        /// </summary>
        public static RoutedCommand DateAfterFilter => EnsureCommand();
        public static RoutedCommand DateBeforeFilter => EnsureCommand();
    }
}
