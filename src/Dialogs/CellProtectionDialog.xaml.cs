/*
 * A user control whose content comes entirely from its XAML; the constructor only loads that
 * markup.
 */
using MobiSystems.Wpf.Dialogs;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for CellProtectionDialog.xaml
    /// </summary>
    public partial class CellProtectionDialog : System.Windows.Controls.UserControl
    {
        public CellProtectionDialog()
        {
            InitializeComponent();
        }
    }
}
