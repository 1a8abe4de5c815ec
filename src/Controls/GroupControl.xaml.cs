using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for GroupControl.xaml
    /// </summary>
    public partial class GroupControl : UserControl
    {
        /// <summary>
        /// Its markup holds an empty Grid.
        /// </summary>
        public GroupControl()
        {
            InitializeComponent();
        }
    }
}
