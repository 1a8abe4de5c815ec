using System.Windows.Controls;
using Spreadsheet.ViewModels;
using Spreadsheet.CSharpAPI;
using Spreadsheet.Common.Enums;

namespace Spreadsheet.Controls
{
    public partial class DefineNamesFromSelectionControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the name source options are defined there.
        /// </summary>
        public DefineNamesFromSelectionControl()
        {
            InitializeComponent();
        }
    }
}
