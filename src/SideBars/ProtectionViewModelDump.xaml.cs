/*
 * Hosts the protection view model dump markup; the constructor only loads it.
 */
using System.Windows.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.SideBars
{
    public partial class ProtectionViewModelDump : UserControl
    {
        public ProtectionViewModelDump()
        {
			InitializeComponent();
		}
    }
}
