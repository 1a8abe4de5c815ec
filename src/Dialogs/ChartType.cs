/*
 * A chart type picker control whose OK and Cancel buttons both just close the window that hosts
 * it, without setting a dialog result, so the host cannot tell the two apart from the result
 * alone.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ChartType.xaml
    /// </summary>
    public partial class ChartType : UserControl
    {
        public ChartType()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DependencyObjectExtensions.FindParent<Window>(this).Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DependencyObjectExtensions.FindParent<Window>(this).Close();
        }
    }
}
