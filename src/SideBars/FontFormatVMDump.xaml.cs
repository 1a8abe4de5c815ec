/*
 * Counts the change notifications raised by the shared font-format view model and exposes the
 * total as UpdateCount. Each notification raises this control's own UpdateCount change, so the
 * Updatecounter element bound to this control refreshes.
 */
using Spreadsheet.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for FontFormatVMDump.xaml
    /// </summary>
    public partial class FontFormatVMDump : UserControl, INotifyPropertyChanged 
    {
        int m_updatecount = 0;
        public event PropertyChangedEventHandler PropertyChanged;

        public FontFormatVMDump()
        {
            this.InitializeComponent();
            this.Updatecounter.DataContext = this;

            ViewModelsFactory.FontFormatViewModel.PropertyChanged += FontFormatViewModel_PropertyChanged;
        }

        void FontFormatViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Counts every notification whatever property name it carries.
            m_updatecount++;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("UpdateCount"));
        }

        public int UpdateCount
        {
            get { return m_updatecount; }
        }
    }
}
