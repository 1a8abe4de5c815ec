/*
 * Code-behind for the pivot table sidebar. It runs a browse mode in which the Range editor lets
 * the user pick cells on the sheet, and it also handles Enter and Escape, list scrolling and
 * deferred renaming of the pivot table. CommandBinding_Executed toggles browse mode: entering
 * saves the editor text and the active address, starts the library's reference-selection mode and
 * subscribes to global reference events. QuitSelectRefMode undoes these steps and returns to the
 * saved address. The reference handlers copy each picked address into the editor, sharing
 * in_browse_mode, oldText and returnAdress with those two methods.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using ExcelLibInterop;
using Spreadsheet.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for PivotTableSidebarControl.xaml
    /// </summary>
    public partial class PivotTableSidebarControl
    {
        public PivotTableSidebarControl()
        {
            InitializeComponent();
        }

        //edit with browse for range

        private bool in_browse_mode = false;
        /// <summary>
        /// Editor text saved on entering browse mode; Escape puts it back before quitting.
        /// </summary>
        private string oldText;
        /// <summary>
        /// Absolute address that was active before browsing, passed to Goto on quitting so the
        /// selection returns there.
        /// </summary>
        private string returnAdress;

        /// <summary>
        /// Returns at once unless browse mode is on, and clears the flag first, so repeated calls
        /// do nothing. After unsubscribing, it goes back to returnAdress and pushes the editor text
        /// to its binding source, which commits the picked or restored text. A non-null newFocus is
        /// focused through a queued dispatcher call, which runs after the current event handling
        /// finishes.
        /// </summary>
        private void QuitSelectRefMode(IInputElement newFocus)
        {
            if (in_browse_mode)
            {
                in_browse_mode = false;
                ExcelLib.QuitSelectRefMode();

                GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;

                GlobalControlEvents.OnBrowseForArgFinished(Range, EventArgs.Empty);
                GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked -= OnReferencePicked;

                GlobalControlEvents.OnBrowseForArgFinished(Range, EventArgs.Empty);

                ExcelLib.Goto(returnAdress);

                Range.InBrowse = false;

                Range.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                
                if (newFocus != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        Keyboard.Focus(newFocus);
                    }));
                }
            }
        }

        private void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            var eleArg = new ExcelRange(args.sel);
            UpdateOnRangeChanged(eleArg, true);
        }

        /// <summary>
        /// Reads the absolute address immediately and applies it on the dispatcher. The editor text
        /// becomes the address with the caret at its end: a 10-character address gives
        /// SelectionStart 10 and SelectionLength 0. The reference view model is then refreshed.
        /// When reenter is true, selection mode restarts with "=" plus that address.
        /// </summary>
        private void UpdateOnRangeChanged(ExcelRange rng, bool reenter)
        {
            var adress = rng.AbsoluteFullAddress;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                Range.Text = adress;
                Range.txtBox.SelectionStart = adress.Length;
                Range.txtBox.SelectionLength = 0;
                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            }));

            if (reenter)
                ExcelLib.EnterSelectRefMode("=" + adress, "", 1, true, true, true, true);
        }

        private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            var eleArg = new ExcelRange(args.sel);
            UpdateOnRangeChanged(eleArg, true);
        }

        /// <summary>
        /// Unlike a pick or a replace, a change updates the editor without re-entering selection
        /// mode.
        /// </summary>
        private void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            var eleArg = new ExcelRange(args.sel);
            UpdateOnRangeChanged(eleArg, false);
        }

        /// <summary>
        /// Toggles browse mode. Entering starts selection with "=" plus the current editor text, so
        /// an editor holding A1:B5 starts from =A1:B5. It then subscribes to the events that
        /// QuitSelectRefMode later removes, moves to that range and puts the keyboard in the
        /// editor.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!in_browse_mode)
            {
                in_browse_mode = true;

                Range.InBrowse = true;
             
                oldText = Range.Text;
                returnAdress = ExcelLib.ActiveRange.AbsoluteFullAddress;

                ExcelLib.EnterSelectRefMode("=" + Range.Text, "", 1, true, true, true, true);
                GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;

                GlobalControlEvents.OnBrowseForArgStarted(Range, EventArgs.Empty);
                GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked += OnReferencePicked;

                ExcelLib.Goto(Range.Text);
                Keyboard.Focus(Range.txtBox);
            }
            else
            {
                QuitSelectRefMode(null);
            }
        }

        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            if (in_browse_mode)
            {
                //need to update old selection - switching sheets disp it 
                ExcelLib.EnterSelectRefMode("=" + Range.Text, "", 1, true, true, true, true);
            }
        }

        /// <summary>
        /// Only clears the flag; the event unsubscriptions happen in QuitSelectRefMode.
        /// </summary>
        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            in_browse_mode = false;
        }
        
        
        private void Range_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Acts only while the editor is in browse mode. Return commits the current text. Escape
        /// first puts oldText back, so the UpdateSource in QuitSelectRefMode writes the old value.
        /// Both keys return focus to the inner text box and are marked handled.
        /// </summary>
        private void Range_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var ewb = sender as EditWithBrowseCells;
                if (ewb != null && ewb.InBrowse)
                {
                    QuitSelectRefMode(Range.txtBox);
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Escape)
            {
                var ewb = sender as EditWithBrowseCells;
                if (ewb != null && ewb.InBrowse)
                {
                    ewb.Text = oldText;
                    QuitSelectRefMode(Range.txtBox);
                    e.Handled = true;
                }

            }


           
        }
        /// <summary>
        /// Return pushes the text to the binding source at once and hands focus to the main view;
        /// other keys pass through.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                
                var tb = sender as TextBox;
                if (tb != null)
                    tb.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                e.Handled = true;

                //reset the focus 
                GlobalControlEvents.OnMainViewShouldTakeFocus(sender, e);
            }
        }


        private void ScrollStyles(ListBox lb)
        {
            if (lb != null)
            {
                // ContainerFromItem returns null when no container has been generated for the
                // item, for example under virtualization, and then nothing scrolls.
                var listboxItem = (ListBoxItem)lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem);
                if (listboxItem != null)
                {
                    listboxItem.BringIntoView();
                    lb.UpdateLayout();
                }
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScrollStyles(sender as ListBox);
        }

        /// <summary>
        /// Refreshes SelectedItem from its source before scrolling, so the selection shown after
        /// loading matches the bound value.
        /// </summary>
        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ListBox).GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
            ScrollStyles(sender as ListBox);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            //we don't want to modify the value of the entire Pattern name AND command the Excel rename at the same time
            //otherwise we end up with a loop
            //save the new value for the backend to be applied after the box loses focus 
            ViewModelsFactory.PivotTableSideBarViewModel.CurrentlyModifiedName = tb.Text;
        }

        /// <summary>
        /// Comparing first means an unchanged name never triggers a set on PivotOptions.
        /// </summary>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //apply the name saved while typing once the box loses focus
            if (ViewModelsFactory.PivotTableSideBarViewModel.PivotOptions.Name != ViewModelsFactory.PivotTableSideBarViewModel.CurrentlyModifiedName)
                ViewModelsFactory.PivotTableSideBarViewModel.PivotOptions.Name = ViewModelsFactory.PivotTableSideBarViewModel.CurrentlyModifiedName;
        }

        /// <summary>
        /// Ends browse mode only when focus moves to another element still inside this control, and
        /// passes that element so it gets focus back. Focus leaving the control keeps browse mode
        /// on.
        /// </summary>
        private void Range_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (in_browse_mode && IsKeyboardFocusWithin)
                QuitSelectRefMode(e.NewFocus);

        }
    }
}
