/*
 * Backs a side bar that shows and edits the properties of the structured table the selection is
 * in. Those properties are cached in table_props, which is read from
 * ExcelLib.GetTablePropsAndIndex. Each setter updates the cache, builds a fresh StTableProperties
 * carrying only the changed field, and hands it to ApplyChanges, which sends it to
 * ExcelLib.EditTable. Initialize subscribes to selection, table, auto-filter and sheet events that
 * reload the cache through UpdateFromModel, and Shutdown removes those handlers. Nothing reloads
 * while IsEnabled is false.
 */
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Spreadsheet.ViewModels;
using Spreadsheet.Services;

namespace Spreadsheet.ViewModels.SideBars
{
	public class FormatTableSideBarViewModel : INotifyPropertyChanged
	{
		#region public members

		/// <summary>
		/// Holds one item per built-in style, 61 in all (22 light, 28 medium, 11 dark), filled once
		/// by the constructor.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<TableStyleItemDescription> TableStyles { get; set; }

		/// <summary>
		/// Default view of TableStyles, grouped by each item's Group value so that light, medium
		/// and dark styles appear under separate headers.
		/// </summary>
		public ICollectionView CollectionView { get; set; }

		/// <summary>
		/// Gates reloads: both UpdateFromModel overloads' caller, OnStructuredTableChanged and the
		/// sheet handler do nothing while this is false, which is its initial value.
		/// </summary>
		public bool IsEnabled
		{
			get => is_enabled; set
			{
				if (value != is_enabled)
				{
					is_enabled = value;
					RaisePropertyChanged(nameof(IsEnabled));
				}
			}
		}

		public bool HasAutoFilter
		{
			// A null flag in the cached properties reads as false; the other Has getters below do
			// the same.
			get => table_props.HasAutoFilter ?? false;
			set
			{
				table_props.HasAutoFilter = value;
				// Only the changed field is set on the fresh object, so the other fields stay at
				// their defaults in what EditTable receives.
				new_table_props = new StTableProperties();
				new_table_props.HasAutoFilter = value;
				ApplyChanges();
				// No PropertyChanged is raised here. If Initialize has subscribed and IsEnabled is
				// true, this event reaches OnAutoFilterChanged, and HasAutoFilter is re-announced
				// through UpdateFromModel.
				GlobalControlEvents.OnAutoFilterChanged(this, EventArgs.Empty);
			}
		}

		public bool HasColStripes
		{
			get => table_props.HasColStripes ?? false;
			set
			{
				table_props.HasColStripes = value;
				new_table_props = new StTableProperties();
				new_table_props.HasColStripes = value;
				RaisePropertyChanged(nameof(HasColStripes));
				ApplyChanges();
			}
		}

		public bool HasFirstCol
		{
			get => table_props.HasFirstCol ?? false;
			set
			{
				table_props.HasFirstCol = value;
				new_table_props = new StTableProperties();
				new_table_props.HasFirstCol = value;
				RaisePropertyChanged(nameof(HasFirstCol));
				ApplyChanges();
			}
		}

		public bool HasHeaderRow
		{
			get => table_props.HasHeaderRow ?? false;
			set
			{
				table_props.HasHeaderRow = value;
				new_table_props = new StTableProperties();
				new_table_props.HasHeaderRow = value;
				ApplyChanges();
				// IsAutoFilterEnabled depends on the header row, so both auto-filter properties
				// are re-announced with it.
				RaisePropertyChanged(nameof(HasHeaderRow));
				RaisePropertyChanged(nameof(HasAutoFilter));
				RaisePropertyChanged(nameof(IsAutoFilterEnabled));
			}
		}

		public bool HasLastCol
		{
			get => table_props.HasLastCol ?? false;
			set
			{
				table_props.HasLastCol = value;
				new_table_props = new StTableProperties();
				new_table_props.HasLastCol = value;
				RaisePropertyChanged(nameof(HasLastCol));
				ApplyChanges();
			}
		}

		public bool HasRowStripes
		{
			get => table_props.HasRowStripes ?? false;
			set
			{
				table_props.HasRowStripes = value;
				new_table_props = new StTableProperties();
				new_table_props.HasRowStripes = value;
				RaisePropertyChanged(nameof(HasRowStripes));
				ApplyChanges();
			}
		}

