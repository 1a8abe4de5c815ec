// Stand-in for the spreadsheet engine interop (ExcelLibInterop): page setup, print and text import/export options (plain data, nothing is printed or parsed).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelLibInterop
{
    public class PageSetupData
    {
        public Orientation Orientation { get; set; }
        // A new page names its paper by kind, as printing counts them (A4 = 9 where the region is metric, else Letter = 1), with no
        // width and height: those are for a custom size (kind 0), and the paper list gives a named kind's size.
        public uint PaperSize { get; set; } = System.Globalization.RegionInfo.CurrentRegion.IsMetric ? 9u : 1u;
        public double? PaperWidth { get; set; }
        public double? PaperHeight { get; set; }
        public double Scale { get; set; } = 1;
        public uint FitToWidth { get; set; } = 1;
        public uint FitToHeight { get; set; } = 1;
        internal PageSetupData Clone() => (PageSetupData)MemberwiseClone();
    }

    public class PageSetupPrData
    {
        public bool FitToPage { get; set; }
    }

    public class PrintOptionsData
    {
        public bool PrintGridlines { get; set; }
        public bool PrintHeadings { get; set; }
        public bool IsGridlinesSet { get; set; }
        internal PrintOptionsData Clone() => (PrintOptionsData)MemberwiseClone();
    }

    public class MarginSettings
    {
        public double L { get; set; }
        public double T { get; set; }
        public double R { get; set; }
        public double B { get; set; }
        public double Header { get; set; }
        public double Footer { get; set; }
        public MarginSettings() { }
        public MarginSettings(double l, double t, double r, double b, double header, double footer) { L = l; T = t; R = r; B = b; Header = header; Footer = footer; }
        public bool ValueEquals(MarginSettings o) => o != null && o.L == L && o.T == T && o.R == R && o.B == B && o.Header == Header && o.Footer == Footer;
        internal MarginSettings Clone() => (MarginSettings)MemberwiseClone();
    }

    public class HeaderFooterUISection
    {
        public string Left { get; set; }
        public string Center { get; set; }
        public string Right { get; set; }
        public Format LeftFormat { get; set; } = new Format();
        public Format CenterFormat { get; set; } = new Format();
        public Format RightFormat { get; set; } = new Format();
        public HeaderFooterUISection Clone() => new HeaderFooterUISection
        {
            Left = Left, Center = Center, Right = Right, LeftFormat = LeftFormat?.Clone(), CenterFormat = CenterFormat?.Clone(), RightFormat = RightFormat?.Clone()
        };
    }

    public class HeaderFooterUI
    {
        public HeaderFooterUISection OddHeader { get; set; } = new HeaderFooterUISection();
        public HeaderFooterUISection OddFooter { get; set; } = new HeaderFooterUISection();
        public HeaderFooterUISection EvenHeader { get; set; } = new HeaderFooterUISection();
        public HeaderFooterUISection EvenFooter { get; set; } = new HeaderFooterUISection();
        public HeaderFooterUISection FirstHeader { get; set; } = new HeaderFooterUISection();
        public HeaderFooterUISection FirstFooter { get; set; } = new HeaderFooterUISection();
        public bool DifferentOddEven { get; set; }
        public bool DifferentFirst { get; set; }
        public bool ScaleWithDoc { get; set; } = true;
        public bool AlignWithMargins { get; set; } = true;
        public Format DefaultFormat { get; set; } = new Format();
        internal HeaderFooterUI Clone() => new HeaderFooterUI
        {
            OddHeader = OddHeader?.Clone(), OddFooter = OddFooter?.Clone(), EvenHeader = EvenHeader?.Clone(), EvenFooter = EvenFooter?.Clone(),
            FirstHeader = FirstHeader?.Clone(), FirstFooter = FirstFooter?.Clone(), DifferentOddEven = DifferentOddEven, DifferentFirst = DifferentFirst,
            ScaleWithDoc = ScaleWithDoc, AlignWithMargins = AlignWithMargins, DefaultFormat = DefaultFormat?.Clone()
        };
    }

    public class PageSetupUIOptions
    {
        public PageSetupData PageSetup { get; set; } = new PageSetupData();
        public PageSetupPrData PageSetupPr { get; set; } = new PageSetupPrData();
        public PrintOptionsData PrintOptions { get; set; } = new PrintOptionsData();
        public MarginSettings Margins { get; set; } = new MarginSettings(0.7, 0.75, 0.7, 0.75, 0.3, 0.3);
        public HeaderFooterUI HeaderFooterUI { get; set; } = new HeaderFooterUI();
        public List<bool> SheetsToPrint { get; set; }
        public List<Tuple<int, int>> PrintRanges { get; set; }
        public bool UseSelection { get; set; }
        public bool IgnorePrintArea { get; set; }
        public bool IsExporting { get; set; }

        public PageSetupUIOptions Clone() => new PageSetupUIOptions
        {
            PageSetup = PageSetup?.Clone(), PageSetupPr = new PageSetupPrData { FitToPage = PageSetupPr?.FitToPage ?? false }, PrintOptions = PrintOptions?.Clone(),
            Margins = Margins?.Clone(), HeaderFooterUI = HeaderFooterUI?.Clone(), SheetsToPrint = SheetsToPrint?.ToList(), PrintRanges = PrintRanges?.ToList(),
            UseSelection = UseSelection, IgnorePrintArea = IgnorePrintArea, IsExporting = IsExporting
        };
    }

    public class TextImportOptions
    {
        public string Encoding { get; set; }
        public bool SplitByDelimiters { get; set; } = true;
        public bool SplitByTabs { get; set; } = true;
        public bool SplitByCommas { get; set; }
        public bool SplitByColons { get; set; }
        public bool SplitBySpaces { get; set; }
        public string CustomDelimiters { get; set; }
        public bool TreatMultipleDelimitersAsOne { get; set; }
        public string TextQualifier { get; set; } = "\"";
        public string DecimalSeparator { get; set; }
        public string ThousandsSeparator { get; set; }
        public bool TrailingMinus { get; set; }
        public bool NegativeInBrackets { get; set; }
        public bool ImportAsTable { get; set; }
        public bool TableAsNewSheet { get; set; }
        public string TableLocation { get; set; }
        public List<int> SplitPositions { get; set; } = new List<int>();
        public List<int> SkippedColumns { get; set; } = new List<int>();
        public Dictionary<int, NumberFormat> NumberFormats { get; set; } = new Dictionary<int, NumberFormat>();
        public List<List<string>> DelimitedPreview { get; set; } = new List<List<string>>();
    }

    public class TextExportOptions
    {
        public string Encoding { get; set; }
        public string ColumnsSeparator { get; set; }
        public string Eol { get; set; }
        public string TextQualifier { get; set; }
        public string DecimalSeparator { get; set; }
        public string ThousandsSeparator { get; set; }
        public List<string> ExportPreview { get; set; } = new List<string>();
    }

    public class QuickTextToColumnsOptions
    {
        public string Delimiters { get; set; }
        public bool DelimitersAsOne { get; set; }
        public List<int> FixedSize { get; set; }
    }
}
