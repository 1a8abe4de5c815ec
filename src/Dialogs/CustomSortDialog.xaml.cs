/*
 * Custom sort dialog that accepts only after its CustomSortDialogViewModel reports the entered
 * data valid.
 */
using System.Windows;
using System.Windows.Controls;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.ViewModels.Dialogs;

namespace Spreadsheet.Dialogs
{
    public partial class CustomSortDialog : DialogWindow
    {
        #region Constructor

        public CustomSortDialog()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Event Handlers

        /// <summary>
        /// The view model must be a CustomSortDialogViewModel. When ValidateData fails,
        /// DialogResult stays unset and the dialog remains open.
        /// </summary>
        void okButton_Click(object sender, RoutedEventArgs e)
        {
            if ((DataContext as CustomSortDialogViewModel).ValidateData() == true)
            {
                this.DialogResult = true;
            }
        }

        #endregion Event Handlers
    }
}
