/*
 * Code-behind that only calls InitializeComponent, so the control's content and behavior come from
 * its XAML.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NumberFormatLocaleControl.xaml
    /// </summary>
    public partial class NumberFormatLocaleControl : UserControl
    {
        public NumberFormatLocaleControl()
        {
            this.InitializeComponent();
        }
    }

   
   
}
