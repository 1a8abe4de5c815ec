/*
 * Shows a live count of PropertyChanged notifications from the shared pattern view model. Each
 * notification increments m_updatecount and raises this control's own PropertyChanged for
 * UpdateCount. The Updatecounter element binds to that count because its DataContext is this
 * control.
 */
using System.ComponentModel; // for INotifyPropertyChanged
using System.Windows.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.SideBars
{
    public partial class PatternVMDump : UserControl, INotifyPropertyChanged
    {
	    int m_updatecount;

        public PatternVMDump()
        {
			InitializeComponent();
			Updatecounter.DataContext = this;
            ViewModelsFactory.PatternViewModel.PropertyChanged += PatternVMDump_PropertyChanged;
        }

        void PatternVMDump_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			m_updatecount++;

            // update UpdateCount for binding in the xaml
            if (PropertyChanged != null)
		        PropertyChanged(this, new PropertyChangedEventArgs("UpdateCount"));
        }

        public int UpdateCount { get { return m_updatecount; } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
