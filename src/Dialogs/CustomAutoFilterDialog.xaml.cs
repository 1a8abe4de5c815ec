/*
 * Custom auto-filter dialog whose OK button reports acceptance by setting DialogResult to true;
 * everything else is left to XAML and its data context.
 */
using System.Windows;
using MobiSystems.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    public partial class CustomAutoFilterDialog : DialogWindow
    {
        #region Constructor

        public CustomAutoFilterDialog()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Event Handlers

        void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        #endregion Event Handlers
    }
}
