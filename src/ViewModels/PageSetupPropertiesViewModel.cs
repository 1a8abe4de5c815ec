/*
 * Keeps the page-layout menu state for the active sheet in step with the spreadsheet engine and
 * sends layout commands back to it. Page setup is read from ExcelLib into the `options` field
 * through SetOptions, and command handlers change `options` and then push the whole object back
 * through SetActivePageSetup. Margin presets, last-used and sheet margins, paper sizes (with up to
 * two injected custom entries) and scaling choices are exposed as boolean and text properties.
 * These are re-raised after each change so bound menus recompute their checked state. Last-used
 * margins, scaling and paper size are stored in ExcelSharedSettings and re-read when that store
 * reports a change. Initialize must run before engine and settings events reach this instance.
 */
using ExcelLibInterop;
using MobiSystems.Logging;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Input;
using MobiSystems.Wpf;

namespace Spreadsheet.ViewModels
{
    public partial class PageSetupPropertiesViewModel : PageSetupPropertiesViewModelBase
    {
        /// <summary>
        /// Wraps the current margins when they match none of the normal, narrow, wide or last-used
        /// entries. UpdateLastUsedMargin sets it, and SaveSharedCustomMargins clears it. It is also
        /// cleared when the margins match one of those entries and a last-used entry exists.
        /// </summary>
        private MarginItem sheetMargin;
        /// <summary>
        /// Mirrors ExcelSharedSettings.LastUserMargins; stays null until some user margins have
        /// been saved, which hides the last-used menu entry through HasLastMargin.
        /// </summary>
        private MarginItem lastMargin;

        /// <summary>
        /// Starts with default options until UpdateFromModel runs. The shared margins are copied
        /// into a new MarginSettings, so the item does not hold the shared instance itself.
        /// </summary>
        internal PageSetupPropertiesViewModel()
        {
            options = new PageSetupUIOptions();

            MarginSettings userMargins = ExcelSharedSettings.LastUserMargins;
            if (userMargins != null)
            {
                MarginSettings mset = new MarginSettings(userMargins.L, userMargins.T, userMargins.R, userMargins.B, userMargins.Header, userMargins.Footer);
                lastMargin = new MarginItem(LocalizersRegistry.Localize("miLayoutLastUsedMargins"), mset);
            }
        }

        /// <summary>
        /// Used by the sheet-change, print-options-change and shared-margin-change handlers to
        /// reload everything from the engine.
        /// </summary>
        internal void UpdateFromModel()
        {
            PageSetupUIOptions pso = ExcelLib.GetActivePageSetup();
            SetOptions(pso);
        }

        /// <summary>
        /// Until this runs, the instance is refreshed only when a caller invokes UpdateFromModel or
        /// SetOptions directly.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.PrintOptionsChanged += GlobalControlEvents_PrintOptionsChanged;
            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.SharedSettingsChanged += GlobalControlEvents_SharedSettingsChanged;
            MeasureUnitsManager.MeasureUnitChanged += MeasureUnitsManager_MeasureUnitChanged;
            GlobalControlEvents.PrinterChanged += GlobalControlEvents_PrinterChanged;
        }

