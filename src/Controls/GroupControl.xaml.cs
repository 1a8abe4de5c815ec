using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for GroupControl.xaml
    /// </summary>
    public partial class GroupControl : UserControl
    {
        /// <summary>
        /// The rows/columns choice of the group dialog, bound to the dialog view model's IsRow.
        /// </summary>
        public GroupControl()
        {
            InitializeComponent();
        }
    }
}
