/*
 * Code-behind holding just a constructor that builds the XAML-defined content with
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using Spreadsheet.ViewModels;
using MobiSystems;
using ExcelLibInterop;

namespace Spreadsheet.Controls
{
    public partial class DataBarsPart
    {
        public DataBarsPart()
        {
            InitializeComponent();
        }
    }
}
