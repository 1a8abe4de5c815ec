/*
 * Mirrors the font of the current selection into bindable ribbon properties and turns ribbon font
 * commands into changes on the selection. Selection events call UpdateFromModel, and a formula-box
 * font change calls SetFontData; either path replaces Data and raises notifications for the
 * derived display properties. In the other direction, each command handler builds a new Font with
 * only the changed field set. ApplyFont sends that Font through ExcelLib.ApplySelectionFormat and
 * re-reads the selection when the call succeeds. Initialize subscribes to events and stores the
 * weak parent reference that ParentIsReady reads; Shutdown undoes both. CanExecute gates the
 * commands and also makes the pattern view model re-evaluate.
 */
using ExcelLibInterop;
using MSAppNS;
using Spreadsheet.EventSources;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ExcelApp;
using Spreadsheet.ViewModels;
using SelectionChangedEventArgs = Spreadsheet.EventSources.SelectionChangedEventArgs;


namespace Spreadsheet.ViewModels
{
   public class FontFormatRibbonViewModel : BindableFontFormatBase
    {
        /// <summary>
        /// When true, every internal data change reported by the base pushes the whole Data to the
        /// selection through Apply.
        /// </summary>
        bool autoApply = true;
        private bool oldCanExecute;
        /// <summary>
        /// Holds the parent without keeping it alive. It is created in Initialize and its Target is
        /// cleared in Shutdown.
        /// </summary>
        private WeakReference rootViewModel;
        private bool inBrowseForArgs;
        private DelegateCommand apply_font_name_command;
        string lastUsedUnderlineCommandId = "Underline";
        Color _last_used_font_color = Colors.Red;

        public ICommand ApplyFontNameCommand
        {
            get
            {
                // Built lazily on first read, and the same instance is returned afterwards. Its
                // can-execute check ignores the argument and uses the shared CanExecute.
                return apply_font_name_command ??
                    (apply_font_name_command = new DelegateCommand(
                      arg => DoApplyFontName(arg as string),
                      arg => CanApplyFontName(arg)));
            }
        }

        public TextDecorationCollection TextDecorations
        {
            get
            {
                // A new collection is built on every read. If both Underline and StrikeThrough are
                // set, it holds two decorations. DoubleUnderline adds nothing here.
                TextDecorationCollection col = new TextDecorationCollection();
                if (this.Underline)
                    col.Add(System.Windows.TextDecorations.Underline);
                if (this.StrikeThrough)
                    col.Add(System.Windows.TextDecorations.Strikethrough);
                return col;
            }
        }

        /// <summary>
        /// fontsize in points
        /// </summary>
        public double FontSizeRibbon
        {
            get
            {
                // A font with no size reads as 0.
                return data.Size ?? 0;
            }
            set
            {
                // A value of zero or less is ignored, and so is a value within 0.0001 of the
                // current size. The notification below still fires, so a bound control re-reads
                // the actual size. An accepted value runs the SetFontSize command rather than
                // changing data here.
                if (value > 0)
                {
                    if (Math.Abs(this.FontSizeRibbon - value) > 0.0001)
                    {
                        ExcelCommands.SetFontSize.Execute(value, null);
                    }
                }
                OnPropertyChanged("FontSizeRibbon");
            }
        }
        /// <summary>
        /// A text color for automatic mode.
        /// As the X application.
        /// </summary>
        public Color AutomaticTextColor
        {
            get
            {
                // Color's alpha channel keeps its default of 0, so the result is fully transparent
                // black.
                Color transparent = new Color();
                transparent.R = 0;
                transparent.B = 0;
                transparent.G = 0;
                return transparent;
            }
        }
        /// <summary>
        /// Last used font color button BG color
        /// </summary>
        public Color LastUsedFontColor
        {
            get
            {
                return _last_used_font_color;
            }
            set
            {
                if (value != _last_used_font_color)
                {
                    _last_used_font_color = value;
                    OnPropertyChanged("LastUsedFontColor");
                }
            }
        }
        public string RibbonFontName
        {
            get
            {
                return this.FontName;
            }
            set
            {
                // Writes the name straight into data, then notifies FontName, FontNameOrDefault
                // and this property so that every binding that shows the name refreshes.
                if (value != this.FontName)
                {
                    data.Name = value;
                    OnPropertyChanged("FontName");
                    OnPropertyChanged("FontNameOrDefault");
                    OnPropertyChanged("RibbonFontName");
                }
            }
        }

