/*
 * Drives the spreadsheet print page of the file menu around one PageSetupUIOptions object, opt,
 * which holds the page setup, margins, print options and sheet selection. Handled UI changes are
 * written into opt and then pushed to ExcelLib, either for the 1-based preview page or, when there
 * are no pages, for the active sheet. On each activation the handler for this object's own
 * PropertyChanged is attached, a fresh preview session starts and opt is reloaded from the
 * library, after which UpdateFromModel copies opt back into the bindable properties. Repagination
 * is gated by two flags: while _lock_repagination is set, Repaginate only marks
 * _repagination_dirty, and an unlocked call recounts pages only when that mark is set. The
 * scaling, print-range, margin and paper-size lists keep built-in entries at fixed indexes, with
 * custom and last-used entries from ExcelSharedSettings inserted in front of them.
 */
using ExcelLibInterop;
using MSAppNS;
using MSAppNS.MSConnect;
using MSAppNS.Utils;
using MobiSystems.MeasureTypes;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Extends the shared file-menu print view model with spreadsheet page setup, and takes
    /// printing progress as a fraction through IProgress&lt;float&gt;, where 0 starts and 1 ends
    /// the progress display.
    /// </summary>
    public class SpreadsheetPrintSettingsFileMenuViewModel : FileMenuPrintViewModel, IProgress<float>
    {
        /// <summary>
        /// Working copy of the page setup that the UI edits; the constructor replaces this default
        /// instance with the caller's object, and DoPageSetup replaces it again with the dialog's
        /// result.
        /// </summary>
        protected ExcelLibInterop.PageSetupUIOptions opt = new ExcelLibInterop.PageSetupUIOptions();
        /// <summary>
        /// Tracker of a printing task; while its task is unfinished DoUpdatePreviewImage renders
        /// nothing, and CancelCommand cancels it and drops the reference.
        /// </summary>
        protected LibAsyncs.AsyncTaskCallbackPrinting _tracker;

        public SpreadsheetPrintSettingsFileMenuViewModel(ExcelLibInterop.PageSetupUIOptions options)
        {
            // Gives PageSize a value named unknown when none is set yet, so the page-size code
            // that follows starts from a non-null size.
            if (this.PageSize == null)
            {
                this.PageSize = new PrinterPageSizes(new System.Drawing.Printing.PaperSize("unknown", 1193, 1598));
            }

            // Both lists must exist before UpdatePrintRanges below, which compares
            // SelectedPrintItem with fixed indexes of _printItems.
            initScaleItems();
            initPrintItems();

            this.opt = options;

            // Writes the unzoomed preview fields directly, so no change notification is raised
            // during construction.
            previewWidth = 600;
            previewHeight = 800;
            currentPage = 0;
            numPages = 0;
            
            // Builds the initial SheetsToPrint list in the caller's options for the default
            // active-sheet item.
            UpdatePrintRanges();
            PrintWhat = PrintWhatEnum.Auto;

            // The PropertyChanged handler that maps UI edits onto opt is attached only on
            // activation, not here.
            Activated += PrintSettingsFileMenuViewModel_Activated;

            ((Prism.Mvvm.BindableBase)MSConnect.Instance.ApplicationMode).PropertyChanged += ApplicationModePropertyChanged;
            // Together with the subscription above, this redraws the preview when IsPremium
            // changes and refreshes the last-used margin, scaling and paper-size entries when
            // shared settings change.
            Spreadsheet.EventSources.GlobalControlEvents.SharedSettingsChanged += GlobalControlEvents_SharedSettingsChanged;
        }

        /// <summary>
        /// Starts a batch of property assignments: repagination is locked and the PropertyChanged
        /// handler ignores every change until EndInitialization.
        /// </summary>
        public override void BeginInitialization()
        {
            LockRepagination(true);
            // Resets the page count through the field, so no NumPages notification is raised.
            numPages = 0;
            _lock_updates = true;
            base.BeginInitialization();
        }

        /// <summary>
        /// Unlocks in reverse order of BeginInitialization and then repaginates, which recounts
        /// pages only if a call during the batch marked the state dirty.
        /// </summary>
        public override void EndInitialization()
        {
            base.EndInitialization();
            _lock_updates = false;
            LockRepagination(false);
            Repaginate();
        }

        /// <summary>
        /// Loads the active sheet's page setup into opt with repagination locked, restoring the
        /// previous lock state instead of clearing it, so a call made inside BeginInitialization
        /// stays locked.
        /// </summary>
        protected override void Initialize()
        {
            bool lock_rep = LockRepagination(true);
            base.Initialize();
            MergePrintOptions(ExcelLib.GetActivePageSetup());
            LockRepagination(lock_rep);
            Repaginate();
        }

        /// <summary>
        /// Sets the repagination lock and returns the previous value, so callers can restore it and
        /// nested locks do not unlock early. Example: inside a batch the lock is true,
        /// UpdateFromModel saves true, and restoring it leaves it true.
        /// </summary>
        private bool LockRepagination(bool lockr)
        {
            bool oldval = _lock_repagination;
            _lock_repagination = lockr;
            return oldval;
        }

        private bool _lock_repagination = false;
        /// <summary>
        /// Records that print ranges and the page count must be recomputed; Repaginate clears it
        /// after recounting.
        /// </summary>
        protected bool _repagination_dirty = false;

        /// <summary>
        /// Maps a changed UI property onto opt. Each case sets needs_update only when opt actually
        /// changes, and sets _repagination_dirty when the change can alter pagination; the page
        /// setup is then pushed to the library and the preview redrawn unless repagination is
        /// locked.
        /// </summary>
        private void SpreadsheetPrintSettingsFileMenuViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores everything between BeginInitialization and EndInitialization.
            if (_lock_updates)
            {
                return;
            }

            bool needs_update = false;

            switch (e.PropertyName)
            {
                // PreviewWidth and PreviewHeight return their stored sizes multiplied by Zoom, so
                // both change with it.
                case "Zoom":
                    NotifyPropertyChanged("PreviewHeight");
                    NotifyPropertyChanged("PreviewWidth");
                    UpdatePreviewImage();
                    break;
                case "PreviewPageIdx":
                    // Skipped when there is no current page to read from.
                    if (PreviewPage > 0 && NumPages > 0)
                    {
                        // PreviewPageIdx is 0-based while library pages are 1-based, hence the +1.
                        // Each page can carry its own setup, so moving to another page reloads opt
                        // from that page and refreshes the UI.
                        MergePrintOptions(ExcelLib.GetPageSetup((ulong)(PreviewPageIdx + 1)));
                        UpdateFromModel();
                    }
                    break;
                case "PageSize":
                    {
                        var ps = PageSize;
                        if (ps == null)
                        {
                            break;
                        }
                        // A standard size is stored as its PaperKind code with no explicit
                        // dimensions; a custom size is stored as code 0 plus width and height,
                        // which UpdateFromModel later reads back as inches.
                        PaperKind kind = ps.Kind;

                        if (kind != PaperKind.Custom)
                        {
                            if (this.opt.PageSetup.PaperSize != (uint)kind ||
                                this.opt.PageSetup.PaperWidth != null ||
                                this.opt.PageSetup.PaperHeight != null)
                            {
                                needs_update = true;
                            }

                            this.opt.PageSetup.PaperSize = (uint)kind;
                            this.opt.PageSetup.PaperWidth = null;
                            this.opt.PageSetup.PaperHeight = null;
                        }
                        else
                        {
                            if (this.opt.PageSetup.PaperSize != 0 ||
                                this.opt.PageSetup.PaperWidth != (double)ps.Width ||
                                this.opt.PageSetup.PaperHeight != (double)ps.Height)
                            {
                                needs_update = true;
                            }

                            this.opt.PageSetup.PaperSize = 0; // custom
                            this.opt.PageSetup.PaperWidth = (double)ps.Width;
                            this.opt.PageSetup.PaperHeight = (double)ps.Height;
                        }
                        _repagination_dirty |= needs_update;

                        // Selecting any size other than the current custom entry removes that
                        // entry from PageSizes.
                        if (_current_custom_paper_size != null && _current_custom_paper_size != this.PageSize)
                        {
                            RemoveCustomPaperSizeItem();
                        }
                    }
                    break;
                case "Orientation":
                    {
                        ExcelLibInterop.Orientation new_orientation = ExcelLibInterop.Orientation.Portrait;
                        // Orientation 1 means landscape; 0 or null leaves portrait.
                        if (Orientation == 1)
                        {
                            new_orientation = ExcelLibInterop.Orientation.Landscape;
                        }
                        if (new_orientation == this.opt.PageSetup.Orientation)
                        {
                            break;
                        }
                        this.opt.PageSetup.Orientation = new_orientation;
                        needs_update = true;
                        _repagination_dirty = true;
                        break;
                    }
                case "SelectedMargin":
                    {
                        if (SelectedMargin == null)
                        {
                            break;
                        }

                        // Margin items hold millimetres and opt holds inches, so each value is
                        // divided by 25.4; for example 19.05 mm becomes 0.75 in.
                        var new_settings = new MarginSettings(
                                SelectedMargin.Left / 25.4,
                                SelectedMargin.Top / 25.4,
                                SelectedMargin.Right / 25.4,
                                SelectedMargin.Bottom / 25.4,
                                SelectedMargin.Header / 25.4,
                                SelectedMargin.Footer / 25.4);

                        if (SelectedMargin != null && CustomMargin != null &&
                            SelectedMargin != CustomMargin)
                        {
                            // When a non-custom margin is picked, the custom margin entries are
                            // cleared later at ApplicationIdle priority rather than inside this
                            // change notification.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                                new Action(() =>
                                {
                                    ClearCustomMargins(MarginItems);
                                }));
                        }

                        // ValueEquals compares the values, so re-selecting equal margins does not
                        // push or repaginate.
                        if (new_settings.ValueEquals(this.opt.Margins))
                        {
                            break;
                        }
                        this.opt.Margins = new_settings;
                        needs_update = true;
                        _repagination_dirty = true;
                        break;
                    }
                case "IsPrintHeadings":
                    if (this.opt.PrintOptions.PrintHeadings == IsPrintHeadings)
                    {
                        break;
                    }
                    this.opt.PrintOptions.PrintHeadings = IsPrintHeadings;
                    _repagination_dirty = true;
                    needs_update = true;
                    break;
                case "IsPrintGridlines":
                    if (this.opt.PrintOptions.PrintGridlines == IsPrintGridlines)
                    {
                        break;
                    }
                    this.opt.PrintOptions.PrintGridlines = IsPrintGridlines;
                    // Also marks gridlines as explicitly set. This case leaves _repagination_dirty
                    // untouched, so the push below redraws the preview without recounting pages
                    // unless something else already marked the state dirty.
                    this.opt.PrintOptions.IsGridlinesSet = true;
                    needs_update = true;
                    break;
                case "IsIgnorePrintArea":
                case "SelectedPrintItem":
                    // Both change which sheets or ranges print, so SheetsToPrint is rebuilt and
                    // pages are recounted.
                    UpdatePrintRanges();
                    _repagination_dirty = true;
                    needs_update = true;
                    break;
                case "Printer":
                    // A printer change is only broadcast; opt is not modified here.
                    GlobalControlEvents.OnPrinterChanged(this, EventArgs.Empty);
                    break;
            }

            // With pages present the setup is written to the current preview page, otherwise to
            // the active sheet. Nothing is written while repagination is locked, as during
            // UpdateFromModel, so copying opt back into the UI does not push it to the library
            // again.
            if (needs_update && !_lock_repagination)
            {
                if (NumPages > 0)
                {
                    ExcelLib.SetPageSetup((ulong)(PreviewPageIdx + 1), this.opt);
                }
                else
                {
                    ExcelLib.SetActivePageSetup(this.opt);
                }

                GlobalControlEvents.OnPrintOptionsChanged(this, EventArgs.Empty);
                Repaginate();
                UpdatePreviewImage(true);
            }
        }

        /// <summary>
        /// Copies the five page-setup parts from a library result; SheetsToPrint, UseSelection,
        /// IgnorePrintArea and IsExporting keep their current values, so reloading a page does not
        /// reset the print range.
        /// </summary>
        private void MergePrintOptions(PageSetupUIOptions new_opt)
        {
            this.opt.PageSetup = new_opt.PageSetup;
            this.opt.Margins = new_opt.Margins;
            this.opt.PrintOptions = new_opt.PrintOptions;
            this.opt.PageSetupPr = new_opt.PageSetupPr;
            this.opt.HeaderFooterUI = new_opt.HeaderFooterUI;
        }

        /// <summary>
        /// Copies opt into the bindable properties and lists. Repagination stays locked throughout
        /// so the resulting PropertyChanged calls do not push opt back to the library; the previous
        /// lock state is restored at the end without repaginating.
        /// </summary>
        private void UpdateFromModel()
        {
            bool lock_rep = LockRepagination(true);

            this.Orientation = this.opt.PageSetup.Orientation == ExcelLibInterop.Orientation.Landscape ? (int?)1 : (int?)0;

            // Rebuilds the custom paper-size entries before the size lookup below, so they can be
            // matched.
            UpdatePageSettings();

            try
            {
                // Explicit dimensions above 0.01 in take precedence over the PaperKind code.
                if (this.opt.PageSetup.PaperWidth.HasValue &&
                this.opt.PageSetup.PaperWidth.Value > 0.01 &&
                this.opt.PageSetup.PaperHeight.HasValue &&
                this.opt.PageSetup.PaperHeight.Value > 0.01)
                {
                    this.PageSize = PageSizes == null ?
                        null : GetPageSizeByDimensions(
                        new Inches(this.opt.PageSetup.PaperWidth.Value),
                        new Inches(this.opt.PageSetup.PaperHeight.Value));

                    // If no listed size matches, a free-standing size with these dimensions is
                    // used; it is not added to PageSizes.
                    if (this.PageSize == null)
                    {
                        this.PageSize = new PrinterPageSizes()
                        {
                            Width = new Inches(this.opt.PageSetup.PaperWidth.Value),
                            Height = new Inches(this.opt.PageSetup.PaperHeight.Value)
                        };
                    }
                }
                else
                {
                    PaperKind kind = (PaperKind)this.opt.PageSetup.PaperSize;
                    var key = kind.ToPageMediaSizeName();
                    // Find returns null when the list holds no size of this kind, leaving PageSize
                    // null.
                    this.PageSize = PageSizes.OfType<PrinterPageSizes>().ToList().Find(ps =>
                        {
                            return ps.Kind == kind;
                        });
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // The static flag limits this telemetry event to once per process, whichever
                // instance hits it.
                if (!eventMissingPaperSizeReported)
                {
                    Dictionary<string, object> context = new Dictionary<string, object>();
                    context.Add("PrinterName", (this.Printer?.PrinterName != null ? this.Printer?.PrinterName : "No printer"));
                    context.Add("PageWidth", (this.PageSize?.Width.Value == null ? "null" : this.PageSize?.Width.Value.ToString()));
                    context.Add("PageHeight", (this.PageSize?.Height.Value == null ? "null" : this.PageSize?.Height.Value.ToString()));
                    context.Add("PaperKind", ((PaperKind)this.opt.PageSetup.PaperSize).ToString());
                    MobiSystems.Telemetry.MsTelemetry.Instance.SendEvent("quarefen.Windows.Sheets.Printing.MissingPaperSize", context, null, MobiSystems.Telemetry.SeverityLevel.Warning);
                    eventMissingPaperSizeReported = true;
                }
                // After a failed lookup PageSize is null, so the preview sizes below keep their
                // previous values.
                this.PageSize = null;
            }

            if (this.PageSize != null)
            {
                var ps = this.PageSize;
                if (ps != null)
                {
                    // Landscape swaps the sides: a size of 8.5 by 11 gives PreviewWidth 11 and
                    // PreviewHeight 8.5.
                    if (this.opt.PageSetup.Orientation == ExcelLibInterop.Orientation.Portrait)
                    {
                        PreviewWidth = (double)ps.Width;
                        PreviewHeight = (double)ps.Height;
                    }
                    else
                    {
                        PreviewWidth = (double)ps.Height;
                        PreviewHeight = (double)ps.Width;
                    }
                }
            }

            // opt stores margins in inches and the margin item in millimetres; 0.75 in becomes
            // 19.05 mm.
            var margin = new FileMenuPrintMarginItem()
            {
                Left = this.opt.Margins.L * 25.4,
                Top = this.opt.Margins.T * 25.4,
                Right = this.opt.Margins.R * 25.4,
                Bottom = this.opt.Margins.B * 25.4,
                Header = this.opt.Margins.Header * 25.4,
                Footer = this.opt.Margins.Footer * 25.4,
                Title = OfficeSuite.Localization.LocalizersRegistry.Localize("miLayoutMenuLastMargin"),
            };

            if (CustomMargin != null && last_used_margin != null)
            {
                // we need to make sure that the last used margin is in a valid position
                int idx = MarginItems.IndexOf(last_used_margin);
                // Removing and re-inserting at the same index keeps the order but raises
                // list-change notifications for that item.
                MarginItems.Remove(last_used_margin);
                MarginItems.Insert(idx, last_used_margin);
            }

            PageSetup(this.opt.PageSetup.Orientation == ExcelLibInterop.Orientation.Landscape ? 1 : 0, this.PageSize, margin);

            // Gridlines show as on only when the setting was explicitly set and enabled.
            IsPrintGridlines = this.opt.PrintOptions.IsGridlinesSet && this.opt.PrintOptions.PrintGridlines;
            IsPrintHeadings = this.opt.PrintOptions.PrintHeadings;

            // Rebuilds the scaling combo from opt; it sets the selection field directly, so
            // SetSelectedScaling is not triggered.
            UpdateScaling();

            LockRepagination(lock_rep);
            NotifyPropertyChanged("CanActivePagePrintScale");
        }

        /// <summary>
        /// Runs on each Activated event. Invalidating requery makes WPF re-evaluate command
        /// CanExecute states, and removing the handler before adding it keeps exactly one
        /// subscription however often the page is activated.
        /// </summary>
        private void PrintSettingsFileMenuViewModel_Activated(object sender, EventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
            PropertyChanged -= SpreadsheetPrintSettingsFileMenuViewModel_PropertyChanged;
            PropertyChanged += SpreadsheetPrintSettingsFileMenuViewModel_PropertyChanged;

            // Ends any previous preview session before starting a new one, so each activation
            // begins with a fresh session.
            ExcelLib.EndPrintPreviewSession();

            ExcelLib.BeginPrintPreviewSession();

            // A preview page without a page count means the count is stale; Repaginate recounts
            // only if the dirty flag is set.
            if (NumPages == 0 && PreviewPage > 0)
            {
                Repaginate();
            }

            // Reads the setup of the current page when pages exist, otherwise the active sheet's.
            if (NumPages > 0)
            {
                MergePrintOptions(ExcelLib.GetPageSetup((ulong)(PreviewPageIdx + 1)));
            }
            else
            {
                MergePrintOptions(ExcelLib.GetActivePageSetup());
            }

            UpdateFromModel();

            UpdatePreviewImage(true);
        }

        /// <summary>
        /// Recomputes print ranges, sends opt to the library as preview options and reads the new
        /// page count, then keeps the preview page in range. For example, viewing page 5 when the
        /// count drops to 3 moves to page 3; a count of 0 gives page 0.
        /// </summary>
        private void Repaginate()
        {
            if (_lock_repagination)
            {
                // A call made while locked is remembered, so the next unlocked call does the work.
                _repagination_dirty = true;
                return;
            }

            if (_repagination_dirty)
            {
                UpdatePrintRanges();
                ExcelLib.SetPreviewOptions(this.opt);
                NumPages = (int)ExcelLib.GetNumberOfPages();

                // Cleared before the calls below, so a Repaginate they cause does not recount
                // again unless the flag is set anew.
                _repagination_dirty = false;

                int current_pagenum = PreviewPage;
                this.GeneratePagesToExport();
                PreviewPage = Math.Min(current_pagenum, NumPages);

                UpdatePreviewImage(true);
            }
        }

        /// <summary>
        /// Opens the sheet-selection dialog seeded with the current SheetsToPrint; only a true
        /// dialog result replaces the selection and forces a recount.
        /// </summary>
        private void DoSelectMultipleSheets(object p)
        {
            ViewModels.Dialogs.SelectMultipleSheetsViewModel viewModel = new Dialogs.SelectMultipleSheetsViewModel(this.opt.SheetsToPrint);
            var dlg = new Spreadsheet.Dialogs.PrintMultipleSheetsDialog();
            dlg.DataContext = viewModel;

            bool ret = true;
            // show dialog
            if (ret == Services.DialogService.ShowDialog(dlg))
            {
                this.opt.SheetsToPrint = viewModel.GetSelection();
                _repagination_dirty = true;
                Repaginate();
                UpdatePreviewImage(false);
            }
        }

        private void DoIgnorePrintArea(object p)
        {
            IsIgnorePrintArea = !IsIgnorePrintArea;
        }

        /// <summary>
        /// Maps SheetsToPrint to a print-range index. Entry 0 is the header flag and sheets start
        /// at entry 1, so only entries from 1 are counted: one selected gives 0, all selected gives
        /// 1, anything else gives 2. Example: [true, true, false, true] counts 2 of 3 and returns
        /// 2; a null list returns 0.
        /// </summary>
        private int PrintRangesIndexFromModel()
        {
            if (this.opt.SheetsToPrint == null)
            {
                return 0;
            }
            else
            {
                int val = 0;
                for (int i = 1; i < this.opt.SheetsToPrint.Count; i++)
                {
                    if (this.opt.SheetsToPrint[i])
                    {
                        val++;
                    }
                }
                if (val == 1)
                {
                    return 0; // current sheet
                }
                else
                {
                    if (val == this.opt.SheetsToPrint.Count - 1)
                    {
                        return 1; // all sheets
                    }
                    else
                    {
                        return 2; // multiple sheets
                    }
                }
            }
        }

        #region Properties

        public bool CanIgnorePrintArea
        {
            get
            {
                // False while the selection item, the fourth entry, is chosen, or before the items
                // exist.
                return _printItems != null && _printing_item != _printItems[3];
            }
        }

        /// <summary>
        /// A real change raises PropertyChanged, whose handler rebuilds the print ranges and
        /// recounts pages.
        /// </summary>
        public bool IsIgnorePrintArea
        {
            get { return isIgnorePrintArea; }
            set
            {
                if (value != isIgnorePrintArea)
                {
                    isIgnorePrintArea = value;
                    NotifyPropertyChanged("IsIgnorePrintArea");
                }
            }
        }


        /// <summary>
        /// A real change raises PropertyChanged, whose handler copies the value into opt and
        /// recounts pages.
        /// </summary>
        public bool IsPrintHeadings
        {
            get { return _showHeadings; }
            set
            {
                if (value != _showHeadings)
                {
                    this._showHeadings = value;
                    NotifyPropertyChanged("IsPrintHeadings");
                }
            }
        }

        /// <summary>
        /// A real change raises PropertyChanged, whose handler copies the value into opt and marks
        /// gridlines as explicitly set.
        /// </summary>
        public bool IsPrintGridlines
        {
            get { return _printGridlines; }
            set
            {
                if (value != _printGridlines)
                {
                    this._printGridlines = value;
                    NotifyPropertyChanged("IsPrintGridlines");
                }
            }
        }

        private bool _printGridlines = false;
        private bool _showHeadings = false;

        /// <summary>
        /// Exposes the previewImage field; DoUpdatePreviewImage sets that field to null and hands
        /// the rendered image to its caller instead.
        /// </summary>
        public ImageSource PreviewImage { get { return previewImage; } }
        private ImageSource previewImage;

        bool isIgnorePrintArea;

        /// <summary>
        /// Rebuilds opt.SheetsToPrint for the selected print item; entry 0 is a header flag and
        /// entry i+1 stands for sheet i. UseSelection starts false, and the multiple-sheets item
        /// leaves the list as the dialog set it.
        /// </summary>
        private void UpdatePrintRanges()
        {
            opt.UseSelection = false;
            opt.IgnorePrintArea = IsIgnorePrintArea;

            // Entire workbook marks every visible sheet. Both name lists are walked together,
            // advancing in the visible list only on a match, so visible names must appear in the
            // same order as in AllSheetNames. Example: all [A, B, C] with visible [A, C] gives
            // [true, true, false, true].
            if (SelectedPrintItem == _printItems[1])
            {
                opt.SheetsToPrint = new List<bool>();

                opt.SheetsToPrint.Add(true);

                var dispNames = ViewModelsFactory.SheetsViewModel.SheetNames; // the visible sheets
                List<string> sheetNames = ViewModelsFactory.SheetsViewModel.AllSheetNames;

                int index_in_disp = 0;
                for (int i = 0; i < sheetNames.Count; i++)
                {
                    if (index_in_disp < dispNames.Count && sheetNames[i] == dispNames[index_in_disp].Name)
                    {
                        index_in_disp++;
                        opt.SheetsToPrint.Add(true);
                    }
                    else
                    {
                        opt.SheetsToPrint.Add(false);
                    }
                }
            }
            else if (SelectedPrintItem == _printItems[0] ||
                SelectedPrintItem == _printItems[3])
            {
                // Active sheet or selection: only the selected sheet is marked, at its index plus
                // one for the header entry, and selection printing also sets UseSelection. With no
                // sheet names the list stays empty.
                opt.SheetsToPrint = new List<bool>();
                if (ViewModelsFactory.SheetsViewModel.AllSheetNames != null)
                {
                    opt.SheetsToPrint.Add(true); // headers

                    for (int i = 0; i < ViewModelsFactory.SheetsViewModel.AllSheetNames.Count; i++)
                    {
                        opt.SheetsToPrint.Add(false);
                    }

                    opt.SheetsToPrint[ViewModelsFactory.SheetsViewModel.GetSelectedSheet() + 1] = true;
                    opt.UseSelection = SelectedPrintItem == _printItems[3];
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the three preset margin items, converting inches to millimetres, so 0.70 in
        /// becomes 17.78 mm. When shared settings hold last user margins, a last-used item is
        /// created, remembered in last_used_margin and put first.
        /// </summary>
        public override BindingList<FileMenuPrintMarginItem> GetDefaultPageMargins()
        {
            var marginItems = new BindingList<FileMenuPrintMarginItem>();
            marginItems.Add(FileMenuPrintViewModel.CreateFileMenuPrintMarginItem(normalMargins.L * 25.4, normalMargins.T * 25.4, normalMargins.R * 25.4, normalMargins.B * 25.4, normalMargins.Header * 25.4, normalMargins.Footer * 25.4, "NormalMargins", "LayoutMenuNormal"));
            marginItems.Add(FileMenuPrintViewModel.CreateFileMenuPrintMarginItem(wideMargins.L * 25.4, wideMargins.T * 25.4, wideMargins.R * 25.4, wideMargins.B * 25.4, wideMargins.Header * 25.4, wideMargins.Footer * 25.4, "WideMargins", "LayoutMenuWide"));
            marginItems.Add(FileMenuPrintViewModel.CreateFileMenuPrintMarginItem(narrowMargins.L * 25.4, narrowMargins.T * 25.4, narrowMargins.R * 25.4, narrowMargins.B * 25.4, narrowMargins.Header * 25.4, narrowMargins.Footer * 25.4, "NarrowMargins", "LayoutMenuNarrow"));
            var m = Utils.ExcelSharedSettings.LastUserMargins;
            if (m != null)
            {
                last_used_margin = FileMenuPrintViewModel.CreateFileMenuPrintMarginItem(m.L * 25.4, m.T * 25.4, m.R * 25.4, m.B * 25.4, m.Header * 25.4, m.Footer * 25.4, "miLayoutLastUsedMargins", "LayoutMenuCustom");
                marginItems.Insert(0, last_used_margin);
            }
            return marginItems;
        }

        /// <summary>
        /// Progress arrives as a fraction: 0 shows the progress display and the printing status
        /// text, a value within 0.0001 of 1 hides it and resets the status, and anything between
        /// sends the percentage truncated, so 0.456 gives 45.
        /// </summary>
        public void Report(float value)
        {
            if (value == 0)
            {
                GlobalControlEvents.OnProgressShow(this, new Spreadsheet.EventSources.ProgressEventArgs()
                {
                    progressIncrement = 100
                });
                ViewModelsFactory.DocumentViewModel.StatusText = GetPrintStatusText();
                ViewModelsFactory.DocumentViewModel.OperationDescription = string.Empty;
            }
            else if (Math.Abs(value - 1.0f) < 0.0001)
            {
                GlobalControlEvents.OnProgressHide(this, new Spreadsheet.EventSources.ProgressEventArgs()
                {
                    progressIncrement = 0
                });
                ViewModelsFactory.DocumentViewModel.StatusText = OfficeSuite.Localization.LocalizersRegistry.Localize("EmptyStatusText");
            }
            else
            {
                GlobalControlEvents.OnProgressIncrement(this, new Spreadsheet.EventSources.ProgressEventArgs()
                {
                    progressIncrement = (int)(value * 100)
                });
            }
        }

        /// <summary>
        /// Adds the parsed number to Zoom, so the argument is a step such as 0.1 or -0.1; text that
        /// does not parse under the current culture is ignored.
        /// </summary>
        private void OnChangeZoom(object arg)
        {
            double zoomFactor;
            if (double.TryParse(arg.ToString(), out zoomFactor))
            {
                Zoom += zoomFactor;
            }
        }

        /// <summary>
        /// Renders the current preview page at the given size and viewport, returning null when
        /// sizes are zero, there are no pages, or a tracked printing task is unfinished; the
        /// tracker test passes when there is no tracker, no task, or a completed task.
        /// </summary>
        public ImageSource DoUpdatePreviewImage(double width, double height, Rect documentViewPort)
        {
            ImageSource ret = null;
            if (PreviewWidth > 0 && PreviewHeight > 0 && NumPages > 0 && width > 0 && height > 0 && _tracker?.taskCompletionSource?.Task?.IsCompleted != false)
            {
                // Scale is the ratio of target width to viewport width; a width of 600 over a
                // viewport 300 wide gives 2.
                double scale = width / documentViewPort.Width;
                int dpi = UIHelper.GetCurrentDPI();

                previewImage = null;
                ret = ExcelLib.GetPreviewOfPage(PreviewPageIdx + 1, width, height, documentViewPort.TopLeft, scale, dpi, dpi);

                // Treats the hard margins as twips: dividing by 1440 gives inches and multiplying
                // by 96 gives device-independent pixels, scaled by Zoom. For example, 360 twips at
                // zoom 1 gives 24.
                PagePrintMarginIP = new System.Windows.Thickness(PrinterPageHardMarginTw.Left * Zoom * 96 / 1440,
                        PrinterPageHardMarginTw.Top * Zoom * 96 / 1440,
                        PrinterPageHardMarginTw.Right * Zoom * 96 / 1440,
                        PrinterPageHardMarginTw.Bottom * Zoom * 96 / 1440);

                NotifyPropertyChanged("PreviewImage");
            }
            return ret;
        }

        /// <summary>
        /// Generate the preview image
        /// </summary>
        private void UpdatePreviewImage(bool size_changed = false)
        {
            var currentSize = PageSize;
            // Redraws only with a page size, a selected margin and at least one page, and not
            // while lockPreviewUpdate is set.
            if (!lockPreviewUpdate && currentSize != null && SelectedMargin != null
                && numPages > 0)
            {
                // don't update if width or height are 0: this would result in an crash
                // of the program. Such a situation can happens if the printer (driver)
                // does not report any (reasonable) size for the current pagec count
                if ((double)currentSize.Width == 0 || (double)currentSize.Height == 0)
                {
                    return;
                }

                // IsPrinting is true in this class, so IsExporting is false unless a subclass
                // overrides it.
                opt.IsExporting = !IsPrinting;
                int pageBackup = PreviewPage;
                // Clamps the preview page into 1 to NumPages: 0 becomes 1, and 7 with 5 pages
                // becomes 5.
                PreviewPage = Math.Min(Math.Max(1, pageBackup), NumPages);

                RedrawPrintPreview(size_changed);
            }
        }

        /// <summary>
        /// Overridable switch that decides opt.IsExporting in UpdatePreviewImage.
        /// </summary>
        protected virtual bool IsPrinting { get { return true; } }

        /// <summary>
        /// Each read creates a new command wrapping the base Print command, disabled while there
        /// are no pages.
        /// </summary>
        public override ICommand Print
        {
            get
            {
                return new DelegateCommand(
                (arg) =>
                {
                    base.Print.Execute(arg);
                },
                (arg) =>
                {
                    return NumPages != 0 && base.Print.CanExecute(arg);
                });
            }
        }

        /// <summary>
        /// Returns the cached count from the last repagination without asking the library.
        /// </summary>
        protected override int GetTotalPagesCount
        {
            get
            {
                return GetNumberOfPages();
            }
        }

        /// <summary>
        /// True unless a current page exists and the library reports that print scaling cannot be
        /// applied to it, so it is true with no pages; also passed to the page setup dialog.
        /// </summary>
        public bool CanActivePagePrintScale
        {
            get
            {
                return !(PreviewPage > 0 && NumPages > 0 && !ExcelLib.CanApplyPrintScale((ulong)PreviewPageIdx + 1));
            }
        }

        #region INumPages
        /// <summary>
        /// Returns the numPages field, updated by Repaginate and reset by BeginInitialization.
        /// </summary>
        public int GetNumberOfPages()
        {
            return numPages;
        }

        #endregion

        #region #### - Scaling

        /// <summary>
        /// Null and unchanged values are ignored; a new choice is written into opt and pushed to
        /// the library by SetSelectedScaling before the notification.
        /// </summary>
        public FileMenuComboBoxItem SelectedScaling
        {
            get { return _scaling_item; }
            set
            {
                if (value != _scaling_item && value != null)
                {
                    _scaling_item = value;
                    SetSelectedScaling(value);
                    NotifyPropertyChanged("SelectedScaling");
                }
            }
        }

        public ObservableCollection<FileMenuComboBoxItem> ScaleItems { get { return _scaleItems; } }
        #endregion#### - Scaling

        #region #### - Custom Scale

        /// <summary>
        /// Custom and last-used scaling entries at the top of ScaleItems; SetSelectedScaling
        /// subtracts one index for each of these fields that is non-null.
        /// </summary>
        FileMenuComboBoxItem _current_custom_scale;
        FileMenuComboBoxItem _last_custom_scale;
        /// <summary>
        /// Paper-size entries inserted at the top of PageSizes for opt's explicit size and for the
        /// size stored in shared settings.
        /// </summary>
        PrinterPageSizes _current_custom_paper_size;
        PrinterPageSizes _last_custom_paper_size;

        /// <summary>
        /// Preset margins in inches, in the order left, top, right, bottom, header, footer as read
        /// by GetDefaultPageMargins; IsStandardMargins compares against these three.
        /// </summary>
        private static MarginSettings normalMargins = new MarginSettings(0.70, 0.75, 0.70, 0.75, 0.30, 0.30);
        private static MarginSettings narrowMargins = new MarginSettings(0.25, 0.75, 0.25, 0.75, 0.30, 0.30);
        private static MarginSettings wideMargins = new MarginSettings(1.00, 1.00, 1.00, 1.00, 0.50, 0.50);


        /// <summary>
        /// Adds an entry for the scaling stored in shared settings, placed just after the current
        /// custom entry when that is in the list, else at the top. Returns null and adds nothing
        /// when no scaling is stored.
        /// </summary>
        private FileMenuComboBoxItem AddLastCustomScalingItem()
        {
            var last_custom = ExcelSharedSettings.LastUserPrintScaling;
            if (last_custom != null)
            {
                _last_custom_scale = FileMenuPrintViewModel.CreateFileMenuComboBoxItem("last_custom_scaling", null, "CustomPrintScaling_large");
                _last_custom_scale.Description = CustomScalingDescription(last_custom.FitToPage, last_custom.FitToWidth, last_custom.FitToHeight, last_custom.Scale);
                int idx = _current_custom_scale == null ? -1 : ScaleItems.IndexOf(_current_custom_scale);
                if (idx != -1)
                {
                    _scaleItems.Insert(idx + 1, _last_custom_scale);
                }
                else
                {
                    _scaleItems.Insert(0, _last_custom_scale);
                }
                NotifyPropertyChanged("ScaleItems");
                return _last_custom_scale;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the entry for the document's own custom scaling and places it at the top.
        /// </summary>
        private FileMenuComboBoxItem AddCustomScalingItem(string desc)
        {
            _current_custom_scale = FileMenuPrintViewModel.CreateFileMenuComboBoxItem("custom_scaling", null, "CustomPrintScaling_large");
            _current_custom_scale.Description = desc;
            _scaleItems.Insert(0, _current_custom_scale);
            NotifyPropertyChanged("ScaleItems");
            return _current_custom_scale;
        }

        /// <summary>
        /// Removes the current custom entry and clears the field, so index offsets stop counting
        /// it.
        /// </summary>
        private void RemoveCustomScalingItem()
        {
            if (_current_custom_scale != null)
            {
                _scaleItems.Remove(_current_custom_scale);
                _current_custom_scale = null;
            }
        }

        /// <summary>
        /// Removes the last-used entry from the list; the field keeps its reference.
        /// </summary>
        private void RemoveLastCustomScalingItem()
        {
            if (_last_custom_scale != null)
            {
                _scaleItems.Remove(_last_custom_scale);
            }
        }

        /// <summary>
        /// Builds localized text for a scaling. With fit-to-page, a zero width means only a
        /// page-height count, a zero height only a page-width count, and otherwise both; the
        /// singular form is used for counts of 1 or less. Without it, scale is shown as a whole
        /// percent, so 0.85 gives 85.
        /// </summary>
        private string CustomScalingDescription(bool fitToPage, uint fitW, uint fitH, double scale)
        {
            string desc = string.Empty;
            if (fitToPage)
            {
                if (fitW == 0)
                {
                    if (fitH > 1)
                    {
                        desc = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("PagesTall"), fitH);
                    }
                    else
                    {
                        desc = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("PageTall"), fitH);
                    }
                }
                else if (fitH == 0)
                {
                    if (fitW > 1)
                    {
                        desc = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("PagesWide"), fitW);
                    }
                    else
                    {
                        desc = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("PageWide"), fitW);
                    }
                }
                else
                {
                    desc = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("PagesWideXTall"), fitW, fitH);
                }
            }
            else
            {
                desc = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("PercentScale"), (int)(scale * 100));
            }

            return desc;
        }


        /// <summary>
        /// True when the document's scaling equals the stored one in all four values, so the
        /// last-used entry can stand for it instead of a separate custom entry.
        /// </summary>
        private bool IsCustomScaleLast()
        {
            var lastSetting = ExcelSharedSettings.LastUserPrintScaling;
            if (lastSetting == null)
            {
                return false;
            }

            return lastSetting.FitToPage == this.opt.PageSetupPr.FitToPage &&
            lastSetting.FitToWidth == this.opt.PageSetup.FitToWidth &&
            lastSetting.FitToHeight == this.opt.PageSetup.FitToHeight &&
            lastSetting.Scale == this.opt.PageSetup.Scale;
        }

        /// <summary>
        /// Rebuilds the custom entries and picks the combo item for opt's scaling: fit 1 by 1
        /// selects item 1, width 1 with height 0 item 2, width 0 with height 1 item 3, and scale 1
        /// without fitting item 0. Anything else uses the last-used entry when it matches, else a
        /// new custom entry. The field is set directly, so opt is not written back.
        /// </summary>
        private void UpdateScaling()
        {
            // Removing both custom entries first puts the built-in items back at indexes 0 to 3
            // for the lookups below.
            RemoveCustomScalingItem();
            RemoveLastCustomScalingItem();

            if (this.opt.PageSetupPr.FitToPage)
            {
                uint fitH = this.opt.PageSetup.FitToHeight;
                uint fitW = this.opt.PageSetup.FitToWidth;
                if (fitH == 1 && fitW == 1)
                {
                    _scaling_item = _scaleItems[1];
                    AddLastCustomScalingItem();
                }
                else if (fitH == 0 && fitW == 1)
                {
                    _scaling_item = _scaleItems[2];
                    AddLastCustomScalingItem();
                }
                else if (fitH == 1 && fitW == 0)
                {
                    _scaling_item = _scaleItems[3];
                    AddLastCustomScalingItem();
                }
                else
                {
                    if (!IsCustomScaleLast())
                    {
                        string desc = CustomScalingDescription(true, fitW, fitH, 0);
                        var ret = AddCustomScalingItem(desc);

                        // The last-used entry lands just after the custom entry added above.
                        AddLastCustomScalingItem();
                        _scaling_item = ret;
                    }
                    else
                    {
                        _scaling_item = AddLastCustomScalingItem();
                    }
                }
            }
            else
            {
                // Exact comparison: only a scale of exactly 1 counts as no scaling.
                if (this.opt.PageSetup.Scale == 1)
                {
                    _scaling_item = _scaleItems[0];
                    AddLastCustomScalingItem();
                }
                else
                {
                    if (!IsCustomScaleLast())
                    {
                        string desc = CustomScalingDescription(false, 0, 0, this.opt.PageSetup.Scale);
                        // The last-used entry is added first at the top and the custom entry then
                        // goes above it, giving the same order as the fit-to-page branch.
                        AddLastCustomScalingItem();
                        AddCustomScalingItem(desc);
                        _scaling_item = _current_custom_scale;
                    }
                    else
                    {
                        _scaling_item = AddLastCustomScalingItem();
                    }
                }
            }
            NotifyPropertyChanged("SelectedScaling");
        }

        /// <summary>
        /// Writes the chosen scaling into opt and pushes it as the PropertyChanged handler does,
        /// then reloads the UI and forces a recount.
        /// </summary>
        private void SetSelectedScaling(FileMenuComboBoxItem val)
        {
            if (val != null)
            {
                if (val == _last_custom_scale)
                {
                    // The last-used entry exists only when shared settings held a scaling, so its
                    // values are copied from there.
                    var last_settings = ExcelSharedSettings.LastUserPrintScaling;
                    this.opt.PageSetupPr.FitToPage = last_settings.FitToPage;
                    this.opt.PageSetup.FitToHeight = last_settings.FitToHeight;
                    this.opt.PageSetup.FitToWidth = last_settings.FitToWidth;
                    this.opt.PageSetup.Scale = last_settings.Scale;
                }
                else
                {
                    // Custom entries sit above the four built-in items, so one is subtracted per
                    // present entry. Example: with both present, fit on one page at position 3
                    // gives 3 - 2 = 1. Choosing the current custom entry gives a negative index,
                    // matches no case and leaves opt unchanged.
                    int index = _scaleItems.IndexOf(val);
                    if (_last_custom_scale != null)
                    {
                        index -= 1;
                    }
                    if (_current_custom_scale != null)
                    {
                        index -= 1;
                    }

                    switch (index)
                    {
                        case 0:
                            this.opt.PageSetupPr.FitToPage = false;
                            this.opt.PageSetup.Scale = 1.0;
                            break;
                        case 1:
                            this.opt.PageSetupPr.FitToPage = true;
                            this.opt.PageSetup.FitToHeight = 1;
                            this.opt.PageSetup.FitToWidth = 1;
                            break;
                        case 2:
                            this.opt.PageSetupPr.FitToPage = true;
                            this.opt.PageSetup.FitToHeight = 0;
                            this.opt.PageSetup.FitToWidth = 1;
                            break;
                        case 3:
                            this.opt.PageSetupPr.FitToPage = true;
                            this.opt.PageSetup.FitToHeight = 1;
                            this.opt.PageSetup.FitToWidth = 0;
                            break;
                    }
                }

                if (NumPages > 0)
                {
                    ExcelLib.SetPageSetup((ulong)(PreviewPageIdx + 1), this.opt);
                }
                else
                {
                    ExcelLib.SetActivePageSetup(this.opt);
                }

                GlobalControlEvents.OnPrintOptionsChanged(this, EventArgs.Empty);
                // UpdateFromModel rebuilds the scaling entries from the new values; it locks
                // repagination, so the recount happens only in the Repaginate call after the flag
                // is set.
                UpdateFromModel();
                _repagination_dirty = true;
                Repaginate();
                UpdatePreviewImage(true);
            }
        }
        #endregion #### - Custom Scale
        #region #### - Last Margins

        /// <summary>
        /// Margin item for the last user margins, kept first in MarginItems when present.
        /// </summary>
        FileMenuPrintMarginItem last_used_margin;


        /// <summary>
        /// Replaces the last-used margin entry with one built from the given settings, converted
        /// from inches to millimetres, after clearing custom margin entries, and puts it first.
        /// </summary>
        private void UpdateLastUsedMargins(MarginSettings settings)
        {

            if (last_used_margin != null)
            {
                MarginItems.Remove(last_used_margin);
            }
            ClearCustomMargins(MarginItems);
            last_used_margin = FileMenuPrintViewModel.CreateFileMenuPrintMarginItem(settings.L * 25.4, settings.T * 25.4, settings.R * 25.4, settings.B * 25.4, settings.Header * 25.4, settings.Footer * 25.4, "miLayoutLastUsedMargins", "LayoutMenuCustom");
            MarginItems.Insert(0, last_used_margin);
        }
        #endregion #### - Last Margins

        #region -- Page Setup Dialog ------------------------


        /// <summary>
        /// Passes opt's orientation, page size and margins to the base PageSetup without changing
        /// the repagination state. Unlike UpdateFromModel, any explicit dimensions drive the size
        /// lookup, which may return null.
        /// </summary>
        private void UpdatePageSetup()
        {
            PrinterPageSizes ps = null;
            if (this.opt.PageSetup.PaperWidth.HasValue && this.opt.PageSetup.PaperHeight.HasValue)
            {
                ps = GetPageSizeByDimensions(
                    new Inches(this.opt.PageSetup.PaperWidth.Value),
                    new Inches(this.opt.PageSetup.PaperHeight.Value));
            }
            else
            {
                PaperKind kind = (PaperKind)this.opt.PageSetup.PaperSize;
                var key = kind.ToPageMediaSizeName();
                ps = PageSizes.OfType<PrinterPageSizes>().ToList().Find(p =>
                    {
                        return p.Kind == kind;
                    });
            }

            var margin = new FileMenuPrintMarginItem()
            {
                Left = this.opt.Margins.L * 25.4,
                Top = this.opt.Margins.T * 25.4,
                Right = this.opt.Margins.R * 25.4,
                Bottom = this.opt.Margins.B * 25.4,
                Header = this.opt.Margins.Header * 25.4,
                Footer = this.opt.Margins.Footer * 25.4,
                Title = OfficeSuite.Localization.LocalizersRegistry.Localize("miLayoutMenuLastMargin"),
            };

            PageSetup(this.opt.PageSetup.Orientation == ExcelLibInterop.Orientation.Landscape ? 1 : 0, ps, margin);

            if (CustomMargin != null && last_used_margin != null)
            {
                // we need to make sure that the last used margin is in first position
                // otherwise we display by the object not by the name.
                MarginItems.Remove(last_used_margin);
                MarginItems.Insert(0, last_used_margin);
            }
        }

        /// <summary>
        /// Show the "Page Setup" dialog 
        /// </summary>
        /// <param name="page">The page with which the dialog is to be opened: 0 = Page; 1 = Margins...</param>
        private void DoPageSetup(object page = null)
        {
            // The dialog edits a clone, so cancelling leaves opt untouched.
            PageSetupPropertiesDialogViewModel viewModel = new PageSetupPropertiesDialogViewModel(this.opt.Clone(), CanActivePagePrintScale, PageSizes);
            if (page != null)
            {
                // A page argument that cannot convert to an integer is ignored and the dialog
                // keeps its default page.
                try
                {
                    viewModel.ActivePage = Convert.ToInt32(page);
                }
                catch (Exception)
                {
                }
            }
            var dlg = new Spreadsheet.Dialogs.PageSetupPropertiesDialog();
            dlg.DataContext = viewModel;

            bool ret = true;
            // show dialog
            if (ret == Services.DialogService.ShowDialog(dlg))
            {
                // On OK, opt is replaced by the dialog's options object.
                this.opt = viewModel.GetOptions();

                if (viewModel.IsMarginsChanged)
                {
                    // Only non-preset margins that differ from the stored ones are saved to shared
                    // settings; the last-used entry is rebuilt from the new margins either way.
                    if (!IsStandardMargins(this.opt.Margins) && !this.opt.Margins.ValueEquals(ExcelSharedSettings.LastUserMargins))
                    {
                        ExcelSharedSettings.LastUserMargins = this.opt.Margins;
                    }

                    UpdateLastUsedMargins(this.opt.Margins);
                }

                // Only a scaling that is not one of the built-in choices is stored as the last
                // user scaling.
                if (viewModel.IsScalingChanged && IsPrintScaleCustom(this.opt.PageSetupPr.FitToPage,
                    this.opt.PageSetup.FitToWidth,
                    this.opt.PageSetup.FitToHeight,
                    this.opt.PageSetup.Scale))
                {
                    ExcelSharedSettings.LastUserPrintScaling = new PrintScaleSettings()
                    {
                        FitToPage = this.opt.PageSetupPr.FitToPage,
                        FitToWidth = this.opt.PageSetup.FitToWidth,
                        FitToHeight = this.opt.PageSetup.FitToHeight,
                        Scale = this.opt.PageSetup.Scale
                    };
                }

                // Reads PaperWidth.Value and PaperHeight.Value, so both must be set when the
                // dialog reports a custom size change.
                if (viewModel.IsCustomPageSizeChanged)
                {
                    ExcelSharedSettings.LastUserPageSettings = new Utils.PageSettings()
                    {
                        Width = this.opt.PageSetup.PaperWidth.Value,
                        Height = this.opt.PageSetup.PaperHeight.Value
                    };
                }

                // Pushes, reloads and recounts in the same sequence as SetSelectedScaling.
                if (NumPages > 0)
                {
                    ExcelLib.SetPageSetup((ulong)PreviewPageIdx + 1, this.opt);
                }
                else
                {
                    ExcelLib.SetActivePageSetup(this.opt);
                }

                GlobalControlEvents.OnPrintOptionsChanged(this, EventArgs.Empty);
                UpdateFromModel();
                _repagination_dirty = true;
                Repaginate();
                UpdatePreviewImage(true);
            }
        }

        #endregion

        /// <summary>
        /// Redraws the preview when IsPremium changes, running synchronously through the
        /// application dispatcher.
        /// </summary>
        private void ApplicationModePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPremium")
            {
                MSApplication.Current.Dispatcher.Invoke(new Action(() =>
                {
                    UpdatePreviewImage();
                }));
            }
        }

        /// <summary>
        /// Set only between BeginInitialization and EndInitialization; while set, the
        /// PropertyChanged handler ignores every change.
        /// </summary>
        private bool _lock_updates;

        /// <summary>
        /// Hard printer margins in device-independent pixels at the current zoom; set only by
        /// DoUpdatePreviewImage.
        /// </summary>
        public System.Windows.Thickness PagePrintMarginIP
        {
            get
            {
                return _pagePrintMarginIP;
            }

            private set
            {
                if (value != _pagePrintMarginIP)
                {
                    _pagePrintMarginIP = value;
                    NotifyPropertyChanged("PagePrintMarginIP");
                }
            }
        }
        private System.Windows.Thickness _pagePrintMarginIP = new System.Windows.Thickness(0, 0, 0, 0);

        public System.Windows.Size PixelSize
        {
            get
            {
                return _pixelSize;
            }

            set
            {
                if (value != _pixelSize)
                {
                    _pixelSize = value;
                    // Zoom is left unchanged while either preview size is zero, though the new
                    // pixel size is still stored and announced.
                    if (PreviewHeight > 0 && PreviewWidth > 0)
                    {
                        double hscale = _pixelSize.Height / previewHeight;
                        double wscale = _pixelSize.Width / previewWidth;
                        // Fits the preview inside the pixel area while keeping its aspect ratio,
                        // using the smaller of the two ratios. For example, 300x400 px for a
                        // 600x800 preview gives 0.5. The ratios use the unzoomed preview
                        // sizes.
                        Zoom = hscale > wscale ? wscale : hscale;//fit with aspect ratio
                    }
                    NotifyPropertyChanged("PixelSize");
                }
            }
        }
        private System.Windows.Size _pixelSize = new System.Windows.Size(0, 0);

        /// <summary>
        /// Turns page ranges into (from, to) pairs, replacing int.MaxValue with the page count and
        /// keeping a range only when at least one end lies in 1 to numPages. Example with 10 pages:
        /// (3, int.MaxValue) becomes (3, 10) and (12, 15) is dropped. With nothing kept, the single
        /// pair (0, numPages) is returned.
        /// </summary>
        public static List<Tuple<int, int>> ConvertPrintPages(List<PageRange> ranges, int numPages)
        {
            var pageRanges = new List<Tuple<int, int>>();
            if (ranges != null)
            {
                foreach (var prange in ranges)
                {
                    int pageFrom = ValidatePageIdx(prange.PageFrom, numPages);
                    int pageTo = ValidatePageIdx(prange.PageTo, numPages);

                    if (((pageFrom > 0 && pageFrom <= numPages) || (pageTo > 0 && pageTo <= numPages)))
                    {
                        pageRanges.Add(new Tuple<int, int>(pageFrom, pageTo));
                    }
                }
            }

            if (pageRanges.Count == 0)
            {
                pageRanges.Add(new Tuple<int, int>(0, numPages));
            }

            return pageRanges;
        }

        /// <summary>
        /// Maps int.MaxValue to numPages and returns every other index unchanged, without range
        /// checks.
        /// </summary>
        private static int ValidatePageIdx(int idx, int numPages)
        {
            if (idx == int.MaxValue)
            {
                return numPages;
            }
            return idx;
        }

        #region New Page Setup

        /// <summary>
        /// True when m equals one of the three presets by value.
        /// </summary>
        bool IsStandardMargins(MarginSettings m)
        {
            return normalMargins.ValueEquals(m) ||
                wideMargins.ValueEquals(m) ||
                narrowMargins.ValueEquals(m);
        }

        /// <summary>
        /// A fit-to-page scaling is custom unless it is 1 by 1, width 1 with height 0, or width 0
        /// with height 1; without fitting it is custom when the scale is not exactly 1. Examples:
        /// fit 2 wide by 1 tall is custom, and scale 0.9 is custom.
        /// </summary>
        bool IsPrintScaleCustom(bool fitToPage, uint fitW, uint fitH, double scale)
        {
            return fitToPage && (fitH != 1 || fitW != 1) && (fitH != 1 || fitW != 0) && (fitH != 0 || fitW != 1) ||
                !fitToPage && scale != 1;
        }

        /// <summary>
        /// Removes the current custom paper-size entry from PageSizes and forgets it.
        /// </summary>
        void RemoveCustomPaperSizeItem()
        {
            if (_current_custom_paper_size != null)
            {
                this.PageSizes.Remove(_current_custom_paper_size);
                _current_custom_paper_size = null;
            }
        }

        /// <summary>
        /// Builds an entry for opt's explicit paper dimensions and puts it at the top of PageSizes;
        /// both dimensions must be set.
        /// </summary>
        void AddCurrentCustomPaperSizeItem()
        {
            _current_custom_paper_size = new PrinterPageSizes()
            {
                Width = new Inches(this.opt.PageSetup.PaperWidth.Value),
                Height = new Inches(this.opt.PageSetup.PaperHeight.Value),
                PaperName = OfficeSuite.Localization.LocalizersRegistry.Localize("CurrentCustomPaperSize"),
                Kind = PaperKind.Custom,
            };

            this.PageSizes.Insert(0, _current_custom_paper_size);
        }

        void AddLastCustomPaperSizeItem()
        {
            if (_last_custom_paper_size != null)
            {
                this.PageSizes.Insert(0, _last_custom_paper_size);
            }
        }

        /// <summary>
        /// Removes the last custom paper-size entry; UpdatePageSettings rebuilds the field right
        /// after.
        /// </summary>
        void RemoveLastCustomPaperSizeItem()
        {
            if (_last_custom_paper_size != null)
            {
                this.PageSizes.Remove(_last_custom_paper_size);
            }
        }

        /// <summary>
        /// Explicit width and height in opt mark a custom paper size; a standard size has both
        /// null.
        /// </summary>
        bool IsCustomPaperSize()
        {
            return this.opt.PageSetup.PaperHeight.HasValue &&
                this.opt.PageSetup.PaperWidth.HasValue;
        }

        bool IsLastCustomPaperSize()
        {
            if (_last_custom_paper_size != null)
            {
                // A missing dimension is compared as -1.
                return _last_custom_paper_size.Equals(
                    new Inches(this.opt.PageSetup.PaperWidth.GetValueOrDefault(-1)),
                    new Inches(this.opt.PageSetup.PaperHeight.GetValueOrDefault(-1)));
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the custom paper-size entries at the top of PageSizes: the last user size from
        /// shared settings, and above it the current explicit size unless it equals the last one,
        /// so the same size is not listed twice.
        /// </summary>
        private void UpdatePageSettings()
        {
            RemoveLastCustomPaperSizeItem();
            RemoveCustomPaperSizeItem();
            if (ExcelSharedSettings.LastUserPageSettings != null)
            {
                _last_custom_paper_size = new PrinterPageSizes()
                {
                    Width = new Inches(ExcelSharedSettings.LastUserPageSettings.Width),
                    Height = new Inches(ExcelSharedSettings.LastUserPageSettings.Height),
                    PaperName = OfficeSuite.Localization.LocalizersRegistry.Localize("LayoutLastCustomPaperSize"),
                    Kind = PaperKind.Custom,
                };
            }
            else
            {
                _last_custom_paper_size = null;
            }
            AddLastCustomPaperSizeItem();
            if (IsCustomPaperSize() && !IsLastCustomPaperSize())
            {
                AddCurrentCustomPaperSizeItem();
            }
        }

        /// <summary>
        /// Static, so the missing-paper-size telemetry event is sent at most once per process.
        /// </summary>
        static bool eventMissingPaperSizeReported = false;

        #endregion

        #region Scaling Combo

        /// <summary>
        /// The order is fixed: UpdateScaling and SetSelectedScaling rely on no scaling, fit on one
        /// page, fit columns and fit rows sitting at 0 to 3 once custom entries are removed.
        /// </summary>
        void initScaleItems()
        {
            if (_scaleItems == null)
            {
                _scaleItems = new ObservableCollection<FileMenuComboBoxItem>();
                _scaleItems.Add(FileMenuPrintViewModel.CreateFileMenuComboBoxItem("miNoPintScaling", "tdNoPintScaling", "NoPintScaling"));
                _scaleItems.Add(FileMenuPrintViewModel.CreateFileMenuComboBoxItem("miFitOnOnePage", "tdFitOnOnePage", "FitOnOnePage"));
                _scaleItems.Add(FileMenuPrintViewModel.CreateFileMenuComboBoxItem("miFitColumnsOnOnePage", "tdFitColumnsOnOnePage", "FitColumnsOnOnePage"));
                _scaleItems.Add(FileMenuPrintViewModel.CreateFileMenuComboBoxItem("miFitRowsOnOnePage", "tdFitRowsOnOnePage", "FitRowsOnOnePage"));
                _scaling_item = _scaleItems[0];
            }
        }

        private ObservableCollection<FileMenuComboBoxItem> _scaleItems;
        private FileMenuComboBoxItem _scaling_item;
        #endregion

        #region Do Print
        /// <summary>
        /// The order is fixed: index 0 active sheet, 1 entire workbook, 2 multiple sheets, 3
        /// selection, as read by UpdatePrintRanges, CanIgnorePrintArea and SelectedPrintItem.
        /// </summary>
        void initPrintItems()
        {
            if (_printItems == null)
            {
                _printItems = new ObservableCollection<FileMenuComboBoxItem>();
                _printItems.Add(FileMenuPrintViewModel.CreateFileMenuComboBoxItem("ActiveSheet", "tdActiveSheet", "PrintActiveSheet"));
                _printItems.Add(FileMenuPrintViewModel.CreateFileMenuComboBoxItem("EntireWorkbook", "tdEntireWorkbook", "PrintEntireWorkbook"));
                _printItems.Add(FileMenuPrintViewModel.CreateFileMenuComboBoxItem("MultipleSheets", "tdMultipleSheets", "PrintMultipleSheets"));
                _printItems.Add(FileMenuPrintViewModel.CreateFileMenuComboBoxItem("PrintSelection", "tdPrintSelection", "PrintSelection"));
                _printing_item = _printItems[0];
            }
        }

        /// <summary>
        /// Choosing the multiple-sheets item opens the sheet dialog before the change is announced;
        /// the notification then makes the PropertyChanged handler rebuild ranges and recount.
        /// </summary>
        public FileMenuComboBoxItem SelectedPrintItem
        {
            get { return _printing_item; }
            set
            {
                if (value != _printing_item && value != null)
                {
                    _printing_item = value;

                    if (value == _printItems[2])
                    {
                        DoSelectMultipleSheets(null);
                    }

                    NotifyPropertyChanged("SelectedPrintItem");
                    NotifyPropertyChanged("CanIgnorePrintArea");
                }
            }
        }

        public ObservableCollection<FileMenuComboBoxItem> PrintItems { get { return _printItems; } }

        private ObservableCollection<FileMenuComboBoxItem> _printItems;
        private FileMenuComboBoxItem _printing_item;

        /// <summary>
        /// True once the last count found at least one page.
        /// </summary>
        public bool HasNonEmptyDocument { get { return numPages > 0; } }

        /// <summary>
        /// Created once and cached; disabled while the print area cannot be ignored or a long
        /// document operation is running.
        /// </summary>
        public ICommand IgnorePrintAreaCmd
        {
            get
            {
                return ignorePrintAreaCmd ??
                    (ignorePrintAreaCmd = new DelegateCommand(
                    p =>
                    {
                        DoIgnorePrintArea(p);
                    },
                    p =>
                    {
                        return CanIgnorePrintArea && !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
                    }));
            }
        }

        /// <summary>
        /// Created once and cached; the command parameter picks the dialog page.
        /// </summary>
        public ICommand PageSetupCommand
        {
            get
            {
                return pageSetupCommand ??
                    (pageSetupCommand = new Prism.Commands.DelegateCommand<object>(DoPageSetup));
            }
        }

        private Prism.Commands.DelegateCommand<object> pageSetupCommand;
        private DelegateCommand ignorePrintAreaCmd;
        #endregion

        /// <summary>
        /// Cancels the current print tracker if there is one; created once and cached.
        /// </summary>
        public ICommand CancelCommand =>
            cancelLongOperation ??
            (cancelLongOperation = new DelegateCommand(
                p =>
                {
                    DoCancelLongOperation(p);
                }
                ));

        /// <summary>
        /// Dropping the tracker lets DoUpdatePreviewImage render again, since its guard passes when
        /// there is no tracker.
        /// </summary>
        void DoCancelLongOperation(object p)
        {
            if (_tracker != null)
            {
                _tracker.Cancel();
                _tracker = null;
            }
        }

        private DelegateCommand cancelLongOperation;

        /// <summary>
        /// PreviewWidth and PreviewHeight store unzoomed sizes but return them multiplied by Zoom,
        /// so a stored 600 at zoom 0.5 reads 300; the setters compare against the unzoomed field.
        /// </summary>
        private double previewWidth;
        public double PreviewWidth
        {
            get
            {
                return previewWidth * Zoom;
            }
            set
            {
                if (previewWidth != value)
                {
                    previewWidth = value;
                    NotifyPropertyChanged("PreviewWidth");
                }
            }
        }

        private double previewHeight;
        public double PreviewHeight
        {
            get
            {
                return previewHeight * Zoom;
            }
            set
            {
                if (previewHeight != value)
                {
                    previewHeight = value;
                    NotifyPropertyChanged("PreviewHeight");
                }
            }
        }

        private bool lockPreviewUpdate;
        /// <summary>
        /// Kept no greater than numPages by the NumPages setter.
        /// </summary>
        private int currentPage;
        private int numPages;
        /// <summary>
        /// Protected setter; lowering the count pulls currentPage down to it and announces the
        /// dependent properties.
        /// </summary>
        public int NumPages
        {
            get { return numPages; }
            protected set
            {
                if (value != numPages)
                {
                    numPages = value;
                    if (currentPage > numPages)
                    {
                        currentPage = numPages;
                    }
                    NotifyPropertyChanged("NumPages");
                    NotifyPropertyChanged("HasNonEmptyDocument");
                    NotifyPropertyChanged("PreviewPageCount");
                }
            }
        }

        /// <summary>
        /// Keeps the last-used entries in step with shared settings changed elsewhere: margins
        /// rebuild the last-used margin entry and re-apply the page setup, scaling rebuilds the
        /// scaling combo, and page settings reload everything from opt.
        /// </summary>
        private void GlobalControlEvents_SharedSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "LastUserMargins":
                    if (last_used_margin != null)
                    {
                        this.MarginItems.Remove(last_used_margin);
                        last_used_margin = null;
                    }
                    ClearCustomMargins(MarginItems);
                    UpdateLastUsedMargins(ExcelSharedSettings.LastUserMargins);
                    UpdatePageSetup();
                    break;
                case "LastUserPrintScaling":
                    UpdateScaling();
                    break;
                case "LastUserPageSettings":
                    UpdateFromModel();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Treats two doubles as equal when they differ by less than 0.001, so 1.0004 and 1.0
        /// match.
        /// </summary>
        private bool AreEqual(double arg1, double arg2)
        {
            return Math.Abs(arg2 - arg1) < 0.001;
        }
    }

}
