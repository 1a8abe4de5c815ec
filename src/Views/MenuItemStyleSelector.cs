/*
 * Chooses menu item styles for the function list. Category entries get a style based on the
 * application's MenuItem style, and function entries get a Fluent.MenuItem style that runs
 * InserFunction. A new Style is built on every call, and other items fall back to the base
 * selector.
 */
using ExcelApp;
using MobiSystems.Wpf.Controls.Behaviors;
using MSAppNS;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Spreadsheet.Views
{
    public class MenuItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is FunctionCategoryUIData category)
            {
                Style parentStyle = Application.Current.TryFindResource(typeof(MenuItem)) as Style;
                Style parentItemsStyle = new Style(typeof(MenuItem), parentStyle);
                parentItemsStyle.Setters.Add(new Setter
                {
                    Property = MenuItem.IconProperty,
                    Value = null
                });
                parentItemsStyle.Setters.Add(new Setter
                {
                    Property = MenuItemBehavior.IconColumnWidthProperty,
                    Value = 0d
                });
                // Giving each category this selector as its ItemContainerStyleSelector applies the
                // same choice to nested levels.
                parentItemsStyle.Setters.Add(new Setter
                {
                    Property = MenuItem.ItemContainerStyleSelectorProperty,
                    Value = new MenuItemStyleSelector()
                });

                // Categories with more than 15 functions get a scroll-navigation behavior on the
                // container and a submenu height capped at 300. Categories with 15 or fewer get
                // neither.
                if (category.Functions.Count > 15)
                {
                    ScrollViewerContinuousKeyboardNavigationWhenMouseOverBehavior behavior = new ScrollViewerContinuousKeyboardNavigationWhenMouseOverBehavior();
                    Interaction.GetBehaviors(container).Add(behavior);
                    parentItemsStyle.Setters.Add(new Setter
                    {
                        Property = MenuItemBehavior.SubMenuDropDownMaxHeightProperty,
                        Value = 300d
                    });
                }

                return parentItemsStyle;
            }
            else if (item is FunctionUIData function)
            {
                Style parentStyle = Application.Current.TryFindResource(typeof(Fluent.MenuItem)) as Style;
                Style parentItemStyle = new Style(typeof(Fluent.MenuItem), parentStyle);
                parentItemStyle.Setters.Add(new Setter
                {
                    Property = MenuItem.CommandProperty,
                    Value = ExcelCommands.InserFunction
                });
                // The function's Name becomes the command parameter, so each item inserts its own
                // function.
                parentItemStyle.Setters.Add(new Setter
                {
                    Property = MenuItem.CommandParameterProperty,
                    Value = function.Name
                });
                // As with categories, the icon is cleared and the icon column width is set to 0.
                parentItemStyle.Setters.Add(new Setter
                {
                    Property = MenuItem.IconProperty,
                    Value = null
                });
                parentItemStyle.Setters.Add(new Setter
                {
                    Property = MenuItemBehavior.IconColumnWidthProperty,
                    Value = 0d
                });
                return parentItemStyle;
            }
            else
            {
                return base.SelectStyle(item, container);

            }
        }


    }
}
