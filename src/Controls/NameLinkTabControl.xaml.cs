/*
 * Code-behind that only loads the control's XAML content through InitializeComponent and adds no
 * behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using MSAppNS;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NameLinkTabControl.xaml
    /// </summary>
    public partial class NameLinkTabControl : UserControl
    {

        public NameLinkTabControl()
        {
            this.InitializeComponent();
        }
    }

   
   
}
