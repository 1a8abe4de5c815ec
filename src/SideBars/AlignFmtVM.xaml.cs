/*
 * Counts the change notifications raised by the shared alignment-format view model and exposes the
 * total as UpdateCount. Each notification raises this control's own UpdateCount change, so the
 * bound counter refreshes.
 */
using Spreadsheet.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for AlignFmtVM.xaml
    /// </summary>
    public partial class AlignFmtVM : UserControl, INotifyPropertyChanged 
	{
		int m_updatecount = 0;

		public AlignFmtVM()
		{
			this.InitializeComponent();
			// Only Updatecounter binds to this control, so the rest of the markup keeps its
			// inherited DataContext.
			this.Updatecounter.DataContext = this;

			ViewModelsFactory.AlignmentFormatViewModel.PropertyChanged += AlignmentFormatViewModel_PropertyChanged;
		}

		void AlignmentFormatViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			m_updatecount++;
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs("UpdateCount"));
		}

		public int UpdateCount
		{
			get { return m_updatecount; }
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
