// Stand-in for the spreadsheet engine interop (ExcelLibInterop): enums the front end passes to and reads from the engine.
namespace ExcelLibInterop
{
    public enum EAlignHor { eahGeneral, eahDefault = 0, eahLeft = 1, eahCenter = 2, hAlignCenter = 2, eahRight = 3, hAlignRight = 3 }
    public enum EAlignVert { eavDefault, eavTop, eavMiddle, eavCenter = 2, eavBottom, eavVAlignTextAuto }
    public enum EAlignTextDir { }
    public enum EBorderStyle { None, eBorderNone = 0, Continuous, eBorderContinuous = 1, Thin, Dash, Dot, DashDot, DashDotDot, Hair, Medium, MediumDashed, MediumDashDot, SlantDashDot, Thick }
    public enum EBorderWeight { xlHairline, xlThin, Thin = 1, eWeightThin = 1, xlMedium, xlThick, Thick = 3, eWeightThick = 3 }
    public enum EFontUnderline { eUnderlineNone, eFontNone = 0, eufuNone = 0, eUnderlineSingle, eUnderlineDouble, eUnderlineSingleAccounting, eUnderlineDoubleAccounting, eMSUnderlineSingle, eMSUnderlineDouble }
    public enum EFontVertAlign { eVertAlignBaseline, VertAlignBaseline = 0, evaNone = 0, eVertAlignSuper, VertAlignSuperscript = 1, eVertAlignSub, VertAlignSubscript = 2 }
    public enum EPatternType { ePatternNone, eNone = 0, ePatternSolid, eSolid = 1, PTSolid = 1 }
    // A time is a date format whose UI data says time, as the ribbon reads eftTime.
    public enum EFormatTypes
    {
        FMT_GENERAL, NUM_FMT_General = 0, FMT_NUMBER, FMT_CURRENCY, Currency = 2, FormatTypeCurrency = 2, FMT_ACCOUNTING, Accounting = 3, FormatTypeAccounting = 3,
        FMT_DATE, eftTime = FMT_DATE, FMT_PERCENTAGE = 6, FORMAT_PERCENT = 6, eftPercent = 6, FMT_FRACTION, FMT_SCIENTIFIC, FMT_TEXT, NUM_FMT_Text = 9, fmtText = 9, FMT_SPECIAL, FMT_CUSTOM, NUM_FMT_Custom = 11
    }
    public enum HitTestKind
    {
        HitTestKind_InGrid, HitTestKind_InDataArea, HitTestKind_InDisabledData, HitTestKind_InHeadingCorner, HitTestKind_ColumnHeader, HitTestKind_RowHeader,
        HitTestKind_ColumnHeaderSplitter, HitTestKind_RowHeaderSplitter, HitTestKind_Comment, HitTestKind_Hyperlink, HitTestKind_Filter,
        HitTestKind_HPageBreak, HitTestKind_VPageBreak, HitTestKind_HHPageBreak, HitTestKind_VHPageBreak,
        HitTestKind_ImageMovePrintArea, HitTestKind_ImageResizePrintArea, HitTestKind_ImageResizePrintArea_Left, HitTestKind_ImageResizePrintArea_Top,
        HitTestKind_ImageResizePrintArea_Right, HitTestKind_ImageResizePrintArea_Bottom,
        HitTestKind_InDrawing_Chart, HitTestKind_InDrawing_Image, HitTestKind_InDrawing_Shape, HitTestKind_InBorders_Chart, HitTestKind_InBorders_Image, HitTestKind_InBorders_Shape,
        HitTestKind_Drawing_Move, HitTestKind_Drawing_Move_Text, HitTestKind_Drawing_Resize, HitTestKind_Drawing_Image_Crop, HitTestKind_Drawing_Hyperlink,
        HitTestKind_Hyperlink_in_Drawing, HitTestKind_Hyperlink_Text_in_Drawing,
        HitTestKind_PivotTable, HitTestKind_PivotField, HitTestKind_PivotRowHeader, HitTestKind_PivotExpandButton
    }
    [System.Flags]
    public enum KeyboardFlags { KeyboardFlag_None, KeyboardFlag_Shift = 1, KeyboardFlag_Ctrl = 2, KeyboardFlag_Alt = 4, KeyboardFlag_Win = 8 }
    // UpdateScrollBars recomputes the axes whose bits are clear: SBT_BOTH sets none.
    public enum ScrollOrientation { SBT_BOTH, SBT_HORZ = 1, SBT_VERT = 2 }
    public static class DrawingType { public const int IMAGE = 0, CHART = 1, INVALIDCHART = 2; }
    public enum EMessageBoxResult { OK, Cancel, Yes, No }
    public enum EQuestionButtons { Ok, OkCancel, YesNo, YesNoCancel }
    public enum FuncCategory { FUNCCAT_ALL, FUNCCAT_FINANCIAL, FUNCCAT_DATETIME, FUNCCAT_MATH, FUNCCAT_REFERENCE, FUNCCAT_TEXT, FUNCCAT_LOGICAL }
    public enum RuleType { RT_ColorScale = 12, RT_DataBar, RT_Average, RT_TopN, RT_Expression = 17 }
    // Numbered as the front end reads them back: rule kinds as its RuleType, operators as its OperatorType, date tests as its TimePeriodType.
    public enum ERuleEntryOpType { EqualsOp = 1, NotEqualsOp, LessThenOp, LessEqOp, GreaterEqOp, GreaterThenOp, BetweenOp, NotBetweenOp }
    public enum ERuleEntryType
    {
        CellIsTest = 1, ContainedInTextTest, NotContainedInTextTest, BeginsWithTest, EndWithTest, Blanks, NoBlanks, Errors, NoErrors, Unique, Duplicate,
        DatesOccurring = 16, SpecificText = 18,
        YesterdayTest = 0, TodayTest, TomorrowTest, LastSevenDaysTest, LastWeekTest, ThisWeekTest, NextWeekTest, LastMonthTest, ThisMonthTest, NextMonthTest
    }
    public enum EFormatCriteriaType { xlColorScaleRule = 12 }
    public enum EFormatCriteriaOperator
    {
        xl3ColorGreenYellowRed, xl3ColorRedYellowGreen, xl3ColorGreenWhiteRed, xl3ColorRedWhiteGreen, xl3ColorBlueWhiteRed, xl3ColorRedWhiteBlue,
        xl3ColorWhiteRed, xl2ColorRedWhite = 7, xl3ColorWhiteGreen, xl3ColorGreenWhite, xl2ColorGreenYellow, xl3ColorYellowGreen
    }
    public enum EWrongFormulaType { WFT_FORMULA, WFT_CFRULE, WFT_DATAVAL }
    public enum Orientation { Portrait, Landscape }
    public enum SheetProtectionTarget { Worksheet }
    public enum ChartType { ExDefaultChart }
    public enum ESheetViewMode { ESVM_NORMAL, ESVM_LAYOUT }
    [System.Flags]
    public enum EDocComponent { edcAll = 1, edcFormula = 2, edcValue = 4, edcFormat = 8, edcComment = 16, edcValidationRules = 32, edcColWidth = 64, edcNumberFormat = 128 }
    public enum EClipboardFormat { HTML }
    public enum EFileFormats { Native, UNK_TEXT, TXT_OOC, CSV_OOC, CSV_WSU, TAB_OOC, FIXED_LEN_TEXT }
    public enum ClipboardCopyType { anyType, clipText, clipDocx, clipRTF, clipHTML, clipShapes }
    public enum FillOptions { fillCopyCells, fillSeries, fillFormats, fillNoFormats, fillCopyNoFormats }
    public enum SetPrintAreaResult { OK, InfoSingleCell, InvalidArea }
    public enum SearchScope { SearchInSheet, SearchInWorkbook }
    public enum AsyncOperationType { }
    public enum SCROLLTIP_VIS { }
    public enum BuiltInStyle
    {
        BuiltInStyle_Normal, BuiltInStyle_Bad, BuiltInStyle_Good, BuiltInStyle_Neutral, BuiltInStyle_Calculation, BuiltInStyle_CheckCell,
        BuiltInStyle_Explanatory, BuiltInStyle_Input, BuiltInStyle_LinkedCell, BuiltInStyle_Note, BuiltInStyle_Output, BuiltInStyle_WarningText,
        BuiltInStyle_Heading1, BuiltInStyle_Heading2, BuiltInStyle_Heading3, BuiltInStyle_Heading4, BuiltInStyle_Title, BuiltInStyle_Total,
        BuiltInStyle_20PercentAccent1, BuiltInStyle_20PercentAccent2, BuiltInStyle_20PercentAccent3, BuiltInStyle_20PercentAccent4,
        BuiltInStyle_20PercentAccent5, BuiltInStyle_20PercentAccent6, BuiltInStyle_40PercentAccent1, BuiltInStyle_40PercentAccent2,
        BuiltInStyle_40PercentAccent3, BuiltInStyle_40PercentAccent4, BuiltInStyle_40PercentAccent5, BuiltInStyle_40PercentAccent6,
        BuiltInStyle_60PercentAccent1, BuiltInStyle_60PercentAccent2, BuiltInStyle_60PercentAccent3, BuiltInStyle_60PercentAccent4,
        BuiltInStyle_60PercentAccent5, BuiltInStyle_60PercentAccent6, BuiltInStyle_Accent1, BuiltInStyle_Accent2, BuiltInStyle_Accent3,
        BuiltInStyle_Accent4, BuiltInStyle_Accent5, BuiltInStyle_Accent6, BuiltInStyle_Comma, BuiltInStyle_Comma0, BuiltInStyle_Currency,
        BuiltInStyle_Currency0, BuiltInStyle_Percent
    }
}
