/*
 * Drives the pivot table style side bar: a grouped gallery of 84 style entries, checkbox options,
 * and commands for subtotals and grand totals on the selected pivot table. Three data objects
 * (style, grand totals and subtotals) hold the current state. UpdateFromModel replaces them, and
 * each user change mutates one of them in place and sends it to ExcelLib. Gallery thumbnails are
 * refreshed through UpdatePreview, which compares the state against clones of the last previewed
 * state and re-renders only when they differ. The HasXxx flags are derived from the totals objects
 * and re-raised by name after each change.
 */
using CommonServiceLocator;
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    public class PivotStyleViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null when the model's style name matches no gallery entry.
        /// </summary>
        PivotTableStyleItemDescription selected_style = null;
        public ObservableCollection<PivotTableStyleItemDescription> TableStyles { get; set; }
        public ICollectionView CollectionView { get; set; }

        PivotStyleUIData original_style_data = new PivotStyleUIData();
        PivotGrandTotalsUIData original_grand_totals_data = new PivotGrandTotalsUIData();
        PivotSubtotalsUIData original_sub_totals_data = new PivotSubtotalsUIData();

        /// <summary>
        /// Clones of the state last pushed to the gallery entries. UpdatePreview compares against
        /// them to skip redundant re-renders.
        /// </summary>
        PivotStyleUIData last_preview_style_data = new PivotStyleUIData();
        PivotGrandTotalsUIData last_preview_grand_totals_data = new PivotGrandTotalsUIData();
        PivotSubtotalsUIData last_preview_sub_totals_data = new PivotSubtotalsUIData();
        DelegateCommand hide_subtotals;
        DelegateCommand set_subtotals;
        DelegateCommand hide_grand_totals;
        DelegateCommand set_all_grand_totals;
        DelegateCommand set_row_grand_totals;
        DelegateCommand set_col_grand_totals;

        public PivotStyleViewModel()
        {
            TableStyles = new ObservableCollection<PivotTableStyleItemDescription>();

            // Builds 28 entries per group: light (group 0), medium (1) and dark (2). The entry
            // class turns light index 0 into the "none" style and numbers the other groups from 1,
            // so medium ix=0 becomes PivotStyleMedium1 while light ix=1 becomes PivotStyleLight1.
            for (int ix = 0; ix < 28; ix++)
                TableStyles.Add(new PivotTableStyleItemDescription("Label_LightTableStyles", 0, "PivotStyleLight{0}", ix, original_style_data));
            for (int ix = 0; ix < 28; ix++)
                TableStyles.Add(new PivotTableStyleItemDescription("Label_MediumTableStyles", 1, "PivotStyleMedium{0}", ix, original_style_data));
            for (int ix = 0; ix < 28; ix++)
                TableStyles.Add(new PivotTableStyleItemDescription("Label_DarkTableStyles", 2, "PivotStyleDark{0}", ix, original_style_data));

            // Groups the default view by the localized Group string, so the gallery shows light,
            // medium and dark sections.
            CollectionView = CollectionViewSource.GetDefaultView(TableStyles);
            CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            // SetSubtotals parses its command parameter as a bool meaning "on top". The
            // grand-total handlers ignore their argument.
            hide_subtotals = new DelegateCommand(arg => DoHideSubtotals());
            set_subtotals = new DelegateCommand(arg => DoSetSubtotals(arg));

            hide_grand_totals = new DelegateCommand(arg => DoHideGrandTotals(arg));
            set_all_grand_totals = new DelegateCommand(arg => DoSetAllGrandTotals(arg));
            set_row_grand_totals = new DelegateCommand(arg => DoSetGrandTotalsByRows(arg));
            set_col_grand_totals = new DelegateCommand(arg => DoSetGrandTotalsByCols(arg));
        }

        #region Commands
        public ICommand HideSubtotalsCommand
        {
            get { return hide_subtotals; }
        }

        public ICommand SetSubtotalsCommand
        {
            get { return set_subtotals; }
        }

        public ICommand HideGrandTotalsCommand
        {
            get { return hide_grand_totals; }
        }

        public ICommand SetAllGrandTotalsCommand
        {
            get { return set_all_grand_totals; }
        }

        public ICommand SetGrandTotalsByRowsCommand
        {
            get { return set_row_grand_totals; }
        }

        public ICommand SetGrandTotalsByColumnsCommand
        {
            get { return set_col_grand_totals; }
        }
        #endregion
        /// <summary>
        /// The HasSubtotals and HasGrandTotals setters ignore assigned values, and state changes
        /// only through the commands, which re-raise these names. For any combination of Show and
        /// OnTop, exactly one of the three subtotal flags is true.
        /// </summary>
        public bool HasSubtotalsNone
        {
            get
            {
                return !original_sub_totals_data.Show;
            }

            set { }
        }

        public bool HasSubtotalsTop
        {
            get
            {
                return original_sub_totals_data.Show && original_sub_totals_data.OnTop;
            }

            set { }
        }
        public bool HasSubtotalsBottom
        {
            get
            {
                return original_sub_totals_data.Show && !original_sub_totals_data.OnTop;
            }

            set { }
        }
        /// <summary>
        /// For any combination of OnCols and OnRows, exactly one of the four grand-total flags is
        /// true: none (F,F), all (T,T), rows (F,T) or columns (T,F).
        /// </summary>
        public bool HasGrandTotalsNone
        {
            get
            {
                return !original_grand_totals_data.OnCols && !original_grand_totals_data.OnRows;
            }

            set { }
        }

        public bool HasGrandTotalsAll
        {
            get
            {
                return original_grand_totals_data.OnCols && original_grand_totals_data.OnRows;
            }

            set { }
        }
        public bool HasGrandTotalsRows
        {
            get
            {
                return !original_grand_totals_data.OnCols && original_grand_totals_data.OnRows;
            }

            set { }
        }
        public bool HasGrandTotalsColumns
        {
            get
            {
                return original_grand_totals_data.OnCols && !original_grand_totals_data.OnRows;
            }

            set { }
        }
        

        /// <summary>
        /// A null selection writes nothing to the model. A real selection stores the style name and
        /// applies it with ApplyChanges(false), so the thumbnails are not re-rendered.
        /// </summary>
        public PivotTableStyleItemDescription SelectedStyle
        {
            get
            {
                return selected_style;
            }

            set
            {
                if (value != selected_style)
                {
                    selected_style = value;
                    RaisePropertyChanged("SelectedStyle");


                    if (selected_style != null)
                    {
                        original_style_data.StyleName = selected_style.InternalName;
                        ApplyChanges(false);
                    }
                }
            }
        }

        public bool ShowRowHeaders
        {
            get
            {
                return original_style_data.ShowRowHeaders;
            }
            set
            {
                // Compares against the getter, so the model is written only on a real change. The
                // preview is refreshed because these options are part of the data each thumbnail
                // is rendered from.
                if (value != ShowRowHeaders)
                {
                    original_style_data.ShowRowHeaders = value;
                    RaisePropertyChanged("ShowRowHeaders");

                    ApplyChanges(true);
                }
            }
        }

        public bool ShowColHeaders
        {
            get
            {
                return original_style_data.ShowColHeaders;
            }
            set
            {
                if (value != ShowColHeaders)
                {
                    original_style_data.ShowColHeaders = value;
                        RaisePropertyChanged("ShowColHeaders");

                        ApplyChanges(true);
                    }
            }
        }

        public bool BandedRows
        {
            get
            {
                return original_style_data.BandedRows;
            }
            set
            {
                if (value != BandedRows)
                {
                    original_style_data.BandedRows = value;
                    
                        RaisePropertyChanged("BandedRows");

                        ApplyChanges(true);
                    }
            }
        }

        public bool BandedCols
        {
            get
            {
                return original_style_data.BandedCols;
            }
            set
            {
                if (value != BandedCols)
                {
                    original_style_data.BandedCols = value;

                        RaisePropertyChanged("BandedCols");

                        ApplyChanges(true);
                    }
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// Null arguments are replaced with fresh default objects, so the getters and commands in
        /// this class never dereference a null backing object.
        /// </summary>
        internal void UpdateFromModel(PivotStyleUIData data, PivotGrandTotalsUIData pivotGrandTotalsUIData, PivotSubtotalsUIData pivotSubtotalsUIData)
        {
            if (data != null)
                original_style_data = data;
            else
                original_style_data = new PivotStyleUIData();

            if (pivotGrandTotalsUIData != null)
                original_grand_totals_data = pivotGrandTotalsUIData;
            else
                original_grand_totals_data = new PivotGrandTotalsUIData();

            if (pivotSubtotalsUIData != null)
                original_sub_totals_data = pivotSubtotalsUIData;
            else
                original_sub_totals_data = new PivotSubtotalsUIData();

            // Reset before the search, so a style name absent from the gallery leaves nothing
            // selected. The field is assigned directly to bypass the setter, which would push the
            // style back to ExcelLib.
            selected_style = null;

            foreach (var item in TableStyles)
            {
                if (item.InternalName == original_style_data.StyleName)
                {
                    selected_style = item;
                    break;
                }
            }

            // Raises every bound property, because all three backing objects may have been
            // swapped.
            RaisePropertyChanged("SelectedStyle");
            RaisePropertyChanged("BandedCols");
            RaisePropertyChanged("BandedRows");
            RaisePropertyChanged("ShowColHeaders");
            RaisePropertyChanged("ShowRowHeaders");
            
            RaisePropertyChanged("HasGrandTotalsAll");
            RaisePropertyChanged("HasGrandTotalsNone");
            RaisePropertyChanged("HasGrandTotalsRows");
            RaisePropertyChanged("HasGrandTotalsColumns");
            RaisePropertyChanged("HasSubtotalsBottom");
            RaisePropertyChanged("HasSubtotalsTop");
            RaisePropertyChanged("HasSubtotalsNone");

            // Re-renders the thumbnails only if the new state differs from the last previewed
            // snapshot.
            UpdatePreview();
        }


        /// <summary>
        /// Sends the whole style object to ExcelLib. Totals changes go through their own ExcelLib
        /// calls instead.
        /// </summary>
        void ApplyChanges(bool update_preview)
        {
            ExcelLib.SetSelectedPivotStyleData(original_style_data);
            if (update_preview)
                UpdatePreview();
        }

        void UpdatePreview()
        {
            // Any one of the three objects differing from its snapshot triggers a refresh of every
            // gallery entry.
            if (!last_preview_style_data.Equals(original_style_data) 
                || !last_preview_grand_totals_data.Equals(original_grand_totals_data)
                || !last_preview_sub_totals_data.Equals(original_sub_totals_data))
            {
                // Clones are stored rather than references, because the originals are mutated in
                // place. A kept reference would always compare equal to itself.
                last_preview_style_data = original_style_data.Clone();
                last_preview_grand_totals_data = original_grand_totals_data.Clone();
                last_preview_sub_totals_data = original_sub_totals_data.Clone();

                // Passes the live objects, so each entry renders from the current state rather
                // than from the snapshot.
                foreach (var item in TableStyles)
                {
                    item.UpdateData(original_style_data, original_grand_totals_data, original_sub_totals_data);
                }
            }
        }
        /// <summary>
        /// Unlike the grand-total handlers, the subtotal handlers do not call UpdatePreview. The
        /// thumbnail render call shown in the entry class takes no subtotal data.
        /// </summary>
        void DoHideSubtotals()
        {
            if (original_sub_totals_data.Show)
            {
                original_sub_totals_data.Show = false;
                // Sends the mutated object together with the document view model, then re-raises
                // the three subtotal flags.
                ExcelLib.SetSelectedPivotSubtotalData(original_sub_totals_data, ViewModelsFactory.DocumentViewModel);
                RaisePropertyChanged("HasSubtotalsBottom");
                RaisePropertyChanged("HasSubtotalsTop");
                RaisePropertyChanged("HasSubtotalsNone");
            }
        }

        void DoSetSubtotals(object arg)
        {
            // Boolean.Parse accepts "True" or "False" in any case, with surrounding whitespace.
            // Other text throws FormatException, and a null arg throws at ToString.
            bool on_top = Boolean.Parse(arg.ToString());
            // Skips the call when subtotals are already shown at the requested position. For
            // example, with Show=true and OnTop=false, the argument "false" changes nothing.
            bool is_applied = original_sub_totals_data.OnTop == on_top && original_sub_totals_data.Show;
            if (!is_applied)
            {
                original_sub_totals_data.OnTop = on_top;
                original_sub_totals_data.Show = true;
                ExcelLib.SetSelectedPivotSubtotalData(original_sub_totals_data, ViewModelsFactory.DocumentViewModel);
                RaisePropertyChanged("HasSubtotalsBottom");
                RaisePropertyChanged("HasSubtotalsTop");
                RaisePropertyChanged("HasSubtotalsNone");
            }
        }

        void DoHideGrandTotals(object arg)
        {
            // Each grand-total handler acts only when the target state differs from the current
            // one. It then writes both flags, sends them to ExcelLib, refreshes the previews and
            // re-raises all four flags.
            if (original_grand_totals_data.OnCols || original_grand_totals_data.OnRows)
            {
                original_grand_totals_data.OnRows = false;
                original_grand_totals_data.OnCols = false;
                ExcelLib.SetSelectedPivotGrandTotalData(original_grand_totals_data, ViewModelsFactory.DocumentViewModel);
                UpdatePreview();
                RaisePropertyChanged("HasGrandTotalsAll");
                RaisePropertyChanged("HasGrandTotalsNone");
                RaisePropertyChanged("HasGrandTotalsRows");
                RaisePropertyChanged("HasGrandTotalsColumns");
            }
        }
        void DoSetAllGrandTotals(object arg)
        {
            if (!original_grand_totals_data.OnCols || !original_grand_totals_data.OnRows)
            {
                original_grand_totals_data.OnRows = true;
                original_grand_totals_data.OnCols = true;
                ExcelLib.SetSelectedPivotGrandTotalData(original_grand_totals_data, ViewModelsFactory.DocumentViewModel);
                UpdatePreview();
                RaisePropertyChanged("HasGrandTotalsAll");
                RaisePropertyChanged("HasGrandTotalsNone");
                RaisePropertyChanged("HasGrandTotalsRows");
                RaisePropertyChanged("HasGrandTotalsColumns");
            }
        }
        void DoSetGrandTotalsByRows(object arg)
        {
            // Acts unless the state is already rows-only (OnRows=true, OnCols=false).
            if (original_grand_totals_data.OnCols || !original_grand_totals_data.OnRows)
            {
                original_grand_totals_data.OnRows = true;
                original_grand_totals_data.OnCols = false;
                ExcelLib.SetSelectedPivotGrandTotalData(original_grand_totals_data, ViewModelsFactory.DocumentViewModel);
                UpdatePreview();
                RaisePropertyChanged("HasGrandTotalsAll");
                RaisePropertyChanged("HasGrandTotalsNone");
                RaisePropertyChanged("HasGrandTotalsRows");
                RaisePropertyChanged("HasGrandTotalsColumns");
            }
        }
        void DoSetGrandTotalsByCols(object arg)
        {
            // Acts unless the state is already columns-only (OnCols=true, OnRows=false).
            if (!original_grand_totals_data.OnCols || original_grand_totals_data.OnRows)
            {
                original_grand_totals_data.OnRows = false;
                original_grand_totals_data.OnCols = true;
                ExcelLib.SetSelectedPivotGrandTotalData(original_grand_totals_data, ViewModelsFactory.DocumentViewModel);
                UpdatePreview();
                RaisePropertyChanged("HasGrandTotalsAll");
                RaisePropertyChanged("HasGrandTotalsNone");
                RaisePropertyChanged("HasGrandTotalsRows");
                RaisePropertyChanged("HasGrandTotalsColumns");
            }
        }
    }
}
