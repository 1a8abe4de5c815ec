// Stand-in for the spreadsheet engine interop (ExcelLibInterop): names, rules, validation and page setup are kept and read back; functions come from a small catalogue; other collections stay empty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using DocumentLibrary;

namespace ExcelLibInterop
{
    public static partial class ExcelLib
    {
        // ---- defined names ----
        static readonly Regex NameRx = new Regex(@"^[\p{L}_\\][\p{L}\p{N}_.]*$");
        static bool ValidName(string n) => n != null && NameRx.IsMatch(n) && !new ExcelRange().IsValidAddress(n) && n.Length <= 255;
        public static bool CanAddName() => hasDocument;
        public static bool IsValidName(NameData d) => ValidName(d?.Name) && !names.Any(n => n.SheetIndex == d.SheetIndex && string.Equals(n.Name, d.Name, StringComparison.OrdinalIgnoreCase));
        public static bool IsValidTableName(string n) => ValidName(n);
        public static bool IsTableName(string n) => false;
        public static void AddName(NameData d)
        {
            if (!IsValidName(d)) return;
            names.Add(d.Clone());
            modified = true;
            viewer?.analyticsLogAddName();
        }
        public static bool ModifyName(NameData old, NameData d)
        {
            int i = names.FindIndex(n => n.SheetIndex == old.SheetIndex && string.Equals(n.Name, old.Name, StringComparison.OrdinalIgnoreCase));
            if (i < 0 || !ValidName(d.Name)) return false;
            names[i] = d.Clone();
            modified = true;
            viewer?.analyticsLogModifyName();
            return true;
        }
        public static void DeleteNames(List<NameData> list)
        {
            names.RemoveAll(n => list.Any(d => d.SheetIndex == n.SheetIndex && string.Equals(d.Name, n.Name, StringComparison.OrdinalIgnoreCase)));
            viewer?.analyticsLogDeleteName();
        }
        public static bool GetName(NameData d)
        {
            var n = names.FirstOrDefault(x => string.Equals(x.Name, d.Name, StringComparison.OrdinalIgnoreCase));
            if (n == null) return false;
            d.Range = n.Range;
            d.Comment = n.Comment;
            d.SheetIndex = n.SheetIndex;
            return true;
        }
        public static List<NameData> GetAllNames() => names.Select(n => n.Clone()).ToList();
        public static List<NameData> GetAllNamesQualified() => names.Select(n => { var c = n.Clone(); if (n.SheetIndex >= 0 && n.SheetIndex < sheets.Count) c.Name = sheets[n.SheetIndex].Name + "!" + n.Name; return c; }).ToList();
        public static List<NameData> GetNamesForWorkbook() => names.Where(n => n.SheetIndex < 0).Select(n => n.Clone()).ToList();
        public static List<NameData> GetNamesForSheet(string sheet) => names.Where(n => n.SheetIndex >= 0 && n.SheetIndex < sheets.Count && sheets[n.SheetIndex].Name == sheet).Select(n => n.Clone()).ToList();
        public static List<NameData> GetNamesForActiveSheet() => names.Where(n => n.SheetIndex < 0 || n.SheetIndex == active).Select(n => n.Clone()).ToList();
        // Functions (false) and defined names (true) that start with the prefix.
        public static Dictionary<string, bool> GetNamesAndFunctionsSuggestions(string prefix)
        {
            var found = Functions(null).Select(FunctionName).Where(f => f.StartsWith(prefix ?? "", StringComparison.OrdinalIgnoreCase)).ToDictionary(f => f, f => false);
            foreach (var n in names.Where(n => n.Name.StartsWith(prefix ?? "", StringComparison.OrdinalIgnoreCase))) found[n.Name] = true;
            return found;
        }
        public static uint GetCreateNamesFromSelectionFlags() => 0;
        // Flags 1 top row, 2 left column, 4 bottom row, 8 right column: each column (row) of the selection is named by its text on that edge
        // and refers to its cells inside the chosen edges; a text is made a valid name or skipped, and an existing workbook name takes the new range.
        public static void CreateNamesFromSelection(uint flags, AsyncTaskCallback cb)
        {
            var r = ActiveRange;
            int top = r.TopLeft.Row + (int)(flags & 1), left = r.TopLeft.Col + (int)(flags >> 1 & 1);
            int bottom = r.BottomRight.Row - (int)(flags >> 2 & 1), right = r.BottomRight.Col - (int)(flags >> 3 & 1);
            var made = new List<(string Text, ExcelRange Range)>();
            foreach (var ((row, col), text) in Act.Cells.Where(kv => top <= bottom && left <= right && !string.IsNullOrWhiteSpace(kv.Value)))
            {
                if (col >= left && col <= right && ((flags & 1) != 0 && row == r.TopLeft.Row || (flags & 4) != 0 && row == r.BottomRight.Row))
                    made.Add((text, new ExcelRange(top, col, bottom, col)));
                if (row >= top && row <= bottom && ((flags & 2) != 0 && col == r.TopLeft.Col || (flags & 8) != 0 && col == r.BottomRight.Col))
                    made.Add((text, new ExcelRange(row, left, row, right)));
            }
            foreach (var (text, range) in made)
            {
                var name = Regex.Replace(text.Trim(), @"[^\p{L}\p{N}_.\\]", "_");
                if (!ValidName(name)) name = "_" + name;
                if (!ValidName(name)) continue;
                range.Sheet = Act.Name;
                names.RemoveAll(n => n.SheetIndex < 0 && string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));
                names.Add(new NameData { Name = name, Range = "=" + range.AbsoluteFullAddress });
                modified = true;
            }
            Run(cb);
        }
        // A name is looked up among the active sheet's names, then the workbook's; "Sheet2!Local" or "'My sheet'!Local" among that sheet's names.
        static NameData FindName(string reference)
        {
            var m = Regex.Match(reference ?? "", @"^(?:'((?:[^']|'')+)'|([^!':]+))!([^!]+)$");
            int at = m.Success ? sheets.FindIndex(s => string.Equals(s.Name, m.Groups[1].Success ? m.Groups[1].Value.Replace("''", "'") : m.Groups[2].Value, StringComparison.OrdinalIgnoreCase)) : active;
            string n = m.Success ? m.Groups[3].Value : reference;
            return names.Where(x => string.Equals(x.Name, n, StringComparison.OrdinalIgnoreCase) && (m.Success ? at >= 0 && x.SheetIndex == at : x.SheetIndex == at || x.SheetIndex < 0))
                .OrderByDescending(x => x.SheetIndex).FirstOrDefault();
        }

