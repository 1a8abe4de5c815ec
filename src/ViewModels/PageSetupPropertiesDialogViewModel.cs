using System;
using System.ComponentModel;
using System.Linq;
using ExcelLibInterop;
using MSAppNS;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The Page Setup dialog's model. It edits the options it is given (the callers pass a clone)
    /// and reports which groups differ from the options it was opened with.
    /// </summary>
    public class PageSetupPropertiesDialogViewModel : PrintViewModelBase
    {
        private readonly PageSetupUIOptions options;
        private readonly PageSetupUIOptions original;

        public PageSetupPropertiesDialogViewModel(PageSetupUIOptions options, bool canPrintScale, BindingList<PrinterPageSizes> paperSizes)
        {
            this.options = options;
            original = options.Clone();
            CanPrintScale = canPrintScale;
            PaperSizes = paperSizes;
            HeaderFooter = new PageSetupHeaderFooterViewModel(options);
        }

        /// <summary>The Header/Footer tab's model, editing the same options.</summary>
        public PageSetupHeaderFooterViewModel HeaderFooter { get; }

        /// <summary>The tab shown: 0 = Page, 1 = Margins, 2 = Header/Footer, 3 = Sheet.</summary>
        public int ActivePage { get; set; }

        public bool CanPrintScale { get; }

        /// <summary>Null when no printer was found.</summary>
        public BindingList<PrinterPageSizes> PaperSizes { get; }

        /// <summary>
        /// The listed paper of the options' kind. Picking one drops a custom width and height, as
        /// the ribbon's paper size menu does.
        /// </summary>
        public PrinterPageSizes SelectedPaperSize
        {
            get => PaperSizes?.FirstOrDefault(p => (uint)p.Kind == options.PageSetup.PaperSize);
            set
            {
                if (value != null)
                {
                    options.PageSetup.PaperSize = (uint)value.Kind;
                    options.PageSetup.PaperWidth = null;
                    options.PageSetup.PaperHeight = null;
                    RaisePaperChanged();
                }
            }
        }

        /// <summary>
        /// In inches; a changed width or height makes the paper a custom size (paper 0).
        /// </summary>
        public double PaperWidth
        {
            get => options.PageSetup.PaperWidth ?? SelectedPaperSize?.Width.Value ?? 0;
            set { if (value != PaperWidth) SetCustomPaperSize(value, PaperHeight); }
        }

        public double PaperHeight
        {
            get => options.PageSetup.PaperHeight ?? SelectedPaperSize?.Height.Value ?? 0;
            set { if (value != PaperHeight) SetCustomPaperSize(PaperWidth, value); }
        }

        private void SetCustomPaperSize(double width, double height)
        {
            options.PageSetup.PaperSize = 0;
            options.PageSetup.PaperWidth = width;
            options.PageSetup.PaperHeight = height;
            RaisePaperChanged();
        }

        private void RaisePaperChanged()
        {
            RaisePropertyChanged(nameof(SelectedPaperSize));
            RaisePropertyChanged(nameof(PaperWidth));
            RaisePropertyChanged(nameof(PaperHeight));
        }

        public bool IsPortrait
        {
            get => options.PageSetup.Orientation == Orientation.Portrait;
            set
            {
                // The two buttons act as a choice of one: a click on the checked one changes nothing.
                if (value)
                    options.PageSetup.Orientation = Orientation.Portrait;
                RaisePropertyChanged(nameof(IsPortrait));
                RaisePropertyChanged(nameof(IsLandscape));
            }
        }

        public bool IsLandscape
        {
            get => !IsPortrait;
            set
            {
                if (value)
                    options.PageSetup.Orientation = Orientation.Landscape;
                RaisePropertyChanged(nameof(IsPortrait));
                RaisePropertyChanged(nameof(IsLandscape));
            }
        }

        /// <summary>
        /// Fit to FitToWidth pages wide by FitToHeight tall (0 = any number) instead of ScalePercent.
        /// </summary>
        public bool IsFitToPage
        {
            get => options.PageSetupPr.FitToPage;
            set { options.PageSetupPr.FitToPage = value; RaisePropertyChanged(nameof(IsFitToPage)); }
        }

        /// <summary>The options' Scale as a percentage: Scale 1.0 is 100.</summary>
        public int ScalePercent
        {
            get => (int)Math.Round(options.PageSetup.Scale * 100);
            set { options.PageSetup.Scale = value / 100.0; RaisePropertyChanged(nameof(ScalePercent)); }
        }

        public uint FitToWidth
        {
            get => options.PageSetup.FitToWidth;
            set { options.PageSetup.FitToWidth = value; RaisePropertyChanged(nameof(FitToWidth)); }
        }

        public uint FitToHeight
        {
            get => options.PageSetup.FitToHeight;
            set { options.PageSetup.FitToHeight = value; RaisePropertyChanged(nameof(FitToHeight)); }
        }

        /// <summary>The margins, in inches.</summary>
        public double MarginTop
        {
            get => options.Margins.T;
            set { options.Margins.T = value; RaisePropertyChanged(nameof(MarginTop)); }
        }

        public double MarginLeft
        {
            get => options.Margins.L;
            set { options.Margins.L = value; RaisePropertyChanged(nameof(MarginLeft)); }
        }

        public double MarginRight
        {
            get => options.Margins.R;
            set { options.Margins.R = value; RaisePropertyChanged(nameof(MarginRight)); }
        }

        public double MarginBottom
        {
            get => options.Margins.B;
            set { options.Margins.B = value; RaisePropertyChanged(nameof(MarginBottom)); }
        }

        public double MarginHeader
        {
            get => options.Margins.Header;
            set { options.Margins.Header = value; RaisePropertyChanged(nameof(MarginHeader)); }
        }

        public double MarginFooter
        {
            get => options.Margins.Footer;
            set { options.Margins.Footer = value; RaisePropertyChanged(nameof(MarginFooter)); }
        }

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

        public bool IsMarginsChanged => !options.Margins.ValueEquals(original.Margins);

        public bool IsScalingChanged =>
            options.PageSetupPr.FitToPage != original.PageSetupPr.FitToPage
            || options.PageSetup.FitToWidth != original.PageSetup.FitToWidth
            || options.PageSetup.FitToHeight != original.PageSetup.FitToHeight
            || options.PageSetup.Scale != original.PageSetup.Scale;

        /// <summary>A custom size (paper 0) with both dimensions set that differ from the opening ones.</summary>
        public bool IsCustomPageSizeChanged =>
            options.PageSetup.PaperSize == 0 && options.PageSetup.PaperWidth.HasValue && options.PageSetup.PaperHeight.HasValue
            && (options.PageSetup.PaperWidth != original.PageSetup.PaperWidth || options.PageSetup.PaperHeight != original.PageSetup.PaperHeight);

        public PageSetupUIOptions GetOptions() => options;
    }
}
