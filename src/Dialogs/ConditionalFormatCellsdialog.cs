/*
 * Edits a Format for a conditional format rule through font, border, fill and number format pages.
 * Each page's view model is built over the same Format object. On OK, only the pages that report
 * IsModified write their result back into that object, and the caller reads it after a true
 * DialogResult.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Dialogs;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ConditionalFormatCellsdialog.xaml
    /// </summary>
    public partial class ConditionalFormatCellsdialog : DialogWindow
    {
        /// <summary>
        /// The Format being edited, changed in place; the parameterless constructor leaves it null.
        /// </summary>
        Format data;
        public ConditionalFormatCellsdialog()
        {
            InitializeComponent();
        }


        public ConditionalFormatCellsdialog(Format data)
        {
            InitializeComponent();
            this.data = data;

            // Borders is filled in before the border page view model is built over data.
            if (this.data.Borders == null)
            {
                this.data.Borders = new ExcelLibInterop.Borders();
            }

            // Alignment is always replaced with a new instance, so any alignment the caller passed
            // in is dropped.
            data.Alignment = new Alignment();

            FontFormatDialog.DataContext = new ViewModels.Dialogs.FontControlViewModel(data, true);
            BorderFormatDialog.DataContext = new ViewModels.Dialogs.BordersPageViewModel(data,true);
            FillFormatDialog.DataContext = new ViewModels.Dialogs.FillPageViewModel(data);

            // InitModal runs before NumberFormat is assigned; the format is assigned only when
            // data has one.
            NumberFormatDialog.InitModal();
            if (data.NumberFormat != null)
                NumberFormatDialog.NumberFormat = data.NumberFormat;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.Dialogs.FontControlViewModel fontControlViewModel= FontFormatDialog.DataContext as ViewModels.Dialogs.FontControlViewModel;
            if (fontControlViewModel.IsModified)
            {
                data.Font = fontControlViewModel.Result;
            }
            if (NumberFormatDialog.IsModified)
            {
                data.NumberFormat = NumberFormatDialog.NumberFormat;
            }
            ViewModels.Dialogs.BordersPageViewModel borderPage = BorderFormatDialog.DataContext as ViewModels.Dialogs.BordersPageViewModel;
            if(borderPage.IsModified)
            {
                // Only the outside borders from the border page are written back.
                data.Borders = borderPage.OutsideBorders;
            }

            ViewModels.Dialogs.FillPageViewModel fillPage = FillFormatDialog.DataContext as ViewModels.Dialogs.FillPageViewModel;
            if (fillPage.IsModified)
            {
                data.Pattern = fillPage.Result;
            }

            this.DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller to ignore data, though pages may already have
            // changed it in place.
            this.DialogResult = false;
        }
    }
}
