/*
 * Shows a localized help tip beside a clicked button. The click handler opens a popup to the right
 * of the button and fills it with wrapped text inside a border styled by the control's
 * "ToolTipStyle" resource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MSAppNS.ResourceManagement;
using OfficeSuite.Localization;

namespace Spreadsheet.Controls.FileMenu
{
    /// <summary>
    /// Interaction logic for LocalizedFunctionsSetting.xaml
    /// </summary>
    public partial class LocalizedFunctionsSetting : UserControl
    {
        public LocalizedFunctionsSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new popup is built on each click. With StaysOpen false, it closes once the user clicks
        /// elsewhere.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            Popup myPopup = new Popup();
            myPopup.PlacementTarget = (sender as Button);  
            myPopup.Placement = PlacementMode.Right;
            myPopup.IsOpen = true;
            myPopup.StaysOpen = false;
            myPopup.Child = CreateTooltipContent();
        }

        UIElement CreateTooltipContent()
        {
            Border bd = new Border { Style = Resources["ToolTipStyle"] as Style };
            var txt = new TextBlock { Text = LocalizersRegistry.Localize("UseLocalizedFunctionsTooltip") + " " };
            txt.TextWrapping = TextWrapping.Wrap;
            bd.Child = txt;
            return bd;
        }
    }
}
