// Stand-in for the spreadsheet engine interop (ExcelLibInterop): one in-memory workbook, New/Open give one sheet (empty, or a text file's cells), what is set is read back; text files are read and written, no other file format, no formula evaluation, no drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using ExcelAppCommon.Graphics;

namespace ExcelLibInterop
{
    public class RefInfo
    {
        public bool IsActive { get; set; }
        public Color Color { get; set; }
        public Rect BoundingBox { get; set; }
        public int TextPos { get; set; }
        public int TextLen { get; set; }
    }

    public static partial class ExcelLib
    {
        internal class Sheet
        {
            public string Name;
            public bool Hidden, Rtl, Frozen, PageBreaks;
            public bool Gridlines = true, Headings = true;
            public uint TabColor;
            public SheetProtection Protection;
            public ESheetViewMode ViewMode;
            public ExcelRange Selection = new ExcelRange(0, 0, 0, 0);
            public PageSetupUIOptions PageSetup = new PageSetupUIOptions();
            public readonly List<(ExcelRange Range, DataValidationUIOptions Rule)> Validations = new();
            public readonly Dictionary<nuint, ConditionalFormatData> Rules = new();
            public readonly Dictionary<(int, int), string> Cells = new();
            public readonly List<(ExcelRange Range, Format Format)> Formats = new();
            public readonly Dictionary<(int, int), (string Author, string Text)> Comments = new();
            public readonly Dictionary<(int, int), HyperlinkProperties> Links = new();
            public readonly HashSet<(int, int, int, int)> Merged = new();
            public readonly Dictionary<int, double> RowHeights = new(), ColumnWidths = new();
            public readonly HashSet<int> HiddenRows = new(), HiddenColumns = new();
            public ExcelRange AutoFilter;
        }

        // Event codes of the document events the front end listens to.
        const int EvtDocLoaded = 2, EvtActiveSheet = 3, EvtSheetInserted = 7, EvtSheetDeleted = 8, EvtSheetRenamed = 10,
            EvtCellsNeedsRedraw = 19, EvtRtlViewChanged = 32, EvtSheetVisibilityChanged = 33;

        static readonly List<Sheet> sheets = new();
        static readonly List<NameData> names = new();
        static readonly List<LogWriter> logs = new();
        static readonly HashSet<ClipboardCopyType> activeCopies = new();
        static int active;
        static nuint nextRule = 1;
        static bool modified, hasDocument;
        static string docId = Guid.NewGuid().ToString();
        static EventsSubscriber subscriber;
        static Viewer viewer;

        public static BaseView baseView { get; set; }
        public static int TabRatio { get; set; } = 600;

        static ExcelLib() => Reset();
        static Sheet Act => sheets[active];
        internal static string ActiveSheetName => Act.Name;
        static void Post(int evt, int code = 0) => subscriber?.OnEvent(evt, new DocEventData { errCode = code }, docId);
        static void Log(string s) { foreach (var w in logs) w.WriteLog(s); }
        static void Modified() { modified = true; Post(EvtCellsNeedsRedraw); }
        static bool Run(AsyncTaskCallback cb, bool ok = true)
        {
            if (cb == null) return ok;
            ok &= cb.Start();
            cb.End(ok);
            return ok;
        }

        // ---- lifetime and document ----
        public static void Initialize(ResourceProviderBase resources, bool useLocalizedFunctions)
        {
            ExcelLib.resources = resources;
            Reset();
        }
        public static void Shutdown() { subscriber?.Release(); subscriber = null; viewer = null; }
        public static void SetCrashlytics(ICrashlytics crashlytics) { }
        public static void SetClipboardConverter(EClipboardFormat format, HTMLClipboardConverter converter) { }
        public static void SetScreenDPI(double dpi) { }
        public static void Register(EventsSubscriber s) => subscriber = s;
        public static void SetViewer(Viewer v) => viewer = v;
        public static void SetMode(bool isPremium) { }
        public static void SetViewerModeOnly(bool viewOnly) { }
        public static void setCurrentUser(string name) { }
        public static void AddLog(LogWriter w) => logs.Add(w);
        public static void RemoveLog(LogWriter w) => logs.Remove(w);
        public static string GetDocId() => docId;
        public static bool HasDocument => hasDocument;
        public static bool IsModified() => modified;
        public static void ClearModified() => modified = false;
        public static void DataCheckPoint() { }
        public static string GetMacroFile() => null;
        public static void StartMacroRecording(string file) { }
        public static void StopMacroRecording() { }
        public static JsonExecutor GetJsonExecutor() => new JsonExecutor();
        public static string GetFileStatsAsJson() => "{\"sheets\":" + sheets.Count + ",\"cells\":" + sheets.Sum(s => s.Cells.Count) + "}";

