using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using Spreadsheet.Views;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ReferenceLayerControl.xaml
    /// </summary>
    public partial class ReferenceLayerControl : UserControl
    {
        public delegate void SelectionBoxChange(SelectionBoxChangeArg arg);

        public event SelectionBoxChange SelectionBoxChanged;

        public ReferenceLayerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Z-order of the hovered reference saved on enter and restored on leave; only one value is
        /// kept, so hover must leave before another enters.
        /// </summary>
        int z_index;

        /// <summary>
        /// Raises the hovered reference above the others so its touch handles can be reached.
        /// </summary>
        private void OnEnter(object sender, MouseEventArgs e)
        {
            DependencyObject owner = (sender as Control).TemplatedParent;
            z_index = Panel.GetZIndex(owner as UIElement);
            Panel.SetZIndex(owner as UIElement, 1);
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
            }));
        }

        private void Leave(object sender, MouseEventArgs e)
        {
            DependencyObject owner = (sender as Control).TemplatedParent;
            Panel.SetZIndex(owner as UIElement, z_index); ;
            
            if (!e.Handled)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                }));
            }
        }

        private void SelectionBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // e.Handled property is set to false in order for the event to be passed to the
            // InRangeSelectControl who will use it to start dragging the selection borders for
            // touch devices.
            e.Handled = false;
        }

        private void SelectionBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // e.Handled property is set to false in order for the event to be passed to the
            // InRangeSelectControl who will use it to end dragging the selection borders for
            // touch devices.
            e.Handled = false;
        }

        /// <summary>
        /// The handle's anchor is a corner of the reference box shrunk by 3 on each side, top-left
        /// for the start edge and bottom-right for the end.
        /// </summary>
        private void TouchSelectionBox_SelectionBoxChanged(SelectionBoxChangeArg arg)
        {
            ReferenceProperties referenceProperties = arg.DataContext as ReferenceProperties;

            if (referenceProperties != null)
            {
                Rect boundingBox = referenceProperties.BoundingBox;
                boundingBox.Inflate(-3, -3);

                // Makes the reference the active one when a text selection starts on its handle.
                if (arg.TextSelectionStarted)
                {
                    ExcelLib.SetActiveReference((UInt32)referenceProperties.Index);
                }

                if (arg.IsStartEdge)
                {
                    arg.Original = boundingBox.TopLeft;
                }
                else //end edge
                {
                    arg.Original = boundingBox.BottomRight;
                }

                SelectionBoxChanged?.Invoke(arg);
            }
        }
    }
}
