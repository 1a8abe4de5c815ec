// Stand-in for the spreadsheet engine interop (ExcelLibInterop): cell format data; an unset part is null and means "mixed or unchanged".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace ExcelLibInterop
{
    public class Format
    {
        // The set parts by name, so that comparing formats reads only the parts they have.
        readonly Dictionary<string, object> parts = new Dictionary<string, object>();
        T Get<T>([CallerMemberName] string name = null) => parts.TryGetValue(name, out var v) ? (T)v : default;
        void Set(object value, [CallerMemberName] string name = null) { if (value == null) parts.Remove(name); else parts[name] = value; }

        public Font Font { get => Get<Font>(); set => Set(value); }
        public Alignment Alignment { get => Get<Alignment>(); set => Set(value); }
        public Borders Borders { get => Get<Borders>(); set => Set(value); }
        public Pattern Pattern { get => Get<Pattern>(); set => Set(value); }
        public Protection Protection { get => Get<Protection>(); set => Set(value); }
        public NumberFormat NumberFormat { get => Get<NumberFormat>(); set => Set(value); }

        // Formats are data: two are equal when they set the same parts to the same values.
        public override bool Equals(object obj) => obj is Format f && parts.Count == f.parts.Count && parts.All(p => f.parts.TryGetValue(p.Key, out var v) && Same(p.Value, v));
        public override int GetHashCode() => parts.Count;
        static bool Same(object a, object b) => ReferenceEquals(a, b) || a != null && b != null
            && (a is string || a.GetType().IsValueType ? a.Equals(b)
                : a.GetType() == b.GetType() && a.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).All(p => Same(p.GetValue(a), p.GetValue(b))));

        public Format Clone() => new Format
        {
            Font = Font?.Clone(), Alignment = Alignment?.Clone(), Borders = Borders?.Clone(),
            Pattern = Pattern?.Clone(), Protection = Protection?.Clone(), NumberFormat = NumberFormat?.Clone()
        };

        // Copies every set part of f over this format (the engine's "apply to selection").
        internal void Apply(Format f)
        {
            if (f == null) return;
            Font = Merge(Font, f.Font);
            if (f.Font?.Underline == true) Font.DoubleUnderline = false;
            if (f.Font?.DoubleUnderline == true) Font.Underline = false;
            Alignment = Merge(Alignment, f.Alignment);
            Pattern = Merge(Pattern, f.Pattern);
            Protection = Merge(Protection, f.Protection);
            if (f.NumberFormat != null) NumberFormat = f.NumberFormat.Clone();
            if (f.Borders != null)
            {
                Borders ??= new Borders();
                foreach (var p in typeof(Borders).GetProperties())
                    if (p.GetValue(f.Borders) is Border b) p.SetValue(Borders, Merge((Border)p.GetValue(Borders), b));
            }
        }

        internal static T Merge<T>(T dst, T src) where T : class, new()
        {
            if (src == null) return dst;
            dst ??= new T();
            foreach (var p in typeof(T).GetProperties())
            {
                var v = p.GetValue(src);
                if (v != null) p.SetValue(dst, v);
            }
            return dst;
        }
    }

    public class Font
    {
        public string Name { get; set; }
        public double? Size { get; set; }
        public bool? Bold { get; set; }
        public bool? Italic { get; set; }
        public bool? Underline { get; set; }
        public bool? DoubleUnderline { get; set; }
        public EFontUnderline? UnderlineKind { get; set; }
        public bool? Strikethrough { get; set; }
        public bool? Outline { get; set; }
        public bool? Shadow { get; set; }
        public EFontVertAlign? VerticalAlign { get; set; }
        public Color? Color { get; set; }
        public byte? ColorIndex { get; set; }
        public byte? Charset { get; set; }
        public int? Weight { get; set; }
        public int? Scheme { get; set; }
        public Font Clone() => (Font)MemberwiseClone();
    }

    public class Alignment
    {
        public EAlignHor? Horizontal { get; set; }
        public EAlignVert? Vertical { get; set; }
        public EAlignTextDir? Direction { get; set; }
        public int? Angle { get; set; }
        public uint? Indent { get; set; }
        public bool? Wrap { get; set; }
        public bool? ShrinkToFit { get; set; }
        public bool? Justify { get; set; }
        public bool? VerticalText { get; set; }
        public bool? Merge { get; set; }
        public Alignment Clone() => (Alignment)MemberwiseClone();
    }

    public class Border
    {
        public EBorderStyle? Style { get; set; }
        public EBorderWeight? Weight { get; set; }
        public Color? Color { get; set; }
        public Border Clone() => (Border)MemberwiseClone();
    }

    public class Borders
    {
        public Border Left { get; set; }
        public Border Top { get; set; }
        public Border Right { get; set; }
        public Border Bottom { get; set; }
        public Border DiagonalLeft { get; set; }
        public Border DiagonalRight { get; set; }
        public Borders Clone() => new Borders
        {
            Left = Left?.Clone(), Top = Top?.Clone(), Right = Right?.Clone(), Bottom = Bottom?.Clone(),
            DiagonalLeft = DiagonalLeft?.Clone(), DiagonalRight = DiagonalRight?.Clone()
        };
    }

    public class Pattern
    {
        public EPatternType? Type { get; set; }
        public Color? ForeColor { get; set; }
        public Color? BackColor { get; set; }
        public Pattern Clone() => (Pattern)MemberwiseClone();
    }

    public class Protection
    {
        public bool? Locked { get; set; }
        public bool? FormulaHidden { get; set; }
        public Protection Clone() => (Protection)MemberwiseClone();
    }

    public class NumberFormatUIData
    {
        public int? DecimalPlaces { get; set; }
        public bool? HasThousandsSeparator { get; set; }
        public bool? IsNegativeInRed { get; set; }
        public bool? IsTime { get; set; }
        public string CurrencyString { get; set; }
        public int? Locale { get; set; }
        internal NumberFormatUIData Clone() => (NumberFormatUIData)MemberwiseClone();
    }

    public struct FormatTypeTraits
    {
        public bool supportsPrecision { get; set; }
        public bool supports1000 { get; set; }
        public bool supportsNegativeVariants { get; set; }
        public bool supportsCurrencySymbol { get; set; }
        public bool supportsLocales { get; set; }
        public bool supportsVariations { get; set; }
    }

    public class NumberFormat
    {
        public EFormatTypes Type { get; set; }
        public string Pattern { get; set; }
        public NumberFormatUIData UIData { get; set; } = new NumberFormatUIData();

        public NumberFormat Clone()
        {
            var n = (NumberFormat)MemberwiseClone();
            n.UIData = UIData?.Clone();
            return n;
        }

        static string Digits(int dec) => dec > 0 ? "." + new string('0', dec) : "";
        static NumberFormat Make(EFormatTypes t, string p, int? dec = null) => new NumberFormat { Type = t, Pattern = p, UIData = { DecimalPlaces = dec } };
        static string Symbol(int lcid) { try { return new CultureInfo(lcid).NumberFormat.CurrencySymbol; } catch (CultureNotFoundException) { return CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol; } }
        static NumberFormat Money(EFormatTypes t, string sym, int lcid, int dec, int neg)
        {
            var f = Make(t, "\"" + sym + "\"#,##0" + Digits(dec), dec);
            f.UIData.CurrencyString = sym;
            f.UIData.Locale = lcid;
            f.UIData.IsNegativeInRed = (neg & 1) == 1;
            f.Pattern = Negative(f.Pattern, neg);
            return f;
        }
        // The negative-number variants: the odd ones red; by pairs a negative shows as -1234.10 (the red one without its sign),
        // (1234.10), 1234.10- and - 1234.10.
        static string Negative(string p, int neg) => neg <= 0 ? p : p + (neg / 2 == 1 ? "_)" : "") + ";" + ((neg & 1) == 1 ? "[Red]" : "")
            + (neg / 2) switch { 0 => (neg & 1) == 1 ? p : "-" + p, 1 => "(" + p + ")", 2 => p + "-", _ => "- " + p };

        public static NumberFormat General() => Make(EFormatTypes.FMT_GENERAL, "General");
        public static NumberFormat Text() => Make(EFormatTypes.FMT_TEXT, "@");
        public static NumberFormat Number(int dec, bool thousands, int neg)
        {
            var f = Make(EFormatTypes.FMT_NUMBER, Negative((thousands ? "#,##0" : "0") + Digits(dec), neg), dec);
            f.UIData.HasThousandsSeparator = thousands;
            f.UIData.IsNegativeInRed = (neg & 1) == 1;
            return f;
        }
        public static NumberFormat Currency(int lcid, int dec, int neg) => Money(EFormatTypes.FMT_CURRENCY, Symbol(lcid), lcid, dec, neg);
        public static NumberFormat Currency(string symbol, int dec, int neg) => Money(EFormatTypes.FMT_CURRENCY, symbol, 0, dec, neg);
        public static NumberFormat Accounting(int lcid, int dec) => Money(EFormatTypes.FMT_ACCOUNTING, Symbol(lcid), lcid, dec, 0);
        public static NumberFormat Accounting(string symbol, int dec) => Money(EFormatTypes.FMT_ACCOUNTING, symbol, 0, dec, 0);
        public static NumberFormat Date() => Date(null);
        public static NumberFormat Date(string pattern) => Make(EFormatTypes.FMT_DATE, string.IsNullOrEmpty(pattern) ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern : pattern);
        public static NumberFormat Time() => Time(null);
        public static NumberFormat Time(string pattern)
        {
            var f = Make(EFormatTypes.FMT_DATE, pattern ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Replace("tt", "AM/PM"));
            f.UIData.IsTime = true;
            return f;
        }
        public static NumberFormat Percentage(int dec) => Make(EFormatTypes.FMT_PERCENTAGE, "0" + Digits(dec) + "%", dec);
        public static NumberFormat Scientific(int dec) => Make(EFormatTypes.FMT_SCIENTIFIC, "0" + Digits(dec) + "E+00", dec);
        public static NumberFormat Fraction(string pattern) => Make(EFormatTypes.FMT_FRACTION, pattern);
        public static NumberFormat Special(string pattern) => Make(EFormatTypes.FMT_SPECIAL, pattern);

        public static FormatTypeTraits TypeTraits(EFormatTypes t) => new FormatTypeTraits
        {
            supportsPrecision = t is EFormatTypes.FMT_NUMBER or EFormatTypes.FMT_CURRENCY or EFormatTypes.FMT_ACCOUNTING or EFormatTypes.FMT_PERCENTAGE or EFormatTypes.FMT_SCIENTIFIC,
            supports1000 = t == EFormatTypes.FMT_NUMBER,
            supportsNegativeVariants = t is EFormatTypes.FMT_NUMBER or EFormatTypes.FMT_CURRENCY,
            supportsCurrencySymbol = t is EFormatTypes.FMT_CURRENCY or EFormatTypes.FMT_ACCOUNTING,
            supportsLocales = t is EFormatTypes.FMT_CURRENCY or EFormatTypes.FMT_ACCOUNTING or EFormatTypes.FMT_DATE,
            supportsVariations = t is EFormatTypes.FMT_DATE or EFormatTypes.FMT_FRACTION or EFormatTypes.FMT_SPECIAL or EFormatTypes.FMT_CUSTOM,
        };

        static CultureInfo Culture(int lcid) { try { return new CultureInfo(lcid); } catch (CultureNotFoundException) { return CultureInfo.CurrentCulture; } }
        public static string[] PredefinedDateFormats(int lcid) => Culture(lcid).DateTimeFormat.GetAllDateTimePatterns('d');
        // .NET's "tt" is the format code's AM/PM.
        public static string[] PredefinedTimeFormats(int lcid) => Culture(lcid).DateTimeFormat.GetAllDateTimePatterns('t').Select(p => p.Replace("tt", "AM/PM")).ToArray();
        public static string[] PredefinedFractionFormats() => new[] { "# ?/?", "# ??/??", "# ???/???", "# ?/2", "# ?/4", "# ?/8", "# ??/16", "# ?/10", "# ??/100" };
        public static string[] PredefinedSpecialFormats(int lcid) => new[] { "00000", "00000-0000", "[<=9999999]###-####;(###) ###-####", "000-00-0000" };
        public static string[] CustomFormats() => new[]
        {
            "General", "0", "0.00", "#,##0", "#,##0.00", "#,##0_);(#,##0)", "#,##0.00_);[Red](#,##0.00)", "0%", "0.00%", "0.00E+00", "# ?/?", "# ??/??",
            "m/d/yyyy", "d-mmm-yy", "d-mmm", "mmm-yy", "h:mm AM/PM", "h:mm:ss AM/PM", "h:mm", "h:mm:ss", "m/d/yyyy h:mm", "mm:ss", "[h]:mm:ss", "@"
        };
        public List<int> SupportedLocales() => new List<int> { CultureInfo.CurrentCulture.LCID };

        // Applies the format code: the section by sign (or by a [<=n] condition; a text section is passed over), date and time
        // letters over the serial date, else digits, decimals, thousands, percent and exponent through .NET's custom numeric
        // format, which reads them alike. Quoted and escaped text is kept, a colour is dropped, _x leaves a space.
        public static string FormatNumber(double value, NumberFormat f)
        {
            var sections = Regex.Split(f?.Pattern ?? "", ";(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Where(s => !s.Contains('@')).Take(3).ToArray();
            if (sections.Length == 0 || sections[0] == "" || sections[0].Equals("General", StringComparison.OrdinalIgnoreCase)) return value.ToString(CultureInfo.CurrentCulture);
            var c = Regex.Match(sections[0], @"\[(<=|>=|<>|<|>|=)(-?[\d.]+)\]");
            double n = c.Success ? double.Parse(c.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
            int i = !c.Success ? (value < 0 ? 1 : value == 0 ? 2 : 0)
                : (c.Groups[1].Value switch { "<=" => value <= n, ">=" => value >= n, "<>" => value != n, "<" => value < n, ">" => value > n, _ => value == n }) ? 0 : 1;
            if (i >= sections.Length) i = 0;
            else if (i == 1 && !c.Success) value = -value;
            var t = Regex.Matches(sections[i], "\"[^\"]*\"|\\\\.|[_*].|\\[[^\\]]*\\]|am/pm|a/p|([ymdhs])\\1*|.", RegexOptions.IgnoreCase).Select(m => m.Value).ToList();
            bool IsDate(string x) => Regex.IsMatch(x, @"^(\[[hms]+\]|[ymdhs]+)$", RegexOptions.IgnoreCase);
            string Text(string x) => x[0] == '_' ? " " : x[0] is '*' or '[' ? "" : x;
            if (!t.Any(IsDate))
            {
                try { return value.ToString(string.Concat(t.Select(Text)), CultureInfo.CurrentCulture); }
                catch (FormatException) { return value.ToString(CultureInfo.CurrentCulture); }
            }
            if (value < 0 || value >= 2958466) return new string('#', 8);
            var d = DateTime.FromOADate(value);
            var dtf = CultureInfo.CurrentCulture.DateTimeFormat;
            bool AmPm(string x) => x.Equals("AM/PM", StringComparison.OrdinalIgnoreCase) || x.Equals("A/P", StringComparison.OrdinalIgnoreCase);
            string Near(int k, int step) { for (; k >= 0 && k < t.Count; k += step) if (IsDate(t[k])) return t[k].ToLowerInvariant().TrimStart('['); return ""; }
            string Part(string x, int k)
            {
                string l = x.ToLowerInvariant(), two = l.Length == 1 ? "0" : "00";
                if (AmPm(x)) return x.Split('/')[d.Hour < 12 ? 0 : 1];
                if (!IsDate(x)) return x[0] == '"' ? x.Trim('"') : x[0] == '\\' ? x.Substring(1) : Text(x);
                if (l[0] == '[') return Math.Floor(value * (l[1] == 'h' ? 24 : l[1] == 'm' ? 1440 : 86400)).ToString(new string('0', l.Length - 2));
                if (l[0] == 'm' && l.Length < 3 && (Near(k - 1, -1).StartsWith('h') || Near(k + 1, 1).StartsWith('s'))) return d.Minute.ToString(two);
                return (l[0], l.Length) switch
                {
                    ('y', <= 2) => (d.Year % 100).ToString("00"),
                    ('y', _) => d.Year.ToString(),
                    ('m', <= 2) => d.Month.ToString(two),
                    ('m', 3) => dtf.GetAbbreviatedMonthName(d.Month),
                    ('m', 5) => dtf.GetMonthName(d.Month)[..1],
                    ('m', _) => dtf.GetMonthName(d.Month),
                    ('d', <= 2) => d.Day.ToString(two),
                    ('d', 3) => dtf.GetAbbreviatedDayName(d.DayOfWeek),
                    ('d', _) => dtf.GetDayName(d.DayOfWeek),
                    ('h', _) => (t.Any(AmPm) ? (d.Hour + 11) % 12 + 1 : d.Hour).ToString(two),
                    _ => d.Second.ToString(two),
                };
            }
            return string.Concat(t.Select(Part));
        }
        public static double DateValue(string s) => DateTime.TryParse(s, out var d) ? d.Date.ToOADate() : 0;
        public static double TimeValue(string s) => DateTime.TryParse(s, out var d) ? d.TimeOfDay.TotalDays : 0;
    }

    public class FontRun
    {
        public int Pos { get; set; }
        public Font Font { get; set; }
    }
}
