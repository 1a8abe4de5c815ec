/*
 * Code-behind for the page margins editor that reports which margin spinner has focus through the
 * SelectedMargin dependency property, so bindings can react to it.
 */
using MSAppNS;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PageSetupMargins.xaml
    /// </summary>
    public partial class PageSetupMargins : UserControl
    {
        /// <summary>
        /// Registered without metadata, so it starts at 0, the value that means no margin is
        /// focused.
        /// </summary>
        public static readonly DependencyProperty SelectedMarginProperty =
            DependencyProperty.Register("SelectedMargin", typeof(uint), typeof(PageSetupMargins));

        public uint SelectedMargin
        {
            get => (uint)GetValue(SelectedMarginProperty);
            set => SetValue(SelectedMarginProperty, value);
        }

        public PageSetupMargins()
        {
            InitializeComponent();
        }

        private void UpDownGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is NumericUpDownCrtl ctrl)
            {
                // The spinner's Tag carries its number; a null, non-string or unparsable Tag
                // throws, the exception is swallowed, and SelectedMargin stays unchanged.
                try
                {
                    // XML tags are:
                    // TOP_MARGIN,
                    // LEFT_MARGIN,
                    // RIGHT_MARGIN,
                    // HEADER_MARGIN,
                    // FOOTER_MARGIN,
                    // BOTTOM_MARGIN
                    SelectedMargin = uint.Parse(ctrl.Tag as string);
                }
                catch
                {

                }
            }
        }

        private void UpDownLostFocus(object sender, RoutedEventArgs e)
        {
            // None of the up down pieces (ctrl, buttons) have focus
            SelectedMargin = 0;
        }
    }
}
