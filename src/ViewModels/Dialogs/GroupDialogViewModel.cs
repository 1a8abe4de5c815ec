/*
 * Holds the group or ungroup dialog's state: a localized title picked by the grouping flag given
 * to the constructor, and IsRow, true by default, which notifies only when its value changes.
 */
using OfficeSuite.Localization;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs;

class GroupDialogViewModel : INotifyPropertyChanged
{
	private bool _grouping;
	private bool _isRow = true;

	public GroupDialogViewModel(bool grouping)
	{
		_grouping = grouping;
	}

	public string OperationTitle
	{
		get
		{
			return OfficeSuite.Localization.LocalizersRegistry.Localize(_grouping ? "GroupLabel" : "UngroupLabel");
		}
	}

	public bool IsRow
	{
		get
		{
			return _isRow;
		}
		set
		{
			if (value != _isRow)
			{
				_isRow = value;
				RaisePropertyChanged("IsRow");
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string name)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
