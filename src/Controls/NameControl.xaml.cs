using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NameControl.xaml
    /// </summary>
    public partial class NameControl : UserControl
    {
        /// <summary>
        /// All content comes from NameControl.xaml; this only loads it.
        /// </summary>
        public NameControl()
        {
            this.InitializeComponent();
           
        }
    }

   
   
}