		public bool HasTotalRow
		{
			get => table_props.HasTotalRow ?? false;
			set
			{
				table_props.HasTotalRow = value;
				new_table_props = new StTableProperties();
				new_table_props.HasTotalRow = value;
				RaisePropertyChanged(nameof(HasTotalRow));
				ApplyChanges();
			}
		}

		public string Name
		{
			get => table_props.Name;
			set
			{
				if (ExcelLib.IsValidTableName(value))
				{
					// Remembered so ApplyChanges can move the selected defined name from the old
					// table name to the new one.
					oldNameBeforeChange = table_props.Name;
					table_props.Name = value;
					new_table_props = new StTableProperties();
					new_table_props.Name = value;
					ApplyChanges();
				}
				else
				{
					// An invalid name leaves the cache untouched, and the error message is queued
					// on the dispatcher instead of being shown inside the setter.
					MSApplication.CurrentMSApp.Dispatcher.BeginInvoke(new Action(() =>
					{
						var messageBoxCaption = MSApplication.ApplicationName;
						MSMessageBox.Show(LocalizersRegistry.Localize("InvalidTableName"), messageBoxCaption, MSMessageBoxButton.OK,
						   MSMessageBoxImage.Error);
					}));
				}
				// Raised in both branches, so after a rejected name the bound control reads back
				// the stored name.
				RaisePropertyChanged(nameof(Name));
			}
		}

		public string Range
		{
			get => table_props.Range;
			set
			{
				// An identical range is ignored. A range that ExcelLib refuses shows a message and
				// returns before any notification, so neither the cache nor the table changes.
				if (table_props.Range != value)
				{
					if (ExcelLib.CanSetRangeToTable(table_props.index, value) == false)
					{
						MSApplication.CurrentMSApp.Dispatcher.BeginInvoke(new Action(() =>
						{
							var messageBoxCaption = MSApplication.ApplicationName;
							MSMessageBox.Show(LocalizersRegistry.Localize("ttTableRange"), messageBoxCaption,
								MSMessageBoxButton.OK, MSMessageBoxImage.Error);
						}));
						return;
					}

					table_props.Range = value;
					RaisePropertyChanged(nameof(Range));
					RaisePropertyChanged(nameof(IsRangeValid));
					new_table_props = new StTableProperties();
					new_table_props.Range = value;
					ApplyChanges();
				}
			}
		}

		/// <summary>
		/// False while no table is loaded (index -1), and otherwise whatever ExcelLib says about
		/// the current range.
		/// </summary>
		public bool IsRangeValid =>
			table_props != null &&
			table_props.index > -1 &&
			ExcelLib.CanSetRangeToTable(table_props.index, Range);

		public bool IsTableSelected =>
			table_props != null &&
			table_props.index >= 0;

		public bool IsAutoFilterEnabled => 
			table_props is not null && 
			table_props.index >= 0 &&
			HasHeaderRow;

		public TableStyleItemDescription SelectedTableStyleItem
		{
			get => selectedTableStyleItem;
			set
			{
				if (value != selectedTableStyleItem)
				{
					selectedTableStyleItem = value;
					RaisePropertyChanged(nameof(SelectedTableStyleItem));

					// Setting null only updates the display; a non-null style is written to the
					// table at once through ApplyChanges.
					if (value != null)
					{
						new_table_props = new StTableProperties();
						new_table_props.StyleName = selectedTableStyleItem?.InternalName;
						ApplyChanges();
					}
				}
			}
		}

		public ICommand ConvertToRange
		{
			get
			{
				if (setConvertToRange == null)
				{
					// Created on first read and reused afterwards; it ignores its parameter and
					// deletes the current table through doDeleteTable.
					setConvertToRange = new DelegateCommand(p =>
					{
						doDeleteTable();
					});
				}
				return setConvertToRange;
			}
		}
		#endregion

