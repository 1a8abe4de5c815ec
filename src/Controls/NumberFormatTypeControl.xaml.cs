/*
 * Code-behind for a XAML-defined user control that also exposes a text alignment matching the main
 * window's reading direction, read from that window each time it is asked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NumberFormatTypeControl.xaml
    /// </summary>
    public partial class NumberFormatTypeControl : UserControl
    {
        public NumberFormatTypeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Right when the main window flows right-to-left, otherwise Left; it is computed on every
        /// read and raises no change notification.
        /// </summary>
        public TextAlignment ta
        {
            get
            {
                if (fd == FlowDirection.RightToLeft)
                {
                    return TextAlignment.Right;
                }

                return TextAlignment.Left;
            }
        }

        private static FlowDirection fd
        {
            get
            {
                // Falls back to LeftToRight when there is no main window or it is not an
                // OfficeWindowBase.
                return (MSAppNS.MSApplication.Current.MainWindow as MSAppNS.OfficeWindowBase)?.FlowDirection ?? FlowDirection.LeftToRight;
            }
        }
    }
}
