/*
 * Hosts the status line and sends each real change of the zoom slider to the Zoom command, passing
 * the new value as a string.
 */
using ExcelApp;

using System.Windows.Controls;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for StatusLine.xaml
    /// </summary>
    public partial class StatusLine : UserControl
    {
        public StatusLine()
        {
            InitializeComponent();
        }

        private void Slider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue != e.OldValue)
            {
                ExcelCommands.Zoom.Execute(e.NewValue.ToString(), null);

            }
        }
    }
}
