/*
 * Prepares the cell, row and column context menus. Before a menu opens,
 * EvaluateContextMenuProperties works out whether an insert-paste item can be offered, and the
 * hover and click commands preview and confirm the paste region on the sheet. Clipboard, copy/cut
 * and shared-settings events maintain clipboardDataPasted, which hides the insert-paste items once
 * the clipboard content has been insert-pasted. Hyperlink availability is cached lazily and
 * invalidated on object selection, redraw and when the cell menu is evaluated.
 */
using System;
using System.ComponentModel;
using System.Windows;

using Prism.Commands;
using ExcelLibInterop;
using ExcelApp;
using MSAppNS;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
	public class ContextMenuViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Must run before the view binds the three Mouse commands, which stay null until then.
		/// </summary>
		internal void Initialize(ExcelViewModel mainModel)
		{
			this.MouseInsertMenuEnter = new DelegateCommand<object>(HandleMouseInsertMenuEnter);
			MouseInsertMenuLeave = new DelegateCommand<object>(HandleMouseInsertMenuLeave);
			MouseInsertPasteClick = new DelegateCommand<object>(HandleMouseInsertPasteClick);

            GlobalControlEvents.ClipboardChanged += GlobalControlEvents_ClipboardChanged;
            GlobalControlEvents.CopyCutRangeChanged += GlobalControlEvents_CopyCutRangeChanged;
            GlobalControlEvents.SharedSettingsChanged += GlobalControlEvents_SharedSettingsChanged;
            GlobalControlEvents.ObjectSelected += GlobalControlEvents_OnObjectSelected;
            GlobalControlEvents.SelectedObjectNeedsRedraw += GlobalControlEvents_OnSelectedObjectNeedsRedraw;
        }

        /// <summary>
        /// Keeps clipboardDataPasted as the inverse of the shared CanInsertPaste flag, so every
        /// update of InsertPasteSettings, including this class's own, is mirrored here.
        /// </summary>
        private void GlobalControlEvents_SharedSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ExcelSharedSettings.InsertPasteSettings))
            {
                clipboardDataPasted = !ExcelSharedSettings.InsertPasteSettings.CanInsertPaste;
            }
        }

        /// <summary>
        /// A new copy or cut turns insert-paste back on in the shared settings and marks the
        /// clipboard as not yet pasted.
        /// </summary>
        private void GlobalControlEvents_CopyCutRangeChanged(object sender)
        {
            ExcelSharedSettings.InsertPasteSettings = new CanInsertPasteCellsSetting() { CanInsertPaste = true };
            clipBoardChanged = true;
            clipboardDataPasted = false;
        }

        private void GlobalControlEvents_ClipboardChanged(object sender)
        {
            clipBoardChanged = true;
            clipboardDataPasted = false;
        }

        private void GlobalControlEvents_OnObjectSelected(object sender, IntEventArgs args)
        {
            UpdateHyperlinkProperties();
        }

        private void GlobalControlEvents_OnSelectedObjectNeedsRedraw(object sender, EventArgs e)
        {
            UpdateHyperlinkProperties();
        }
        
        /// <summary>
        /// Sets dontChange so the next MouseInsertMenuLeave keeps the paste-region selection
        /// instead of restoring the earlier range. It then turns insert-paste off in the shared
        /// settings.
        /// </summary>
        private void HandleMouseInsertPasteClick(object obj)
        {
            dontChange = true;
            clipboardDataPasted = true;

            ExcelSharedSettings.InsertPasteSettings = new CanInsertPasteCellsSetting() { CanInsertPaste = false };
        }

		public bool InsertPasteOccured
		{
			get
			{
				return clipboardDataPasted;
			}
			set
			{
				clipboardDataPasted = value;
			}
		}

		/// <summary>
		/// Restores the range saved during evaluation unless a paste click just happened.
		/// dontChange is always reset, so only one leave is skipped.
		/// </summary>
		private void HandleMouseInsertMenuLeave(object obj)
		{
			if (!dontChange)
			{
				ExcelLib.ActiveRange = new ExcelRange(currentRange);
			}
			dontChange = false;
		}

		/// <summary>
		/// Previews the insert by making the computed paste region the active range;
		/// calculatedPasteRange is set only when an evaluation found a region.
		/// </summary>
		private void HandleMouseInsertMenuEnter(object obj)
		{
			ExcelLib.ActiveRange = new ExcelRange(calculatedPasteRange);
		}

		public void OnPropertyChanged(string name)
		{
			var pch = PropertyChanged;
			if (pch != null)
				pch(this, new PropertyChangedEventArgs(name));
		}


		/// <summary>
		/// When an internal paste tip is visible or the clipboard was already insert-pasted, the
		/// paste items are hidden and plain Insert is shown. Otherwise the current range is saved,
		/// CalcPasteRegion is called, the resulting active range is recorded as
		/// calculatedPasteRange, and the saved range is put back. If that resulting range is an
		/// entire row, the row paste item is shown; otherwise the row context item is shown.
		/// </summary>
		private void handleRowContextMenu()
		{
			if (ViewModelsFactory.SelectionViewModel.InternalPasteVisible != default(ExcelLibInterop.SCROLLTIP_VIS) || clipboardDataPasted == true)
			{
				InsertRowContextMenuVisibility = Visibility.Collapsed;
				InsertRowPasteVisibility = Visibility.Collapsed;
				InsertVisibility = Visibility.Visible;
			}
			else
			{
				currentRange = ExcelLib.ActiveRange.FullAddress;

				bool resultBool = false;
				if (clipBoardChanged)
				{
					// clipBoardChanged is cleared once a region has been computed after a
					// clipboard change.
					resultBool = ExcelLib.CalcPasteRegion(true, false, false);
					clipBoardChanged = false;
				}
				else
				{
					resultBool = ExcelLib.CalcPasteRegion(true, false, false);
				}
				
				if (resultBool)
				{
					if (ExcelLib.ActiveRange.IsEntireRow)
					{
						InsertRowContextMenuVisibility = Visibility.Collapsed;
						InsertRowPasteVisibility = Visibility.Visible;
					}
					else
					{
						InsertRowContextMenuVisibility = Visibility.Visible;
						InsertRowPasteVisibility = Visibility.Collapsed;
					}

					InsertVisibility = Visibility.Collapsed;

					calculatedPasteRange = ExcelLib.ActiveRange.FullAddress;
					// Puts the user's selection back; the region is applied again only on hover.
					ExcelLib.ActiveRange = new ExcelRange(currentRange);
				}
				else
				{
					InsertRowContextMenuVisibility = Visibility.Collapsed;
					InsertRowPasteVisibility = Visibility.Collapsed;
					InsertVisibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Mirrors handleRowContextMenu but tests IsEntireColumn, and drives the same three
		/// visibility properties.
		/// </summary>
		private void handleColumnContextMenu()
		{
			if (ViewModelsFactory.SelectionViewModel.InternalPasteVisible != default(ExcelLibInterop.SCROLLTIP_VIS) || clipboardDataPasted == true)
			{
				InsertRowContextMenuVisibility = Visibility.Collapsed;
				InsertRowPasteVisibility = Visibility.Collapsed;
				InsertVisibility = Visibility.Visible;
			}
			else
			{
				bool resultBool = false;
				currentRange = ExcelLib.ActiveRange.FullAddress;

				if (clipBoardChanged)
				{
					resultBool = ExcelLib.CalcPasteRegion(true, false, false);
					clipBoardChanged = false;
				}
				else
				{
					resultBool = ExcelLib.CalcPasteRegion(true, false, false);
				}
				
				if (resultBool)
				{
					if (ExcelLib.ActiveRange.IsEntireColumn)
					{
						InsertRowContextMenuVisibility = Visibility.Collapsed;
						InsertRowPasteVisibility = Visibility.Visible;
					}
					else
					{
						InsertRowContextMenuVisibility = Visibility.Visible;
						InsertRowPasteVisibility = Visibility.Collapsed;
					}

					InsertVisibility = Visibility.Collapsed;

					calculatedPasteRange = ExcelLib.ActiveRange.FullAddress;
					ExcelLib.ActiveRange = new ExcelRange(currentRange);
				}
				else
				{
					InsertRowContextMenuVisibility = Visibility.Collapsed;
					InsertRowPasteVisibility = Visibility.Collapsed;
					InsertVisibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Refreshes hyperlink state, then shows plain Insert only when no paste region can be
		/// offered. On success the region is saved for the hover preview and the selection is
		/// restored.
		/// </summary>
		private void handleCellContextMenu()
		{
			UpdateHyperlinkProperties();

			if (ViewModelsFactory.SelectionViewModel.InternalPasteVisible != default(ExcelLibInterop.SCROLLTIP_VIS) || clipboardDataPasted == true)
			{
				InsertVisibility = Visibility.Visible;
			}
			else
			{
				bool resultBool = false;
				InsertVisibility = Visibility.Collapsed;
				currentRange = ExcelLib.ActiveRange.FullAddress;

				if (clipBoardChanged)
				{
					resultBool = ExcelLib.CalcPasteRegion(true, false, false);
					clipBoardChanged = false;
				}
				else
				{
					resultBool = ExcelLib.CalcPasteRegion(true, false, false);
				}
				
				if (resultBool)
				{
					calculatedPasteRange = ExcelLib.ActiveRange.FullAddress;
					ExcelLib.ActiveRange = new ExcelRange(currentRange);
				}
				else
				{
					InsertVisibility = Visibility.Visible;
				}
			}
		}

		public Visibility InsertRowContextMenuVisibility
		{
			get
			{
				return insertRowContextMenuVisibility;
			}

			set
			{
				if (value != insertRowContextMenuVisibility)
				{
					insertRowContextMenuVisibility = value;
					OnPropertyChanged("InsertRowContextMenuVisibility");
				}
			}
		}

		public Visibility InsertRowPasteVisibility
		{
			get
			{
				return insertRowPasteVisibility;
			}

			set
			{
				if (value != insertRowPasteVisibility)
				{
					insertRowPasteVisibility = value;
					OnPropertyChanged("InsertRowPasteVisibility");
				}
			}
		}

		public Visibility InsertVisibility
		{
			get
			{
				return insertVisibility;
			}

			set
			{
				if (value != insertVisibility)
				{
					insertVisibility = value;
					OnPropertyChanged("InsertVisibility");
				}
			}
		}

		/// <summary>
		/// Cached after the first read. UpdateHyperlinkProperties clears the cache so the next read
		/// queries ExcelLib again.
		/// </summary>
		public bool HasActiveCellHyperlink
		{
			get
			{
				if (!hasActiveCellHyperlink.HasValue)
				{
					var activeRange = ExcelLib.ActiveRange;
					hasActiveCellHyperlink = activeRange.HasActiveCellHyperlink;
				}
				return hasActiveCellHyperlink.Value;
			}
		}

        public bool HasAnyHyperlink
        {
            get
            {
                if (!hasAnyHyperlink.HasValue)
                {
                    hasAnyHyperlink = ExcelLib.ContainsHyperlinks();
                }
                return hasAnyHyperlink.Value;
            }
        }

        /// <summary>
        /// Not cached, so it is queried on every read.
        /// </summary>
        public bool CanInsertShapeHyperlink
		{
			get
			{
				return ExcelLib.CanSetHyperlink() && !ExcelLib.ContainsHyperlinks();
			}
		}

		public bool CanEditShapeHyperlink
		{
			get
			{
				return ExcelLib.CanEditHyperlink();
			}
		}

		public bool CanRemoveShapeHyperlink
		{
			get
			{
				return ExcelLib.CanEditHyperlink();
			}
		}

		/// <summary>
		/// Clears both caches before raising the notifications, so bindings that re-read get fresh
		/// values.
		/// </summary>
		private void UpdateHyperlinkProperties()
		{
            hasAnyHyperlink = null;
			hasActiveCellHyperlink = null;
            OnPropertyChanged(nameof(HasActiveCellHyperlink));
            OnPropertyChanged(nameof(HasAnyHyperlink));
            OnPropertyChanged("CanInsertShapeHyperlink");
			OnPropertyChanged("CanEditShapeHyperlink");
			OnPropertyChanged("CanRemoveShapeHyperlink");
		}

		public DelegateCommand<object> MouseInsertMenuEnter { get; private set; }
		public DelegateCommand<object> MouseInsertMenuLeave { get; private set; }
		public DelegateCommand<object> MouseInsertPasteClick { get; private set; }

		/// <summary>
		/// An unknown resource name leaves every property unchanged.
		/// </summary>
		internal void EvaluateContextMenuProperties(string menuResourceName)
		{
			switch (menuResourceName)
			{
				case "RowContextMenu":
					handleRowContextMenu();
					break;

				case "ColumnContextMenu":
					handleColumnContextMenu();
					break;

				case "CellContextMenu":
					handleCellContextMenu();
					break;
			}
		}

		/// <summary>
		/// Holds the user's selection saved before CalcPasteRegion; calculatedPasteRange holds the
		/// region that call produced, for the hover preview.
		/// </summary>
		private string currentRange;
		private string calculatedPasteRange;
		private Visibility insertVisibility;
		private bool dontChange;
		private bool clipboardDataPasted;
		private bool? hasActiveCellHyperlink;
		private bool? hasAnyHyperlink;

		private Visibility insertRowContextMenuVisibility = Visibility.Collapsed;
		private Visibility insertRowPasteVisibility = Visibility.Collapsed;

		/// <summary>
		/// Starts true, so the first evaluation is treated as following a clipboard change.
		/// </summary>
		private bool clipBoardChanged = true;
	}
}
