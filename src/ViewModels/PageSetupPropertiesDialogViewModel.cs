using System.ComponentModel;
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
        }

        /// <summary>The tab shown: 0 = Page, 1 = Margins, 2 = Header/Footer, 3 = Sheet.</summary>
        public int ActivePage { get; set; }

        public bool CanPrintScale { get; }

        /// <summary>Null when no printer was found.</summary>
        public BindingList<PrinterPageSizes> PaperSizes { get; }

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