		#region constructors and and methods
		public FormatTableSideBarViewModel()
		{
			var tableStyles = new System.Collections.ObjectModel.ObservableCollection<TableStyleItemDescription>();

			// Each item gets a group label, a group number, a name pattern and its position. All
			// items share the initial table_props object until UpdateFromModel hands them the
			// current one.
			for (int index = 0; index < LIGHT_STYLES_NO; ++index)
			{
				tableStyles.Add(new TableStyleItemDescription(
					"Label_LightTableStyles",
					0,
					"TableStyleLight{0}", index, table_props));
			}

			for (int index = 0; index < MEDIUM_STYLES_NO; ++index)
			{
				tableStyles.Add(new TableStyleItemDescription(
					"Label_MediumTableStyles",
					1,
					"TableStyleMedium{0}", index, table_props));
			}

			for (int index = 0; index < DARK_STYLES_NO; ++index)
			{
				tableStyles.Add(new TableStyleItemDescription(
					"Label_DarkTableStyles",
					2,
					"TableStyleDark{0}", index, table_props));
			}

			TableStyles = tableStyles;

			ICollectionView view = CollectionViewSource.GetDefaultView(this.TableStyles);
			view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
			CollectionView = view;

			// Index -1 marks that no table is loaded, which keeps ApplyChanges, IsTableSelected
			// and doDeleteTable inactive.
			table_props.index = -1;
			
			// IsEnabled is still false at this point, so this call changes nothing.
			UpdateFromModel();
		}

		public void Initialize(ExcelViewModel parent)
		{
			// Both selection events share one handler.
			GlobalControlEvents.SelectionChanged += new SelectionChangedEventHandler(OnSeleectionDidChange);
			GlobalControlEvents.SelectionDidChange += new SelectionChangedEventHandler(OnSeleectionDidChange);
			GlobalControlEvents.StructuredTableChanged += new StructuredTableChangedEventHandler(OnStructuredTableChanged);
			GlobalControlEvents.AutoFilterChanged += new AutoFilterChangedEventHandler(OnAutoFilterChanged);
			GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
		}

