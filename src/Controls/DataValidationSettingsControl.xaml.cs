/*
 * Code-behind with no logic beyond the constructor, which loads the control's XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;
using ExcelLibInterop;
using System.Windows;
using Spreadsheet.ViewModels;
using MobiSystems;

namespace Spreadsheet.Controls
{
    public partial class DataValidationSettingsControl
    {
        public DataValidationSettingsControl()
        {
            InitializeComponent();
        }
    }
}
