// Stand-in for the control and infrastructure library (MobiSystems.Wpf): controls, each the nearest WPF control.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MobiSystems.Wpf.Controls
{
    /// <summary>One colour of a palette.</summary>
    public class ColorItem
    {
        public ColorItem(Color color, string toolTip = null)
        {
            Color = color;
            ToolTip = toolTip;
        }

        public Color Color { get; }
        public string ToolTip { get; }
    }

    public class MSWrapPanel : WrapPanel { }

    public class MSVirtualizingWrapPanel : WrapPanel { }

    public class MSSplitButton : Button { }

    public class MSRibbonSplitButton : MSSplitButton { }

    public class TitleBarButton : Button { }

    public class MSColorPalettes : ListBox { }

    public class MSTabControl : TabControl { }
}

namespace MobiSystems.Wpf.Controls.MenuItems
{
    /// <summary>Menu items stacked vertically, outside a menu bar.</summary>
    public class FluentMenuItemPanel : Menu
    {
        public FluentMenuItemPanel()
        {
            IsMainMenu = false;
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));
        }
    }
}

namespace MobiSystems.AppResources
{
    /// <summary>A rich text box for touch input; the stand-in draws no selection handles.</summary>
    public class RichTextBoxWithTap : RichTextBox
    {
        public bool SelectionHandlesVisible { get; set; }

        public void UpdateSelectionPositions() { }
    }
}

namespace MobiSystems.Wpf.Enums
{
    public enum AutomationMode { Enabled = 1, Full, MsOffice }
}

namespace MobiSystems.MeasureTypes
{
    /// <summary>A length in inches.</summary>
    public readonly record struct Inches(double Value)
    {
        public static explicit operator double(Inches inches) => inches.Value;
    }
}
