/*
 * Code-behind that, once its template is applied, can attach a CollapsibleBehavior to the named
 * element lb, tied to the nearest ScrollViewer above it. IsCollapsibleModeEnabled is read only in
 * OnApplyTemplate, so it must be set before the template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MSAppNS;
using ExcelLibInterop;
using MobiSystems;
using Spreadsheet.ViewModels;
using Spreadsheet.EventSources;
using System.Windows.Interactivity;

namespace Spreadsheet.Controls
{
    public partial class ChartChartStyleControl
    {
        public bool IsCollapsibleModeEnabled { get; set; }

        public ChartChartStyleControl()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var lb = this.lb;

            if (lb != null && IsCollapsibleModeEnabled)
            {
                var cb = new CollapsibleBehavior();
                var sv = lb.FindParent<ScrollViewer>(false);
                cb.Parent = sv;
                // With no Path, the bound value is the second Grid ancestor itself, and that
                // object becomes the collapse identifier.
                BindingOperations.SetBinding(cb, CollapsibleBehavior.CollapseIdentifierProperty,
                    new Binding
                    {
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Grid), 2)
                    });
                Interaction.GetBehaviors(lb).Add(cb);
            }
        }
    }
}
