/*
 * A templated formula-entry control that exposes its text, watermark, browse command and browse
 * state as bindable properties; three of them bind two-way by default. The template must supply a
 * TextBox named txtBox. OnApplyTemplate fetches that box, hooks its key handling and binds F4 to a
 * command that rewrites the cell references around the selection. Ctrl+Backspace in the box is
 * swallowed and turned into the GotoSelectedCell command, sent to the shape editor's view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ExcelApp;
using ExcelLibInterop;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Controls
{
    public class EditWithBrowseCells : Control
    {
        public static readonly DependencyProperty SelectAllTextProperty = DependencyProperty.Register(
            "SelectAllText",
            typeof(bool),
            typeof(EditWithBrowseCells), new PropertyMetadata(false));

        public bool SelectAllText
        {
            get => (bool)GetValue(SelectAllTextProperty);
            set => SetValue(SelectAllTextProperty, value);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(EditWithBrowseCells),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            "WatermarkContent",
            typeof(object),
            typeof(EditWithBrowseCells),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object WatermarkContent
        {
            get => (object)GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }
        public static readonly DependencyProperty BrowseCommandProperty = DependencyProperty.Register(
            "BrowseCommand",
            typeof(ICommand),
            typeof(EditWithBrowseCells),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand BrowseCommand
        {
            get => (ICommand)GetValue(BrowseCommandProperty);
            set => SetValue(BrowseCommandProperty, value);
        }

        public static readonly DependencyProperty InBrowseProperty = DependencyProperty.Register(
            "InBrowse",
            typeof(bool),
            typeof(EditWithBrowseCells),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        public bool InBrowse
        {
            get => (bool)GetValue(InBrowseProperty);
            set => SetValue(InBrowseProperty, value);
        }

        /// <summary>
        /// Stays null until OnApplyTemplate runs; every handler below reads it and assumes the
        /// template has already been applied.
        /// </summary>
        internal TextBox txtBox;

        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style keyed by this type,
        /// which supplies the template holding txtBox.
        /// </summary>
        static EditWithBrowseCells()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditWithBrowseCells),
                new FrameworkPropertyMetadata(typeof(EditWithBrowseCells)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            txtBox = GetRequiredTemplateChild<TextBox>("txtBox");
            txtBox.PreviewKeyDown += TxtBox_PreviewKeyDown;

            // F4 with no modifiers raises the cycle command on this control, and the command
            // binding routes its execution to DoCycleRefs.
            this.InputBindings.Add(new KeyBinding(ExcelCommands.CycleFormulaRelAbsValues, Key.F4, ModifierKeys.None));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.CycleFormulaRelAbsValues, this.DoCycleRefs));
        }

        /// <summary>
        /// T is a reference type, so a missing child comes back as null, while a child of a
        /// different type throws InvalidCastException at the cast.
        /// </summary>
        private T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            DependencyObject childAsDependencyObject = GetTemplateChild(childName);
            return (T)childAsDependencyObject;
        }
        private static void SelectionStartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EditWithBrowseCells).txtBox.SelectionStart = (int)e.NewValue;
        }
        private static void SelectionLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EditWithBrowseCells).txtBox.SelectionLength = (int)e.NewValue;
        }

        private void TxtBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Either Ctrl key counts. Handled is set before executing, so the box never applies
            // its own Ctrl+Backspace editing; the command target is null when no shape editor
            // exists.
            if (e.Key == Key.Back && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                e.Handled = true;
                ExcelCommands.GotoSelectedCell.Execute(null, ViewModelsFactory.SelectionViewModel.ExcelShapeEditor?.ExcelView);
            }
        }

        private void DoCycleRefs(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection travels as start and end offsets passed by ref, and the library moves
            // both to fit the rewritten text; start 3 with length 2 goes in as 3 and 5.
            int selstart = txtBox.SelectionStart;
            int selend = selstart + txtBox.SelectionLength;
            string cycled = ExcelLib.CycleFormulaAbsRelValues(txtBox.Text, ref selstart, ref selend);
            // An unchanged result leaves text and selection untouched; BeginChange and EndChange
            // group the text swap and reselection into one change.
            if (cycled != txtBox.Text)
            {
                txtBox.BeginChange();
                txtBox.Text = cycled;
                // Select takes a length, so the returned end offset is turned back into end minus
                // start.
                txtBox.Select(selstart, selend - selstart);
                txtBox.EndChange();
            }
        }
    }
}
