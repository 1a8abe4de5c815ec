/*
 * Pairs a cell style item with the localized name of the group it belongs to.
 */
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels
{
	public class MetaCellStyleItemData
	{
		public MetaCellStyleItemData(CellStyleItemData data, string group)
		{
			CellStyleData = data;
			// The group key is localized once here, and Group has no setter.
			Group = LocalizersRegistry.Localize(group);
		}

		public CellStyleItemData CellStyleData
		{
			get; set;
		}

		public string Group { get; }
	}
}
