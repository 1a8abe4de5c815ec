// Stand-in for the spreadsheet engine interop (ExcelLibInterop): plain data exchanged with the engine (names, links, protection, rules, filters, tables, pivots).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ExcelLibInterop
{
    public enum DVType { Any, Whole, Decimal, List, DVT_LIST = 3, Date, Time, TextLength, DVFormula }
    public enum OperatorType { Between, NotBetween, Equal, NotEqual, GreaterThan, LessThan, GreaterOrEqual, LessOrEqual }
    public enum ErrorStyleValues { }
    public enum ComparisonOperatorType { None, Equal, LessThan, LessOrEqual, NotEqual, GreaterOrEqual, GreaterThan }
    public enum FilterType { None, MultiChoice, Comparison, CTXT, Top, Average, PredefinedDate }
    // Numbered as the custom filter dialog's operator codes; its only caller opens Between as xlNotEqual with
    // xlTop10Items, which that dialog must read as 'greater or equal' (5) and 'less or equal' (3).
    public enum Operators { xlFilterNoFilter, xlEqual, xlLess = 2, xlNotEqual = 5, xlGreater = 6 }
    public enum Filter10Type { xlTop10Items = 3 }
    public enum PredefinedDateFilterType
    {
        None, Today, Yesterday, Tomorrow, ThisWeek, LastWeek, NextWeek, ThisMonth, LastMonth, NextMonth, ThisQuarter, LastQuarter, NextQuarter,
        ThisYear, LastYear, NextYear, YearToDate, Q1, Q2, Q3, Q4, Jan, Feb, Mar, Apr, May, Jun, Jul, Aug, Sep, Oct, Nov, Dec
    }
    public enum SubtotalType
    {
        Sum, sum = 0, SumFunction = 0, xlSum = 0, expSubtotalSum = 0, Count, count = 1, CountFunction = 1, xlCount = 1, expSubtotalCount = 1,
        Average, average = 2, AverageFunction = 2, xlAverage = 2, Max, max = 3, MaxFunction = 3, xlMax = 3, Min, min = 4, MinFunction = 4, xlMin = 4,
        Product, product = 5, ProductFunction = 5, xlProduct = 5, CountNumberFunction, xlCountNums = 6
    }
    public enum PivotFieldAxis { Row, Column, Filter, Value }
    public enum PivotGroupByPart { RANGE, SECONDS, MINUTES, HOURS, DAYS, MONTHS, QUARTERS, YEARS }
    public enum PivotSourceType { Range }

    public class NameData
    {
        public string Name { get; set; }
        public string Range { get; set; }
        public string Comment { get; set; }
        public int SheetIndex { get; set; } = -1;
        public bool IsTableName { get; set; }
        internal NameData Clone() => (NameData)MemberwiseClone();
    }

    public class HyperlinkProperties
    {
        public string DisplayString { get; set; }
        public string Location { get; set; }
        public string RelTarget { get; set; }
        public string Tooltip { get; set; }
        internal HyperlinkProperties Clone() => (HyperlinkProperties)MemberwiseClone();
    }

    public class SheetInfoNet
    {
        public bool IsHidden { get; set; }
        public bool IsProtected { get; set; }
    }

    public class SheetProtection
    {
        public SheetProtectionTarget Target { get; set; }
        public string Password { get; set; }
        public bool HasPassword => !string.IsNullOrEmpty(Password);
        public bool Contents { get; set; } = true;
        public bool Objects { get; set; } = true;
        public bool Scenarios { get; set; } = true;
        public bool SelectLockedCells { get; set; } = true;
        public bool SelectUnlockedCells { get; set; } = true;
        public bool FormatCells { get; set; }
        public bool FormatColumns { get; set; }
        public bool FormatRows { get; set; }
        public bool InsertColumns { get; set; }
        public bool InsertRows { get; set; }
        public bool InsertHyperlinks { get; set; }
        public bool DeleteColumns { get; set; }
        public bool DeleteRows { get; set; }
        public bool Sort { get; set; }
        public bool AutoFilter { get; set; }
        public bool PivotTables { get; set; }
    }

    public class ErrorInfo { }

    public class ImportedFormulaErrorInfo
    {
        public ulong FormulaId { get; set; }
        public string Formula { get; set; }
        public EWrongFormulaType ErrorType { get; set; }
    }

    public class ConditionalFormatData
    {
        public int RuleType { get; set; }
        public int OperatorType { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public int Rank { get; set; }
        public bool IsTop { get; set; }
        public bool IsPercent { get; set; }
        public bool IsAboveAverage { get; set; }
        public bool IsEqualAverage { get; set; }
        public int NumDeviations { get; set; }
        public List<string> RangesToApplyTo { get; set; } = new List<string>();
        public Format Format { get; set; }
        internal nuint Id { get; set; }
        public ConditionalFormatData Clone()
        {
            var c = (ConditionalFormatData)MemberwiseClone();
            c.RangesToApplyTo = RangesToApplyTo?.ToList();
            c.Format = Format?.Clone();
            return c;
        }
    }

    public class DataValidationUIOptions
    {
        public DVType ValidationType { get; set; }
        public OperatorType Operator { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public bool IsBlanksAllowed { get; set; } = true;
        public bool IsDropDownVisible { get; set; } = true;
        public bool IsInputMessageVisible { get; set; } = true;
        public string InputMessageTitle { get; set; }
        public string InputMessageBody { get; set; }
        public bool IsErrorMessageVisible { get; set; } = true;
        public ErrorStyleValues ErrorStyle { get; set; }
        public string ErrorMessageTitle { get; set; }
        public string ErrorMessageBody { get; set; }
        public bool IsMultipleRules { get; set; }
        public List<string> Ranges { get; set; } = new List<string>();
        public DataValidationUIOptions Clone()
        {
            var c = (DataValidationUIOptions)MemberwiseClone();
            c.Ranges = Ranges?.ToList();
            return c;
        }
    }

    public class FilterComparisonData
    {
        public bool IsAnd { get; set; }
        public ComparisonOperatorType Operator1 { get; set; }
        public ComparisonOperatorType Operator2 { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
    }

    public class FilterTextData
    {
        public bool IsAnd { get; set; }
        public int Operator1 { get; set; }
        public int Operator2 { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public bool Negative1 { get; set; }
        public bool Negative2 { get; set; }
    }

    public class FilterAverageData
    {
        public bool IsAbove { get; set; }
    }

    public class FilterMultiChoiceData
    {
        public List<string> Data { get; set; } = new List<string>();
        public List<double> Values { get; set; } = new List<double>();
        public List<string> Dates { get; set; } = new List<string>();
        public List<bool?> DatesCheckState { get; set; } = new List<bool?>();
        public int NumOfTexts { get; set; }
        public int NumOfNumbers { get; set; }
        public int NumOfDates { get; set; }
        public bool ShowAll { get; set; } = true;
        public bool ShowBlanks { get; set; } = true;
    }

    public class PredefinedDateData
    {
        public PredefinedDateFilterType PredefinedDateFilter { get; set; }
    }

    public class FilterUIData
    {
        public int Id { get; set; }
        public int FilterIndex { get; set; }
        public FilterType Type { get; set; }
        public string ColumnName { get; set; }
        public FilterComparisonData ComparisonData { get; set; } = new FilterComparisonData();
        public FilterTextData TextData { get; set; } = new FilterTextData();
        public FilterAverageData AverageData { get; set; } = new FilterAverageData();
        public FilterMultiChoiceData MultiChoiceData { get; set; } = new FilterMultiChoiceData();
        public PredefinedDateData PredefinedDateData { get; set; } = new PredefinedDateData();
        public FilterTopData TopData { get; set; } = new FilterTopData();
    }

    public class FilterTopData
    {
        public bool IsTop { get; set; } = true;
        public bool IsPercent { get; set; }
        public double Value { get; set; } = 10;
    }

    public class MultiChoiceNodeNet
    {
        public List<double> Values { get; set; } = new List<double>();
        public List<string> StrValues { get; set; } = new List<string>();
        public List<bool?> CheckState { get; set; } = new List<bool?>();
        public List<bool> IsExpandable { get; set; } = new List<bool>();
    }

    public class FindReplaceCommandOptions
    {
        public string SearchText { get; set; }
        public string ReplaceText { get; set; }
        public bool IsCaseSensitive { get; set; }
        public bool IsEntireCells { get; set; }
        public bool IsForward { get; set; } = true;
        public int LookIn { get; set; }
        public SearchScope Scope { get; set; }
        public int StartSheet { get; set; }
        public int StartRow { get; set; }
        public int StartCol { get; set; }
        public FindReplaceCommandOptions Clone() => (FindReplaceCommandOptions)MemberwiseClone();
        public bool Equals(FindReplaceCommandOptions o) => o != null && o.SearchText == SearchText && o.ReplaceText == ReplaceText && o.IsCaseSensitive == IsCaseSensitive
            && o.IsEntireCells == IsEntireCells && o.LookIn == LookIn && o.Scope == Scope;
    }

    namespace WpfPort
    {
        public class SortCriteria
        {
            public int Index { get; set; }
            public bool IsAscending { get; set; } = true;
        }

        public class SortStoreOptionsNET
        {
            public ExcelRange Selection { get; set; }
            public bool HasHeaders { get; set; }
            public bool CaseSensitive { get; set; }
            public bool IsRow { get; set; }
            public List<SortCriteria> criteria { get; set; } = new List<SortCriteria>();
        }
    }

    // Reads the formula being typed up to the caret: the name being typed and the innermost open function call.
    public class FormulaChecker
    {
        public string NameOrFunctionPrefix { get; private set; } = "";
        public string CurrentEditingFunction { get; private set; } = "";
        public int PositionOfCurrentEditingFunction { get; private set; }

        public void CleanState()
        {
            NameOrFunctionPrefix = CurrentEditingFunction = "";
            PositionOfCurrentEditingFunction = 0;
        }

        public bool SetFormulaString(string text, int caret)
        {
            CleanState();
            text ??= "";
            var head = text.Substring(0, Math.Clamp(caret, 0, text.Length));
            bool quoted = false;
            var open = new Stack<int>();
            for (int i = 0; i < head.Length; i++)
            {
                if (head[i] == '"') quoted = !quoted;
                else if (quoted) continue;
                else if (head[i] == '(') open.Push(i);
                else if (head[i] == ')' && open.Count > 0) open.Pop();
            }
            if (!quoted) NameOrFunctionPrefix = Regex.Match(head, @"[\p{L}_][\p{L}\p{N}_.]*$").Value;
            if (open.Count > 0)
            {
                var f = Regex.Match(head.Substring(0, open.Peek()), @"[\p{L}_][\p{L}\p{N}_.]*$");
                CurrentEditingFunction = f.Value;
                PositionOfCurrentEditingFunction = f.Success ? f.Index : 0;
            }
            return text.Count(c => c == '(') >= text.Count(c => c == ')') && text.Count(c => c == '"') % 2 == 0;
        }
    }

    public class ExcelSelection
    {
        public ExcelRange Range { get; set; }
    }

    public class PasteOptions
    {
        public EDocComponent component { get; set; }
        public bool skipBlanks { get; set; }
        public bool transpose { get; set; }
        public PasteOptions(EDocComponent component) { this.component = component; }
    }

    public class SubtotalUIData { }

    public class StTableProperties
    {
        public int index { get; set; } = -1;
        public string Name { get; set; }
        public string Range { get; set; }
        public string StyleName { get; set; }
        public bool? HasHeaderRow { get; set; }
        public bool? HasTotalRow { get; set; }
        public bool? HasFirstCol { get; set; }
        public bool? HasLastCol { get; set; }
        public bool? HasRowStripes { get; set; }
        public bool? HasColStripes { get; set; }
        public bool? HasAutoFilter { get; set; }
    }

    public class FilterItem
    {
        public string Title { get; set; }
        public bool IsChecked { get; set; }
    }

    public class PivotFieldFilterData
    {
        public int TableId { get; set; }
        public int FieldId { get; set; }
        public int FilterId { get; set; }
        public bool HasLabelFilter { get; set; }
        public bool HasValueFilter { get; set; }
        public List<FilterItem> FilterData { get; set; } = new List<FilterItem>();
    }

    public class PivotPageFilterData
    {
        public int TableId { get; set; }
        public int FilterId { get; set; }
        public List<FilterItem> FilterData { get; set; } = new List<FilterItem>();
    }

    public class PivotFieldUIData
    {
        public string FieldName { get; set; }
        public bool IsNumericField { get; set; }
        public bool IsDateField { get; set; }
        public NumberFormat NumberFormat { get; set; }
    }

    public class PivotDataFieldUIData
    {
        public uint Index { get; set; }
        public SubtotalType? SubtotalKind { get; set; }
        public NumberFormat NumberFormat { get; set; }
        public string CustomName { get; set; }
    }

    public class PivotValueFieldsOptions
    {
        public bool IsOnRows { get; set; }
        public int Position { get; set; }
    }

    public class PivotBuildUIData
    {
        public int PivotId { get; set; }
        public List<PivotFieldUIData> FieldsData { get; set; } = new List<PivotFieldUIData>();
        public List<uint> RowFields { get; set; } = new List<uint>();
        public List<uint> ColFields { get; set; } = new List<uint>();
        public List<uint> PageFields { get; set; } = new List<uint>();
        public List<PivotDataFieldUIData> DataFields { get; set; } = new List<PivotDataFieldUIData>();
        public PivotValueFieldsOptions ValueFieldsOptions { get; set; } = new PivotValueFieldsOptions();
        public List<string> UnsupportedFeatures { get; set; }
    }

    public class PivotStyleUIData
    {
        public string StyleName { get; set; }
        public bool ShowRowHeaders { get; set; }
        public bool ShowColHeaders { get; set; }
        public bool BandedRows { get; set; }
        public bool BandedCols { get; set; }
        public PivotStyleUIData Clone() => (PivotStyleUIData)MemberwiseClone();
        public bool Equals(PivotStyleUIData o) => o != null && o.StyleName == StyleName && o.ShowRowHeaders == ShowRowHeaders && o.ShowColHeaders == ShowColHeaders && o.BandedRows == BandedRows && o.BandedCols == BandedCols;
    }

    public class PivotGrandTotalsUIData
    {
        public bool OnRows { get; set; }
        public bool OnCols { get; set; }
        public PivotGrandTotalsUIData Clone() => (PivotGrandTotalsUIData)MemberwiseClone();
        public bool Equals(PivotGrandTotalsUIData o) => o != null && o.OnRows == OnRows && o.OnCols == OnCols;
    }

    public class PivotSubtotalsUIData
    {
        public bool Show { get; set; }
        public bool OnTop { get; set; }
        public PivotSubtotalsUIData Clone() => (PivotSubtotalsUIData)MemberwiseClone();
        public bool Equals(PivotSubtotalsUIData o) => o != null && o.Show == Show && o.OnTop == OnTop;
    }

    public class PivotTableUIData
    {
        public string Name { get; set; }
        public string SourceDataRange { get; set; }
    }

    public class PivotTableCellData
    {
        public PivotFieldAxis Axis { get; set; }
        public int Index { get; set; } = -1;
        public int PivotFieldIdx { get; set; } = -1;
    }

    public class PivotDateGroupOptions
    {
        public bool IsAutoStartDate { get; set; } = true;
        public bool IsAutoEndDate { get; set; } = true;
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public double GroupInterval { get; set; } = 1;
        public List<PivotGroupByPart> GroupingParts { get; set; } = new List<PivotGroupByPart>();
    }

    public class CreatePivotTableParams
    {
        public PivotSourceType SourceType { get; set; }
        public string SourceRange { get; set; }
        public string DestinationRange { get; set; }
        public bool AddToDataModel { get; set; }
    }
}
