/*
 * Keeps the fill pattern of the current selection in bindable form and applies fill-color commands
 * to the selection. Selection events call UpdateFromModel, which loads the selection's Pattern, or
 * an empty one, through Set. DoSetFillColor changes Type and ForeColor on this object, and Apply
 * then sends the whole Data through ExcelLib.ApplySelectionFormat. Initialize must run first: it
 * creates the weak parent reference that ParentIsReady, and so CanExecute, reads. CanExecute is
 * internal because the font view model also calls it whenever the font's own availability flips.
 */
using ExcelLibInterop;
using Spreadsheet.EventSources;
using System;
using System.Windows.Input;
using System.Windows.Media;
using ExcelApp;
using Spreadsheet.ViewModels;


namespace Spreadsheet.ViewModels
{
    public class PatternFormatRibbonViewModel : BindablePatternFormat
    {
        Color _last_used_cell_color = Colors.Yellow;
        public bool CanChangeCellColor
        {
            get
            {
                return CanExecute();
            }
        }

        public Color LastUsedCellColor
        {
            get
            {
                return _last_used_cell_color;
            }
            set
            {
                if (value != _last_used_cell_color)
                {
                    _last_used_cell_color = value;
                    OnPropertyChanged("LastUsedCellColor");
                }
            }
        }

        public void Initialize(ExcelViewModel parent)
        {
            // The base class is initialized before this class subscribes to events. Shutdown
            // reverses this order, running base.Shutdown last.
            base.Initialize(parent);
            GlobalControlEvents.SelectionDidChange += this.OnSelectionChanged;
            GlobalControlEvents.SelectionChanged += this.OnSelectionChanged;
            GlobalControlEvents.BrowseForArgFinished += this.OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted += this.OnBrowseForArgStarted;            
            //weak reference to the parent view model
            rootViewModel = new WeakReference(parent, false);
        }

        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionDidChange -= this.OnSelectionChanged;
            GlobalControlEvents.SelectionChanged -= this.OnSelectionChanged;
            GlobalControlEvents.BrowseForArgFinished -= this.OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted -= this.OnBrowseForArgStarted;
            // After Target is cleared, ParentIsReady returns false, so the fill command is
            // disabled.
            rootViewModel.Target = null;
            base.Shutdown(parent);
        }

        public void UpdateFromModel()
        {
            Pattern pat = null;
            Format fmt = null;
            if (ExcelLib.GetSelectionFormat(out fmt))
                pat = fmt.Pattern;
            // When the selection format cannot be read or has no pattern, an empty Pattern is
            // loaded instead.
            if (pat == null)
            {
                pat = new Pattern();
            }
            this.Set(pat);
        }

        public void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (args.Changed)
                UpdateFromModel();
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecute();
        }

        internal void DoSetFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            Color backgroundColor = (Color)e.Parameter;
            // Transparent is the value that AutomaticBGColor returns, so choosing "automatic"
            // removes the fill: the type becomes none and the fore color white. Any other color
            // makes a solid fill, so Colors.Yellow gives eSolid with a yellow fore color.
            if (backgroundColor == Colors.Transparent)
            {
                // clear formats
                this.Type = EPatternType.eNone;
                this.ForeColor = Colors.White;
            }
            else
            {
                // put color
                this.Type = EPatternType.eSolid;
                this.ForeColor = backgroundColor;
            }

            Apply();
        }

        protected bool ParentIsReady()
        {
            // There is no null check on rootViewModel, so this requires Initialize to have run.
            ExcelViewModel root = this.rootViewModel.Target as ExcelViewModel;
            return root != null && root.CanExecuteCommands();
        }

        protected void Apply()
        {
            Format fmt = new Format();
            fmt.Pattern = this.Data;
            ExcelLib.ApplySelectionFormat(fmt);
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

        private bool oldCanExecute;
        private bool inBrowseForArgs;
        private WeakReference rootViewModel;

        internal bool CanExecute()
        {
            // Unlike the font view model, this test also requires that the formula box is not
            // being edited.
            bool b = !ViewModelsFactory.DocumentViewModel.IsInLongOperation &&
               !inBrowseForArgs &&
                ParentIsReady() &&
                ExcelLib.CanApplyCellFormat() &&
                 !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited;

            // Notifies only when the cached result flips; the cache starts at false.
            if (oldCanExecute != b)
            {
                oldCanExecute = b;
                OnPropertyChanged("CanChangeCellColor");
            }
            return oldCanExecute;
        }

        /// <summary>
        /// A background color for automatic mode.
        /// As the X application.
        /// </summary>
        public Color AutomaticBGColor
        {
            get
            {
                return Colors.Transparent;
            }
        }
    }
}
