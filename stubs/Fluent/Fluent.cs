// Stand-in for the Fluent ribbon library: the controls the application names, each the nearest WPF control.
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]
[assembly: XmlnsPrefix("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    public class Button : System.Windows.Controls.Button { }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton { }

    public class DropDownButton : System.Windows.Controls.MenuItem { }

    public class MenuItem : System.Windows.Controls.MenuItem { }
}