        static void Reset()
        {
            sheets.Clear();
            names.Clear();
            sheets.Add(new Sheet { Name = "Sheet1" });
            active = 0;
            modified = false;
        }

        static void Load(string path, bool isNew, string[] lines = null, TextImportOptions text = null)
        {
            Reset();
            if (lines != null) Fill(Act, lines, text, 0, 0);
            hasDocument = true;
            docId = Guid.NewGuid().ToString();
            viewer?.setPropsForLoadedFile(path, Path.GetFileName(path ?? ""), 0, isNew, 0);
            Log((isNew ? "New " : "Open ") + path);
            Post(EvtDocLoaded);
        }

        public static void New(string path, string tempDir, bool async, bool rtl)
        {
            Load(path, true);
            Act.Rtl = rtl;
        }
        // A text file is read into the one sheet with the given options; any other file gives one empty sheet.
        public static bool Open(string path, string tempDir, bool async, AsyncTaskCallback cb, TextImportOptions textOptions)
        {
            var lines = textOptions == null ? null : ReadLines(path, textOptions.Encoding);
            bool ok = File.Exists(path) && (textOptions == null || lines != null);
            if (ok) Load(path, false, lines, textOptions);
            return Run(cb, ok);
        }
        public static bool RecoverFile(string path, string tempDir, bool async, AsyncTaskCallback cb) => Open(path, tempDir, async, cb, null);
        // With text options the active sheet is written as text; the native format is not written.
        // A failed write is reported through the callback only: the save has started, and the caller's continuation settles it.
        public static bool Save(AsyncTaskCallback cb, string path, string type, TextExportOptions textOptions)
        {
            if (textOptions != null)
                try { File.WriteAllText(path, string.Concat(TextRows(textOptions).Select(l => l + textOptions.Eol)), TextEncoding(textOptions.Encoding)); }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException) { Run(cb, false); return cb != null; }
            viewer?.setPropsForSaveFile(path, 0);
            modified = false;
            Log("Save " + path);
            return Run(cb);
        }
        public static void Close(bool save, AsyncTaskCallback cb)
        {
            hasDocument = false;
            Run(cb);
        }
        public static EFileFormats RecognizeFormat(string path) => Path.GetExtension(path ?? "").ToLowerInvariant() switch
        {
            ".csv" => EFileFormats.CSV_OOC,
            ".txt" or ".prn" => EFileFormats.TXT_OOC,
            ".tab" or ".tsv" => EFileFormats.TAB_OOC,
            _ => EFileFormats.Native,
        };
        // Unless asked to check the content, the stand-in takes a file for the native format: after a save the own code reads a text format here as a file that failed.
        public static EFileFormats GetFileFormat(string path, bool checkContent) => checkContent ? RecognizeFormat(path) : EFileFormats.Native;
        // A text file's encoding is read from its byte order mark (UTF-8 without one); an unreadable file is not recognized.
        public static TextImportOptions RecognizeFile(string path)
        {
            var bom = new byte[2];
            try { using var f = File.OpenRead(path); f.Read(bom, 0, 2); }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException) { return null; }
            bool csv = RecognizeFormat(path) == EFileFormats.CSV_OOC;
            return new TextImportOptions
            {
                Encoding = bom[0] == 0xFF && bom[1] == 0xFE ? "utf-16le" : bom[0] == 0xFE && bom[1] == 0xFF ? "utf-16be" : "utf-8",
                SplitByCommas = csv, SplitByTabs = !csv,
            };
        }
        public static bool SupportsEncoding(string name) => true;
        static Encoding TextEncoding(string name) => Encoding.GetEncoding(name ?? "utf-8");
        static string[] ReadLines(string path, string encoding)
        {
            try { return File.ReadAllLines(path, TextEncoding(encoding)); }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException) { return null; }
        }
        // Fixed width cuts a line at the split positions; delimited splits it at the delimiters outside the text qualifier (doubled inside it).
        static List<string> SplitLine(string line, TextImportOptions o)
        {
            if (!o.SplitByDelimiters)
            {
                var at = o.SplitPositions.Where(p => p > 0 && p < line.Length).Prepend(0).Append(line.Length).ToList();
                return at.Zip(at.Skip(1), (a, b) => line[a..b].Trim()).ToList();
            }
            string delimiters = (o.SplitByTabs ? "\t" : "") + (o.SplitByCommas ? "," : "") + (o.SplitByColons ? ":" : "") + (o.SplitBySpaces ? " " : "") + o.CustomDelimiters;
            char? q = string.IsNullOrEmpty(o.TextQualifier) ? null : o.TextQualifier[0];
            var cells = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == q && (quoted || cell.Length == 0))
                {
                    if (quoted && i + 1 < line.Length && line[i + 1] == q) cell.Append(line[++i]);
                    else quoted = !quoted;
                }
                else if (!quoted && delimiters.Contains(c))
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                    while (o.TreatMultipleDelimitersAsOne && i + 1 < line.Length && delimiters.Contains(line[i + 1])) i++;
                }
                else cell.Append(c);
            }
            cells.Add(cell.ToString());
            return cells;
        }
        // Puts the lines' cells into the sheet from the given cell on, the skipped columns left out.
        static void Fill(Sheet sheet, string[] lines, TextImportOptions o, int row, int col)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                var cells = SplitLine(lines[i], o).Where((_, j) => !o.SkippedColumns.Contains(j)).ToList();
                for (int j = 0; j < cells.Count; j++)
                    if (cells[j].Length == 0) sheet.Cells.Remove((row + i, col + j)); else sheet.Cells[(row + i, col + j)] = cells[j];
            }
        }
        // The preview keeps every column (the dialog marks the skipped ones), padded to the widest line; for fixed width each whole line is its first cell.
        public static void GetPreviewData(string path, int start, int count, TextImportOptions options)
        {
            var rows = (ReadLines(path, options.Encoding) ?? new string[0]).Skip(start).Take(count)
                .Select(l => options.SplitByDelimiters ? SplitLine(l, options) : new List<string> { l }).ToList();
            int width = rows.Select(r => r.Count).DefaultIfEmpty(0).Max();
            foreach (var r in rows) r.AddRange(Enumerable.Repeat("", width - r.Count));
            options.DelimitedPreview = rows;
        }
        // The active sheet's cells from A1 to the last used row and column; null while it has none.
        public static ExcelRange GetUsedRange() => Act.Cells.Count == 0 ? null : new ExcelRange(0, 0, Act.Cells.Keys.Max(k => k.Item1), Act.Cells.Keys.Max(k => k.Item2));
        // The used range, one line a row; a cell holding the separator, the qualifier or a line break is put in the qualifier.
        static IEnumerable<string> TextRows(TextExportOptions o)
        {
            var used = GetUsedRange();
            int rows = used?.RowsCount ?? 0, cols = used?.ColumnsCount ?? 0;
            string q = o.TextQualifier ?? "", sep = o.ColumnsSeparator ?? "";
            string Field(string t) => q.Length > 0 && (t.Contains(sep) || t.Contains(q) || t.IndexOfAny(new[] { '\r', '\n' }) >= 0) ? q + t.Replace(q, q + q) + q : t;
            return Enumerable.Range(0, rows).Select(r => string.Join(sep, Enumerable.Range(0, cols).Select(c => Field(Act.Cells.GetValueOrDefault((r, c), "")))));
        }
        // The export dialog counts rows from 1.
        public static void GetPreviewData(int start, int count, TextExportOptions options) => options.ExportPreview = TextRows(options).Skip(start - 1).Take(count).ToList();
        // Imports at TableLocation, or at A1 of a new sheet.
        public static void DoImport(string path, TextImportOptions options, AsyncTaskCallback cb)
        {
            var lines = ReadLines(path, options.Encoding);
            var at = new ExcelRange(0, 0, 0, 0);
            bool ok = lines != null && (options.TableAsNewSheet || at.IsValidAddress(options.TableLocation));
            if (ok && !options.TableAsNewSheet) at = new ExcelRange(options.TableLocation);
            var sheet = ok ? sheets.FirstOrDefault(s => string.Equals(s.Name, at.Sheet ?? Act.Name, StringComparison.OrdinalIgnoreCase)) : null;
            if (sheet == null) { Run(cb, false); return; }
            if (options.TableAsNewSheet) { InsertSheet(Act.Rtl); sheet = Act; }
            Fill(sheet, lines, options, at.TopLeft.Row, at.TopLeft.Col);
            Modified();
            Run(cb);
        }
        public static bool CanImportText() => hasDocument;
        public static bool ImportText(CellAddress cell, string text) => false;
        public static void ExportToXPSFile(string path, PageSetupUIOptions options, AsyncTaskCallback cb) => Run(cb, false);
        public static void DeliverEvent(int eventType, DocEventData data, AsyncTaskCallback cb) => Run(cb);
        public static void FinishAsyncCommand(int result) { }
        public static void CancelAsyncOperation() { }
        public static void SetOperationCancelled() { }
        public static void Recalculate(AsyncTaskCallback cb) => Run(cb);
        public static bool CanRecalculate() => hasDocument;
        public static void Undo() { }

        // ---- sheets ----
        public static List<string> SheetNames => sheets.Select(s => s.Name).ToList();
        public static int ActiveSheet => active;
        public static SheetInfoNet GetSheetInfo(int i) => new SheetInfoNet { IsHidden = sheets[i].Hidden, IsProtected = sheets[i].Protection != null };
        public static Color GetSheetTabColor(int i) => sheets[i].TabColor >> 24 == 0 ? Colors.Transparent : Color.FromArgb((byte)(sheets[i].TabColor >> 24), (byte)(sheets[i].TabColor >> 16), (byte)(sheets[i].TabColor >> 8), (byte)sheets[i].TabColor);
        public static void SetActiveSheetTabColor(Color c) { Act.TabColor = (uint)(c.A << 24 | c.R << 16 | c.G << 8 | c.B); viewer?.activeSheetTabColorChanged(); }
        public static int GetSheetIndexInDocument(int visualIndex) => Visible().ElementAtOrDefault(visualIndex);
        public static int GetVisualIndexForSheet(int index) => Visible().IndexOf(index);
        static List<int> Visible() => Enumerable.Range(0, sheets.Count).Where(i => !sheets[i].Hidden).ToList();
        // The front end names the sheet to activate or hide by its index in the document, hidden sheets included.
        public static void ChangeActiveSheet(int index) => Activate(index);
        static void Activate(int i)
        {
            if (i < 0 || i >= sheets.Count || i == active) return;
            bool rtl = Act.Rtl;
            active = i;
            Activated(rtl);
        }
        // The view mirrors itself only on EvtRtlViewChanged, so a new active sheet of the other direction posts it too.
        // The tabs follow the viewer's SelectedSheet, a place among the visible tabs.
        static void Activated(bool wasRtl)
        {
            if (viewer != null && GetVisualIndexForSheet(active) >= 0) viewer.SelectedSheet = GetVisualIndexForSheet(active);
            Post(EvtActiveSheet);
            if (Act.Rtl != wasRtl) Post(EvtRtlViewChanged);
        }
        public static bool CanPerformSheetAction(bool select, int index) => index >= 0 && index < sheets.Count;
        public static bool CanInsertSheet() => hasDocument;
        public static void InsertSheet(bool rtl)
        {
            int n = 1;
            while (sheets.Any(s => s.Name == "Sheet" + n)) n++;
            bool wasRtl = Act.Rtl;
            sheets.Insert(active + 1, new Sheet { Name = "Sheet" + n, Rtl = rtl });
            active++;
            modified = true;
            Post(EvtSheetInserted, active);
            Activated(wasRtl);
        }
        public static bool CanDuplicateSheet() => hasDocument;
        public static void DuplicateSheet(int i)
        {
            var src = sheets[i];
            int n = 2;
            while (sheets.Any(s => string.Equals(s.Name, src.Name + " (" + n + ")", StringComparison.OrdinalIgnoreCase))) n++;
            var copy = new Sheet { Name = src.Name + " (" + n + ")", Rtl = src.Rtl, TabColor = src.TabColor, Gridlines = src.Gridlines, Headings = src.Headings, PageSetup = src.PageSetup.Clone() };
            foreach (var kv in src.Cells) copy.Cells[kv.Key] = kv.Value;
            copy.Formats.AddRange(src.Formats);
            sheets.Insert(i + 1, copy);
            modified = true;
            Post(EvtSheetInserted, i + 1);
        }
        public static bool CanDeleteActiveSheet() => Visible().Count > 1;
        public static void DeleteActiveSheet()
        {
            if (!CanDeleteActiveSheet()) return;
            int i = active;
            bool rtl = Act.Rtl;
            sheets.RemoveAt(i);
            var v = Visible();
            active = v.FirstOrDefault(x => x >= i, v[^1]);
            modified = true;
            Post(EvtSheetDeleted, i);
            Activated(rtl);
        }
        public static bool CanRenameSheet() => hasDocument && Act.Protection == null;
        public static bool RenameActiveSheet(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || sheets.Any(s => s != Act && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))) return false;
            Act.Name = name;
            modified = true;
            Post(EvtSheetRenamed, active);
            return true;
        }
        public static bool CanHideSheet() => Visible().Count > 1;
        public static void HideSheet(int index)
        {
            if (Visible().Count < 2 || index < 0 || index >= sheets.Count) return;
            sheets[index].Hidden = true;
            if (index == active) Activate(Visible()[0]);
            Post(EvtSheetVisibilityChanged);
        }
        public static bool CanUnHideSheets() => sheets.Any(s => s.Hidden);
        // The front end names hidden sheets by their place among the hidden ones.
        public static void UnHideSheets(List<int> list)
        {
            var hidden = Enumerable.Range(0, sheets.Count).Where(i => sheets[i].Hidden).ToList();
            foreach (var i in list.Where(i => i >= 0 && i < hidden.Count)) sheets[hidden[i]].Hidden = false;
            Post(EvtSheetVisibilityChanged);
        }
        // The position is the tab, among the sheets left once the moved ones are out, that they go before; past the last tab they go last.
        public static void MoveSheets(int position, List<string> sheetNames)
        {
            var moved = sheets.Where(s => sheetNames.Contains(s.Name)).ToList();
            var act = Act;
            sheets.RemoveAll(moved.Contains);
            var v = Visible();
            sheets.InsertRange(position >= 0 && position < v.Count ? v[position] : sheets.Count, moved);
            active = sheets.IndexOf(act);
            Post(EvtSheetVisibilityChanged);
        }
        public static bool IsActiveSheetRtl => Act.Rtl;
        public static bool CanSetActiveSheetRtl() => hasDocument;
        public static void SetActiveSheetRtl(bool rtl) { Act.Rtl = rtl; Post(EvtRtlViewChanged); }
        public static bool IsChartSheetActive() => false;
        public static ESheetViewMode GetActiveSheetViewMode() => Act.ViewMode;
        public static bool CanSetActiveSheetViewMode() => hasDocument;
        public static void SetActiveSheetViewMode(ESheetViewMode mode) => Act.ViewMode = mode;
        public static uint GetActiveSheetZoomScale() => (uint)Math.Round((baseView?.Zoom ?? 1) * 100);
        public static bool AreGridlinesVisible => Act.Gridlines;
        public static bool AreHeadingsVisible => Act.Headings;
        public static bool IsFrozen => Act.Frozen;
        public static bool CanToggleGridlinesVisiblity() => hasDocument;
        public static bool CanToggleHeadingsVisiblity() => hasDocument;
        public static bool CanToggleFreeze() => hasDocument;
        public static void ToggleGridlinesVisiblity() => Act.Gridlines = !Act.Gridlines;
        public static void ToggleHeadingsVisiblity() { Act.Headings = !Act.Headings; viewer?.showHeaders(Act.Headings); }
        public static void ToggleFreeze() => Act.Frozen = !Act.Frozen;
        public static System.Windows.Size GetHeadingsSize() => Act.Headings ? new System.Windows.Size(40, 20) : new System.Windows.Size(0, 0);
        public static System.Windows.Point GetScrollSizes() => new System.Windows.Point((ExcelRange.MaxCol + 1) * 64.0, (ExcelRange.MaxRow + 1) * 20.0);
        public static void FixScrollPosition() => baseView?.SnapToCells();

        // ---- protection ----
        public static bool IsActiveSheetProtected() => Act.Protection != null;
        public static SheetProtection SheetProtectionOptions() => Act.Protection ?? new SheetProtection();
        public static bool CanProtectSheet() => hasDocument && Act.Protection == null;
        public static bool CanUnProtectSheet() => Act.Protection != null;
        public static void ProtectSheet(SheetProtection p) { Act.Protection = p; viewer?.activeSheetProtectionChanged(); }
        public static bool UnProtectSheet(string password)
        {
            if (Act.Protection == null || (Act.Protection.Password ?? "") != (password ?? "")) return false;
            Act.Protection = null;
            viewer?.activeSheetProtectionChanged();
            return true;
        }
        public static bool ProtectionForbidsSetActiveCellText() => Act.Protection?.Contents == true && CellFormat(ActiveRange.ActiveCell).Protection.Locked != false;
        public static bool PivotTableForbidsSetActiveCellText() => false;

        // ---- selection ----
        public static ExcelRange ActiveRange
        {
            get => Act.Selection;
            set
            {
                var l = baseView?.Listener;
                l?.selectionWillChange();
                Act.Selection = new ExcelRange(value.TopLeft.Row, value.TopLeft.Col, value.BottomRight.Row, value.BottomRight.Col) { ActiveCell = value.ActiveCell.Copy() };
                l?.selectionDidChange(false);
            }
        }
        public static ExcelSelection CurrentSelection => new ExcelSelection { Range = ActiveRange };
        public static bool IsSelectionEmpty() => !Act.Cells.Keys.Any(k => ActiveRange.Contains(k.Item1, k.Item2));
        public static bool CanSelectAll() => hasDocument;
        public static bool CanGotoCell() => hasDocument;
        public static bool Goto(string reference)
        {
            var name = FindName(reference);
            var r = new ExcelRange();
            if (!r.IsValidAddress(name?.Range ?? reference)) return false;
            r = new ExcelRange(name?.Range ?? reference);
            int i = r.Sheet == null ? (name?.SheetIndex >= 0 ? name.SheetIndex : active) : sheets.FindIndex(s => string.Equals(s.Name, r.Sheet, StringComparison.OrdinalIgnoreCase));
            if (i < 0) return false;
            Activate(i);
            ActiveRange = r;
            baseView?.makeSelectionVisible();
            return true;
        }
        public static ExcelRangeData CellAddressData(string address) => ExcelRange.Data(address);
        public static void DropSelection(CellAddress where, KeyboardFlags flags) { }
        public static bool StartAutoFill() => false;
        public static void AutoFill(FillOptions options) { }
        public static void StopAutoFill() { }
        public static bool CanResizeRowColumn() => hasDocument && (Act.Protection == null || Act.Protection.FormatRows && Act.Protection.FormatColumns);
        // The callers pass the distance dragged in unzoomed pixels: 4 pixels make 3 points of height, 7 pixels one character of width.
        public static void ResizeRow(int row, double height) => SetSizes(Act.RowHeights, Act.HiddenRows, row, row, Math.Max(0, RowHeight(row) + height * 0.75));
        public static void ResizeColumn(int col, double width) => SetSizes(Act.ColumnWidths, Act.HiddenColumns, col, col, Math.Max(0, ColumnWidth(col) + width / 7));

        // ---- cells ----
        public static string FormulaText => Act.Cells.TryGetValue((ActiveRange.ActiveCell.Row, ActiveRange.ActiveCell.Col), out var t) ? t : "";
        public static string FormulaTextForEditing => FormulaText;
        public static string GetCellFormulaValue(CellAddress c) => Act.Cells.TryGetValue((c.Row, c.Col), out var t) ? t : "";
        public static string GetCellTextDisplayValue(CellAddress c) => GetCellFormulaValue(c);
        public static List<FontRun> GetActiveCellTextFormatting() => new List<FontRun> { new FontRun { Font = CellFormat(ActiveRange.ActiveCell).Font ?? new Font() } };
        public static bool CanEditCell() => hasDocument && !ProtectionForbidsSetActiveCellText();
        public static void SetCellText(CellAddress c, string text)
        {
            if (string.IsNullOrEmpty(text)) Act.Cells.Remove((c.Row, c.Col));
            else Act.Cells[(c.Row, c.Col)] = text;
            Modified();
        }
        public static void SetCellText(CellAddress c, string text, List<FontRun> runs)
        {
            var at = c.Copy();
            Validated(at, text, () => SetCellText(at, text));
        }
        public static void SetActiveCellText(string text) => SetCellText(ActiveRange.ActiveCell, text);
        // The text entered into the whole selection is validated once, against the active cell's rule.
        public static void SetRangeText(string text, List<FontRun> runs)
        {
            var r = Used(ActiveRange);
            Validated(ActiveRange.ActiveCell.Copy(), text, () =>
            {
                for (int row = r.TopLeft.Row; row <= r.BottomRight.Row; row++)
                    for (int col = r.TopLeft.Col; col <= r.BottomRight.Col; col++)
                        SetCellText(new CellAddress(row, col), text);
            });
        }
        public static void EnterArrayFormula(string text) => SetRangeText(text, null);
        public static void AutoSum(string function) { }
        public static bool CanInsertFunction() => hasDocument;
        public static string autoComplete(string text, int row, int col) =>
            string.IsNullOrEmpty(text) ? "" : Act.Cells.Where(kv => kv.Key.Item2 == col && kv.Key.Item1 != row && kv.Value.StartsWith(text, StringComparison.OrdinalIgnoreCase)).Select(kv => kv.Value).FirstOrDefault() ?? "";

        // ---- formats: each applied format is kept with its range, a cell's format is all of them applied in order ----
        static Format CellFormat(CellAddress c)
        {
            var f = new Format { NumberFormat = NumberFormat.General(), Protection = new Protection { Locked = true, FormulaHidden = false } };
            foreach (var (r, rf) in Act.Formats) if (r.Contains(c.Row, c.Col)) f.Apply(rf);
            return f;
        }
        public static bool CanApplyCellFormat() => hasDocument && Act.Protection?.FormatCells != false;
        public static bool ApplySelectionFormat(Format f) => ApplySelectionFormat(f, null, null);
        // Merge goes to the merged areas; the outside borders go to the range's edges and the inside ones between its cells.
        public static bool ApplySelectionFormat(Format f, Border insideH, Border insideV)
        {
            var r = ActiveRange;
            int t = r.TopLeft.Row, l = r.TopLeft.Col, b = r.BottomRight.Row, e = r.BottomRight.Col;
            void Put(int top, int left, int bottom, int right, Format part) { if (top <= bottom && left <= right) Act.Formats.Add((new ExcelRange(top, left, bottom, right), part)); }
            var c = f.Clone();
            if (c.Alignment?.Merge is bool merge) { MergeCells(merge); c.Alignment.Merge = null; }
            var o = c.Borders;
            if (o != null) c.Borders = new Borders { DiagonalLeft = o.DiagonalLeft, DiagonalRight = o.DiagonalRight };
            Put(t, l, b, e, c);
            if (o?.Top != null) Put(t, l, t, e, new Format { Borders = new Borders { Top = o.Top } });
            if (o?.Bottom != null) Put(b, l, b, e, new Format { Borders = new Borders { Bottom = o.Bottom } });
            if (o?.Left != null) Put(t, l, b, l, new Format { Borders = new Borders { Left = o.Left } });
            if (o?.Right != null) Put(t, e, b, e, new Format { Borders = new Borders { Right = o.Right } });
            if (insideH != null) { Put(t, l, b - 1, e, new Format { Borders = new Borders { Bottom = insideH.Clone() } }); Put(t + 1, l, b, e, new Format { Borders = new Borders { Top = insideH.Clone() } }); }
            if (insideV != null) { Put(t, l, b, e - 1, new Format { Borders = new Borders { Right = insideV.Clone() } }); Put(t, l + 1, b, e, new Format { Borders = new Borders { Left = insideV.Clone() } }); }
            Modified();
            return true;
        }
        public static bool GetSelectionFormat(out Format f)
        {
            f = CellFormat(ActiveRange.ActiveCell);
            (f.Alignment ??= new Alignment()).Merge = IsSelectionMerged();
            return true;
        }
        public static void GetSelectionAndMergeFormat(ref Format f) => GetSelectionFormat(out f);
        public static void CollectBorders(ref Borders outside, ref Border insideH, ref Border insideV, ref bool hasInsideH, ref bool hasInsideV)
        {
            Borders first = CellFormat(ActiveRange.TopLeft).Borders, last = CellFormat(ActiveRange.BottomRight).Borders;
            outside = new Borders { Top = first?.Top, Left = first?.Left, Bottom = last?.Bottom, Right = last?.Right, DiagonalLeft = first?.DiagonalLeft, DiagonalRight = first?.DiagonalRight };
            hasInsideH = ActiveRange.RowsCount > 1;
            hasInsideV = ActiveRange.ColumnsCount > 1;
            insideH = hasInsideH ? first?.Bottom : null;
            insideV = hasInsideV ? first?.Right : null;
        }
        public static bool ChangeDecimalPlacesOfSelection(int delta) => false;
        public static string GetPreviewForNumberFormatAndActiveCell(NumberFormat f) =>
            double.TryParse(FormulaText, out var v) ? NumberFormat.FormatNumber(v, f) : FormulaText;
        public static bool CanApplyCellStyle() => hasDocument;
        public static void ApplyCellStyle(BuiltInStyle style) { }
        public static BuiltInStyle GetActiveCellPredefinedStyleId() => BuiltInStyle.BuiltInStyle_Normal;
        public static bool IsInFormatPainterMode() => painterFormat != null;

        // ---- previews (the stand-in draws nothing) ----
        public static ImageSource GetPreviewForBuiltinCellStyle(System.Windows.Size size, BuiltInStyle style, double dpiX, double dpiY, bool rtl) => null;
        public static ImageSource GetPreviewForConditionalFormat(System.Windows.Size size, ConditionalFormatData data, double dpiX, double dpiY, bool rtl) => null;
        public static ImageSource GetPreviewForTableStyle(System.Windows.Size size, string style, double dpiX, double dpiY, StTableProperties props) => null;
        public static ImageSource GetPreviewForPivotTableStyle(System.Windows.Size size, string style, double dpiX, double dpiY, PivotStyleUIData data, PivotGrandTotalsUIData totals) => null;
        public static ImageSource GeneratePreviewForHFSection(int part, HeaderFooterUISection section, int width, int height, int dpiX, int dpiY) => null;
        public static ImageSource GetPreviewOfPage(int page, double width, double height, System.Windows.Point topLeft, double scale, int dpiX, int dpiY) => null;

        // ---- comments and hyperlinks ----
        public static bool CanSetComment() => hasDocument && Act.Protection?.Objects != false;
        public static void GetComment(out string text, out string author)
        {
            Act.Comments.TryGetValue((ActiveRange.ActiveCell.Row, ActiveRange.ActiveCell.Col), out var c);
            text = c.Text;
            author = c.Author;
        }
        public static void GetComment(CellAddress cell, ref string author, ref string text)
        {
            if (Act.Comments.TryGetValue((cell.Row, cell.Col), out var c)) { author = c.Author; text = c.Text; }
        }
        public static void SetComment(CellAddress cell, string text, string author)
        {
            if (string.IsNullOrEmpty(text)) Act.Comments.Remove((cell.Row, cell.Col));
            else Act.Comments[(cell.Row, cell.Col)] = (author, text);
            Modified();
        }
        public static bool CanSetHyperlink() => hasDocument && Act.Protection?.InsertHyperlinks != false;
        public static bool CanEditHyperlink() => Act.Links.ContainsKey((ActiveRange.ActiveCell.Row, ActiveRange.ActiveCell.Col));
        public static bool ContainsHyperlinks() => Act.Links.Keys.Any(k => ActiveRange.Contains(k.Item1, k.Item2));
        public static bool GetHyperlink(out HyperlinkProperties hp) => GetHyperlink(ActiveRange.ActiveCell, out hp);
        public static bool GetHyperlink(CellAddress cell, out HyperlinkProperties hp)
        {
            hp = Act.Links.TryGetValue((cell.Row, cell.Col), out var h) ? h.Clone() : null;
            return hp != null;
        }
        public static void SetHyperlink(HyperlinkProperties hp)
        {
            var c = (ActiveRange.ActiveCell.Row, ActiveRange.ActiveCell.Col);
            Act.Links[c] = hp.Clone();
            if (!Act.Cells.ContainsKey(c) && !string.IsNullOrEmpty(hp.DisplayString)) Act.Cells[c] = hp.DisplayString;
            Modified();
        }
        public static bool GetShapeHyperlink(int shapeId, out HyperlinkProperties hp)
        {
            hp = null;
            return false;
        }
    }
}
