/*
 * Shows chart types in list boxes, keeps the selected or first type scrolled into view, and
 * forwards a click on an entry to the bound ApplyCommand with that entry's Tag. In MsOffice
 * automation mode it supplies its own automation peer.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for InsertChartTypeSelectorControl.xaml
    /// </summary>
    public partial class InsertChartTypeSelectorControl : UserControl
    {
        /// <summary>
        /// No default value is registered, so it stays null until a binding or caller sets it.
        /// </summary>
        public ICommand ApplyCommand
        {
            get { return (ICommand)GetValue(ApplyCommandProperty); }
            set { SetValue(ApplyCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ApplyCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ApplyCommandProperty =
            DependencyProperty.Register("ApplyCommand", typeof(ICommand), typeof(InsertChartTypeSelectorControl));

        public InsertChartTypeSelectorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender is treated as a TextBlock and its Tag becomes the command argument; queuing
        /// the call on the dispatcher runs it after the current mouse event has been handled.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var thiz = sender as TextBlock;

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                this.ApplyCommand.Execute(thiz.Tag);
            }));
        }

        private void ScrollChartTypes(ListBox lb)
        {
            if (lb != null)
            {
                var ictg = lb.ItemContainerGenerator;
                var selectedItem = lb.SelectedItem;

                // With nothing selected, the first item is scrolled into view instead.
                if (selectedItem == null && lb.Items != null && lb.Items.Count > 0)
                    selectedItem = lb.Items[0];

                ListBoxItem item = (ListBoxItem)ictg.ContainerFromItem(selectedItem);
                // A null container, for example when the item's container has not been generated
                // yet, means nothing is scrolled.
                if(item != null)
                {
                    item.BringIntoView();
                    lb.UpdateLayout();
                }
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScrollChartTypes(sender as ListBox);
        }

        /// <summary>
        /// Re-reads the SelectedItem binding from its source before scrolling, so the bound
        /// selection is in place when the list first loads.
        /// </summary>
        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ListBox).GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
            ScrollChartTypes(sender as ListBox);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (MSAppNS.AppConfiguration.AutomationMode == MobiSystems.Wpf.Enums.AutomationMode.MsOffice)
                return new ScrollViewerConainerAutomationPeer(this);

            return base.OnCreateAutomationPeer();
        }
    }
}
