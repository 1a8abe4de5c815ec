/*
 * Wraps the list box lb and exposes its selection as a list of item positions through the
 * SelectedItems dependency property. UpdateSource copies the current selection into the property.
 * Setting the property, by binding or in code, runs OnSelectedItemsChanged, which rebuilds the
 * list box selection from those positions.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PivotFieldGroupControl.xaml
    /// </summary>
    public partial class PivotFieldGroupControl : UserControl
    {
        public List<int> SelectedItems
        {
            get { return (List<int>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(List<int>), typeof(PivotFieldGroupControl), new FrameworkPropertyMetadata(null, OnSelectedItemsChanged));

        public PivotFieldGroupControl()
        {
            InitializeComponent();
        }

        public void UpdateSource()
        {
            var selectedItems = new List<int>();
            foreach (var item in lb.SelectedItems)
            {
                selectedItems.Add(lb.Items.IndexOf(item));
            }
            // Assigning a new list triggers OnSelectedItemsChanged, which selects the same items
            // again.
            SelectedItems = selectedItems;
        }

        internal void SetSelectedItems(List<int> items)
        {
            // A null list is ignored and the existing selection is kept. Otherwise the selection
            // is replaced: for example, [0, 2] selects the first and third items. Each position
            // must be within the range of Items.
            if (items != null)
            {
                lb.SelectedItems.Clear();
                foreach (var i in items)
                {
                    lb.SelectedItems.Add(lb.Items[i]);
                }
            }
        }

        static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as PivotFieldGroupControl;
            ctrl.SetSelectedItems(e.NewValue as List<int>);
        }
    }
}
