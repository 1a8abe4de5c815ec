/*
 * Keeps the worksheet tab strip in step with the workbook held by ExcelLib and turns tab actions
 * into workbook calls. UpdateFromModel is the hub: nearly every workbook event handler calls it to
 * rebuild the visible tab list, the lists of all and hidden sheet names, and the selected tab. The
 * selected index is a tab position, which differs from a sheet's position in the document whenever
 * sheets are hidden, so every ExcelLib call first converts it. While a formula argument is being
 * browsed, sheet switching goes through a select-reference path, and focus is handed back to
 * whichever formula editor started the browse. Routed command handlers for inserting, deleting,
 * hiding, showing, renaming, duplicating and navigating sheets share one gate that blocks edits
 * during browsing, long operations and formula-box editing.
 */
using System.ComponentModel;
using System.Windows.Media;
using Spreadsheet.EventSources;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Threading;
using ExcelLibInterop;
using System.Linq;
using System.Windows.Input;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.Dialogs;
using System.Media;
using ExcelApp;
using Spreadsheet.Services;
using OfficeSuite.Localization;
using Spreadsheet.Controls;
using MSAppNS;

namespace Spreadsheet.ViewModels
{
    public class SheetsViewModel : ISheetsViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set between the BrowseForArgStarted and BrowseForArgFinished events; it both blocks
        /// modifying commands and routes tab clicks through the select-reference path.
        /// </summary>
        private bool inBrowseForArgs = false;

        /// <summary>
        /// The control that started argument browsing, kept so focus can be returned to it: a
        /// FormulaBox is refocused through an event, any other control through the text box of an
        /// EditWithBrowseCells.
        /// </summary>
        object formulaBox = null;

        #region Fields
        //this colour is impossible to get by user, so UI shows no color for active tab
        Color no_col = new Color() { A = 1, R = 175, G = 12, B = 55 };
        /// <summary>
        /// Position in the visible tab list, not in the document; -1 means no tab is selected.
        /// </summary>
        int selectedSheet = -1;
        ObservableCollection<SheetTabItem> sheetNames = new ObservableCollection<SheetTabItem>(); //currently visible

        bool oldCanDoModifications = true;

        SheetTabItem _selectedSheetItem;
        /// <summary>
        /// Raised only while UpdateFromModel rewrites the bound collection, so that any
        /// SelectedSheet write arriving during that window is dropped and cannot reach ExcelLib.
        /// </summary>
        bool _lockSelectedSheet = false;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Names of hidden sheets in document order, rebuilt by each UpdateFromModel;
        /// DoUnHideSheets turns dialog choices into positions in this list.
        /// </summary>
        public List<string> HiddenSheetNames { get; internal set; }
        public List<string> AllSheetNames { get; private set; }

        /// <summary>
        /// The same collection instance is normally kept for its whole life, because
        /// UpdateFromModel copies new items into it rather than replacing it.
        /// </summary>
        public ObservableCollection<SheetTabItem> SheetNames
        {
            get
            {
                return sheetNames;
            }
            private set
            {
                if (this.sheetNames != value)
                {
                    // Listeners move from the old collection and its items to the new one, so no
                    // item of a dropped collection can still trigger renames.
                    this.sheetNames.CollectionChanged -= OnSheetNamesCollectionChanged;
                    this.UnregisterItemsChangeListener();

                    sheetNames = value;

                    this.RegisterItemsChangeListener();
                    this.sheetNames.CollectionChanged += OnSheetNamesCollectionChanged;

                    OnPropertyChanged("SheetNames");
                }
            }
        }

