/*
 * Shows the tabbed Format Cells dialog for the current selection. CommonInit loads the selection's
 * merged format and gives each page a view model built from it; the number format page is set up
 * from the same format. On OK, a new Format is assembled from the page results and applied to the
 * selection together with inner horizontal and vertical borders. The dialog then closes, and a
 * currency or accounting locale is remembered for the ribbon.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Dialogs;
using MSAppNS;
using Spreadsheet.ViewModels;
using System;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    public partial class FormatCellsDialog : DialogWindow
    {
        /// <summary>
        /// Holds the selection format read in CommonInit; okButton_Click replaces it with a new
        /// Format built from the pages.
        /// </summary>
        private ExcelLibInterop.Format data = null;

        public FormatCellsDialog(int page)
        {
            this.CommonInit();
            // The tab is selected after CommonInit because the tab control exists only once
            // InitializeComponent has run.
            tab_control.SelectedIndex = page;
        }

        private void CommonInit()
        {
            InitializeComponent();

            // Fills data by reference with the format shared by the selected cells; every page
            // view model below starts from this one instance.
            ExcelLibInterop.ExcelLib.GetSelectionAndMergeFormat(ref data);
            FontFormatDialog.DataContext = new Spreadsheet.ViewModels.Dialogs.FontControlViewModel(data, false);
            AlignmentDialog.DataContext = new Spreadsheet.ViewModels.Dialogs.AlignmentControlViewModel(data);
            BorderFormatDialog.DataContext = new Spreadsheet.ViewModels.Dialogs.BordersPageViewModel(data, false);
            FillFormatDialog.DataContext = new Spreadsheet.ViewModels.Dialogs.FillPageViewModel(data);
            ProtectionFormatDialog.DataContext = new Spreadsheet.ViewModels.Dialogs.CellProtectionDialogViewModel(data);

            // The number format page is initialised first, then its cached locales are reset for
            // the selection's format type before that format is assigned.
            this.NumberFormatDialog.InitModal();

            this.NumberFormatDialog.ResetCachedLocales(data.NumberFormat.Type);
            this.NumberFormatDialog.NumberFormat = data.NumberFormat;
        }

        public FormatCellsDialog()
        {
            CommonInit();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Marking the routed event handled stops it from bubbling further.
            e.Handled = true;
        }

        /// <summary>
        /// always have some default border
        /// </summary>
        private void FixBorders(ExcelLibInterop.Format data, ref ExcelLibInterop.Border innerH, ref ExcelLibInterop.Border innerV)
        {
            ExcelLibInterop.Border dummy = new ExcelLibInterop.Border();
            dummy.Style = default(EBorderStyle);
            if (innerH == null)
                innerH = dummy.Clone();
            if (innerV == null)
                innerV = dummy.Clone();

            if (data.Borders == null)
                data.Borders = new ExcelLibInterop.Borders();
            if (data.Borders.Top == null)
                data.Borders.Top = dummy.Clone();
            if (data.Borders.Left == null)
                data.Borders.Left = dummy.Clone();
            if (data.Borders.Right == null)
                data.Borders.Right = dummy.Clone();
            if (data.Borders.Bottom == null)
                data.Borders.Bottom = dummy.Clone();
            if (data.Borders.DiagonalLeft == null)
                data.Borders.DiagonalLeft = dummy.Clone();
            if (data.Borders.DiagonalRight == null)
                data.Borders.DiagonalRight = dummy.Clone();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // A fresh Format is built, so parts whose pages report no change keep the new object's
            // defaults; the number format and borders are copied only when modified.
            data = new ExcelLibInterop.Format();
            data.Font = (FontFormatDialog.DataContext as ViewModels.Dialogs.FontControlViewModel).Result;
            data.Alignment = (AlignmentDialog.DataContext as ViewModels.Dialogs.AlignmentControlViewModel).Result;

            if (NumberFormatDialog.IsModified == true)
            {
                data.NumberFormat = NumberFormatDialog.NumberFormat;
            }

            var borderVm = BorderFormatDialog.DataContext as ViewModels.Dialogs.BordersPageViewModel;

            ExcelLibInterop.Border innerV = null;
            ExcelLibInterop.Border innerH = null;
            // With an unmodified border page, Borders keeps the new Format's default and both
            // inner borders are passed as null.
            if (borderVm.IsModified)
            {
                data.Borders = borderVm.OutsideBorders;
                innerV = borderVm.InnerVBorder;
                innerH = borderVm.InnerHBorder;
            }

            data.Pattern = (FillFormatDialog.DataContext as ViewModels.Dialogs.FillPageViewModel).Result;
            data.Protection = (ProtectionFormatDialog.DataContext as ViewModels.Dialogs.CellProtectionDialogViewModel).GetData();

            // Inner borders are passed separately from data.Borders, which holds the outside
            // borders from the border page.
            ExcelLibInterop.ExcelLib.ApplySelectionFormat(data, innerH, innerV);

            if (data.Alignment != null)
            {
                // When the alignment carries a merge setting, a selection-changed event is raised
                // with both flags true.
                if (data.Alignment.Merge != null)
                {
                    Spreadsheet.EventSources.GlobalControlEvents.OnSelectionChanged(this,
                        new Spreadsheet.EventSources.SelectionChangedEventArgs(true, true));
                }
            }

            Close();

            // This runs after Close and reads the number format page again. Only a modified
            // currency or accounting format with a non-null locale updates the ribbon's last used
            // locale.
            if (NumberFormatDialog.IsModified == true &&
                (NumberFormatDialog.NumberFormat.Type == EFormatTypes.FormatTypeCurrency ||
                NumberFormatDialog.NumberFormat.Type == EFormatTypes.FormatTypeAccounting
                ))
            {
                var locale = NumberFormatDialog.NumberFormat.UIData.Locale;
                if (locale != null)
                {
                    // Save changed number format, so it will be used in future
                    ViewModelsFactory.NumberFormatRibbonViewModel.LastUsedLocale = (int)locale;
                }
            }

            e.Handled = true;
        }

        public static int ActivePage
        {
            get; set;
        }
    }
}
