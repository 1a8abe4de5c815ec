/*
 * Code-behind whose constructor just loads the XAML-defined content via InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Controls
{
    public partial class CustomAutoFilterControl
    {
        public CustomAutoFilterControl()
        {
            InitializeComponent();
        }
    }
}
