/*
 * Code-behind for the PDF export settings view; the constructor only loads its markup.
 */
using MSAppNS;

namespace Spreadsheet.Controls
{
    public partial class ExportToPDFSettings : System.Windows.Controls.UserControl
    {
        public ExportToPDFSettings()
        {
            InitializeComponent();
        }
    }
}
