/*
 * Code-behind whose constructor does nothing but load the control's XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using MSAppNS;
using ExcelLibInterop;
using MobiSystems;
using Spreadsheet.ViewModels;
using Spreadsheet.EventSources;

namespace Spreadsheet.Controls
{
    public partial class ChartLayoutControl
    {
        public ChartLayoutControl()
        {
            InitializeComponent();
        }
    }
}
