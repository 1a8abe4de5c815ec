/*
 * Observable collection of sheet tab items and the selected sheet as an int.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Spreadsheet.ViewModels;

public interface ISheetsViewModel : INotifyPropertyChanged
{
	ObservableCollection<SheetTabItem> SheetNames { get; }

	int SelectedSheet { get; set; }
}
