/*
 * Code-behind with only a constructor, which loads the XAML-defined content via
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using Spreadsheet.ViewModels;
using MobiSystems;
using ExcelLibInterop;

namespace Spreadsheet.Controls
{
    public partial class ColorScalesPart
    {
        public ColorScalesPart()
        {
            InitializeComponent();
        }
    }
}