        private void GlobalControlEvents_PrinterChanged(object sender, EventArgs e)
        {
            // Queued on the WPF application dispatcher at idle priority, so it runs on the UI
            // thread after pending work. UpdatePageSize must follow InitPrinterPapers because it
            // re-inserts the custom entries and checked flags into the fresh list.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Action(() =>
            {
                //re-initialize the papers list
                InitPrinterPapers();

                // update the selected page size
                UpdatePageSize();

                // update the available paper sizes list
                RaisePropertyChanged("PrinterPapers");
            }));
        }

        /// <summary>
        /// Each paper and margin item recomputes its displayed measurements for the new unit. The
        /// sheet and last-used entries are null-guarded because either may not exist.
        /// </summary>
        private void MeasureUnitsManager_MeasureUnitChanged(object sender, EventArgs e)
        {
            foreach (PageSizeItem item in printer_papers)
            {
                item.MetricsChanged();
            }
            normalMargins.MetricsChanged();
            narrowMargins.MetricsChanged();
            wideMargins.MetricsChanged();
            sheetMargin?.MetricsChanged();
            lastMargin?.MetricsChanged();
        }

        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            UpdateFromModel();
        }

        private void GlobalControlEvents_PrintOptionsChanged(object sender, EventArgs e)
        {
            UpdateFromModel();
        }

        /// <summary>
        /// Decides whether a print-area command may proceed. OK proceeds; a single-cell selection
        /// asks a Yes/No question and proceeds only on Yes; InvalidArea and any other result refuse
        /// without a message.
        /// </summary>
        private bool checkAndInformSingleCell()
        {
            SetPrintAreaResult result = ExcelLib.CanSetPrintArea();
            switch (result)
            {
                case SetPrintAreaResult.OK:
                    return true;
                case SetPrintAreaResult.InfoSingleCell:
                    string message = LocalizersRegistry.Localize("Wrn_SingleCellPrintArea");
                    MSMessageBoxResult ret = MSMessageBox.Show(message, LocalizersRegistry.Localize("SheetsApplicationName"),
                        MSMessageBoxButton.YesNo);
                    return ret == MSMessageBoxResult.Yes;
                case SetPrintAreaResult.InvalidArea:
                default:
                    return false;
            }
        }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// IsPageBreaksVisible is re-raised so a bound toggle reads the engine state again after
        /// the change.
        /// </summary>
        internal void DoInsertPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            checkAndInformPageBreaksNotUsed();
            ExcelLib.AddManualPageBreak();
            RaisePropertyChanged("IsPageBreaksVisible");
        }
        internal void DoRemovePageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            checkAndInformPageBreaksNotUsed();
            ExcelLib.RemoveManualPageBreak();
            RaisePropertyChanged("IsPageBreaksVisible");
        }

        internal void DoResetAllPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            checkAndInformPageBreaksNotUsed();
            ExcelLib.ClearAllManualPageBreaks();
        }

        /// <summary>
        /// Reads the current visibility from the engine rather than from a cached value, so the
        /// toggle stays correct even if the engine state was changed elsewhere.
        /// </summary>
        internal void ToggleViewPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ShowPageBreaks(!ExcelLib.PageBreaksVisible());
            RaisePropertyChanged("IsPageBreaksVisible");
        }

        /// <summary>
        /// Leaves sheet layout view for normal view; from any other view it switches to sheet
        /// layout view.
        /// </summary>
        internal void TogglePageBreakPreviewMode(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModelsFactory.DocumentViewModel.IsSheetLayoutView)
            {
                ViewModelsFactory.DocumentViewModel.IsNormalView = true;
            }
            else
            {
                ViewModelsFactory.DocumentViewModel.IsSheetLayoutView = true;
            }
        }

        internal void DoSetPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            // The print area changes only if checkAndInformSingleCell approves, including a Yes
            // answer for a single-cell selection.
            if (checkAndInformSingleCell())
            {
                ExcelLib.SetPrintArea();
                RaisePropertyChanged("IsPageBreaksVisible");
            }
        }

        internal void DoClearPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ClearPrintArea();
            RaisePropertyChanged("IsPageBreaksVisible");
        }

        internal void DoAddToPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            if (checkAndInformSingleCell())
            {
                ExcelLib.AddToPrintArea();
                RaisePropertyChanged("IsPageBreaksVisible");
            }
        }

        internal void TogglePrintHeadings(object sender, ExecutedRoutedEventArgs e)
        {
            // Flips the bound flag, then writes the whole options object to the engine.
            IsPrintHeadings = !IsPrintHeadings;
            SetActivePageSetup();
        }

        internal void TogglePrintGridlines(object sender, ExecutedRoutedEventArgs e)
        {
            IsPrintGridlines = !IsPrintGridlines;
            SetActivePageSetup();
        }

        public void Shutdown(ExcelViewModel parent)
        {
        }

        /// <summary>
        /// Returns an empty string when no custom scaling has been saved. Otherwise it fills the
        /// localized label with the description built by GenerateCustomScalingText.
        /// </summary>
        public string LastCustomScalingText
        {
            get
            {
                PrintScaleSettings lastPrintScale = ExcelSharedSettings.LastUserPrintScaling;
                if (lastPrintScale != null)
                {
                    return string.Format(LocalizersRegistry.Localize("miLastCustomScaling"), GenerateCustomScalingText(lastPrintScale.FitToPage,
                        lastPrintScale.FitToWidth, lastPrintScale.FitToHeight, lastPrintScale.Scale));
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string CurrentCustomScalingText
        {
            get
            {
                // FitToPage comes from PageSetupPr, while the page counts and scale come from
                // PageSetup.
                return string.Format(LocalizersRegistry.Localize("miCurrentCustomScaling"), GenerateCustomScalingText(options.PageSetupPr.FitToPage,
                            options.PageSetup.FitToWidth, options.PageSetup.FitToHeight, options.PageSetup.Scale));
            }
        }

        /// <summary>
        /// Mirrors HasCurrentCustomScalingText: whenever the current-custom entry is shown, it is
        /// the active choice.
        /// </summary>
        public bool IsCurrentCustomScaling
        {
            get
            {
                return HasCurrentCustomScalingText;
            }
        }

        /// <summary>
        /// True only when the current scaling is custom and differs from the saved last scaling, so
        /// one setting is not listed twice. Example: scale 0.8 without fit-to-page, with 0.8 saved
        /// as last, gives false, and the last entry is marked instead.
        /// </summary>
        public bool HasCurrentCustomScalingText
        {
            get
            {
                return !IsCustomScaleLast() && IsPrintScaleCustom(options.PageSetupPr.FitToPage,
                            options.PageSetup.FitToWidth, options.PageSetup.FitToHeight, options.PageSetup.Scale);
            }
        }

        /// <summary>
        /// False when nothing is saved or the saved scaling is one of the fixed presets.
        /// </summary>
        public bool HasLastCustomScalingText
        {
            get
            {
                PrintScaleSettings lastPrintScale = ExcelSharedSettings.LastUserPrintScaling;
                return lastPrintScale != null && IsPrintScaleCustom(lastPrintScale.FitToPage, lastPrintScale.FitToWidth, lastPrintScale.FitToHeight, lastPrintScale.Scale);
            }
        }

        public bool IsLastCustomScaling
        {
            get
            {
                return IsCustomScaleLast();
            }
        }

        public MarginItem NormalMargins
        {
            get { return normalMargins; }
        }

        public MarginItem NarrowMargins
        {
            get { return narrowMargins; }
        }

        public MarginItem WideMargins
        {
            get { return wideMargins; }
        }

        public MarginItem LastMargin
        {
            get { return lastMargin; }
        }

        public MarginItem SheetMargin
        {
            get { return sheetMargin; }
        }

        public bool HasLastMargin
        {
            get { return lastMargin != null; }
        }

        public bool HasSheetMargin
        {
            get { return sheetMargin != null; }
        }

        public bool IsNormalMargin
        {
            // Margin matches use the 0.001 tolerance of AreEqual, so values that differ slightly
            // after a round trip still select the preset.
            get { return AreMarginsEqual(options.Margins, normalMargins.settings); }
        }

        public bool IsNarrowMargin
        {
            get { return AreMarginsEqual(options.Margins, narrowMargins.settings); }
        }

        public bool IsWideMargin
        {
            get { return AreMarginsEqual(options.Margins, wideMargins.settings); }
        }

        public bool IsLastMargin
        {
            // With no last-used entry the second argument is null, so this is true only if
            // options.Margins is also null.
            get { return AreMarginsEqual(options.Margins, lastMargin?.settings); }
        }

        public bool IsSheetMargin
        {
            get { return AreMarginsEqual(options.Margins, sheetMargin?.settings); }
        }

        public bool IsNoPrintScaling
        {
            // Plain 100% printing: scale exactly 1.0 with fit-to-page off.
            get { return options.PageSetup.Scale == 1.0 && !options.PageSetupPr.FitToPage; }
        }

        public bool IsAllOnePageScaling
        {
            // Fit-to-page with width 1 and height 1 is the all-on-one-page preset; the next two
            // presets use a 0 in one direction.
            get { return options.PageSetupPr.FitToPage && options.PageSetup.FitToHeight == 1 && options.PageSetup.FitToWidth == 1; }
        }

        public bool IsColsOnePageScaling
        {
            get { return options.PageSetupPr.FitToPage && options.PageSetup.FitToHeight == 0 && options.PageSetup.FitToWidth == 1; }
        }

        public bool IsRowsOnePageScaling
        {
            get { return options.PageSetupPr.FitToPage && options.PageSetup.FitToHeight == 1 && options.PageSetup.FitToWidth == 0; }
        }

        internal PageSetupUIOptions GetOptions()
        {
            return options;
        }

        private void NotifyPredefinedMargins()
        {
            RaisePropertyChanged("IsNormalMargin");
            RaisePropertyChanged("IsNarrowMargin");
            RaisePropertyChanged("IsWideMargin");
            RaisePropertyChanged("IsLastMargin");
        }

        /// <summary>
        /// Example: 0.7 and 0.7004 compare equal, 0.7 and 0.702 do not.
        /// </summary>
        private bool AreEqual(double arg1, double arg2)
        {
            return (Math.Abs(arg2 - arg1) < 0.001);
        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal; otherwise all six values must match
        /// within tolerance.
        /// </summary>
        private bool AreMarginsEqual(MarginSettings m1, MarginSettings m2)
        {
            if (m1 == null && m2 == null) return true;
            return (m1 != null && m2 != null) && AreEqual(m1.L, m2.L) && AreEqual(m1.R, m2.R) && AreEqual(m1.T, m2.T) && AreEqual(m1.B, m2.B) && AreEqual(m1.Header, m2.Header) && AreEqual(m1.Footer, m2.Footer);
        }

        /// <summary>
        /// Scaling commands need the general page-setup conditions and also the engine's
        /// print-scale check.
        /// </summary>
        internal void CanSetPrintScaleOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            CanSetPageSetupOptions(sender, e);
            bool allHidden = ExcelLib.CanActiveSheetPrintScale();
            e.CanExecute = e.CanExecute && allHidden;
        }

        internal void CanSetPageSetupOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled during long operations and when there is no window view model or no open
            // document, which the null-coalescing treats as no document.
            e.CanExecute = (!ViewModelsFactory.DocumentViewModel.IsInLongOperation) && (MSApplication.CurrentMSApp.WindowViewModel?.HasDocument ?? false) && ExcelLib.CanSetActivePageSetup();
        }

        internal void SetPortrait(object sender, ExecutedRoutedEventArgs e)
        {
            // Skips the engine write and notification when the orientation already matches.
            if (options.PageSetup.Orientation != Orientation.Portrait)
            {
                options.PageSetup.Orientation = Orientation.Portrait;
                SetActivePageSetup();
                RaisePropertyChanged("IsPortrait");
            }
        }

        internal void SetLandscape(object sender, ExecutedRoutedEventArgs e)
        {
            if (options.PageSetup.Orientation != Orientation.Landscape)
            {
                options.PageSetup.Orientation = Orientation.Landscape;
                SetActivePageSetup();
                RaisePropertyChanged("IsPortrait");
            }
        }

        /// <summary>
        /// Every command writes through here, and it always sends the complete options object, not
        /// just the field that changed.
        /// </summary>
        private void SetActivePageSetup()
        {
            ExcelLib.SetActivePageSetup(options);
        }

        /// <summary>
        /// Runs after the dialog is accepted. New custom margins become the last-used entry, custom
        /// scaling is saved, and a custom paper size is stored as the last custom size.
        /// </summary>
        internal void UpdateSharedCustomSettings(PageSetupUIOptions opt)
        {
            // Margins count as new only when they match no preset and differ from the current
            // last-used entry, so picking a preset never overwrites the saved margins.
            if (IsNewCustomMargins(opt))
            {
                SaveSharedCustomMargins(opt);
                MarginSettings userMargins = opt.Margins;
                // Copies the values, so lastMargin does not share the MarginSettings instance just
                // stored in the shared settings.
                MarginSettings mset = new MarginSettings(userMargins.L, userMargins.T, userMargins.R, userMargins.B, userMargins.Header, userMargins.Footer);
                lastMargin = new MarginItem(LocalizersRegistry.Localize("miLayoutLastUsedMargins"), mset);
                UpdateLastUsedMargin();
                RaisePropertyChanged("HasLastMargin");
                RaisePropertyChanged("LastMargin");
                RaisePropertyChanged("IsLastMargin");
            }

            if (IsCustomScaling(opt))
            {
                SaveSharedCustomScaling(opt);
            }

            if (opt.PageSetup.PaperWidth != null)
            {
                //keep track of custom paper size
                if (opt.PageSetup.PaperWidth.HasValue)
                {
                    ExcelSharedSettings.LastUserPageSettings = new Spreadsheet.Utils.PageSettings()
                    {
                        Width = opt.PageSetup.PaperWidth.Value,
                        Height = opt.PageSetup.PaperHeight.Value,
                    };
                    //refresh the custom paper list
                    UpdatePageSize();
                }
            }
        }

        /// <summary>
        /// A null argument is replaced with defaults, so later property reads on options need no
        /// null checks.
        /// </summary>
        internal void SetOptions(PageSetupUIOptions opt)
        {
            options = opt;
            if (opt == null)
            {
                options = new PageSetupUIOptions();
            }
            // Must run after options is assigned, because it compares options.Margins against the
            // menu entries.
            UpdateLastUsedMargin();
            RaisePropertyChanged("IsPortrait");
            RaisePropertyChanged("IsPrintGridlines");
            RaisePropertyChanged("IsPrintHeadings");
            RaisePropertyChanged("IsPageBreaksVisible");
            NotifyPredefinedMargins();
            UpdatePageSize();
            UpdatePrintScaling();
        }

        private void UpdateLastUsedMargin()
        {
            // Example: margins of 0.5 all round match no entry, so they get their own sheet entry.
            // If they match a preset and there is no last-used entry, any earlier sheet entry is
            // kept.
            if (!IsNarrowMargin && !IsWideMargin && !IsNormalMargin && !IsLastMargin)
            {
                // Wraps options.Margins itself rather than a copy.
                sheetMargin = new MarginItem(LocalizersRegistry.Localize("miLayoutMenuLastMargin"), options.Margins);
            }
            else
            {
                if (lastMargin != null)
                {
                    sheetMargin = null;
                }
            }
            RaisePropertyChanged("HasSheetMargin");
            RaisePropertyChanged("SheetMargin");
            RaisePropertyChanged("IsSheetMargin");
        }

        /// <summary>
        /// A null argument does nothing. The values are copied so options never holds a preset's
        /// own settings object.
        /// </summary>
        private void SetMargins(MarginSettings margins)
        {
            if (margins != null)
            {
                options.Margins = new MarginSettings(margins.L, margins.T, margins.R, margins.B, margins.Header, margins.Footer);
                SetActivePageSetup();
                UpdateLastUsedMargin();
                NotifyPredefinedMargins();
            }
        }

        internal void SetLastMargins(object sender, ExecutedRoutedEventArgs e)
        {
            // lastMargin is dereferenced without a check, so this command requires HasLastMargin
            // to be true.
            SetMargins(lastMargin.settings);
        }

        internal void SetSheetMargins(object sender, ExecutedRoutedEventArgs e)
        {
            // sheetMargin is dereferenced without a check, so this command requires HasSheetMargin
            // to be true.
            SetMargins(sheetMargin.settings);
        }

        internal void SetNarrowMargins(object sender, ExecutedRoutedEventArgs e)
        {
            SetMargins(narrowMargins.settings);
        }

        internal void SetWideMargins(object sender, ExecutedRoutedEventArgs e)
        {
            SetMargins(wideMargins.settings);
        }

        internal void SetNormalMargins(object sender, ExecutedRoutedEventArgs e)
        {
            SetMargins(normalMargins.settings);
        }

        internal void ShowCustomMargins(object sender, ExecutedRoutedEventArgs e)
        {
            // The number picks the dialog's starting page: 1 here, 2 for header and footer, and 0
            // by default.
            DoShowPageSetupDialog(1);
        }

        internal void InsertHeaderFooter(object sender, ExecutedRoutedEventArgs e)
        {
            DoShowPageSetupDialog(2);
        }

        internal void ShowPageSetupDialog(object sender, ExecutedRoutedEventArgs e)
        {
            DoShowPageSetupDialog();
        }

        /// <summary>
        /// Async void, so exceptions other than InvalidPrinterException are not returned to the
        /// command caller. The dialog edits a clone, so Cancel leaves options unchanged.
        /// </summary>
        private async void DoShowPageSetupDialog(int active_page = 0)
        {
            BindingList<PrinterPageSizes> paper_sizes = null;
            try
            {
                paper_sizes = await ensure_paper_size_list();
            }
            catch (InvalidPrinterException)
            {
                // With no printer, the dialog still opens, with a null paper list.
                Log.WriteRelease("Sheets", "No printers found!");
            }
            PageSetupPropertiesDialogViewModel vm = new PageSetupPropertiesDialogViewModel(options.Clone(), ExcelLib.CanActiveSheetPrintScale(), paper_sizes);
            vm.ActivePage = active_page;
            PageSetupPropertiesDialog d = new PageSetupPropertiesDialog() { DataContext = vm };
            // On OK the steps run in order: adopt the edited options, save shared custom values
            // while they can still be compared with the old last-used entries, refresh every bound
            // property, then write to the engine.
            if (d.ShowDialog() == true)
            {
                options = vm.GetOptions();
                UpdateSharedCustomSettings(options);
                SetOptions(options);
                SetActivePageSetup();
            }
        }

        /// <summary>
        /// Strips the injected custom entries so the list holds only printer papers before it is
        /// re-marked. The fields are nulled so the add methods start fresh.
        /// </summary>
        private void RemoveCustomPaperSizes()
        {
            if (_last_custom_page_size != null)
            {
                PrinterPapers.Remove(_last_custom_page_size);
                _last_custom_page_size = null;
            }

            if (_current_custom_page_size != null)
            {
                PrinterPapers.Remove(_current_custom_page_size);
                _current_custom_page_size = null;
            }
        }

        private void AddLastCustomPaperSize()
        {
            Spreadsheet.Utils.PageSettings lastSettings = ExcelSharedSettings.LastUserPageSettings;
            if (lastSettings != null)
            {
                string measureUnitName = LocalizersRegistry.Localize("miLayoutLastCustomPaperSize");
                // The item stores sizes times 100; example: a saved width of 8.5 becomes 850.
                _last_custom_page_size = new PageSizeItem(measureUnitName, lastSettings.Width * 100,
                    lastSettings.Height * 100, PaperKind.Custom, LocalizersRegistry.Localize("ttLayoutLastCustomPaperSize"),
                    LocalizersRegistry.Localize("tdLayoutLastCustomPaperSize"));
                // Always placed first in the list.
                printer_papers.Insert(0, _last_custom_page_size);
            }
        }

        private void AddCurrentCustomPaperSize(double width, double height)
        {
            // If the current custom size exactly equals the last custom size (boxed double
            // equality, no tolerance), the existing entry is checked instead of adding a
            // duplicate. Example: 8.5 by 11 against a stored 850 by 1100 matches.
            if (_last_custom_page_size != null && object.Equals(width * 100, _last_custom_page_size.Width) && object.Equals(height * 100, _last_custom_page_size.Height))
            {
                _last_custom_page_size.IsChecked = true;
                return;
            }

            string measureUnitName = LocalizersRegistry.Localize("miCurrentCustomPaperSize");
            _current_custom_page_size = new PageSizeItem(measureUnitName, width * 100, height * 100,
            PaperKind.Custom, LocalizersRegistry.Localize("ttCurrentCustomPaperSize"),
                    LocalizersRegistry.Localize("tdCurrentCustomPaperSize"));

            if (_last_custom_page_size != null)
            {
                // Inserted at the last-custom entry's index, which puts the current entry just
                // above it.
                printer_papers.Insert(printer_papers.IndexOf(_last_custom_page_size), _current_custom_page_size);
            }
            else
            {
                printer_papers.Insert(0, _current_custom_page_size);
            }
            _current_custom_page_size.IsChecked = true;
        }

        private void UpdatePageSize()
        {
            // The order matters: remove the custom entries, mark printer papers, re-add the last
            // custom entry, then add the current custom entry.
            RemoveCustomPaperSizes();
            bool isCustom = options.PageSetup.PaperWidth != null && options.PageSetup.PaperHeight != null;
            foreach (PageSizeItem item in PrinterPapers)
            {
                // Tag holds a boxed int paper code. Example: PaperSize 9 with no custom width
                // checks the item tagged 9; with a custom size every printer paper is unchecked.
                item.IsChecked = !isCustom && (uint)(int)item.Tag == options.PageSetup.PaperSize;
            }
            AddLastCustomPaperSize();
            if (isCustom)
            {
                AddCurrentCustomPaperSize(options.PageSetup.PaperWidth.Value, options.PageSetup.PaperHeight.Value);
            }
            RaisePropertyChanged("PrinterPapers");
        }
        internal void SetPageSize(object sender, ExecutedRoutedEventArgs e)
        {
            PageSizeItem powerpointPageSizeItem = (PageSizeItem)e.Parameter;
            if (powerpointPageSizeItem != null)
            {
                // Tag 0 is PaperKind.Custom, which marks the injected custom entries.
                if ((int)powerpointPageSizeItem.Tag != 0)
                {
                    options.PageSetup.PaperSize = (uint)(int)powerpointPageSizeItem.Tag;
                    options.PageSetup.PaperWidth = null;
                    options.PageSetup.PaperHeight = null;
                }
                else
                {
                    options.PageSetup.PaperSize = 0;
                    // Converts the item's scaled values back, for example 850 becomes 8.5, and
                    // clears PaperSize so the custom dimensions apply.
                    options.PageSetup.PaperWidth = powerpointPageSizeItem.Width / 100;
                    options.PageSetup.PaperHeight = powerpointPageSizeItem.Height / 100;
                }
                // The list is refreshed before the engine write, so checked flags reflect the new
                // choice at once.
                UpdatePageSize();
                SetActivePageSetup();

            }
        }

        /// <summary>
        /// Raises every scaling-related property, because one change can move the checked mark
        /// between a preset, the current custom entry and the last custom entry.
        /// </summary>
        private void UpdatePrintScaling()
        {
            RaisePropertyChanged("IsNoPrintScaling");
            RaisePropertyChanged("IsAllOnePageScaling");
            RaisePropertyChanged("IsColsOnePageScaling");
            RaisePropertyChanged("IsRowsOnePageScaling");
            RaisePropertyChanged("HasLastCustomScalingText");
            RaisePropertyChanged("LastCustomScalingText");

            RaisePropertyChanged("HasCurrentCustomScalingText");
            RaisePropertyChanged("CurrentCustomScalingText");
            RaisePropertyChanged("IsCurrentCustomScaling");
            RaisePropertyChanged("IsLastCustomScaling");
        }

        internal void SetNoPintScaling(object sender, ExecutedRoutedEventArgs e)
        {
            // Resets to plain 100% printing and clears both fit counts.
            options.PageSetupPr.FitToPage = false;
            options.PageSetup.Scale = 1.0;
            options.PageSetup.FitToHeight = 0;
            options.PageSetup.FitToWidth = 0;
            SetActivePageSetup();
            UpdatePrintScaling();
        }

        internal void SetPrintFitOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            // Scale is left unchanged; with fit-to-page on, the page counts decide the result.
            options.PageSetupPr.FitToPage = true;
            options.PageSetup.FitToWidth = 1;
            options.PageSetup.FitToHeight = 1;
            SetActivePageSetup();
            UpdatePrintScaling();
        }

        internal void SetPrintFitRowsOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            options.PageSetupPr.FitToPage = true;
            options.PageSetup.FitToWidth = 0;
            options.PageSetup.FitToHeight = 1;
            SetActivePageSetup();
            UpdatePrintScaling();
        }

        internal void SetPrintFitColumnsOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            options.PageSetup.FitToHeight = 0;
            options.PageSetup.FitToWidth = 1;
            options.PageSetupPr.FitToPage = true;
            SetActivePageSetup();
            UpdatePrintScaling();
        }

        internal void SetLastCustomScaling(object sender, ExecutedRoutedEventArgs e)
        {
            // The shared value is read without a null check, so saved custom scaling must exist.
            PrintScaleSettings newSettings = ExcelSharedSettings.LastUserPrintScaling;
            options.PageSetup.FitToHeight = newSettings.FitToHeight;
            options.PageSetup.FitToWidth = newSettings.FitToWidth;
            options.PageSetupPr.FitToPage = newSettings.FitToPage;
            options.PageSetup.Scale = newSettings.Scale;
            SetActivePageSetup();
            UpdatePrintScaling();
        }

        internal void ShowCustomPaperSize(object sender, ExecutedRoutedEventArgs e)
        {
            DoShowPageSetupDialog();
        }

        internal void ShowCustomScalingOptions(object sender, ExecutedRoutedEventArgs e)
        {
            DoShowPageSetupDialog();
        }

        /// <summary>
        /// Examples: fit-to-page with width 0 and height 3 uses PagesTall with 3, width 2 and
        /// height 0 uses PagesWide, and 2 by 3 uses PagesWideXTall. Width and height both 0 fall to
        /// PageTall with 0. Without fit-to-page, scale 1.5 gives 150, truncated toward zero.
        /// </summary>
        private string GenerateCustomScalingText(bool fitToPage, uint fitW, uint fitH, double scale)
        {
            if (fitToPage)
            {
                string retStr = string.Empty;
                if (fitW == 0)
                {
                    if (fitH > 1)
                    {
                        retStr = string.Format(LocalizersRegistry.Localize("PagesTall"), fitH);
                    }
                    else
                    {
                        retStr = string.Format(LocalizersRegistry.Localize("PageTall"), fitH);
                    }
                }
                else if (fitH == 0)
                {
                    if (fitW > 1)
                    {
                        retStr = string.Format(LocalizersRegistry.Localize("PagesWide"), fitW);
                    }
                    else
                    {
                        retStr = string.Format(LocalizersRegistry.Localize("PageWide"), fitW);
                    }
                }
                else
                {
                    retStr = string.Format(LocalizersRegistry.Localize("PagesWideXTall"), fitW, fitH);
                }
                return retStr;
            }
            else
            {
                return string.Format(LocalizersRegistry.Localize("PercentScale"), (int)(scale * 100));
            }
        }

        private void SaveSharedCustomScaling(PageSetupUIOptions opt)
        {
            // Stores a new snapshot object, so later edits to options do not alter the saved
            // scaling.
            ExcelSharedSettings.LastUserPrintScaling = new PrintScaleSettings()
            {
                FitToPage = opt.PageSetupPr.FitToPage,
                FitToWidth = opt.PageSetup.FitToWidth,
                FitToHeight = opt.PageSetup.FitToHeight,
                Scale = opt.PageSetup.Scale
            };
            RaisePropertyChanged("HasLastCustomScalingText");
            RaisePropertyChanged("HasCurrentCustomScalingText");
        }

        private bool IsCustomScaling(PageSetupUIOptions opt)
        {
            return IsPrintScaleCustom(opt.PageSetupPr.FitToPage,
                        opt.PageSetup.FitToWidth, opt.PageSetup.FitToHeight, opt.PageSetup.Scale);
        }

        /// <summary>
        /// The sheet entry is dropped because the new margins become the last-used entry. The
        /// options' MarginSettings instance is stored as is.
        /// </summary>
        private void SaveSharedCustomMargins(PageSetupUIOptions opt)
        {
            sheetMargin = null;
            RaisePropertyChanged("HasSheetMargin");
            ExcelSharedSettings.LastUserMargins = opt.Margins;
        }

        /// <summary>
        /// With no last-used entry the final comparison is false unless the margins are null, so
        /// only a preset match makes this false.
        /// </summary>
        private bool IsNewCustomMargins(PageSetupUIOptions opt)
        {
            return !AreMarginsEqual(opt.Margins, WideMargins.settings) &&
                !AreMarginsEqual(opt.Margins, NarrowMargins.settings) &&
                !AreMarginsEqual(opt.Margins, NormalMargins.settings) &&
                !AreMarginsEqual(opt.Margins, lastMargin?.settings);
        }

        /// <summary>
        /// Uses exact equality, including Scale, unlike the tolerance used for margins.
        /// </summary>
        private bool IsCustomScaleLast()
        {
            PrintScaleSettings lastSettings = ExcelSharedSettings.LastUserPrintScaling;
            if (lastSettings == null) return false;
            return lastSettings.FitToPage == options.PageSetupPr.FitToPage &&
                    lastSettings.FitToWidth == options.PageSetup.FitToWidth &&
                    lastSettings.FitToHeight == options.PageSetup.FitToHeight &&
                    lastSettings.Scale == options.PageSetup.Scale;
        }

        /// <summary>
        /// Fit-to-page is custom unless the page counts (width, height) are (1,1), (1,0) or (0,1);
        /// example: (2,1) is custom and (1,0) is not. Without fit-to-page, any scale other than 1.0
        /// is custom.
        /// </summary>
        private bool IsPrintScaleCustom(bool fitToPage, uint fitW, uint fitH, double scale)
        {
            return (fitToPage && (fitH != 1 || fitW != 1) && (fitH != 1 || fitW != 0) && (fitH != 0 || fitW != 1))
                || (!fitToPage && scale != 1.0);
        }

        private void GlobalControlEvents_SharedSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A null value leaves the existing last-used entry in place. Otherwise
                // UpdateFromModel recomputes the sheet entry against the new last-used margins.
                case "LastUserMargins":
                    MarginSettings userMargins = ExcelSharedSettings.LastUserMargins;
                    if (userMargins != null)
                    {
                        MarginSettings mset = new MarginSettings(userMargins.L, userMargins.T, userMargins.R, userMargins.B, userMargins.Header, userMargins.Footer);
                        lastMargin = new MarginItem(LocalizersRegistry.Localize("miLayoutLastUsedMargins"), mset);
                        RaisePropertyChanged("HasLastMargin");
                        RaisePropertyChanged("LastMargin");
                        RaisePropertyChanged("IsLastMargin");
                        UpdateFromModel();
                    }
                    break;
                case "LastUserPrintScaling":
                    UpdatePrintScaling();
                    break;
                // Other property names are ignored.
                case "LastUserPageSettings":
                    UpdatePageSize();
                    break;
            }
        }
        /// <summary>
        /// Static, so every instance shares these three preset items and their localized titles.
        /// </summary>
        static MarginItem normalMargins = new MarginItem(LocalizersRegistry.Localize("miLayoutMenuNormal"), 0.7, 0.75, 0.7, 0.75, 0.3, 0.3);
        static MarginItem narrowMargins = new MarginItem(LocalizersRegistry.Localize("miLayoutMenuNarrow"), 0.25, 0.75, 0.25, 0.75, 0.3, 0.3);
        static MarginItem wideMargins = new MarginItem(LocalizersRegistry.Localize("miLayoutMenuWide"), 1.0, 1.0, 1.0, 1.0, 0.5, 0.5);

        static bool? ask_for_page_breaks = null;
    }
}
