/*
 * Data bars dialog whose code-behind only loads its XAML and, on OK, sets DialogResult to true so
 * the caller sees acceptance.
 */
using System.Windows;
using System.Windows.Controls;
using MobiSystems.Wpf.Controls;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Services;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for DataBarsDialog.xaml
    /// </summary>
    public partial class DataBarsDialog : DialogWindow
    {
        #region Constructor

        public DataBarsDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
               
        #endregion

    }
}
