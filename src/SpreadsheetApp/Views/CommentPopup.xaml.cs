/*
 * WPF popup whose content and layout come from its paired XAML markup.
 */
using System.Windows.Controls.Primitives;

namespace SpreadsheetApp.Views
{
    public partial class CommentPopup : Popup
    {
        public CommentPopup()
        {
            // Loads the markup-defined content; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