        public Color ActiveTabColor
        {
            get
            {
                // With no selected tab the marker colour is returned, which the UI shows as no
                // colour.
                return SelectedSheetItem?.Color ?? no_col;
            }

            set
            {
                if (value != this.ActiveTabColor)
                {
                    //transform no Color to Default one
                    Color value2 = value;
                    // For example, setting the marker colour clears the tab colour by sending
                    // transparent black, while a picked colour with alpha 1 is sent with alpha 255
                    // so it is fully opaque.
                    if (value == no_col)
                    {
                        value2 = new Color { A = 0, R = 0, G = 0, B = 0 };
                    }
                    else
                    {
                        value2.A = 255;
                    }
                    // force set color
                    ExcelLib.SetActiveSheetTabColor(value2);

                    // Rebuilds the tab items from the workbook so the selected item's Color
                    // matches the colour just stored.
                    this.UpdateSelectedSheet();
                    OnPropertyChanged("ActiveTabColor");
                }
            }
        }

        public Color ActiveTabNoColor => no_col;

        #endregion Properties

        /// <summary>
        /// Converts the selected tab position into the sheet's document index, which is what
        /// ExcelLib's sheet operations take.
        /// </summary>
        internal int GetSelectedSheet()
        {
            return this.sheetIndexFromSheetTabIndex(this.selectedSheet);
        }

