/*
 * Code-behind for the expression rule view, whose constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    public partial class ExpressionRulePart : System.Windows.Controls.UserControl
    {
        public ExpressionRulePart()
        {
            InitializeComponent();
        }
    }

}
