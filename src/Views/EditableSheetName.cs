using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Sheet tab caption that turns into a text box for renaming. Editing starts on a double click,
    /// or on the selected tab when the rename command asks for it; Enter or leaving the box
    /// commits the name to the tab item, Escape drops it.
    /// </summary>
    public class EditableSheetName : ContentControl
    {
        private readonly TextBlock caption = new TextBlock();
        private readonly TextBox editor = new TextBox { Visibility = Visibility.Collapsed };

        public EditableSheetName()
        {
            caption.SetBinding(TextBlock.TextProperty, new Binding(nameof(SheetTabItem.Name)) { Mode = BindingMode.OneWay });
            // The sheet selector finds the editor through the focused text box's Tag.
            editor.Tag = this;
            editor.KeyDown += Editor_KeyDown;
            editor.LostKeyboardFocus += (s, e) => CommitChanges();

            var grid = new Grid();
            grid.Children.Add(caption);
            grid.Children.Add(editor);
            Content = grid;

            MouseDoubleClick += (s, e) => BeginEdit();
            Loaded += (s, e) => GlobalControlEvents.RequestSheetNameEditing += OnRequestSheetNameEditing;
            Unloaded += (s, e) => GlobalControlEvents.RequestSheetNameEditing -= OnRequestSheetNameEditing;
        }

        public bool IsEditing => editor.Visibility == Visibility.Visible;

        public void BeginEdit()
        {
            if (IsEditing || !(DataContext is SheetTabItem item))
                return;

            editor.Text = item.Name;
            caption.Visibility = Visibility.Hidden;
            editor.Visibility = Visibility.Visible;
            editor.Focus();
            editor.SelectAll();
        }

        /// <summary>
        /// An empty or unchanged name is dropped; any other name is set on the tab item, whose
        /// change renames the sheet.
        /// </summary>
        public void CommitChanges()
        {
            if (!IsEditing)
                return;

            EndEdit();
            if (DataContext is SheetTabItem item && !string.IsNullOrEmpty(editor.Text) && editor.Text != item.Name)
            {
                item.Name = editor.Text;
            }
        }

        public void CancelChanges()
        {
            if (IsEditing)
                EndEdit();
        }

        private void EndEdit()
        {
            editor.Visibility = Visibility.Collapsed;
            caption.Visibility = Visibility.Visible;
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitChanges();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                CancelChanges();
                e.Handled = true;
            }
        }

        private void OnRequestSheetNameEditing(object sender, EventArgs args)
        {
            if (this.FindParent<ListBoxItem>()?.IsSelected == true)
                BeginEdit();
        }
    }
}