        public bool DoubleOrSingleUnderline
        {
            get
            {
                // The underline split button reflects whichever variant was used last. After
                // DoToggleDoubleUnderline sets the id to "DoubleUnderline", this returns
                // DoubleUnderline instead of Underline.
                if (lastUsedUnderlineCommandId == "Underline")
                    return this.Underline;
                return this.DoubleUnderline;
            }
            set
            {
                // The assigned value is discarded. The setter only re-raises the notification, so
                // a two-way binding snaps back to the real state.
                OnPropertyChanged("DoubleOrSingleUnderline");
            }
        }

        public bool IsUnderline
        {
            get
            {
                return this.Underline;
            }
            // Empty setter: values written by a binding are dropped, and the getter always
            // reflects the font data.
            set
            {
            }
        }

        public bool IsDoubleUnderline
        {
            get
            {
                return this.DoubleUnderline;
            }
            set
            {
            }
        }

        public string LastUsedUnderlineCommandId
        {
            get
            {
                return lastUsedUnderlineCommandId;
            }
            set
            {
                if (value != lastUsedUnderlineCommandId)
                {
                    lastUsedUnderlineCommandId = value;
                    OnPropertyChanged("LastUsedUnderlineCommandId");
                }
            }
        }

        public double DisplayFontSize
        {
            get
            {
                // Converts points to pixels at 96 per inch and scales by zoom. For a Zoom of 1, 12
                // points gives 12 × 96 / 72 = 16 pixels; for a Zoom of 1.5 the result is 24.
                return FontSizeD * ViewModelsFactory.ZoomViewModel.Zoom * 96 / 72.0;
            }
        }

        /// <summary>
        /// Is the command that can change the text color available (one or more cells are selected).
        /// </summary>
        public bool CanChangeTextColor
        {
            get
            {
                // All four CanChange properties share CanExecute, so they always report the same
                // value and flip together.
                return CanExecute();
            }
        }

        /// <summary>
        /// Is the command that can change the underline state available (one or more cells are selected).
        /// </summary>
        public bool CanChangeUnderline
        {
            get
            {
                return CanExecute();
            }
        }

        /// <summary>
        /// Is the command that can change the font size available (one or more cells are selected).
        /// </summary>
        public bool CanChangeFontSize
        {
            get
            {
                return CanExecute();
            }
        }

        /// <summary>
        /// Is the command that can change the font name available (one or more cells are selected).
        /// </summary>
        public bool CanChangeFontName
        {
            get
            {
                return CanExecute();
            }
        }

        string selectedFontSizeItem;
        public string SelectedFontSizeItem
        {
            get
            {
                return selectedFontSizeItem;
            }
            set
            {
                if (value != selectedFontSizeItem)
                {
                    selectedFontSizeItem = value;
                    OnPropertyChanged("SelectedFontSizeItem");
                }
            }
        }

        public void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (args.Changed)
                UpdateFromModel();
        }

        public void UpdateFromModel()
        {
            Font fnt = null;
            Format fmt;
            // If the selection format cannot be read, fnt stays null and SetFontData substitutes
            // an empty Font.
            if (ExcelLib.GetSelectionFormat(out fmt))
                fnt = fmt.Font;
            SetFontData(fnt);
        }

        public void SetFontData(Font fnt)
        {
            if (fnt == null)
            {
                fnt = new Font();
            }
            this.Data = fnt;

            // The size is formatted with no decimals and looked up in FontSizes. A size of 12
            // gives "12". A size missing from the list, or 0 when there is no size, makes Find
            // return null, so no list item is selected.
            string shownValue = string.Format("{0:0}", FontSizeRibbon);
            SelectedFontSizeItem = FontSizes.Find(v => v == shownValue);

            //Text displays
            OnPropertyChanged("RibbonFontName");
            OnPropertyChanged("FontSizeRibbon");
            OnPropertyChanged("DisplayFontSize");
            OnPropertyChanged("FontSizeD");
            OnPropertyChanged("SelectedFontSizeItem");
            OnPropertyChanged("DoubleOrSingleUnderline");
            OnPropertyChanged("IsUnderline");
            OnPropertyChanged("IsDoubleUnderline");
            OnPropertyChanged("TextDecorations");
            OnPropertyChanged("Bold");
            OnPropertyChanged("Italic");
        }

