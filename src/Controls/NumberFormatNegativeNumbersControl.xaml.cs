/*
 * Loads its XAML content and exposes ta, a text alignment that follows the main window's flow
 * direction.
 */
using System.Windows.Controls;

using MSAppNS;
using System.Windows;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NumberFormatNegativeNumbersControl.xaml
    /// </summary>
    public partial class NumberFormatNegativeNumbersControl : UserControl
    {
        public NumberFormatNegativeNumbersControl()
        {
            this.InitializeComponent();
        }

        public TextAlignment ta
        {
            get
            {
                // Right-to-left windows give Right alignment; every other case gives Left.
                if (fd == FlowDirection.RightToLeft)
                    return TextAlignment.Right;

                return TextAlignment.Left;
            }
        }

        private static System.Windows.FlowDirection fd
        {
            get
            {
                // Falls back to LeftToRight when there is no main window or it is not an
                // OfficeWindowBase; the value is read afresh on each access.
                return (MSApplication.Current.MainWindow as OfficeWindowBase)?.FlowDirection ?? System.Windows.FlowDirection.LeftToRight;
            }
        }
    }

   
   
}
