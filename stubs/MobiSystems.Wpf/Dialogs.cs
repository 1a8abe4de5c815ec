// Stand-in for the control and infrastructure library (MobiSystems.Wpf): dialog windows.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MobiSystems.Wpf.Dialogs;

namespace MobiSystems.Wpf.Dialogs
{
    /// <summary>Base of the application's modal dialogs; setting DialogResult closes it.</summary>
    public class DialogWindow : Window
    {
        public DialogWindow()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        protected virtual void OnBeforeClosing()
        {
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
                OnBeforeClosing();
        }
    }
}

namespace MobiSystems.Office
{
    /// <summary>Lets the user type a colour (#RRGGBB, #AARRGGBB or a colour name) and shows it.</summary>
    public class ColorEditorDialog : DialogWindow
    {
        readonly TextBox text = new TextBox { MinWidth = 140, Margin = new Thickness(6) };
        readonly Border preview = new Border { Height = 40, Margin = new Thickness(6), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };

        public ColorEditorDialog(Color color)
        {
            Title = "Color";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            SelectedColor = color;
            preview.Background = new SolidColorBrush(color);
            text.Text = color.ToString();
            text.TextChanged += (s, e) => { if (TryParse(out var c)) preview.Background = new SolidColorBrush(c); };
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(6) };
            ok.Click += (s, e) =>
            {
                if (TryParse(out var c)) { SelectedColor = c; DialogResult = true; }
                else { text.Focus(); text.SelectAll(); }
            };
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(6) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { ok, cancel } };
            Content = new StackPanel { Margin = new Thickness(6), Children = { preview, text, buttons } };
        }

        public Color SelectedColor { get; private set; }

        bool TryParse(out Color color)
        {
            try
            {
                if (ColorConverter.ConvertFromString(text.Text.Trim()) is Color c) { color = c; return true; }
            }
            catch (FormatException)
            {
            }
            color = default;
            return false;
        }
    }
}
