/*
 * A dialog window whose content is defined in XAML; OK sets DialogResult to true, which in WPF
 * closes a window shown with ShowDialog.
 */
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Utils;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ColorScalesDialog.xaml
    /// </summary>
    public partial class ColorScalesDialog : DialogWindow
    {
        public ColorScalesDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }


    }
}