        /// <summary>
        /// Stores the tab position at once but defers the item lookup and notifications to the
        /// dispatcher; it bypasses the SelectedSheet setter, so no ExcelLib call or editing commit
        /// happens here.
        /// </summary>
        internal void ChangeSelectedSheet(int tabindex)
        {
            this.selectedSheet = tabindex;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                SelectedSheetItem = SheetNames[this.selectedSheet];
                OnPropertyChanged("SelectedSheet");
                OnPropertyChanged("ActiveTabColor");
            }));
        }

        public bool IsActive { get { return true; } }
        public int SelectedSheet
        {
            get
            {
                return this.selectedSheet;
            }
            set
            {
                if (_lockSelectedSheet)
                {
                    return;
                }

                // True while browsing for arguments, unless the browse came from a FormulaBox
                // whose content has not been modified.
                bool selectoInHelper = this.inBrowseForArgs
                    && (!(this.formulaBox is Spreadsheet.Views.FormulaBox)
                    || (ViewModelsFactory.FormulaBoxViewModel.IsModified));

                if (this.selectedSheet != value)
                {
                    //disalow sheet change if scroll in Arg Helper is infinit
                    if (selectoInHelper
                        && value > -1
                        && false == ExcelLib.CanPerformSheetAction(true, this.sheetIndexFromSheetTabIndex(value)))
                    {
                        SystemSounds.Beep.Play();
                        //update UI
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                        {
                            //select back old item
                            SelectedSheetItem = SheetNames[this.selectedSheet];

                            OnPropertyChanged("SelectedSheetItem");
                            OnPropertyChanged("SelectedSheet");
                            OnPropertyChanged("ActiveTabColor");

                            if (this.formulaBox is Spreadsheet.Views.FormulaBox)
                            {
                                GlobalControlEvents.OnLastFormulaBoxShouldTakeFocus(this,
                                        EventArgs.Empty);
                            }
                            else if (this.formulaBox != null)
                            {
                                Keyboard.Focus(((this.formulaBox as Spreadsheet.Controls.EditWithBrowseCells)?.txtBox));
                            }

                        }));

                        return;
                    }

                    // Any value is stored, but only a position inside the tab list reaches
                    // ExcelLib; -1 or a value past the end selects nothing in the workbook.
                    this.selectedSheet = value;

                    if (value > -1 && this.selectedSheet < SheetNames.Count)
                    {
                        SelectedSheetItem = SheetNames[this.selectedSheet];

                        // In select-reference mode a sheet switch that ExcelLib accepts keeps the
                        // formula edit open; only if it refuses is the edit committed and an
                        // ordinary switch made.
                        if (selectoInHelper)
                        {
                            // We are in selectref, actually manipulate specific internal excel state
                            if (ExcelLib.ChangeSheetWhileInSelectRefMode(sheetIndexFromSheetTabIndex(this.selectedSheet)))
                            {
                                // raising event manually because ChangeSheetWhileInSelectRefMode doesn't trigger ExcelOnWorkbookActivate callback
                                // this trigger MainSpreadsheet.SetWorkbookActiveSheetIndex and ChangeSelectedSheet
                                GlobalControlEvents.OnActiveSheetChanged(this,
                                        EventArgs.Empty);
                            }
                            else
                            {
                                ExcelCommands.CommitEditing.Execute(null, null);
                                // ChangeActiveSheet is given the document index here, as is the
                                // select-ref call above.
                                ExcelLib.ChangeActiveSheet(sheetIndexFromSheetTabIndex(this.selectedSheet));
                            }
                        }
                        else
                        {
                            ExcelCommands.CommitEditing.Execute(null, null);
                            ExcelLib.ChangeActiveSheet(sheetIndexFromSheetTabIndex(this.selectedSheet));
                        }
                    }

                    this.OnPropertyChanged("SelectedSheet");
                    this.OnPropertyChanged("ActiveTabColor");
                }

                // Focus is returned to the formula editor even when the value did not change, so
                // clicking the current tab during a browse does not strand the caret.
                if (this.inBrowseForArgs && this.formulaBox is Spreadsheet.Views.FormulaBox)
                {
                    GlobalControlEvents.OnLastFormulaBoxShouldTakeFocus(this,
                            EventArgs.Empty);
                }
                else if(this.formulaBox!=null)
                {
                    Keyboard.Focus((this.formulaBox as Spreadsheet.Controls.EditWithBrowseCells)?.txtBox);
                }
            }
        }
        public void UpdateSelectedSheet()
        {
            this.UpdateFromModel();
        }

        public SheetTabItem SelectedSheetItem
        {
            get
            {
                return _selectedSheetItem;
            }
            set
            {
                if (_selectedSheetItem != value)
                {
                    _selectedSheetItem = value;
                    this.OnPropertyChanged("SelectedSheetItem");
                    this.OnPropertyChanged("ActiveTabColor");
                }
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list even if a subscriber detaches between them.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Subscribes to the workbook events that trigger a rebuild or change the browse state;
        /// Shutdown removes each of these subscriptions again.
        /// </summary>
        internal void Initialize(ExcelViewModel parent, ISheetsViewModel prev)
        {
            GlobalControlEvents.SheetsChanged +=
                    new SheetsChangedEventHandler(OnSheetsChanged);

            GlobalControlEvents.DocumentLoaded +=
                    new DocumentLoadedEventHandler(OnDocumentLoaded);

            GlobalControlEvents.SheetDeleted +=
                    new SheetDeletedEventHandler(OnSheetDeleted);

            GlobalControlEvents.SheetInserted +=
                    new SheetInsertedEventHandler(OnSheetInserted);

            GlobalControlEvents.RequestDragAndDropSheets +=
                    new RequestDragAndDropSheetsHandler(OnRequestDragAndDropSheets);

            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted += OnBrowseForArgStarted;
            GlobalControlEvents.ActiveSheetColorChanged += OnActiveSheetColorChanged;
            GlobalControlEvents.SheetRenamed += GlobalControlEvents_SheetRenamed;

            this.SheetNames.CollectionChanged += OnSheetNamesCollectionChanged;
            GlobalControlEvents.ActiveSheetProtectionChanged += GlobalControlEvents_ActiveSheetProtectionChanged;

            RegisterItemsChangeListener();
        }

        internal void Shutdown()
        {
            GlobalControlEvents.SheetsChanged -= OnSheetsChanged;
            GlobalControlEvents.SheetDeleted -= OnSheetDeleted;
            GlobalControlEvents.SheetInserted -= OnSheetInserted;
            GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
            GlobalControlEvents.RequestDragAndDropSheets -= OnRequestDragAndDropSheets;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted -= OnBrowseForArgStarted;
            this.SheetNames.CollectionChanged -= OnSheetNamesCollectionChanged;
            GlobalControlEvents.ActiveSheetColorChanged -= OnActiveSheetColorChanged;
            GlobalControlEvents.ActiveSheetProtectionChanged -= GlobalControlEvents_ActiveSheetProtectionChanged;
            GlobalControlEvents.SheetRenamed -= GlobalControlEvents_SheetRenamed;

            UnregisterItemsChangeListener();

        }

        private void GlobalControlEvents_ActiveSheetProtectionChanged(object sender, EventArgs e)
        {
            this.UpdateFromModel();
        }

        private void OnActiveSheetColorChanged(object sender, EventArgs e)
        {
            this.UpdateFromModel();
        }

        /// <summary>
        /// Searches only visible tabs and returns the first match by exact name, or null when no
        /// tab has that name.
        /// </summary>
        internal SheetTabItem SheetNameToTabItem(String sheetName)
        {
            return this.sheetNames.FirstOrDefault(p => p.Name == sheetName);
        }

        void OnSheetsChanged(object sender, EventArgs e)
        {
            this.UpdateFromModel();
        }

        void OnSheetInserted(object sender, SheetInsertedEventArgs args)
        {
            this.UpdateFromModel();
        }

        void OnSheetDeleted(object sender, SheetDeletedEventArgs args)
        {
            this.UpdateFromModel();
        }

        void OnDocumentLoaded(object sender, EventArgs e)
        {
            this.UpdateFromModel();
        }


        private void GlobalControlEvents_SheetRenamed(object sender)
        {
            this.UpdateFromModel();
        }

        /// <summary>
        /// Only items present at call time get the handler, so UpdateFromModel unregisters before
        /// syncing the collection and registers again afterwards.
        /// </summary>
        private void RegisterItemsChangeListener()
        {
            foreach (SheetTabItem item in this.SheetNames)
            {
                item.PropertyChanged += new PropertyChangedEventHandler(OnSheetTabItemChanged);
            }
        }
        private void UnregisterItemsChangeListener()
        {
            foreach (SheetTabItem item in this.SheetNames)
            {
                item.PropertyChanged -= new PropertyChangedEventHandler(OnSheetTabItemChanged);
            }
        }

        /// <summary>
        /// Any property change on any tab item is treated as a rename of the active sheet to that
        /// item's Name; if ExcelLib rejects it, a rebuild restores the name stored in the workbook.
        /// </summary>
        private void OnSheetTabItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (false == ExcelLib.RenameActiveSheet((sender as SheetTabItem).Name))
            {
                this.UpdateFromModel();
            }
        }

        internal void InsertSheet(int index, string name)
        {
            this.UpdateFromModel();
        }

        /// <summary>
        /// Syncs dest to src in place so bindings to dest see item replacements, additions and
        /// removals rather than a new collection. For example, with 3 items in dest and 5 in src,
        /// positions 0 to 2 are replaced and 3 and 4 appended; with 4 and 2, positions 0 and 1 are
        /// replaced and the last two removed from the end.
        /// </summary>
        void SetObservableCollection(ObservableCollection<SheetTabItem> dest, ObservableCollection<SheetTabItem> src)
        {
            if (null == dest)
            {
                dest = src;
            }

            if (null == src)
            {
                dest = src;
            }

            for (int i = 0; i < Math.Min(dest.Count, src.Count); i++)
            {
                dest[i] = src[i];
            }

            if (dest.Count < src.Count)
            {
                for (int i = dest.Count; i < src.Count; i++)
                {
                    dest.Add(src[i]);
                }
            }
            else if (dest.Count > src.Count)
            {
                while (dest.Count > src.Count)
                {
                    dest.RemoveAt(dest.Count - 1);
                }
            }
        }

        /// <summary>
        /// hidden sheets are not visible in sheets tabs!
        /// also update SelectedSheet to be the active SheetTabItem inside SheetTabs
        /// </summary>
        protected void UpdateFromModel()
        {
            ObservableCollection<SheetTabItem> newSheetNames = new ObservableCollection<SheetTabItem>();
            List<string> hidden_sheets = new List<string>();
            List<string> all_sheets = new List<string>();

            // Running document index of the sheet, counted over every name including hidden ones,
            // so GetSheetInfo and GetSheetTabColor are asked about the right sheet.
            int zeroIndex = 0;
            if (ExcelLib.SheetNames != null)
            {
                foreach (string name in ExcelLib.SheetNames)
                {
                    SheetInfoNet sheetInfo = ExcelLib.GetSheetInfo(zeroIndex);

                    all_sheets.Add(name);

                    if (false == sheetInfo.IsHidden)
                    {
                        // Name and Color are set before listeners are registered, so building the
                        // item does not trigger OnSheetTabItemChanged.
                        SheetTabItem newSheet = new SheetTabItem() { Name = name, Color = ExcelLib.GetSheetTabColor(zeroIndex) };

                        if (sheetInfo.IsProtected)
                        {
                            newSheet.ChangeProtectedIcon(false, false);
                            newSheet.ProtectedIconVisibillity = Visibility.Visible;
                        }
                        else
                        {
                            newSheet.ProtectedIconVisibillity = Visibility.Collapsed;
                        }

                        newSheetNames.Add(newSheet);
                    }
                    else //if its hidden sheet!
                    {
                        hidden_sheets.Add(name);
                    }
                    zeroIndex++;
                }
            }
            AllSheetNames = all_sheets;
            HiddenSheetNames = hidden_sheets;

            // The tab list skips hidden sheets, so with sheets A, hidden B and C the tabs are only
            // A and C and positions differ; the active sheet's document index is converted by
            // ExcelLib.
            var newSelectedSheet = this.tabIndexFromSheetIndex(ExcelLib.ActiveSheet);
            //modify SheetNames
            this.UnregisterItemsChangeListener();
            this._lockSelectedSheet = true;
            // The new items go into the existing collection under the lock, with no listeners
            // attached, so neither binding echoes nor item changes call back into ExcelLib.
            this.SetObservableCollection(SheetNames, newSheetNames);
            this._lockSelectedSheet = false;
            this.RegisterItemsChangeListener();

            // Goes through the setter, so a changed position commits editing and calls
            // ChangeActiveSheet, as a tab click would.
            this.SelectedSheet = newSelectedSheet;

            if (this.SelectedSheet > -1 && this.SelectedSheet < SheetNames.Count)
            {
                // Reassigned even when the position is unchanged, because every item in the list
                // is a newly built object.
                this.SelectedSheetItem = this.SheetNames[this.SelectedSheet];
            }

            this.OnPropertyChanged("ActiveTabColor");
        }

        private void OnSheetNamesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

#region HandleActiveCommands

        /// <summary>
        /// The show handlers open a left-hand sidebar by its registered name; ShowHtmlPasteBar
        /// instead opens a modal diagnostics window.
        /// </summary>
        internal void ShowFormulaDeps(object sender, ExecutedRoutedEventArgs e)
        {
            SideBarsService.ShowSideBar("FormulaDeps", SideBarPosition.Left);
        }

        internal void ShowHtmlPasteBar(object sender, ExecutedRoutedEventArgs e)
        {
            MarkupConverter.HTMLPasteDiagnostics clipboardWindow = new MarkupConverter.HTMLPasteDiagnostics();
            clipboardWindow.ShowDialog();
        }

        internal void ShowLiveLibLog(object sender, ExecutedRoutedEventArgs e)
        {
            SideBarsService.ShowSideBar("LiveLogSideBar", SideBarPosition.Left);
        }

        internal void ShowDevFileStats(object sender, ExecutedRoutedEventArgs e)
        {
            SideBarsService.ShowSideBar("DevFileStatsSideBar", SideBarPosition.Left);
        }

        internal void ShowMacroWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SideBarsService.ShowSideBar("MacroSideBar", SideBarPosition.Left);
        }

        internal void ShowUndoWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SideBarsService.ShowSideBar("UndoSidebarControl", SideBarPosition.Left);
        }


        /// <summary>
        /// Each Can handler first applies the shared modification gate and asks ExcelLib only if
        /// that gate passed.
        /// </summary>
        internal void CanInsertSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            this.CommonCanExecuteModification(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanInsertSheet();
            }
        }

        internal void CanRenameSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            this.CommonCanExecuteModification(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanRenameSheet();
            }
        }
        /// <summary>
        /// Only raises an event asking the tab UI to start name editing; the rename itself arrives
        /// later through OnSheetTabItemChanged.
        /// </summary>
        internal void DoRenameSheet(object sender, ExecutedRoutedEventArgs e)
        {
            GlobalControlEvents.OnRequestSheetNameEditing(this, EventArgs.Empty);
        }

        internal void CanUnHideSheets(object sender, CanExecuteRoutedEventArgs e)
        {
            this.CommonCanExecuteModification(sender, e);

            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanUnHideSheets();
            }
        }

        internal void DoUnHideSheets(object sender, ExecutedRoutedEventArgs e)
        {
            UnHideSheetsDialog dlg = new UnHideSheetsDialog();

            SelectMultipleHiddenSheetsViewModel model = new SelectMultipleHiddenSheetsViewModel();
            dlg.DataContext = model;

            if (true == DialogService.ShowDialog(dlg as Window))
            {
                List<int> sheets = new List<int>();

                // Checked entries from index 1 on are collected, each turned into its position in
                // HiddenSheetNames as filled by the last rebuild.
                for(int i=1;i<model.SheetEntries.Count;i++)
                {
                    if (model.SheetEntries[i].IsChecked == true)
                    {
                        sheets.Add(this.HiddenSheetNames.IndexOf(model.SheetEntries[i].DisplayText));
                    }
                }

                if (sheets.Count > 0)
                {
                    ExcelLib.UnHideSheets(sheets);
                    // This view model listens to SheetsChanged itself, so raising it here rebuilds
                    // the tabs with the restored sheets.
                    GlobalControlEvents.OnSheetsChanged(this, EventArgs.Empty);
                    GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
                }
            }
        }

        internal void CanDeleteActiveSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            this.CommonCanExecuteModification(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanDeleteActiveSheet();
            }
        }

        internal void CanHideSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            this.CommonCanExecuteModification(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanHideSheet();
            }
        }
        internal void DoHideSheet(object sender, ExecutedRoutedEventArgs e)
        {
            // The tab index is converted to a document index, as DoDuplicateSheet does.
            ExcelLib.HideSheet(this.GetSelectedSheet());
            // Raised so the tab list is rebuilt without the hidden sheet.
            GlobalControlEvents.OnSheetsChanged(this, EventArgs.Empty);
        }

        internal void CanDuplicateSheet(object sender, CanExecuteRoutedEventArgs e)
        {
            this.CommonCanExecuteModification(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanDuplicateSheet();
            }
        }
        internal void DoDuplicateSheet(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.DuplicateSheet(this.GetSelectedSheet());
        }

        /// <summary>
        /// Navigation goes through the SelectedSheet setter, so the same argument-browse checks and
        /// editing commit apply; with no tabs this stores -1 and selects nothing in the workbook.
        /// </summary>
        internal void GotoLastSheet(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedSheet = SheetNames.Count - 1;
        }
        internal void GotoPrevSheet(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedSheet > 0)
            {
                SelectedSheet--;
            }
        }
        internal void GotoNextSheet(object sender, ExecutedRoutedEventArgs e)
        {
            if (SheetNames.Count > SelectedSheet + 1)
            {
                SelectedSheet++;
            }
        }

        internal void GotoFirstSheet(object sender, ExecutedRoutedEventArgs e)
        {
            SelectedSheet = 0;
        }

        internal void DoInsertSheet(object sender, ExecutedRoutedEventArgs e)
        {
            // Any pending cell edit is committed before inserting, and the new sheet's direction
            // follows the main window, treating a missing window as left to right.
            GlobalControlEvents.OnMainViewShouldTakeFocus(sender, e);

            if (ExcelCommands.CommitEditing.CanExecute(null, null))
            {
                ExcelCommands.CommitEditing.Execute(null, null);
            }

            ExcelLib.InsertSheet(Application.Current.MainWindow?.FlowDirection == FlowDirection.RightToLeft);
        }

        internal void DoDeleteActiveSheet(object sender, ExecutedRoutedEventArgs e)
        {
            // The confirmation text is localized with its %1% marker replaced by the selected
            // tab's name, read through the factory's shared instance; only OK deletes.
            if (MSMessageBox.Show(LocalizersRegistry.Localize("CONFIRM_DeleteSheet").Replace("%1%", ViewModelsFactory.SheetsViewModel.SelectedSheetItem.Name),
                "",
                MSMessageBoxButton.OKCancel) == MSMessageBoxResult.OK)
            {
                ExcelLib.DeleteActiveSheet();
            }
        }


        void OnRequestDragAndDropSheets(object sender, RequestDragAndDropSheetsArgs args)
        {
            // The move happens only when modifications are allowed and the drop carries items, but
            // the rebuild below runs in every case so the tabs return to the workbook's order.
            if (CanDoModifications() && args != null && args.items != null)
            {
                List<string> oldSheetNames = new List<string>();
                foreach (SheetTabItem item in args.items)
                {
                    oldSheetNames.Add(item.Name);
                }

                int position = args.position;
                // A position of -1 becomes the last document index, counted over all sheets
                // including hidden ones.
                if (position == -1)
                {
                    position = this.AllSheetNames.Count - 1;
                }
                else
                {
                    // If the first dragged sheet sits before the drop point, removing it shifts
                    // the target left by one; for example, with tabs A, B, C, D and A dropped at
                    // 3, the position becomes 2. Only the first dragged name is checked, so the
                    // position drops by at most one.
                    for (int i = 0; i < this.SheetNames.Count; i++)
                    {
                        if ((i < position) && oldSheetNames[0] == this.SheetNames[i].Name)
                        {
                            position--;
                            break;
                        }
                    }
                }

                ExcelLib.MoveSheets(position, oldSheetNames);
            }

            this.UpdateFromModel();
        }

        /// <summary>
        /// Both conversions between tab positions and document indexes are left entirely to
        /// ExcelLib.
        /// </summary>
        private int sheetIndexFromSheetTabIndex(int visualIndex)
        {
            return ExcelLib.GetSheetIndexInDocument(visualIndex);
        }
        private int tabIndexFromSheetIndex(int sheetIndex)
        {
            return ExcelLib.GetVisualIndexForSheet(sheetIndex);
        }



