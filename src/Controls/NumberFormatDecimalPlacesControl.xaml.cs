/*
 * Code-behind whose only work is loading the control's XAML layout through InitializeComponent in
 * the constructor.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NumberFormatDecimalPlacesControl.xaml
    /// </summary>
    public partial class NumberFormatDecimalPlacesControl : UserControl
    {
        public NumberFormatDecimalPlacesControl()
        {
            this.InitializeComponent();
        }
    }

   
   
}
