/*
 * Builds the XAML content and attaches a BrowseForReferenceInSideBar to field E13, which adds the
 * browse-for-reference command binding to this control.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls.Chart
{
    public partial class TitleOptions : UserControl
    {
        private BrowseForReferenceInSideBar _browseForReference;
        public TitleOptions()
        {
            InitializeComponent();
            _browseForReference = new BrowseForReferenceInSideBar(this, E13);
        }

    }
}
