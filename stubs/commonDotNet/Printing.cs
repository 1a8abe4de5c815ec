// Stand-in for the host application framework (commonDotNet): back-stage print page and page setup view models; paper sizes come from the default printer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ExcelLibInterop;
using MobiSystems.MeasureTypes;
using OfficeSuite.Localization;

namespace MSAppNS
{
    public enum PrintWhatEnum { Auto }

    public class FileMenuComboBoxItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>Margins in millimetres.</summary>
    public class FileMenuPrintMarginItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public double Header { get; set; }
        public double Footer { get; set; }

        public bool SameValues(FileMenuPrintMarginItem m)
            => m != null && Left == m.Left && Top == m.Top && Right == m.Right && Bottom == m.Bottom && Header == m.Header && Footer == m.Footer;
    }

    public class PrinterPageSizes
    {
        public PrinterPageSizes() { }

        public PrinterPageSizes(PaperSize paperSize)
        {
            PaperName = paperSize.PaperName;
            Kind = paperSize.Kind;
            Width = new Inches(paperSize.Width / 100.0);
            Height = new Inches(paperSize.Height / 100.0);
        }

        public string PaperName { get; set; }
        public PaperKind Kind { get; set; }
        public Inches Width { get; set; }
        public Inches Height { get; set; }

        public bool Equals(Inches width, Inches height)
            => Math.Abs(Width.Value - width.Value) < 0.01 && Math.Abs(Height.Value - height.Value) < 0.01;

        public override string ToString() => PaperName;

        /// <summary>The default printer's paper sizes; empty when there is no printer.</summary>
        public static BindingList<PrinterPageSizes> FromPrinter(PrinterSettings printer)
            => new BindingList<PrinterPageSizes>(printer.IsValid ? printer.PaperSizes.Cast<PaperSize>().Select(p => new PrinterPageSizes(p)).ToList() : new List<PrinterPageSizes>());
    }

    public static class PaperKindExtensions
    {
        public static string ToPageMediaSizeName(this PaperKind kind) => kind.ToString();
    }

    public static class MeasureUnitsManager
    {
        static bool isMetric = System.Globalization.RegionInfo.CurrentRegion.IsMetric;

        public static event EventHandler MeasureUnitChanged;

        /// <summary>Formats a length given in inches in the current unit.</summary>
        public static string Format(double inches) => isMetric ? $"{inches * 2.54:0.##} cm" : $"{inches:0.##}\"";
    }

    public abstract class PrintViewModelBase : Prism.Mvvm.BindableBase
    {
        protected void NotifyPropertyChanged(string name) => RaisePropertyChanged(name);
    }

    /// <summary>Back-stage print page: page size, orientation, margins and preview paging.</summary>
    public class FileMenuPrintViewModel : PrintViewModelBase
    {
        PrinterPageSizes pageSize;
        int? orientation;
        FileMenuPrintMarginItem selectedMargin;
        PrinterSettings printer;
        int previewPage;
        double zoom = 1.0;

        public event EventHandler Activated;

        public PrinterSettings Printer
        {
            get => printer;
            set { printer = value; NotifyPropertyChanged(nameof(Printer)); }
        }

        public BindingList<PrinterPageSizes> PageSizes { get; protected set; }
        public BindingList<FileMenuPrintMarginItem> MarginItems { get; protected set; }
        public FileMenuPrintMarginItem CustomMargin { get; protected set; }
        public Thickness PrinterPageHardMarginTw { get; protected set; }
        public PrintWhatEnum PrintWhat { get; set; }
        public string PageRangeText { get; set; }
        public List<int> Pages { get; private set; } = new List<int>();

        public PrinterPageSizes PageSize
        {
            get => pageSize;
            set { pageSize = value; NotifyPropertyChanged(nameof(PageSize)); }
        }

        public int? Orientation
        {
            get => orientation;
            set { orientation = value; NotifyPropertyChanged(nameof(Orientation)); }
        }

        public FileMenuPrintMarginItem SelectedMargin
        {
            get => selectedMargin;
            set { selectedMargin = value; NotifyPropertyChanged(nameof(SelectedMargin)); }
        }

        /// <summary>1-based page shown in the preview; PreviewPageIdx is its 0-based index.</summary>
        public int PreviewPage
        {
            get => previewPage;
            set
            {
                previewPage = value;
                NotifyPropertyChanged(nameof(PreviewPage));
                NotifyPropertyChanged(nameof(PreviewPageIdx));
            }
        }

        public int PreviewPageIdx
        {
            get => Math.Max(0, previewPage - 1);
            set => PreviewPage = value + 1;
        }

        public double Zoom
        {
            get => zoom;
            set { zoom = value; NotifyPropertyChanged(nameof(Zoom)); }
        }

        public virtual ICommand Print => new DelegateCommand(p => PrintCore(), p => GetTotalPagesCount > 0);

        protected virtual int GetTotalPagesCount => 0;

        public virtual Task PrintCore() => Task.CompletedTask;

        /// <summary>No document exporter is part of the host stand-in.</summary>
        protected virtual Task Export() => Task.CompletedTask;

        public virtual void BeginInitialization() { }

        public virtual void EndInitialization() { }

        protected virtual void Initialize()
        {
            Printer ??= new PrinterSettings();
            PageSizes ??= PrinterPageSizes.FromPrinter(Printer);
            if (MarginItems == null)
            {
                MarginItems = GetDefaultPageMargins();
                SelectedMargin ??= MarginItems.FirstOrDefault();
            }
        }

        public virtual BindingList<FileMenuPrintMarginItem> GetDefaultPageMargins() => new BindingList<FileMenuPrintMarginItem>();

        public static FileMenuComboBoxItem CreateFileMenuComboBoxItem(string titleKey, string descriptionKey, string icon)
            => new FileMenuComboBoxItem
            {
                Title = LocalizersRegistry.Localize(titleKey),
                Description = descriptionKey == null ? null : LocalizersRegistry.Localize(descriptionKey),
                Icon = icon
            };

        public static FileMenuPrintMarginItem CreateFileMenuPrintMarginItem(double left, double top, double right, double bottom, double header, double footer, string id, string titleKey)
            => new FileMenuPrintMarginItem
            {
                Id = id, Title = LocalizersRegistry.Localize(titleKey),
                Left = left, Top = top, Right = right, Bottom = bottom, Header = header, Footer = footer
            };

        public PrinterPageSizes GetPageSizeByDimensions(Inches width, Inches height) => PageSizes?.FirstOrDefault(p => p.Equals(width, height));

        /// <summary>Shows the given orientation (1 landscape), size and margins; margins matching no listed item become the custom item.</summary>
        public void PageSetup(int orientation, PrinterPageSizes size, FileMenuPrintMarginItem margin)
        {
            Orientation = orientation;
            if (size != null)
                PageSize = size;
            MarginItems ??= GetDefaultPageMargins();
            var match = MarginItems.FirstOrDefault(m => m.SameValues(margin));
            if (match == null)
            {
                ClearCustomMargins(MarginItems);
                CustomMargin = margin;
                MarginItems.Add(margin);
                match = margin;
            }
            SelectedMargin = match;
        }

        public void ClearCustomMargins(BindingList<FileMenuPrintMarginItem> items)
        {
            if (CustomMargin != null)
                items?.Remove(CustomMargin);
            CustomMargin = null;
        }

        public void RedrawPrintPreview(bool sizeChanged) => NotifyPropertyChanged("PreviewImage");

        protected void GeneratePagesToExport()
        {
            Pages = Enumerable.Range(1, Math.Max(0, GetTotalPagesCount)).ToList();
            NotifyPropertyChanged(nameof(Pages));
        }

        public string GetPrintStatusText() => string.Format(LocalizersRegistry.Localize("PrintPreviewStatus"), PreviewPage, GetTotalPagesCount);

        public bool IsPageRangeValid => TryParsePageRanges(PageRangeText, out _);

        /// <summary>The pages typed in PageRangeText ("1-3, 5, 7-"), or null for all pages.</summary>
        public List<PageRange> GetPrintWhatPages() => TryParsePageRanges(PageRangeText, out var ranges) ? ranges : null;

        public void ShowInvalidPageRangeWarrning()
            => MSMessageBox.Show(LocalizersRegistry.Localize("InvalidPageRange"), MSApplication.ApplicationName, MSMessageBoxButton.OK, MSMessageBoxImage.Warning);

        static bool TryParsePageRanges(string text, out List<PageRange> ranges)
        {
            ranges = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            var result = new List<PageRange>();
            foreach (var part in text.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var ends = part.Split('-', StringSplitOptions.TrimEntries);
                if (ends.Length > 2 || !int.TryParse(ends[0], out int from) || from < 1)
                    return false;
                int to = from;
                if (ends.Length == 2 && !(ends[1].Length == 0 ? (to = int.MaxValue) > 0 : int.TryParse(ends[1], out to) && to >= from))
                    return false;
                result.Add(new PageRange(from, to));
            }
            ranges = result;
            return true;
        }

        /// <summary>Sends an XPS file to the default print queue.</summary>
        protected Task PrintXPS(string jobName, string xpsFile, IProgress<float> progress)
            => Task.Run(() =>
            {
                progress?.Report(0);
                using (var server = new LocalPrintServer())
                using (var queue = server.DefaultPrintQueue)
                    queue.AddJob(string.IsNullOrEmpty(jobName) ? MSApplication.ApplicationName : jobName, xpsFile, false);
                progress?.Report(1);
            });
    }

    /// <summary>A paper size entry; sizes are in hundredths of an inch, Tag holds the PaperKind number.</summary>
    public class PageSizeItem : PrintViewModelBase
    {
        bool isChecked;

        public PageSizeItem(string name, double width, double height, PaperKind kind, string toolTip, string description)
        {
            Name = name;
            Width = width;
            Height = height;
            Tag = (int)kind;
            ToolTip = toolTip;
            Description = description;
        }

        public string Name { get; }
        public double Width { get; }
        public double Height { get; }
        public object Tag { get; }
        public string ToolTip { get; }
        public string Description { get; }
        public string SizeText => $"{MeasureUnitsManager.Format(Width / 100)} x {MeasureUnitsManager.Format(Height / 100)}";

        public bool IsChecked
        {
            get => isChecked;
            set { isChecked = value; NotifyPropertyChanged(nameof(IsChecked)); }
        }

        public void MetricsChanged() => NotifyPropertyChanged(nameof(SizeText));
    }

    /// <summary>A margins entry; settings are in inches.</summary>
    public class MarginItem : PrintViewModelBase
    {
        public MarginSettings settings;

        public MarginItem(string name, MarginSettings settings)
        {
            Name = name;
            this.settings = settings;
        }

        public MarginItem(string name, double left, double top, double right, double bottom, double header, double footer)
            : this(name, new MarginSettings(left, top, right, bottom, header, footer)) { }

        public string Name { get; }
        public string Text => $"{MeasureUnitsManager.Format(settings.L)} {MeasureUnitsManager.Format(settings.T)} {MeasureUnitsManager.Format(settings.R)} {MeasureUnitsManager.Format(settings.B)}";

        public void MetricsChanged() => NotifyPropertyChanged(nameof(Text));
    }

    /// <summary>Page setup ribbon/menu model: the page setup options being edited and the printer's paper list.</summary>
    public class PageSetupPropertiesViewModelBase : PrintViewModelBase
    {
        protected PageSetupUIOptions options;
        protected BindingList<PageSizeItem> printer_papers = new BindingList<PageSizeItem>();
        protected PageSizeItem _current_custom_page_size;
        protected PageSizeItem _last_custom_page_size;

        protected PageSetupPropertiesViewModelBase() => InitPrinterPapers();

        public BindingList<PageSizeItem> PrinterPapers => printer_papers;

        public bool IsPrintHeadings
        {
            get => options.PrintOptions.PrintHeadings;
            set { options.PrintOptions.PrintHeadings = value; RaisePropertyChanged(nameof(IsPrintHeadings)); }
        }

        public bool IsPrintGridlines
        {
            get => options.PrintOptions.IsGridlinesSet && options.PrintOptions.PrintGridlines;
            set
            {
                options.PrintOptions.PrintGridlines = value;
                options.PrintOptions.IsGridlinesSet = true;
                RaisePropertyChanged(nameof(IsPrintGridlines));
            }
        }

        /// <summary>Fills the paper list from the default printer; it stays empty without a printer.</summary>
        protected void InitPrinterPapers()
        {
            printer_papers.Clear();
            var printer = new PrinterSettings();
            if (!printer.IsValid)
                return;
            foreach (PaperSize p in printer.PaperSizes)
                printer_papers.Add(new PageSizeItem(p.PaperName, p.Width, p.Height, p.Kind, p.PaperName, null));
        }

        protected Task<BindingList<PrinterPageSizes>> ensure_paper_size_list()
            => Task.Run(() =>
            {
                var printer = new PrinterSettings();
                if (!printer.IsValid)
                    throw new InvalidPrinterException(printer);
                return PrinterPageSizes.FromPrinter(printer);
            });

        /// <summary>Manual page breaks are ignored while the sheet is scaled to fit; says so when that is the case.</summary>
        protected void checkAndInformPageBreaksNotUsed()
        {
            if (options?.PageSetupPr?.FitToPage == true)
                MSMessageBox.Show(LocalizersRegistry.Localize("PageBreaksNotUsedWithFitTo"), MSApplication.ApplicationName, MSMessageBoxButton.OK, MSMessageBoxImage.Warning);
        }
    }
}