        internal void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionDidChange -= OnSelectionChanged;
            GlobalControlEvents.SelectionChanged -= OnSelectionChanged;

            ViewModelsFactory.ZoomViewModel.PropertyChanged -= new PropertyChangedEventHandler(OnZoomViewModelPropertyChange);

            GlobalControlEvents.BrowseForArgFinished -= this.OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted -= this.OnBrowseForArgStarted;

            GlobalControlEvents.FormulaBoxSelectedFontChanged -= this.OnFormulaBoxSelectedFontChanged;

            // After this, ParentIsReady returns false, so every command reports that it cannot
            // execute.
            rootViewModel.Target = null;
        }

        internal void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionDidChange += this.OnSelectionChanged;
            GlobalControlEvents.SelectionChanged += this.OnSelectionChanged;

            // The displayed size depends on zoom, so each zoom property change re-raises
            // DisplayFontSize.
            ViewModelsFactory.ZoomViewModel.PropertyChanged += new PropertyChangedEventHandler(OnZoomViewModelPropertyChange);

            GlobalControlEvents.BrowseForArgFinished += this.OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted += this.OnBrowseForArgStarted;

            GlobalControlEvents.FormulaBoxSelectedFontChanged += this.OnFormulaBoxSelectedFontChanged;

            rootViewModel = new WeakReference(parent, false);
        }

        private void OnFormulaBoxSelectedFontChanged(object sender, FormulaBoxSelectedFontChangedEventArgs e)
        {
            SetFontData(e.Font);
        }

        protected bool ParentIsReady()
        {
            // The ?. guards the case where Initialize never ran. An uninitialized instance, or one
            // whose parent has been collected, reports that it is not ready.
            ExcelViewModel root = this.rootViewModel?.Target as ExcelViewModel;
            return root != null && root.CanExecuteCommands();
        }

        protected override void OnInternalDataChanged()
        {
            base.OnInternalDataChanged();
            // Apply sends the whole Data. ApplyFont, by contrast, sends a Font with only one field
            // set.
            if (this.autoApply)
                this.Apply();
        }

        protected void Apply()
        {
            Format fmt = new Format();
            fmt.Font = this.Data;
            ExcelLib.ApplySelectionFormat(fmt);
        }

        private void OnZoomViewModelPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("DisplayFontSize");
        }

        internal void DoSetFontSizeIndex(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed int of 0 or more. The string at that index in
            // FontSizes is parsed as an integer size.
            if (e.Parameter is int && (int)e.Parameter >= 0)
            {
                Font fnt = new Font();
                fnt.Size = int.Parse(FontSizes[(int)e.Parameter]);
                ApplyFont(fnt);
            }
        }

        private void ApplyFont(Font fnt)
        {
            Format fmt = new Format();
            fmt.Font = fnt;
            // The font is re-read only on success, so a failed apply leaves the ribbon showing the
            // previous state.
            if (ExcelLib.ApplySelectionFormat(fmt))
            {
                this.UpdateFromModel();
            }
        }

        internal void DoSetFontColor(object sender, ExecutedRoutedEventArgs e)
        {
            Font fnt = new Font();
            // The parameter must be a boxed Color; the cast rejects anything else.
            fnt.Color = (Color)e.Parameter;
            ApplyFont(fnt);
        }

        internal void DoSetFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                // The parameter is turned into text and parsed as a double. A size within 0.0001
                // of the current one is not re-applied.
                double sz = double.Parse(e.Parameter.ToString());
                if (Math.Abs(FontSizeRibbon - sz) > 0.0001)
                {
                    Font fnt = new Font();
                    fnt.Size = sz;
                    ApplyFont(fnt);
                }
            }
        }

        internal void DoSetFontName(object sender, ExecutedRoutedEventArgs e)
        {
            Font fnt = new Font();
            fnt.Name = e.Parameter as string;
            ApplyFont(fnt);
        }

        internal void DoDecreaseFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            Font fnt = new Font();
            fnt.Size = GetPreviousFontSize(FontSizeD);
            ApplyFont(fnt);
        }

        internal void DoIncreaseFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            Font fnt = new Font();
            fnt.Size = GetNextFontSize(FontSizeD);
            ApplyFont(fnt);
        }

        internal void DoToggleDoubleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            // The id is set before applying, so the refresh in ApplyFont already reports the
            // double state through DoubleOrSingleUnderline.
            LastUsedUnderlineCommandId = "DoubleUnderline";
            Font fnt = new Font();
            // The toggle is based on the state this view model currently shows, which the last
            // UpdateFromModel or SetFontData put there.
            fnt.DoubleUnderline = !this.DoubleUnderline;
            ApplyFont(fnt);
        }

        internal void DoToggleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            LastUsedUnderlineCommandId = "Underline";
            Font fnt = new Font();
            fnt.Underline = !this.Underline;
            ApplyFont(fnt);
        }

        internal void DoToggleBold(object sender, ExecutedRoutedEventArgs e)
        {
            Font fnt = new Font();
            fnt.Bold = !this.Bold;
            ApplyFont(fnt);
        }

        internal void DoToggleStrikethrough(object sender, ExecutedRoutedEventArgs e)
        {
            Font fnt = new Font();
            fnt.Strikethrough = !this.StrikeThrough;
            ApplyFont(fnt);
        }

        internal void DoToggleItalic(object sender, ExecutedRoutedEventArgs e)
        {
            Font fnt = new Font();
            fnt.Italic = !this.Italic;
            ApplyFont(fnt);
        }

        private bool CanExecute()
        {
            bool b = !ViewModelsFactory.DocumentViewModel.IsInLongOperation &&
              !inBrowseForArgs &&
              ParentIsReady() &&
              ExcelLib.CanApplyCellFormat();

            // On a flip, this raises all four availability properties and makes the pattern view
            // model recompute its own state, so the fill color button updates together with the
            // font buttons.
            if (oldCanExecute != b)
            {
                oldCanExecute = b;
                OnPropertyChanged("CanChangeTextColor");
                OnPropertyChanged("CanChangeUnderline");
                OnPropertyChanged("CanChangeFontName");
                OnPropertyChanged("CanChangeFontSize");
                // The font's own test does not check whether the formula box is being edited, but
                // the pattern view model's CanExecute does.
                ViewModelsFactory.PatternViewModel.CanExecute();
            }
            return oldCanExecute;
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecute();
        }

        private void OnBrowseForArgStarted(object sender, EventArgs e)
        {
            inBrowseForArgs = true;
            CanExecute();
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            inBrowseForArgs = false;
            CanExecute();
        }

        private bool CanApplyFontName(object arg)
        {
            return this.CanExecute();
        }

        private void DoApplyFontName(string font)
        {
            Font fnt = new Font();
            fnt.Name = font;
            ApplyFont(fnt);
        }

        internal double GetPreviousFontSize(double v)
        {
            // If the first listed size is already at or above v, this first entry is returned.
            var res = FontSizesF[0];
            foreach (float f in FontSizesF)
            {
                // The loop stops at the first size at or above v and keeps the last one before it.
                // For an ascending list 8, 9, 10, 11, 12: v = 11 gives 10, v = 10.5 gives 10, and
                // v = 8 gives 8.
                if (f >= v)
                    break;
                res = f;
            }
            return res;
        }

        internal double GetNextFontSize(double v)
        {
            // If no listed size is greater than v, this last entry is returned.
            var res = FontSizesF[this.FontSizesF.Count - 1];
            foreach (float f in FontSizesF)
            {
                // The loop takes the first size strictly greater than v. With 8, 9, 10, 11, 12: v
                // = 11 gives 12, v = 10.5 gives 11, and v = 12 gives 12.
                if (f > v)
                {
                    res = f;
                    break;
                }
            }
            return res;
        }
    }
}
