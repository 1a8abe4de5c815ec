using MobiSystems.Wpf.Controls;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ZoomControl.xaml
    /// </summary>
    public partial class ZoomControl : UserControl
    {
        /// <summary>
        /// All behaviour is defined in the markup.
        /// </summary>
        public ZoomControl()
        {
            InitializeComponent();
        }
    }
}
