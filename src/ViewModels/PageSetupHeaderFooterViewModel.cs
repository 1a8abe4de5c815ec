/*
 * Backs the header/footer tab of a page setup dialog with a view model over the HeaderFooterUI
 * held in the PageSetupUIOptions given to the constructor. The two page-kind flags decide which
 * page labels the selector offers, and the selected label picks which header and footer section
 * objects are active. All text, formatting and preview properties read or write those two active
 * sections. Changing the page, a text, a preset or a font re-renders preview images through
 * ExcelLib and raises PropertyChanged for the affected bindings. Presets come from one collection
 * built once in the constructor, before the page selector is first filled, and it also holds the
 * model's own sections when they match no built-in preset.
 */
using ExcelLibInterop;
using MSAppNS;
using MSAppNS.Utils;
using MSAppNS.ViewModels;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using Spreadsheet.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Binding properties come in groups of six, one per Left/Center/Right header and footer pane,
    /// and each getter passes its pane name as a string; those strings must match the switch cases
    /// in GetFormatForSection and DoChooseFontForSection and the names raised in UpdateTexts and
    /// DoChooseFontForSection.
    /// </summary>
    public class PageSetupHeaderFooterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Localized labels of the page kinds currently offered; UpdatePagesSelector replaces it
        /// with a new list each time it runs.
        /// </summary>
        List<string> _hfWhichPages;

        /// <summary>
        /// One preset list that serves the header dropdown, the footer dropdown and PredefinedHFs
        /// alike.
        /// </summary>
        ObservableCollection<PreddefinedHF> _predefinedHFs;

        /// <summary>
        /// Holds the localized label itself, so the displayed text is also the key that the Get and
        /// Set active-section methods compare against.
        /// </summary>
        string _selectedHFPage;

        PageSetupUIOptions _data;

        /// <summary>
        /// Section objects for the selected page; UpdateHFSections fetches them again after each
        /// page change, and the six text properties read and write them directly.
        /// </summary>
        HeaderFooterUISection _activeHeaderSection;
        HeaderFooterUISection _activeFooterSection;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Replaced rather than edited when the page-kind flags change, so a change event for
        /// HFPages is raised after each rebuild.
        /// </summary>
        public List<string> HFPages
        {
            get { return _hfWhichPages; }
        }

        /// <summary>
        /// False only when the list holds the single all-pages entry, which happens when neither
        /// page-kind flag is set; every other combination yields two or three entries.
        /// </summary>
        public bool IsHFPagesSelectorEnabled
        {
            get { return _hfWhichPages.Count > 1; }
        }

        public string SelectedHFPage
        {
            get { return _selectedHFPage; }
            set
            {
                // Null and unchanged values are ignored. The active sections must be refreshed
                // first, because the previews, texts and preset selection that follow all read
                // _activeHeaderSection and _activeFooterSection.
                if (value != _selectedHFPage && value != null)
                {
                    _selectedHFPage = value;
                    RaisePropertyChanged("SelectedHFPage");
                    UpdateHFSections();
                    UpdateHeaderPreviews();
                    UpdateFooterPreviews();
                    UpdateTexts();
                    UpdatePredefinedHFs();
                }
            }
        }

        /// <summary>
        /// Returns the same collection as PredefinedFooters and PredefinedHFs.
        /// </summary>
        public ObservableCollection<PreddefinedHF> PredefinedHeaders
        {
            get { return _predefinedHFs; }
        }

        public ObservableCollection<PreddefinedHF> PredefinedFooters
        {
            get { return _predefinedHFs; }
        }

        /// <summary>
        /// Only UpdateHeaderPreviews and UpdateFooterPreviews replace these images, each followed
        /// by its change event.
        /// </summary>
        public ImageSource LeftHeaderPreview
        {
            get; private set;
        }
        public ImageSource CenterHeaderPreview
        {
            get; private set;
        }
        public ImageSource RightHeaderPreview
        {
            get; private set;
        }

        public ImageSource LeftFooterPreview
        {
            get; private set;
        }
        public ImageSource CenterFooterPreview
        {
            get; private set;
        }
        public ImageSource RightFooterPreview
        {
            get; private set;
        }

        /// <summary>
        /// Computed on every get from the active section's format; UpdateTexts and
        /// DoChooseFontForSection raise their change events so bindings read them again.
        /// </summary>
        public String LeftHeaderFontFamily
        {
            get { return GetFontFamilyForSection("LeftHeader"); }
        }
        public String CenterHeaderFontFamily
        {
            get { return GetFontFamilyForSection("CenterHeader"); }
        }
        public String RightHeaderFontFamily
        {
            get { return GetFontFamilyForSection("RightHeader"); }
        }
        public String LeftFooterFontFamily
        {
            get { return GetFontFamilyForSection("LeftFooter"); }
        }
        public String CenterFooterFontFamily
        {
            get { return GetFontFamilyForSection("CenterFooter"); }
        }
        public String RightFooterFontFamily
        {
            get { return GetFontFamilyForSection("RightFooter"); }
        }

        /// <summary>
        /// Values are in WPF device-independent pixels, converted from points by
        /// GetFontSizeForSection.
        /// </summary>
        public double LeftHeaderFontSize
        {
            get { return GetFontSizeForSection("LeftHeader"); }
        }
        public double CenterHeaderFontSize
        {
            get { return GetFontSizeForSection("CenterHeader"); }
        }
        public double RightHeaderFontSize
        {
            get { return GetFontSizeForSection("RightHeader"); }
        }
        public double LeftFooterFontSize
        {
            get { return GetFontSizeForSection("LeftFooter"); }
        }
        public double CenterFooterFontSize
        {
            get { return GetFontSizeForSection("CenterFooter"); }
        }
        public double RightFooterFontSize
        {
            get { return GetFontSizeForSection("RightFooter"); }
        }

        /// <summary>
        /// Each get builds a new collection from the pane's underline and strikethrough flags.
        /// </summary>
        public TextDecorationCollection LeftHeaderTextDecorations
        {
            get { return GetTextDecorationsForSection("LeftHeader"); }
        }
        public TextDecorationCollection CenterHeaderTextDecorations
        {
            get { return GetTextDecorationsForSection("CenterHeader"); }
        }
        public TextDecorationCollection RightHeaderTextDecorations
        {
            get { return GetTextDecorationsForSection("RightHeader"); }
        }
        public TextDecorationCollection LeftFooterTextDecorations
        {
            get { return GetTextDecorationsForSection("LeftFooter"); }
        }
        public TextDecorationCollection CenterFooterTextDecorations
        {
            get { return GetTextDecorationsForSection("CenterFooter"); }
        }
        public TextDecorationCollection RightFooterTextDecorations
        {
            get { return GetTextDecorationsForSection("RightFooter"); }
        }

        public FontWeight LeftHeaderFontWeight
        {
            get { return GetFontWeightForSection("LeftHeader"); }
        }
        public FontWeight CenterHeaderFontWeight
        {
            get { return GetFontWeightForSection("CenterHeader"); }
        }
        public FontWeight RightHeaderFontWeight
        {
            get { return GetFontWeightForSection("RightHeader"); }
        }
        public FontWeight LeftFooterFontWeight
        {
            get { return GetFontWeightForSection("LeftFooter"); }
        }
        public FontWeight CenterFooterFontWeight
        {
            get { return GetFontWeightForSection("CenterFooter"); }
        }
        public FontWeight RightFooterFontWeight
        {
            get { return GetFontWeightForSection("RightFooter"); }
        }

        public FontStyle LeftHeaderFontStyle
        {
            get { return GetFontStyleForSection("LeftHeader"); }
        }
        public FontStyle CenterHeaderFontStyle
        {
            get { return GetFontStyleForSection("CenterHeader"); }
        }
        public FontStyle RightHeaderFontStyle
        {
            get { return GetFontStyleForSection("RightHeader"); }
        }
        public FontStyle LeftFooterFontStyle
        {
            get { return GetFontStyleForSection("LeftFooter"); }
        }
        public FontStyle CenterFooterFontStyle
        {
            get { return GetFontStyleForSection("CenterFooter"); }
        }
        public FontStyle RightFooterFontStyle
        {
            get { return GetFontStyleForSection("RightFooter"); }
        }

        /// <summary>
        /// Each get builds a new brush from the pane's font color.
        /// </summary>
        public Brush LeftHeaderFontColor
        {
            get { return GetFontColorForSection("LeftHeader"); }
        }
        public Brush CenterHeaderFontColor
        {
            get { return GetFontColorForSection("CenterHeader"); }
        }
        public Brush RightHeaderFontColor
        {
            get { return GetFontColorForSection("RightHeader"); }
        }
        public Brush LeftFooterFontColor
        {
            get { return GetFontColorForSection("LeftFooter"); }
        }
        public Brush CenterFooterFontColor
        {
            get { return GetFontColorForSection("CenterFooter"); }
        }
        public Brush RightFooterFontColor
        {
            get { return GetFontColorForSection("RightFooter"); }
        }

        public ObservableCollection<PreddefinedHF> PredefinedHFs
        {
            get { return _predefinedHFs; }
        }

        /// <summary>
        /// Executed with the pane name string, for example "LeftHeader", as its parameter; see
        /// DoChooseFontForSection.
        /// </summary>
        public ICommand ChooseFontForSection
        {
            get;
        }

        /// <summary>
        /// UpdatePredefinedHFs may write these fields directly to show which preset equals the
        /// current section without applying it.
        /// </summary>
        PreddefinedHF _selectedPredefinedHeader;
        PreddefinedHF _selectedPredefinedFooter;

        public PreddefinedHF SelectedPredefinedHeader
        {
            get { return _selectedPredefinedHeader; }
            set
            {
                // Choosing a different preset replaces the active header section for the selected
                // page; assigning the same instance does nothing.
                if (value != _selectedPredefinedHeader)
                {
                    _selectedPredefinedHeader = value;
                    RaisePropertyChanged("SelectedPredefinedHeader");
                    DoApplySelectedPredefinedHeader();
                }
            }
        }
        public PreddefinedHF SelectedPredefinedFooter
        {
            get { return _selectedPredefinedFooter; }
            set
            {
                // Choosing a different preset replaces the active footer section for the selected
                // page.
                if (value != _selectedPredefinedFooter)
                {
                    _selectedPredefinedFooter = value;
                    RaisePropertyChanged("SelectedPredefinedFooter");
                    DoApplySelectedPredefinedFooter();
                }
            }
        }

        /// <summary>
        /// Edits go straight into the active header section object, the one fetched from the model
        /// for the selected page, and only the three header previews are redrawn.
        /// </summary>
        public string LeftHeaderText
        {
            get { return _activeHeaderSection.Left; }
            set
            {
                if (value != _activeHeaderSection.Left)
                {
                    _activeHeaderSection.Left = value;
                    RaisePropertyChanged("LeftHeaderText");
                    UpdateHeaderPreviews();
                }
            }
        }
        public string CenterHeaderText
        {
            get { return _activeHeaderSection.Center; }
            set
            {
                if (value != _activeHeaderSection.Center)
                {
                    _activeHeaderSection.Center = value;
                    RaisePropertyChanged("CenterHeaderText");
                    UpdateHeaderPreviews();
                }
            }
        }
        public string RightHeaderText
        {
            get { return _activeHeaderSection.Right; }
            set
            {
                if (value != _activeHeaderSection.Right)
                {
                    _activeHeaderSection.Right = value;
                    RaisePropertyChanged("RightHeaderText");
                    UpdateHeaderPreviews();
                }
            }
        }
        /// <summary>
        /// Footer counterpart: writes into the active footer section and redraws only the footer
        /// previews.
        /// </summary>
        public string LeftFooterText
        {
            get { return _activeFooterSection.Left; }
            set
            {
                if (value != _activeFooterSection.Left)
                {
                    _activeFooterSection.Left = value;
                    RaisePropertyChanged("LeftFooterText");
                    UpdateFooterPreviews();
                }
            }
        }
        public string CenterFooterText
        {
            get { return _activeFooterSection.Center; }
            set
            {
                if (value != _activeFooterSection.Center)
                {
                    _activeFooterSection.Center = value;
                    RaisePropertyChanged("CenterFooterText");
                    UpdateFooterPreviews();
                }
            }
        }
        public string RightFooterText
        {
            get { return _activeFooterSection.Right; }
            set
            {
                if (value != _activeFooterSection.Right)
                {
                    _activeFooterSection.Right = value;
                    RaisePropertyChanged("RightFooterText");
                    UpdateFooterPreviews();
                }
            }
        }

        /// <summary>
        /// Toggling rebuilds the page selector, which may move the selection to another page and so
        /// switch the active sections.
        /// </summary>
        public bool IsFirstPageDifferent
        {
            get { return _data.HeaderFooterUI.DifferentFirst; }
            set
            {
                if (value != _data.HeaderFooterUI.DifferentFirst)
                {
                    _data.HeaderFooterUI.DifferentFirst = value;
                    RaisePropertyChanged("IsFirstPageDifferent");
                    OnChangeHFKinds();
                }
            }
        }
        /// <summary>
        /// Like IsFirstPageDifferent, a change rebuilds the page list and may reset the selected
        /// page.
        /// </summary>
        public bool IsOddEvenDifferent
        {
            get { return _data.HeaderFooterUI.DifferentOddEven; }
            set
            {
                if (value != _data.HeaderFooterUI.DifferentOddEven)
                {
                    _data.HeaderFooterUI.DifferentOddEven = value;
                    RaisePropertyChanged("IsOddEvenDifferent");
                    OnChangeHFKinds();
                }
            }
        }

        /// <summary>
        /// Stored on the model only; no preview or other property here depends on it.
        /// </summary>
        public bool IsScaleWithDoc
        {
            get { return _data.HeaderFooterUI.ScaleWithDoc; }
            set
            {
                if (value != _data.HeaderFooterUI.ScaleWithDoc)
                {
                    _data.HeaderFooterUI.ScaleWithDoc = value;
                    RaisePropertyChanged("IsScaleWithDoc");
                }
            }
        }

        public bool IsAlignWithMargins
        {
            get { return _data.HeaderFooterUI.AlignWithMargins; }
            set
            {
                if (value != _data.HeaderFooterUI.AlignWithMargins)
                {
                    _data.HeaderFooterUI.AlignWithMargins = value;
                    RaisePropertyChanged("IsAlignWithMargins");
                }
            }
        }

        /// <summary>
        /// Order matters: _data must be set before CreatePredefinedHFs reads its HeaderFooterUI,
        /// and the preset list must exist before UpdateFromModel, whose page-selector pass ends in
        /// UpdatePredefinedHFs indexing into it.
        /// </summary>
        public PageSetupHeaderFooterViewModel(PageSetupUIOptions opt)
        {
            _data = opt;
            CreatePredefinedHFs();
            UpdateFromModel(_data.HeaderFooterUI);            
            ChooseFontForSection = new DelegateCommand(arg => DoChooseFontForSection(arg));
        }

        void OnChangeHFKinds()
        {
            UpdatePagesSelector(_data.HeaderFooterUI);
        }

        /// <summary>
        /// Builds the page list from the two flags: neither gives [All], first only gives [First,
        /// Rest], odd/even only gives [Odd, Even], and both give [First, Odd, Even].
        /// </summary>
        void UpdatePagesSelector(HeaderFooterUI hf)
        {
            _hfWhichPages = new List<string>();
            if (!hf.DifferentOddEven && !hf.DifferentFirst)
            {
                _hfWhichPages.Add(LocalizersRegistry.Localize("PageSetUpDlg_AllPages"));
            }
            if (hf.DifferentFirst)
            {
                _hfWhichPages.Add(LocalizersRegistry.Localize("PageSetUpDlg_FirstPage"));
                if (!hf.DifferentOddEven)
                {
                    _hfWhichPages.Add(LocalizersRegistry.Localize("PageSetUpDlg_RestOfPages"));
                }
            }
            if (hf.DifferentOddEven)
            {
                _hfWhichPages.Add(LocalizersRegistry.Localize("PageSetUpDlg_OddPages"));
                _hfWhichPages.Add(LocalizersRegistry.Localize("PageSetUpDlg_EvenPages"));
            }
            // Keeps the current label if it is still offered; IndexOf returns -1 otherwise,
            // including the first call when nothing is selected, and Math.Max turns that into 0.
            // Example: with Even selected, clearing odd/even leaves [All], so the selection falls
            // back to All.
            int crtIdx = _hfWhichPages.IndexOf(_selectedHFPage);
            crtIdx = Math.Max(0, crtIdx);            
            var val = _hfWhichPages[crtIdx];
            RaisePropertyChanged("HFPages");
            // Writing the field bypasses the setter's equality check, so the refresh steps below
            // run even when the label did not change.
            _selectedHFPage = val;
            RaisePropertyChanged("SelectedHFPage");
            RaisePropertyChanged("IsHFPagesSelectorEnabled");
            // Unlike the SelectedHFPage setter, this path redraws previews through UpdatePreviews,
            // which covers headers and footers in one call.
            UpdateHFSections();
            UpdatePreviews();
            UpdateTexts();
            UpdatePredefinedHFs();
        }

        /// <summary>
        /// Selects the preset equal to each active section so the dropdowns show it. Writing the
        /// fields avoids the setters, which would call DoApplySelectedPredefined* and replace the
        /// section. When no preset matches, the earlier selection is left as it was.
        /// </summary>
        void UpdatePredefinedHFs()
        {
            int fidx = FindPredefinedHFIndex(_activeFooterSection);
            if (fidx > -1)
            {
                _selectedPredefinedFooter = _predefinedHFs[fidx];
                RaisePropertyChanged("SelectedPredefinedFooter");
            }

            int hidx = FindPredefinedHFIndex(_activeHeaderSection);
            if (hidx > -1)
            {
                _selectedPredefinedHeader = _predefinedHFs[hidx];
                RaisePropertyChanged("SelectedPredefinedHeader");
            }   
        }

        void UpdateHFSections()
        {
            // Both sections are looked up from the current _selectedHFPage, so that label must
            // already be assigned.
            _activeFooterSection = GetActiveFooterSection();
            _activeHeaderSection = GetActiveHeaderSection();
        }

        /// <summary>
        /// Maps the selected label to a header section: All, Rest and Odd all share OddHeader,
        /// First uses FirstHeader and Even uses EvenHeader; an unmatched label, such as null,
        /// returns null.
        /// </summary>
        HeaderFooterUISection GetActiveHeaderSection()
        {
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_AllPages"))
            {
                return _data.HeaderFooterUI.OddHeader;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_FirstPage"))
            {
                return _data.HeaderFooterUI.FirstHeader;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_RestOfPages"))
            {
                return _data.HeaderFooterUI.OddHeader;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_OddPages"))
            {
                return _data.HeaderFooterUI.OddHeader;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_EvenPages"))
            {
                return _data.HeaderFooterUI.EvenHeader;
            }

            return null;
        }

        /// <summary>
        /// Same label mapping as GetActiveHeaderSection, applied to the footer slots.
        /// </summary>
        HeaderFooterUISection GetActiveFooterSection()
        {
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_AllPages"))
            {
                return _data.HeaderFooterUI.OddFooter;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_FirstPage"))
            {
                return _data.HeaderFooterUI.FirstFooter;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_RestOfPages"))
            {
                return _data.HeaderFooterUI.OddFooter;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_OddPages"))
            {
                return _data.HeaderFooterUI.OddFooter;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_EvenPages"))
            {
                return _data.HeaderFooterUI.EvenFooter;
            }

            return null;
        }

        /// <summary>
        /// Stores val as the active section and writes it into the HeaderFooterUI slot the selected
        /// label maps to, by the same mapping as GetActiveHeaderSection; with an unmatched label
        /// only the active field changes.
        /// </summary>
        void SetActiveHeaderSection(HeaderFooterUISection val)
        {
            _activeHeaderSection = val;            
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_AllPages"))
            {
                _data.HeaderFooterUI.OddHeader = val;
                return;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_FirstPage"))
            {
                _data.HeaderFooterUI.FirstHeader = val;
                return;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_RestOfPages"))
            {
                _data.HeaderFooterUI.OddHeader = val;
                return;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_OddPages"))
            {
                _data.HeaderFooterUI.OddHeader = val;
                return;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_EvenPages"))
            {
                _data.HeaderFooterUI.EvenHeader = val;
                return;
            }
        }

        /// <summary>
        /// Footer counterpart of SetActiveHeaderSection, with the same label-to-slot mapping.
        /// </summary>
        void SetActiveFooterSection(HeaderFooterUISection val)
        {
            _activeFooterSection = val;
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_AllPages"))
            {
                _data.HeaderFooterUI.OddFooter = val;
                return;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_FirstPage"))
            {
                _data.HeaderFooterUI.FirstFooter = val;
                return;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_RestOfPages"))
            {
                _data.HeaderFooterUI.OddFooter = val;
                return;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_OddPages"))
            {
                _data.HeaderFooterUI.OddFooter = val;
                return;
            }
            if (_selectedHFPage == LocalizersRegistry.Localize("PageSetUpDlg_EvenPages"))
            {
                _data.HeaderFooterUI.EvenFooter = val;
                return;
            }
        }

        /// <summary>
        /// Renders one image per pane from the whole active section. The first argument differs per
        /// pane (0, 1, 2 here, 10, 11, 12 for footers), and the center image is requested one unit
        /// narrower than the 155 by 74 side images.
        /// </summary>
        void UpdateHeaderPreviews()
        {
            var sect = _activeHeaderSection;
            // The screen DPI is truncated to an int and used for both axes.
            int currentDPI = (int)(UIHelper.GetCurrentDPI());

            this.LeftHeaderPreview = ExcelLib.GeneratePreviewForHFSection(0, sect,
                155, 74, currentDPI, currentDPI);
            RaisePropertyChanged("LeftHeaderPreview");

            this.CenterHeaderPreview = ExcelLib.GeneratePreviewForHFSection(1, sect,
                155 - 1, 74, currentDPI, currentDPI);
            RaisePropertyChanged("CenterHeaderPreview");

            this.RightHeaderPreview = ExcelLib.GeneratePreviewForHFSection(2, sect,
                155, 74, currentDPI, currentDPI);
            RaisePropertyChanged("RightHeaderPreview");
        }

        /// <summary>
        /// Same rendering as UpdateHeaderPreviews, applied to the active footer section.
        /// </summary>
        void UpdateFooterPreviews()
        {
            var sect = _activeFooterSection;
            int currentDPI = (int)(UIHelper.GetCurrentDPI());

            this.LeftFooterPreview = ExcelLib.GeneratePreviewForHFSection(10, sect,
                155, 74, currentDPI, currentDPI);
            RaisePropertyChanged("LeftFooterPreview");

            this.CenterFooterPreview = ExcelLib.GeneratePreviewForHFSection(11, sect,
                155 - 1, 74, currentDPI, currentDPI);
            RaisePropertyChanged("CenterFooterPreview");

            this.RightFooterPreview = ExcelLib.GeneratePreviewForHFSection(12, sect,
                155, 74, currentDPI, currentDPI);
            RaisePropertyChanged("RightFooterPreview");
        }

        void UpdatePreviews()
        {
            UpdateHeaderPreviews();
            UpdateFooterPreviews();
        }

        /// <summary>
        /// Raises change events for the six text properties and for all six formatting properties
        /// of every pane, so bindings read them again after the active sections change. It does not
        /// touch the previews.
        /// </summary>
        void UpdateTexts()
        {
            string[] sections = new string[] { "LeftHeader", "LeftFooter", "CenterHeader", "CenterFooter", "RightHeader", "RightFooter" };

            RaisePropertyChanged("LeftHeaderText");
            RaisePropertyChanged("CenterHeaderText");
            RaisePropertyChanged("RightHeaderText");
            RaisePropertyChanged("LeftFooterText");
            RaisePropertyChanged("CenterFooterText");
            RaisePropertyChanged("RightFooterText");

            foreach (string sect in sections)
            {
                RaisePropertyChanged(sect + "FontFamily");
                RaisePropertyChanged(sect + "FontSize");
                RaisePropertyChanged(sect + "TextDecorations");
                RaisePropertyChanged(sect + "FontWeight");
                RaisePropertyChanged(sect + "FontStyle");
                RaisePropertyChanged(sect + "FontColor");
            }
        }

        /// <summary>
        /// Sets a Clone() of the selected preset's section as the active header for the selected
        /// page, then redraws header previews and refreshes every text and format binding.
        /// </summary>
        void DoApplySelectedPredefinedHeader()
        {
            SetActiveHeaderSection(_selectedPredefinedHeader._data.Clone());
            UpdateHeaderPreviews();
            UpdateTexts();
        }
        /// <summary>
        /// Footer counterpart of DoApplySelectedPredefinedHeader.
        /// </summary>
        void DoApplySelectedPredefinedFooter()
        {
            SetActiveFooterSection(_selectedPredefinedFooter._data.Clone());
            UpdateFooterPreviews();
            UpdateTexts();
        }

        void UpdateFromModel(HeaderFooterUI hf)
        {
            UpdatePagesSelector(hf);            
        }

        private void RaisePropertyChanged(String name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Builds the preset list: a first entry from PreddefinedHF(null), then fifteen entries of
        /// (left, center, right) texts, then each of the model's six sections that no earlier entry
        /// matches.
        /// </summary>
        void CreatePredefinedHFs()
        {
            string authorStr = string.Empty;
            // The author name comes from the main window's view model; it stays empty when the
            // data context is not an OfficeWindowViewModel or has no document.
            OfficeWindowViewModel wvm = Application.Current.MainWindow.DataContext as OfficeWindowViewModel;
            if (wvm != null && wvm.Document != null)
            {
                authorStr = wvm.Document.CurrentAuthor;
            }

            Format boldFormat = _data.HeaderFooterUI.DefaultFormat.Clone();
            if (boldFormat.Font == null)
            {
                boldFormat.Font = new ExcelLibInterop.Font();
            }
            boldFormat.Font.Bold = true;

            _predefinedHFs = new ObservableCollection<PreddefinedHF>();
            _predefinedHFs.Add(new PreddefinedHF(null));

            // Each localized string falls back to a built-in English text when the lookup returns
            // null.
            string pgstr = LocalizersRegistry.Localize("Excel_hf_prePg");
            if (pgstr == null)
            {
                pgstr = "Page &P";
            }

            string confidentialstr = LocalizersRegistry.Localize("Excel_hf_preConf");
            if (confidentialstr == null)
            {
                confidentialstr = "Confidential";
            }

            string prepbystr = LocalizersRegistry.Localize("Excel_hf_prePrep");
            if (prepbystr == null)
            {
                prepbystr = "Prepared by ???";
            }
            // "???" marks where the author name goes. Example: "Prepared by ???" with author "XY"
            // gives pos 12, part1 "Prepared by " and an empty part2 because 15 is not below the
            // length 15, so the result is "Prepared by XY". With no "???", the whole string
            // becomes just the author name.
            int pos = prepbystr.IndexOf("???");
            if (pos < 0)
            {
                prepbystr = authorStr;
            }
            else
            {
                string part1 = pos == 0 ? "" : prepbystr.Substring(0, pos);
                string part2 = pos + 3 < prepbystr.Length ? prepbystr.Substring(pos + 3) : "";
                prepbystr = part1 + authorStr + part2;
            }


            // Texts use Excel header/footer codes: &P page number, &N page count, &A sheet name,
            // &F file name, &Z file path, &D date, and &B toggles bold.
            _predefinedHFs.Add(new PreddefinedHF(null, pgstr, null));
            _predefinedHFs.Add(new PreddefinedHF(null, LocalizersRegistry.Localize("Excel_hf_prePgPgs") ?? "Page &P of &N", null));

            _predefinedHFs.Add(new PreddefinedHF(null, @"&A", null));
            _predefinedHFs.Add(new PreddefinedHF(@"&B" + confidentialstr + @"&B", "&D", pgstr));
            _predefinedHFs.Add(new PreddefinedHF(null, "&F", null));
            _predefinedHFs.Add(new PreddefinedHF(null, "&Z&F", null));

            _predefinedHFs.Add(new PreddefinedHF(null, "&A", pgstr));
            _predefinedHFs.Add(new PreddefinedHF(@"&A", @"&B" + confidentialstr + @"&B", pgstr));
            _predefinedHFs.Add(new PreddefinedHF(null, "&F", pgstr));
            _predefinedHFs.Add(new PreddefinedHF(null, "&Z&F", pgstr));


            _predefinedHFs.Add(new PreddefinedHF(null, pgstr, @"&A"));
            _predefinedHFs.Add(new PreddefinedHF(null, pgstr, "&F"));
            _predefinedHFs.Add(new PreddefinedHF(null, pgstr, "&Z&F"));
            _predefinedHFs.Add(new PreddefinedHF(authorStr, pgstr, "&D"));
            _predefinedHFs.Add(new PreddefinedHF(null, prepbystr, pgstr));

            // Each model section with no matching entry is appended so the dropdowns can show it.
            // Each check runs after the previous append, so two equal sections add only one entry.
            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.FirstHeader))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.FirstHeader));
            }
            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.OddHeader))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.OddHeader));
            }
            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.EvenHeader))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.EvenHeader));
            }
            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.FirstFooter))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.FirstFooter));
            }
            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.OddFooter))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.OddFooter));
            }
            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.EvenFooter))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.EvenFooter));
            }
        }

        /// <summary>
        /// Linear search using PreddefinedHF.eq; returns the first matching index, or -1 when none
        /// matches.
        /// </summary>
        int FindPredefinedHFIndex(HeaderFooterUISection el)
        {
            for (int i = 0; i < _predefinedHFs.Count; ++i)
            {
                if (_predefinedHFs[i].eq(el))
                {
                    return i;
                }
            }
            return -1;
        }

        #region Format related

        /// <summary>
        /// Picks the Format of the named pane from the active section, fetched again for the
        /// selected page on each call. An unknown name returns null, and the getters below turn
        /// that into their defaults.
        /// </summary>
        Format GetFormatForSection(string nm)
        {
            Format activeFormat = null;
            switch (nm)
            {
                case "LeftHeader":
                    activeFormat = GetActiveHeaderSection().LeftFormat;
                    break;
                case "CenterHeader":
                    activeFormat = GetActiveHeaderSection().CenterFormat;
                    break;
                case "RightHeader":
                    activeFormat = GetActiveHeaderSection().RightFormat;
                    break;
                case "LeftFooter":
                    activeFormat = GetActiveFooterSection().LeftFormat;
                    break;
                case "CenterFooter":
                    activeFormat = GetActiveFooterSection().CenterFormat;
                    break;
                case "RightFooter":
                    activeFormat = GetActiveFooterSection().RightFormat;
                    break;
            }
            return activeFormat;
        }

        /// <summary>
        /// A missing or empty font name falls back to "Calibri".
        /// </summary>
        string GetFontFamilyForSection(string v)
        {
            Format activeFormat = GetFormatForSection(v);
            if (!string.IsNullOrEmpty(activeFormat?.Font?.Name))
            {
                return activeFormat?.Font?.Name;
            }
            return "Calibri";
        }

        double GetFontSizeForSection(string v)
        {
            // Converts the point size to device-independent pixels at 96 per inch; the 11 pt
            // default gives 11 * 96 / 72 ≈ 14.67.
            double val = GetFormatForSection(v)?.Font?.Size ?? 11.0;
            return val * 96 / 72;// ToPixels
        }

        TextDecorationCollection GetTextDecorationsForSection(string v)
        {
            Format activeFormat = GetFormatForSection(v);
            TextDecorationCollection dec = new TextDecorationCollection();
            // Single and double underline both map to the same single underline decoration.
            if (activeFormat?.Font?.Underline == true || activeFormat?.Font?.DoubleUnderline == true)
            {
                dec.Add(TextDecorations.Underline);
            }
            if(activeFormat?.Font?.Strikethrough == true)
            {
                dec.Add(TextDecorations.Strikethrough);
            }
            return dec;
        }

        FontWeight GetFontWeightForSection(string v)
        {
            // A missing format, font or bold value counts as not bold.
            var fontBold = GetFormatForSection(v)?.Font?.Bold ?? false;
            return fontBold ? FontWeights.Bold : FontWeights.Normal;
        }

        FontStyle GetFontStyleForSection(string v)
        {
            var fontItalic = GetFormatForSection(v)?.Font?.Italic ?? false;
            return fontItalic ? FontStyles.Italic : FontStyles.Normal;
        }

        Brush GetFontColorForSection(string v)
        {
            // A missing font or color falls back to black.
            var fontColor = GetFormatForSection(v)?.Font?.Color ?? Colors.Black;
            return new SolidColorBrush(fontColor);
        }

        /// <summary>
        /// Runs the font dialog on a Clone() of the pane's format; a null or unknown pane name
        /// yields no format, and nothing happens.
        /// </summary>
        void DoChooseFontForSection(object param)
        {
            var hfSection = param as string;
            
            var activeFormat = GetFormatForSection(hfSection);
            if (activeFormat != null)
            {
                var dlg = new StandaloneFontFormatDialog();
                var format = activeFormat.Clone();
                format.Font ??= new Font(); // the dialog edits this font in place
                dlg.DataContext = new FontControlViewModel(format, false);
                // Only on OK is the dialog's font assigned to the pane's format on the active
                // section; on cancel nothing is written back to the section.
                if (dlg.ShowDialog() == true)
                {
                    switch (hfSection)
                    {
                        case "LeftHeader":
                            GetActiveHeaderSection().LeftFormat.Font = format.Font;
                            break;
                        case "CenterHeader":
                            GetActiveHeaderSection().CenterFormat.Font = format.Font;
                            break;
                        case "RightHeader":
                            GetActiveHeaderSection().RightFormat.Font = format.Font;
                            break;
                        case "LeftFooter":
                            GetActiveFooterSection().LeftFormat.Font = format.Font;
                            break;
                        case "CenterFooter":
                            GetActiveFooterSection().CenterFormat.Font = format.Font;
                            break;
                        case "RightFooter":
                            GetActiveFooterSection().RightFormat.Font = format.Font;
                            break;
                    }

                    // Refreshes only this pane's six formatting properties, then redraws both
                    // header and footer previews.
                    RaisePropertyChanged(hfSection + "FontFamily");
                    RaisePropertyChanged(hfSection + "FontSize");
                    RaisePropertyChanged(hfSection + "TextDecorations");
                    RaisePropertyChanged(hfSection + "FontWeight");
                    RaisePropertyChanged(hfSection + "FontStyle");
                    RaisePropertyChanged(hfSection + "FontColor");

                    this.UpdatePreviews();
                }
            }
        }

        #endregion Format related

    }
}