		public void Shutdown(ExcelViewModel parent)
		{
			// A new delegate built from the same instance method matches the one added in
			// Initialize, so each handler is detached.
			GlobalControlEvents.SelectionChanged -= new SelectionChangedEventHandler(OnSeleectionDidChange);
			GlobalControlEvents.SelectionDidChange -= new SelectionChangedEventHandler(OnSeleectionDidChange);
			GlobalControlEvents.StructuredTableChanged -= new StructuredTableChangedEventHandler(OnStructuredTableChanged);
			GlobalControlEvents.AutoFilterChanged -= new AutoFilterChangedEventHandler(OnAutoFilterChanged);
			GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Sends new_table_props only when auto_apply is on, a style is selected and a table is
		/// loaded; otherwise the change stays in the cache alone. The current style name is copied
		/// into the cache, and the table index into the change, so EditTable knows which table to
		/// edit.
		/// </summary>
		void ApplyChanges()
		{
			if (auto_apply && 
				SelectedTableStyleItem != null &&
				table_props != null &&
				new_table_props != null &&
				table_props.index > -1)
			{
				table_props.StyleName = SelectedTableStyleItem?.InternalName;
				new_table_props.index = table_props.index;
				ExcelLib.EditTable(new_table_props);
				// If the defined-name selection showed the table's old name, it follows the
				// rename. Listeners of defined names and command states are then refreshed.
				if(ViewModelsFactory.SelectionViewModel.SelectedDefinedName == oldNameBeforeChange)
				{
					ViewModelsFactory.SelectionViewModel.SelectedDefinedName = new_table_props.Name;
				}
				GlobalControlEvents.OnDefinedNamesChanged(this, EventArgs.Empty);
				CommandManager.InvalidateRequerySuggested();
			}
		}
		#endregion

		#region private members
		const int LIGHT_STYLES_NO = 22;
		const int MEDIUM_STYLES_NO = 28;
		const int DARK_STYLES_NO = 11;

		bool auto_apply = true;
		StTableProperties table_props = new StTableProperties();
		StTableProperties new_table_props;
		bool is_enabled = false;

		void OnStructuredTableChanged(object sender, IntEventArgs args)
		{
			// Reloads only when the changed table is the one shown. For example, args.Value 3 with
			// table_props.index 3 triggers a full refresh, while args.Value 5 is ignored.
			if (IsEnabled)
			{
				if (table_props != null && table_props.index == args.Value)
				{
					table_props = ExcelLib.GetTablePropsAndIndex();
					UpdateFromModel(true);
				}
			}
		}

		void OnSeleectionDidChange(object sender, SelectionChangedEventArgs e)
		{
			if (true == e.Changed)
			{
				UpdateFromModel();
			}
		}

		private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
		{
			if(IsEnabled)
			{
				// A sheet switch always forces a full refresh instead of comparing indexes.
				table_props = ExcelLib.GetTablePropsAndIndex();
				UpdateFromModel(true);
			}
		}

		void UpdateFromModel()
		{
			if (IsEnabled)
			{
				// A name typed but not yet committed, seen as CurrentlyModifiedName differing from
				// the cached name, goes through the Name setter before the cache is replaced, so
				// it applies to the table it was typed for.
				if (CurrentlyModifiedName != table_props.Name)
				{
					Name = CurrentlyModifiedName;
				}

				var propsAndIndex = ExcelLib.GetTablePropsAndIndex();
				// A full refresh runs only when the table index changes, for example from table 2
				// to no table (-1). Moving the selection inside the same table only re-announces
				// HasAutoFilter.
				bool update_preview = table_props == null || propsAndIndex.index != table_props.index;
				table_props = propsAndIndex;
				UpdateFromModel(update_preview);
			}
		}

		/// <summary>
		/// Always re-announces HasAutoFilter. With update_preview it also re-announces every bound
		/// property, passes the new properties to each style item to redraw its preview, and
		/// reselects the style whose name matches StyleName.
		/// </summary>
		internal void UpdateFromModel(bool update_preview)
		{
			RaisePropertyChanged(nameof(HasAutoFilter));
			if (update_preview)
			{
				RaisePropertyChanged(nameof(IsTableSelected));
				RaisePropertyChanged(nameof(IsAutoFilterEnabled));
				RaisePropertyChanged(nameof(HasColStripes));
				RaisePropertyChanged(nameof(HasFirstCol));
				RaisePropertyChanged(nameof(HasHeaderRow));
				RaisePropertyChanged(nameof(HasLastCol));
				RaisePropertyChanged(nameof(HasRowStripes));
				RaisePropertyChanged(nameof(HasTotalRow));
				RaisePropertyChanged(nameof(Name));
				RaisePropertyChanged(nameof(Range));
				RaisePropertyChanged(nameof(IsRangeValid));

				foreach (TableStyleItemDescription item in TableStyles)
				{
					item.TableProps = table_props;
					item.UpdatePreview();
				}
				if (table_props.index > -1)
				{
					try
					{
						// The field is set directly so the reselection bypasses the setter and
						// never calls ApplyChanges. Announcing null first lets bindings see a
						// change even when the same item is picked again.
						selectedTableStyleItem = null;
						RaisePropertyChanged(nameof(SelectedTableStyleItem));
						// Single throws when no style or more than one style matches, and the
						// catch then leaves no style selected.
						selectedTableStyleItem = TableStyles.Single(el => el.InternalName == table_props.StyleName);
					}
					catch (Exception)
					{
						selectedTableStyleItem = null;
					}
					RaisePropertyChanged(nameof(SelectedTableStyleItem));
				}
			}

			// Records the shown name as the baseline that the next UpdateFromModel compares
			// against.
			CurrentlyModifiedName = Name;
		}

		TableStyleItemDescription selectedTableStyleItem;

		internal void doDeleteTable()
		{
			// Does nothing when no table is loaded.
			if (table_props != null && table_props.index > -1)
			{
				ExcelLib.deleteTable(table_props.index);
			}
		}

		MSAppNS.DelegateCommand setConvertToRange;

		private string oldNameBeforeChange;

		public string CurrentlyModifiedName { get; set; }

		void OnAutoFilterChanged(object sender, EventArgs e)
		{
			UpdateFromModel();
		}
		#endregion
	}
}
