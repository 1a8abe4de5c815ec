/*
 * A user control that passes a list of function categories, set through a dependency property,
 * into a view model declared in its XAML resources under the key "ViewModel". Each time the
 * property changes to a non-null list, the change callback calls UpdateFunctions on that view
 * model. A null list is ignored. Pressing Enter in the search box is swallowed.
 */
namespace Spreadsheet.Views
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Spreadsheet.EventSources;
    using Spreadsheet.ViewModels;
    using System.Windows.Interop;
    using MSAppNS;
    using MobiSystems.Wpf.Controls.MenuItems;

    /// <summary>
    /// Interaction logic for FunctionsLookupControl.xaml.
    /// </summary>
    public partial class FunctionsLookupControl : UserControl
    {
        /// <summary>
        /// The metadata default is one empty list object shared as the default by every instance.
        /// The change callback runs only on actual changes, so the default never reaches the view
        /// model.
        /// </summary>
        public static readonly DependencyProperty FunctionCategoriesProperty =
            DependencyProperty.Register("FunctionCategories",
                typeof(List<FunctionCategoryUIData>), typeof(FunctionsLookupControl),
                new PropertyMetadata(
                    new List<FunctionCategoryUIData>(),
                    new PropertyChangedCallback(OnFunctionCategoriestPropertyChanged)
                    ));

        public List<FunctionCategoryUIData> FunctionCategories
        {
            get { return (List<FunctionCategoryUIData>)this.GetValue(FunctionCategoriesProperty); }
            set { this.SetValue(FunctionCategoriesProperty, value); }
        }

        /// <summary>
        /// Runs after the property value changes and forwards the new list. A null value leaves the
        /// view model's current functions as they were.
        /// </summary>
        private static void OnFunctionCategoriestPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            List<FunctionCategoryUIData> categories = (List<FunctionCategoryUIData>)e.NewValue;
            FunctionsLookupControl control = d as FunctionsLookupControl;
            if (categories != null)
            {
                control.ViewModel.UpdateFunctions(categories);
            }
        }

        /// <summary>
        /// Looked up in the control's resources on each access. It is null if the resource is
        /// missing or has another type.
        /// </summary>
        private FunctionsLookupViewModel ViewModel
        {
            get { return Resources["ViewModel"] as FunctionsLookupViewModel; }
        }

        public FunctionsLookupControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks Enter as handled in the preview (tunneling) phase, so the search input and later
        /// handlers never see it. All other keys pass through unchanged.
        /// </summary>
        private void SearchInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // detect Enter key
            if (e.Key == Key.Return)
            {
                // mark as handled
                e.Handled = true;
            }
        }
    }
}
