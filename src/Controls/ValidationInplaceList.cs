/*
 * Shows a drop-down beside a cell so the user can pick one of its validation values. The popup
 * list is built on the first button click and bound to ValidationValues of a view model made from
 * the active cell. Picking a value by click or Return writes it into the active cell and signals a
 * selection change. Escape or losing focus closes the list. Anchor moves reposition the popup, or
 * close it when the anchor leaves the parent's area.
 */
using MobiSystems.Wpf.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    public partial class ValidationInplaceList : GridControl
    {
        private string _selValue;
        private Popup _listPopup;
        private ListBox _validationList;

        internal ValidationInplaceList(
            ExcelLibInterop.ExcelRange range,
            AnchorSide side,
            Point nonScaledOffset)
            : base(range, side, nonScaledOffset)
        {
            InitializeComponent();
            ChangeCell(range);
        }

        internal void ChangeCell(ExcelLibInterop.ExcelRange range)
        {
            Range = range;
            DataContext = new Spreadsheet.ViewModels.ValidationInplaceListViewModel(range.ActiveCell);
            // Clearing the list makes the next DropDown_Click build a new popup and list bound to
            // the new view model.
            _validationList = null;
        }

        protected override Point AdjustAnchorPoint(Point point)
        {
            Point ret = base.AdjustAnchorPoint(point);
            // An anchor with a negative coordinate, or at or beyond the parent's Width or Height,
            // closes the list. A parent without an explicit size has NaN dimensions, so those
            // comparisons are false and the list is positioned.
            if (ret.X < 0 || ret.Y < 0)
            {
                HideListBox();
                return ret;
            }

            var parent  = Parent as FrameworkElement;
            if (parent != null)
            {
                if (parent.Width <= ret.X || parent.Height <= ret.Y)
                {
                    HideListBox();
                    return ret;
                }
            }

            PositionDropDown();

            return ret;
        }

        private void ListBox_MouseLeftButtonUp(object sender,
            MouseButtonEventArgs e)
        {
            ApplySelection();
        }

        private void HideListBox()
        {
            if (_listPopup != null)
            {
                _listPopup.IsOpen = false;
            }

            drop_down.IsChecked = false;
        }

        private void CancelSelection()
        {
            _selValue = null;
            HideListBox();
        }

        private void ApplySelection()
        {
            // A null or non-string selection does nothing and leaves the list open. LastEditedCell
            // is recorded before the text is written, and focus returns to the main window after
            // the popup closes.
            _selValue = _validationList.SelectedItem as string;
            if (_selValue != null)
            {
                ViewModelsFactory.FormulaBoxViewModel.LastEditedCell = ExcelLibInterop.ExcelLib.ActiveRange.ActiveCell;
                ExcelLibInterop.ExcelLib.SetActiveCellText(_selValue);
                GlobalControlEvents.OnSelectionDidChanged(this,
                    new Spreadsheet.EventSources.SelectionChangedEventArgs(true, true));
                HideListBox();

                Keyboard.Focus(Application.Current.MainWindow);
            }
        }

        private void ValidationList_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ApplySelection();
            }

            if (e.Key == Key.Escape)
            {
                CancelSelection();
            }
        }

        private void PositionDropDown()
        {
            if (_listPopup != null && _validationList != null)
            {
                Rect rect = (Rect)Range.ToScreenRect();
                // The list is at least the cell's width plus this control's width and left margin,
                // and is shifted left by that width less the control's width. A cell 100 wide with
                // a control 16 wide and margin 2 gives MinWidth 118 and HorizontalOffset -102.
                _validationList.MinWidth = rect.Width + ActualWidth + Margin.Left;
                _listPopup.VerticalOffset = this.ActualHeight;

                _listPopup.HorizontalOffset = -_validationList.MinWidth + ActualWidth;

                double horizontalOffset = _listPopup.HorizontalOffset;
                // Assigning an unchanged value raises no property change, so the offset is bumped
                // by one and restored to make the popup recompute its placement.
                _listPopup.HorizontalOffset = horizontalOffset + 1;
                _listPopup.HorizontalOffset = horizontalOffset;
            }
        }

        private void DropDown_Click(object sender, RoutedEventArgs e)
        {
            if (_listPopup == null || _validationList == null)
            {
                _listPopup = new Popup();
                _listPopup.SetValue(FocusManager.IsFocusScopeProperty, true);
                _validationList = new ListBox
                    {
                        MaxHeight = 208,
                        DataContext = DataContext,
                    };

                _validationList.KeyUp += ValidationList_KeyUp;
                _validationList.LostKeyboardFocus += ValidationList_LostKeyboardFocus;
                _validationList.MouseLeftButtonUp += ListBox_MouseLeftButtonUp;

                BindingOperations.SetBinding(_validationList, ListBox.ItemsSourceProperty,
                    new Binding("ValidationValues"));
                _validationList.MinHeight = 20;
                _listPopup.Child = _validationList;
                _listPopup.PlacementTarget = drop_down;
                _listPopup.Placement = PlacementMode.Relative;
                PositionDropDown();
            }

            // The popup follows the toggle state, with an undetermined state treated as closed.
            _listPopup.IsOpen = drop_down.IsChecked ?? false;
            Keyboard.Focus(_validationList);
        }

        private void ValidationList_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus moving within the popup keeps it open; only focus leaving the popup closes it.
            if (!_listPopup.IsKeyboardFocusWithin)
            {
                HideListBox();
            }
        }
    }
}
