/*
 * Shows a modal number-format editor preset to an accounting format for the given locale. On OK it
 * wraps the chosen number format in a new Format that callers read through the Format property.
 * Confirming an accounting or currency format also records its locale as the ribbon's last used
 * locale.
 */
using MobiSystems.Wpf.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.ViewModels;
using ExcelLibInterop;
using Spreadsheet.ViewModels.Bindables;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for MoreAccountingFormatsDialog.xaml
    /// </summary>
    public partial class MoreAccountingFormatsDialog : DialogWindow
    {
        /// <summary>
        /// Stays null until OK is pressed, so a cancelled or closed dialog exposes a null Format.
        /// </summary>
        ExcelLibInterop.Format data = null;

        public MoreAccountingFormatsDialog(int locale)
        {
            this.InitializeComponent();
            // InitModal must run before the NumberFormat assignment, because it creates the view
            // model that the setter writes to.
            NumberFormatDialog.InitModal();
            NumberFormatDialog.NumberFormat = ExcelLibInterop.NumberFormat.Accounting(locale, 2);
        }

        internal Format Format
        {
            get
            {
                return data;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            data = new ExcelLibInterop.Format();
            data.NumberFormat = NumberFormatDialog.NumberFormat;

            if (NumberFormatDialog.NumberFormat.Type == EFormatTypes.Accounting ||
                NumberFormatDialog.NumberFormat.Type == EFormatTypes.Currency)
            {
                int? loc = NumberFormatDialog.NumberFormat.UIData.Locale;
                if (loc != null)
                {
                    ViewModelsFactory.NumberFormatRibbonViewModel.LastUsedLocale = loc.Value;
                }
            }

            this.DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
