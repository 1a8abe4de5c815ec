/*
 * Code-behind for a user control; its constructor only loads the XAML-defined content.
 */
namespace Spreadsheet.Controls
{
    //
    // Summary:
    //     Interaction logic for AlignmentControl.xaml
    public partial class AlignmentControl : System.Windows.Controls.UserControl
    {
        public AlignmentControl()
        {
            InitializeComponent();
        }
    }
}