        // ---- functions and formula editing (no formula is parsed or evaluated) ----
        // A small catalogue: common functions of each category after the first (all of them), in FuncCategory order, each with its argument list.
        static ResourceProviderBase resources;
        static readonly (string Name, string[] Functions)[] catalogue =
        {
            ("Financial", new[] { "FV(rate, nper, pmt, [pv], [type])", "IRR(values, [guess])", "NPER(rate, pmt, pv, [fv], [type])", "NPV(rate, value1, [value2], ...)",
                "PMT(rate, nper, pv, [fv], [type])", "PV(rate, nper, pmt, [fv], [type])", "RATE(nper, pmt, pv, [fv], [type], [guess])" }),
            ("Date & Time", new[] { "DATE(year, month, day)", "DAY(serial_number)", "EDATE(start_date, months)", "HOUR(serial_number)", "MINUTE(serial_number)", "MONTH(serial_number)",
                "NETWORKDAYS(start_date, end_date, [holidays])", "NOW()", "TIME(hour, minute, second)", "TODAY()", "WEEKDAY(serial_number, [return_type])", "YEAR(serial_number)" }),
            ("Math & Trig", new[] { "ABS(number)", "INT(number)", "MOD(number, divisor)", "POWER(number, power)", "PRODUCT(number1, [number2], ...)", "RAND()",
                "ROUND(number, num_digits)", "ROUNDDOWN(number, num_digits)", "ROUNDUP(number, num_digits)", "SQRT(number)", "SUM(number1, [number2], ...)",
                "SUMIF(range, criteria, [sum_range])", "SUMPRODUCT(array1, [array2], ...)" }),
            ("Lookup & Reference", new[] { "CHOOSE(index_num, value1, [value2], ...)", "COLUMN([reference])", "HLOOKUP(lookup_value, table_array, row_index_num, [range_lookup])",
                "INDEX(array, row_num, [column_num])", "INDIRECT(ref_text, [a1])", "MATCH(lookup_value, lookup_array, [match_type])", "OFFSET(reference, rows, cols, [height], [width])",
                "ROW([reference])", "VLOOKUP(lookup_value, table_array, col_index_num, [range_lookup])" }),
            ("Text", new[] { "CONCATENATE(text1, [text2], ...)", "FIND(find_text, within_text, [start_num])", "LEFT(text, [num_chars])", "LEN(text)", "LOWER(text)",
                "MID(text, start_num, num_chars)", "RIGHT(text, [num_chars])", "SUBSTITUTE(text, old_text, new_text, [instance_num])", "TEXT(value, format_text)", "TRIM(text)", "UPPER(text)" }),
            ("Logical", new[] { "AND(logical1, [logical2], ...)", "FALSE()", "IF(logical_test, [value_if_true], [value_if_false])", "IFERROR(value, value_if_error)", "NOT(logical)",
                "OR(logical1, [logical2], ...)", "TRUE()" }),
            ("Statistical", new[] { "AVERAGE(number1, [number2], ...)", "COUNT(value1, [value2], ...)", "COUNTA(value1, [value2], ...)", "COUNTIF(range, criteria)",
                "MAX(number1, [number2], ...)", "MEDIAN(number1, [number2], ...)", "MIN(number1, [number2], ...)" }),
        };
        // The first category's name is the host's text for "all", which the function lookup finds it by; asked before
        // Initialize hands the resources in, it is the key, which the host stand-in's localization gives as the text too.
        static string AllCategory => resources?.LoadString("FUNCCAT_AllString") ?? "FUNCCAT_AllString";
        // The functions of the named category; any other name (null too) gives them all.
        static IEnumerable<string> Functions(string category) =>
            (IEnumerable<string>)catalogue.FirstOrDefault(c => c.Name == category).Functions ?? catalogue.SelectMany(c => c.Functions).OrderBy(f => f, StringComparer.Ordinal);
        static string FunctionName(string function) => function.Substring(0, function.IndexOf('('));
        public static int GetFunctionCategoriesCount() => catalogue.Length + 1;
        public static string GetFunctionCategoryName(FuncCategory c) => c == FuncCategory.FUNCCAT_ALL ? AllCategory : catalogue[(int)c - 1].Name;
        public static int GetFunctionsCount(string category) => Functions(category).Count();
        public static string GetFunctionName(string category, int i) => FunctionName(Functions(category).ElementAt(i));
        public static string GetFunctionInvariantName(string category, int i) => GetFunctionName(category, i);
        public static string GetFunctionDescription(string name) => Functions(null).FirstOrDefault(f => string.Equals(FunctionName(f), name, StringComparison.OrdinalIgnoreCase)) ?? "";
        public static bool IsValidFormulaString(string s) => !string.IsNullOrEmpty(s);
        public static string FixFormulaString(string s) => s;
        public static string CycleFormulaAbsRelValues(string s, ref int selStart, ref int selEnd) => s;
        public static Tuple<string, int, int> CycleActiveFormulaAbsRelValues(string s, int pos) => Tuple.Create(string.Empty, pos, 0);
        public static bool EnterSelectRefMode(string text, string initialSheet, int pos, bool makeVisible, bool absolute, bool is3d, bool resolveNames) => false;
        public static void QuitSelectRefMode() { }
        public static bool ChangeSheetWhileInSelectRefMode(int sheet) => false;
        public static bool ChangeToInitialSheetWhileInSelectRefMode() => false;
        public static void SetSelectedRefPos(int pos) { }
        public static void SetActiveReference(uint index) { }
        public static List<RefInfo> GetRefInfos() => new List<RefInfo>();
        public static bool EnterChartSelectRefMode(string data, string labels, string series) => false;
        public static void QuitChartSelectRefMode() { }
        public static int FormulaErrorsCount(int sheet) => 0;
        public static List<ulong> GetFormulaErrors(int sheet) => new List<ulong>();
        public static ImportedFormulaErrorInfo GetWrongFormulaInfo(ulong id) => new ImportedFormulaErrorInfo { FormulaId = id };
        public static bool SelectWrongFormula(ulong id) => false;
        public static bool DeleteWrongFormula(ulong id) => false;
        public static int GetCFruleIndex(ulong id) => -1;
        public static void InFormulaFixMode(bool on) { }

