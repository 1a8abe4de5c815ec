/*
 * Constructor only calls InitializeComponent, creating the control's content from its XAML markup.
 */
using System.Windows.Controls;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Controls
{
    public partial class DefineNamesFromSelectionControl
    {
        public DefineNamesFromSelectionControl()
        {
            InitializeComponent();
        }
    }
}