#endregion HandleActiveCommands


#region CanExecuteCommands

        /// <summary>
        /// Overwrites CanExecute, so the Can handlers call this first and only narrow the result
        /// afterwards.
        /// </summary>
        private void CommonCanExecuteModification(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanDoModifications();
        }

        /// <summary>
        /// Unlike the modification gate, this one ignores argument browsing and formula-box editing
        /// and blocks only during long operations.
        /// </summary>
        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false == ViewModelsFactory.DocumentViewModel.IsInLongOperation;
        }

        #endregion CanExecuteCommands

        #region ArgHelper
        /// <summary>
        /// Modifications are blocked while arguments are browsed, while a long operation runs, or
        /// while the formula box is being edited.
        /// </summary>
        private bool CanDoModifications()
        {
            bool canDoModifications = false == this.inBrowseForArgs
                && false == ViewModelsFactory.DocumentViewModel.IsInLongOperation
                && false == ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited
                ;
            if (this.oldCanDoModifications != canDoModifications)
            {
                this.oldCanDoModifications = canDoModifications;
            }
            return canDoModifications;
        }

        private void OnBrowseForArgStarted(object sender, EventArgs e)
        {
            this.inBrowseForArgs = true;
            // The sender is kept so that the SelectedSheet setter can tell a FormulaBox from other
            // browse controls when returning focus.
            this.formulaBox = sender;
            this.CanDoModifications();
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            // BrowseForArgFinishing is raised before the flag and the stored control are cleared,
            // so its handlers still run while the browse state is set.
            GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);
            this.inBrowseForArgs = false;
            this.formulaBox = null;
            this.CanDoModifications();
        }
#endregion ArgHelper
    }
}