        // ---- conditional formats and validation ----
        // Each sheet keeps its rules; a rule is kept with its ranges as given less a leading "=".
        static ConditionalFormatData Kept(ConditionalFormatData d)
        {
            var c = d.Clone();
            c.RangesToApplyTo = c.RangesToApplyTo.Select(s => s.TrimStart('=')).Where(s => s.Length > 0).ToList();
            return c;
        }
        public static void ApplyConditionalFormatToSelection(ConditionalFormatData d, ErrorInfo err)
        {
            var c = Kept(d);
            if (c.RangesToApplyTo.Count == 0) c.RangesToApplyTo.Add(ActiveRange.Address);
            Act.Rules[c.Id = nextRule++] = c;
            modified = true;
            viewer?.cfRulesChanged();
        }
        // Ids in ascending order are the rules' priorities; changing a priority swaps two rules between their ids.
        // With onlySelection, only the rules whose ranges meet the selection.
        public static List<nuint> GetAllConditionalFormatsIds(bool onlySelection) =>
            Act.Rules.Where(kv => !onlySelection || kv.Value.RangesToApplyTo.Any(MeetsSelection)).Select(kv => kv.Key).OrderBy(k => k).ToList();
        static bool MeetsSelection(string address)
        {
            var r = ExcelRange.Data(address);
            var s = ActiveRange;
            return r != null && r.StartRow <= s.BottomRight.Row && s.TopLeft.Row <= r.EndRow && r.StartCol <= s.BottomRight.Col && s.TopLeft.Col <= r.EndCol;
        }
        // A rule read back always carries a format: an empty one when none was set.
        public static ConditionalFormatData GetConditionalFormatData(nuint id)
        {
            if (!Act.Rules.TryGetValue(id, out var d)) return null;
            var c = d.Clone();
            c.Format ??= new Format();
            return c;
        }
        // A rule read from the stand-in carries its id; data the editor built anew for another rule type is matched by its ranges.
        public static void ModifyConditionalFormat(ConditionalFormatData d, ErrorInfo err)
        {
            var c = Kept(d);
            var id = Act.Rules.ContainsKey(d.Id) ? d.Id : GetAllConditionalFormatsIds(false).FirstOrDefault(k => Act.Rules[k].RangesToApplyTo.SequenceEqual(c.RangesToApplyTo));
            if (id == 0) { ApplyConditionalFormatToSelection(d, err); return; }
            Act.Rules[id] = c;
            c.Id = id;
            modified = true;
            viewer?.cfRulesChanged();
        }
        public static void DeleteCFRule(nuint id) { Act.Rules.Remove(id); viewer?.cfRulesChanged(); }
        public static void ChangeCFRulePriority(nuint first, nuint second)
        {
            if (!Act.Rules.TryGetValue(first, out var a) || !Act.Rules.TryGetValue(second, out var b)) return;
            (Act.Rules[first], Act.Rules[second]) = (b, a);
            (a.Id, b.Id) = (second, first);
            modified = true;
            viewer?.cfRulesChanged();
        }
        // Each validation rule is kept with the range it was set on; over a cell the last one set wins.
        public static DataValidationUIOptions GetDataValidation()
        {
            var r = ActiveRange;
            var found = Act.Validations.Where(v => v.Range.TopLeft.Row <= r.BottomRight.Row && r.TopLeft.Row <= v.Range.BottomRight.Row
                && v.Range.TopLeft.Col <= r.BottomRight.Col && r.TopLeft.Col <= v.Range.BottomRight.Col).ToList();
            var d = found.LastOrDefault().Rule?.Clone() ?? new DataValidationUIOptions();
            d.IsMultipleRules = found.Count > 1;
            return d;
        }
        public static DataValidationUIOptions GetDataValidation(ulong formulaId) => GetDataValidation();
        public static DataValidationUIOptions GetDataValidation(CellAddress cell) => Act.Validations.LastOrDefault(v => v.Range.Contains(cell.Row, cell.Col)).Rule?.Clone();
        public static void SetDataValidation(DataValidationUIOptions d)
        {
            var r = ActiveRange;
            Act.Validations.RemoveAll(v => r.Contains(v.Range.TopLeft.Row, v.Range.TopLeft.Col) && r.Contains(v.Range.BottomRight.Row, v.Range.BottomRight.Col));
            if (d != null) Act.Validations.Add((new ExcelRange(r.TopLeft.Row, r.TopLeft.Col, r.BottomRight.Row, r.BottomRight.Col), d.Clone()));
            modified = true;
            viewer?.addedDataValidation();
        }
        // A committed text that breaks the rule over its cell raises the rule's error alert (when it shows one); the answer keeps
        // the text (false) or drops it (true), except after a stop alert (style 0), which never lets it in: there is no editor
        // to retry in. Without an alert the text is kept.
        static void Validated(CellAddress c, string text, Action store)
        {
            var rule = GetDataValidation(c);
            if (rule?.IsErrorMessageVisible == true && Breaks(rule, text))
                viewer?.showValidationError((int)rule.ErrorStyle, rule.ErrorMessageTitle, rule.ErrorMessageBody, text, new NBBoolAsyncResult(cancel => { if (!cancel && (int)rule.ErrorStyle != 0) store(); }));
            else store();
        }
        // Formulas, which are not evaluated, and blank texts pass; so does a bound that is a formula.
        static bool Breaks(DataValidationUIOptions v, string text)
        {
            if (string.IsNullOrEmpty(text) || text[0] == '=') return false;
            if (v.ValidationType == DVType.List) return !ListItems(v.Value1).Contains(text, StringComparer.CurrentCultureIgnoreCase);
            if (v.ValidationType is not (DVType.Whole or DVType.Decimal or DVType.Date or DVType.Time or DVType.TextLength)) return false;
            double? Read(string s) => double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var x) ? x
                : v.ValidationType is DVType.Date or DVType.Time && DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d)
                    ? (v.ValidationType == DVType.Date ? d.ToOADate() : d.TimeOfDay.TotalDays) : null;
            if ((v.ValidationType == DVType.TextLength ? text.Length : Read(text)) is not double n || v.ValidationType == DVType.Whole && n != Math.Floor(n)) return true;
            bool Pass(string bound, Func<double, bool> test) => Read(bound) is not double b || test(b);
            return !(v.Operator switch
            {
                OperatorType.Between => Pass(v.Value1, b => n >= b) && Pass(v.Value2, b => n <= b),
                OperatorType.NotBetween => Pass(v.Value1, b => n < b) || Pass(v.Value2, b => n > b),
                OperatorType.Equal => Pass(v.Value1, b => n == b),
                OperatorType.NotEqual => Pass(v.Value1, b => n != b),
                OperatorType.GreaterThan => Pass(v.Value1, b => n > b),
                OperatorType.GreaterOrEqual => Pass(v.Value1, b => n >= b),
                OperatorType.LessThan => Pass(v.Value2, b => n < b),
                _ => Pass(v.Value2, b => n <= b),
            });
        }
        // A list source is quoted items ("a,b,c") or a reference whose cells give the items.
        static List<string> ListItems(string source)
        {
            source = (source ?? "").Trim().TrimStart('=');
            if (source.Length > 1 && source[0] == '"' && source[^1] == '"') source = source[1..^1];
            else if (ExcelRange.Data(source) is ExcelRangeData r)
                return (from row in Enumerable.Range(r.StartRow, r.EndRow - r.StartRow + 1) from col in Enumerable.Range(r.StartCol, r.EndCol - r.StartCol + 1)
                        select GetCellFormulaValue(new CellAddress(row, col))).ToList();
            return source.Split(',').Select(s => s.Trim()).ToList();
        }
        public static bool IsCircleInvalidDataOn() => circleInvalid;
        public static bool CanSetCircleInvalidData() => hasDocument;
        public static void SetCircleInvalidDataOn(bool on) => circleInvalid = on;
        static bool circleInvalid;

        // ---- filters, sort, outline, subtotals (no filter value lists are built, so there is nothing to filter) ----
        // Only the header row of the sheet's filter range has filters: the filter index 0, the column as its id.
        public static FilterUIData FilterForCell(CellAddress cell) => Act.AutoFilter is ExcelRange f && cell.Row == f.TopLeft.Row && f.Contains(cell.Row, cell.Col)
            ? new FilterUIData { Id = cell.Col, ColumnName = GetCellFormulaValue(cell) } : new FilterUIData { FilterIndex = -1 };
        public static FilterUIData BuildMultiChoiceFilter(CellAddress cell) => new FilterUIData { Type = FilterType.MultiChoice };
        public static FilterUIData BuildMultiChoiceFilterNew(CellAddress cell) => BuildMultiChoiceFilter(cell);
        public static MultiChoiceNodeNet expandMultiChoiceFilter(int filter, int level, string date) => new MultiChoiceNodeNet();
        public static void SetFilter(int filterIndex, FilterUIData data) => viewer?.analyticsLogFilterAction(true);
        public static void ClearFilter(int filterIndex, int id) => viewer?.analyticsLogFilterAction(false);
        // Sorts the filter range below its header by the filter's column.
        public static void SortFilter(int filterIndex, int id, bool ascending)
        {
            if (Act.AutoFilter is ExcelRange f)
                Sort(new WpfPort.SortStoreOptionsNET { Selection = f, HasHeaders = true, criteria = { new WpfPort.SortCriteria { Index = id, IsAscending = ascending } } });
        }
        public static bool CanReapplyFilters() => false;
        public static void ReapplyFilters() { }
        public static string GetSortHeading(int index, bool hasHeaders, bool byRows) =>
            hasHeaders ? GetCellFormulaValue(byRows ? new CellAddress(ActiveRange.TopLeft.Row + index, ActiveRange.TopLeft.Col) : new CellAddress(ActiveRange.TopLeft.Row, ActiveRange.TopLeft.Col + index))
                       : byRows ? (ActiveRange.TopLeft.Row + index + 1).ToString() : ExcelRange.ColumnName(ActiveRange.TopLeft.Col + index);
        public static bool CanOutlineGroup() => hasDocument;
        public static bool CanOutlineUngroup() => false;
        public static bool CanOutlineShowDetails() => false;
        public static bool CanOutlineHideDetails() => false;
        public static bool CanClearOutlines() => false;
        public static bool IsOutlineDirectionDetermined() => ActiveRange.IsEntireRow || ActiveRange.IsEntireColumn;
        public static void ModifyOutlineGroup(bool group) { }
        public static void ModifyOutlineGroup(bool rows, bool group) { }
        public static void OutlineShowHideDetail(bool show) { }
        public static void OutlineButtonTapped(bool rows, int index) { }
        public static void OutlineHeaderTapped(bool rows, int level) { }
        public static void ClearOutlines() { }
        public static bool CanEnableSubtotals() => false;
        public static bool SubtotalPrepareSelection() => false;
        public static SubtotalUIData GetSubtotalUIData() => new SubtotalUIData();
        public static void InsertSubtotals(SubtotalUIData data) { }
        public static bool DoTextToColumns(QuickTextToColumnsOptions options) => false;

        // ---- find and replace ----
        public static bool CanFind() => hasDocument;
        public static bool CanReplace() => hasDocument && Act.Protection == null;
        static bool Matches(string v, FindReplaceCommandOptions o) => o.IsEntireCells
            ? string.Equals(v, o.SearchText, o.IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)
            : v.IndexOf(o.SearchText ?? "", o.IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
        // The sheets searched: the active one, or within the workbook each visible sheet from the active one on, round to it.
        static List<int> Searched(FindReplaceCommandOptions o) => o.Scope == SearchScope.SearchInWorkbook
            ? Enumerable.Range(0, sheets.Count).Select(i => (active + i) % sheets.Count).Where(i => !sheets[i].Hidden).ToList() : new List<int> { active };
        public static void Find(FindReplaceCommandOptions o)
        {
            var order = Searched(o);
            var cells = order.SelectMany((s, n) => sheets[s].Cells.Where(kv => Matches(kv.Value, o)).Select(kv => (n, kv.Key.Item1, kv.Key.Item2))).OrderBy(k => k).ToList();
            if (!o.IsForward) cells.Reverse();
            var start = (0, o.StartRow, o.StartCol);
            var hit = cells.FirstOrDefault(k => o.IsForward ? k.CompareTo(start) > 0 : k.CompareTo(start) < 0);
            if (!cells.Contains(hit)) { if (cells.Count == 0) return; hit = cells[0]; }
            Activate(order[hit.Item1]);
            ActiveRange = new ExcelRange(new CellAddress(hit.Item2, hit.Item3));
            baseView?.makeSelectionVisible();
        }
        public static void Replace(FindReplaceCommandOptions o)
        {
            var c = ActiveRange.ActiveCell;
            if (Act.Cells.TryGetValue((c.Row, c.Col), out var v) && Matches(v, o)) ReplaceIn(c.Row, c.Col, v, o);
            Find(o);
        }
        // Within the workbook a protected sheet is left as it is.
        public static void ReplaceAll(FindReplaceCommandOptions o)
        {
            var hits = Searched(o).Select(i => sheets[i]).Where(s => s.Protection == null).SelectMany(s => s.Cells.Where(kv => Matches(kv.Value, o)).Select(kv => (s, kv.Key, kv.Value))).ToList();
            foreach (var (s, key, v) in hits)
            {
                var t = Replaced(v, o);
                if (string.IsNullOrEmpty(t)) s.Cells.Remove(key); else s.Cells[key] = t;
            }
            if (hits.Count > 0) Modified();
            viewer?.updateBarFieldString();
            viewer?.cellsReplaced(hits.Count);
        }
        static string Replaced(string v, FindReplaceCommandOptions o) =>
            o.IsEntireCells ? o.ReplaceText : Regex.Replace(v, Regex.Escape(o.SearchText), (o.ReplaceText ?? "").Replace("$", "$$"), o.IsCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        static void ReplaceIn(int row, int col, string v, FindReplaceCommandOptions o) => SetCellText(new CellAddress(row, col), Replaced(v, o));
        public static bool FindAndSelect(uint index) => false;

        // ---- tables ----
        public static bool CanInsertTable() => false;
        public static void InsertTable(string range, bool hasHeaders) { }
        public static StTableProperties GetTablePropsAndIndex() => new StTableProperties();
        public static bool CanSetRangeToTable(int index, string range) => false;
        public static void EditTable(StTableProperties props) { }
        public static void deleteTable(int index) { }

        // ---- pivot tables (none exist) ----
        public static bool CanInsertPivotTable() => false;
        public static bool CanInsertPivotOnRange(string range) => new ExcelRange().IsValidAddress(range);
        public static bool IsValidPivotDataRange(string range) => new ExcelRange().IsValidAddress(range);
        public static bool IsValidPivotDestRange(string range) => new ExcelRange().IsValidAddress(range);
        public static bool IsValidPivotTableName(string name) => ValidName(name);
        public static bool ExpandSelectionForInsertPivotTable() => false;
        public static void InsertPivotTable(CreatePivotTableParams p, AsyncTaskCallback cb) { Run(cb, false); }
        public static bool IsPivotTableSelected() => false;
        public static int GetSelectedPivotTableIdx() => -1;
        public static bool CanDeleteSelectedPivotTable() => false;
        public static void DeleteSelectedPivotTable() { }
        public static PivotTableCellData GetActiveCellPivotFieldInfo() => new PivotTableCellData();
        public static PivotBuildUIData GetSelectedPivotBuildData() => null;
        public static void SetSelectedPivotBuildData(PivotBuildUIData data, AsyncTaskCallback cb) => Run(cb, false);
        public static PivotTableUIData GetSelectedPivotTableData() => new PivotTableUIData();
        public static void SetSelectedPivotTableData(PivotTableUIData data) { }
        public static PivotStyleUIData GetSelectedPivotStyleData() => new PivotStyleUIData();
        public static void SetSelectedPivotStyleData(PivotStyleUIData data) { }
        public static PivotGrandTotalsUIData GetSelectedPivotTableGrandTotalData() => new PivotGrandTotalsUIData();
        public static void SetSelectedPivotGrandTotalData(PivotGrandTotalsUIData data, AsyncTaskCallback cb) => Run(cb, false);
        public static PivotSubtotalsUIData GetSelectedPivotTableSubtotalData() => new PivotSubtotalsUIData();
        public static void SetSelectedPivotSubtotalData(PivotSubtotalsUIData data, AsyncTaskCallback cb) => Run(cb, false);
        public static PivotFieldFilterData GetPivotFilterData(CellAddress cell) => new PivotFieldFilterData();
        public static PivotFieldFilterData GetPivotFilterData(int tableId, int fieldIndex) => new PivotFieldFilterData { TableId = tableId, FieldId = fieldIndex };
        public static void SetPivotFilterData(PivotFieldFilterData data, AsyncTaskCallback cb) => Run(cb, false);
        public static void ClearPivotFieldFilter(int tableId, int fieldId, AsyncTaskCallback cb) => Run(cb, false);
        public static PivotPageFilterData PivotPageFilterItems(CellAddress cell) => new PivotPageFilterData();
        public static void SetPivotPageFilter(PivotPageFilterData data, AsyncTaskCallback cb) => Run(cb, false);
        public static bool CanSetPivotDateGrouping(int table, int field) => false;
        public static PivotDateGroupOptions GetPivotDateGroupOptions(int table, int field) => new PivotDateGroupOptions();
        public static void SetPivotDateGroupOptions(int table, PivotDateGroupOptions options, AsyncTaskCallback cb) => Run(cb, false);
        public static bool CanUngroupSelectedPivotField() => false;
        public static void UngroupSelectedPivotField(AsyncTaskCallback cb) => Run(cb, false);
        public static bool CanRefreshSelectedPivotDataSource() => false;
        public static void RefreshSelectedPivotDataSource(AsyncTaskCallback cb) => Run(cb, false);
        public static bool CanRefreshAllPivotDataSources() => false;
        public static void RefreshAllPivotDataSources(AsyncTaskCallback cb) => Run(cb, false);
        public static void TogglePivotExpansion(AsyncTaskCallback cb) => Run(cb, false);
        public static bool CanRefreshExternalLinks() => false;
        public static void RefreshExternalLinks(AsyncTaskCallback cb) => Run(cb, false);

        // ---- charts, images and shapes (none exist) ----
        public static bool CanInsertChart() => false;
        public static void InsertChart(ChartType type, bool newSheet, bool defaultChart) { }
        public static bool InsertChart(InsertType type, bool newSheet) => false;
        public static string GetChartDataRange() => "";
        public static void SetChartDataRange(string range) { }
        public static List<string> GetChartDataRanges() => new List<string> { "", "", "" };
        public static void SetChartDataRanges(string labels, string series, string data) { }
        public static bool GetChartSeriesOrientaion() => true;
        public static void SetChartSeriesOrientaion(bool inColumns) { }
        public static string ResolveChartFormula(string formula) => formula;
        public static bool IsValidChartDataRange(string s) => new ExcelRange().IsValidAddress(s);
        public static bool IsValidSeriesRange(string s) => new ExcelRange().IsValidAddress(s);
        public static bool IsValidChartHorizontalLabels(string s) => string.IsNullOrEmpty(s) || new ExcelRange().IsValidAddress(s);
        public static bool IsValidChartTitle(string s) => true;
        public static bool CanInsertImage() => false;
        public static bool InsertImage(string path) => false;
        public static bool InsertImageAtCell(CellAddress cell, string path) => false;
        public static bool InsertFilesAtCell(CellAddress cell, List<string> files, bool horizontal) => false;
        public static void InsertPictures(List<ImageInfo> images) { }
        public static List<string> GetSupportedImageMimeTypes() => new List<string>();
        public static bool CanReplaceSelectedImage() => false;
        public static void ReplaceSelectedImage(string path, string mime) { }
        public static bool CanSaveSelectedImage() => false;
        public static bool CanSaveSelectedAsImage() => false;
        public static void SaveSelectedImage(string path) { }
        public static bool GetSelectedImageInfo(OriginalImageInfo info) => false;
        public static BitmapSource SelectedDrawingImage(double dpiX, double dpiY, bool scaled) => null;
        public static Rect SelectedDrawingBoundingBox(bool screen) => Rect.Empty;
        public static int SelectedDrawingType() => -1;
        public static int getSelectedDrawingIndex() => -1;
        public static void SelectObject(int index) { }
        public static void DeselectObject() { }
        public static void DeleteSelectedDrawing() { }
        public static void LockSelectedObject(bool locked) { }
        public static void SetObjectRotation(int index, int angle) { }
        public static bool CanInsertShape() => false;
        public static bool InsertShapeBegin(System.Windows.Point p, int type, int head, int tail) => false;
        public static void InsertShapeResize(System.Windows.Point p, bool keepRatio) { }
        public static void InsertShapeEnd() { }
        public static void InsertShapeCancel() { }
        public static void InsertAutoShape(System.Windows.Point p, int type, int head, int tail) { }
        public static IntPtr getSheetsShapesEditor() => IntPtr.Zero;
        public static IntPtr getAutoShapesBuilder() => IntPtr.Zero;
        public static bool canUndoTextEditShape() => false;
        public static bool canRedoTextEditShape() => false;
        public static void undoTextEditShape() { }
        public static void redoTextEditShape() { }
        public static void pastePlainTextInShape(string text) { }
        public static List<string> getThemeColorNames() => new List<string>();
        public static int getThemeColorRGB(string name) => 0;
        public static List<int> getColorShadesRGB(string name) => new List<int>();

        // ---- page setup and printing (nothing is laid out, so there are no pages) ----
        public static PageSetupUIOptions GetActivePageSetup() => Act.PageSetup.Clone();
        public static bool CanSetActivePageSetup() => hasDocument;
        public static void SetActivePageSetup(PageSetupUIOptions o) => Act.PageSetup = o.Clone();
        public static PageSetupUIOptions GetPageSetup(ulong page) => GetActivePageSetup();
        public static void SetPageSetup(ulong page, PageSetupUIOptions o) => SetActivePageSetup(o);
        public static void SetPreviewOptions(PageSetupUIOptions o) { }
        public static void BeginPrintPreviewSession() { }
        public static void EndPrintPreviewSession() { }
        public static uint GetNumberOfPages() => 0;
        public static bool CanApplyPrintScale(ulong page) => true;
        public static bool CanActiveSheetPrintScale() => true;
        // Splits a header/footer code into its &L, &C and &R parts; text before any of them is centred.
        public static HeaderFooterUISection ConvertHFtoUI(string hf)
        {
            var parts = Regex.Split(hf ?? "", "&([lcr])", RegexOptions.IgnoreCase);
            var section = new HeaderFooterUISection { Center = parts[0].Length > 0 ? parts[0] : null };
            for (int i = 1; i + 1 < parts.Length; i += 2)
            {
                switch (char.ToLowerInvariant(parts[i][0]))
                {
                    case 'l': section.Left = parts[i + 1]; break;
                    case 'c': section.Center = parts[i + 1]; break;
                    default: section.Right = parts[i + 1]; break;
                }
            }
            return section;
        }
        public static string GenerateTitleForHFPreset(HeaderFooterUISection s) => string.Join(", ", new[] { s.Left, s.Center, s.Right }.Where(x => !string.IsNullOrEmpty(x)));
        public static SetPrintAreaResult CanSetPrintArea() => ActiveRange.RowsCount * ActiveRange.ColumnsCount == 1 ? SetPrintAreaResult.InfoSingleCell : SetPrintAreaResult.OK;
        public static void SetPrintArea() { }
        public static void AddToPrintArea() { }
        public static void ClearPrintArea() { }
        public static void AddManualPageBreak() { }
        public static void RemoveManualPageBreak() { }
        public static void ClearAllManualPageBreaks() { }
        public static void MovePageBreak(bool vertical, CellAddress cell, int rowCol) { }
        public static bool PageBreaksVisible() => Act.PageBreaks;
        public static void ShowPageBreaks(bool show) => Act.PageBreaks = show;

        // ---- clipboard ----
        public static bool isActiveCopy(ClipboardCopyType t) => activeCopies.Contains(t);
        public static void setActiveCopy(ClipboardCopyType t, bool on) { if (on) activeCopies.Add(t); else activeCopies.Remove(t); }
        // The selection becomes the copied range, or clear drops it.
        public static void setCopyCutRange(bool clear) => copied = clear ? null : (Act, new ExcelRange(ActiveRange.TopLeft.Row, ActiveRange.TopLeft.Col, ActiveRange.BottomRight.Row, ActiveRange.BottomRight.Col));
        public static bool hasCopyCutRange(bool any) => copied != null;
        public static SelectionPosAndVisibility getCopyCutRect() => new SelectionPosAndVisibility();
        public static List<string> getCopyFormats() => new List<string>();
        public static string getCopyCutData(string format, bool cut, int dpi, bool skipLarge) => null;
        public static bool CalcPasteRegion(bool a, bool b, bool c) => false;
    }
}
