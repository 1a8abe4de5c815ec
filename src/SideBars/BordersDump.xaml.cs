/*
 * Counts the change notifications raised by the shared borders view model and by each of its six
 * edge objects, and exposes the total as UpdateCount. Each notification raises this control's own
 * UpdateCount change, so the bound counter refreshes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.ViewModels;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for BordersDump.xaml
    /// </summary>
    public partial class BordersDump : UserControl, INotifyPropertyChanged
    {
		int m_updatecount = 0;
        public BordersDump()
        {
            this.InitializeComponent();
			this.Updatecounter.DataContext = this;

			ViewModelsFactory.BordersViewModel.PropertyChanged += BordersViewModel_PropertyChanged;
			// Each edge is subscribed separately so that changes inside an edge also count; one
			// edit can therefore raise several notifications and raise the count by more than one.
			ViewModelsFactory.BordersViewModel.Top.PropertyChanged += BordersViewModel_PropertyChanged;
			ViewModelsFactory.BordersViewModel.Left.PropertyChanged += BordersViewModel_PropertyChanged;
			ViewModelsFactory.BordersViewModel.Right.PropertyChanged += BordersViewModel_PropertyChanged;
			ViewModelsFactory.BordersViewModel.Bottom.PropertyChanged += BordersViewModel_PropertyChanged;
			ViewModelsFactory.BordersViewModel.DiagonalLeft.PropertyChanged += BordersViewModel_PropertyChanged;
			ViewModelsFactory.BordersViewModel.DiagonalRight.PropertyChanged += BordersViewModel_PropertyChanged;
		}

		void BordersViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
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
