/*
 * Tracks the protection state (locked and formula-hidden) of the current selection and toggles the
 * lock through the LockCell command. Initialize subscribes to selection events, stores a weak
 * parent reference and loads the initial protection; selection changes then reload it through
 * UpdateFromModel. Because AutoApply is false, changes to internal data are not written back; only
 * DoLockCell writes to the selection.
 */
using ExcelLibInterop;
using Spreadsheet.EventSources;
using System;
using System.Windows;
using System.Windows.Input;
using ExcelApp;
using Spreadsheet.ViewModels;


namespace Spreadsheet.ViewModels
{
    public class ProtectionFormatRibbonViewModel : BindableProtectionFormat
    {
        /// <summary>
        /// False, so OnInternalDataChanged never calls Apply unless a subclass changes this field.
        /// </summary>
        protected bool AutoApply = false;
        private WeakReference rootViewModel;

        public bool IsLocked
        {
            get
            {
                return this.Locked;
            }
        }

        protected override void OnInternalDataChanged()
        {
            base.OnInternalDataChanged();
            if (this.AutoApply)
                this.Apply();
        }

        protected void Apply()
        {
            Format fmt = new Format();
            fmt.Protection = this.Data;
            ExcelLib.ApplySelectionFormat(fmt);
        }

        internal void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionDidChange += this.OnSelectionChanged;
            GlobalControlEvents.SelectionChanged += this.OnSelectionChanged;
            //weak reference to the parent view model
            rootViewModel = new WeakReference(parent, false);            
            Protection prot = null;
            Format fmt;
            if (ExcelLib.GetSelectionFormat(out fmt))
                prot = fmt.Protection;
            // When there is no format, Initialize loads a plain new Protection. UpdateFromModel
            // instead sets explicit defaults.
            if (prot == null)
            {
                prot = new Protection();
            }
            this.Set(prot);
        }

        internal void Shutdown()
        {
            GlobalControlEvents.SelectionDidChange -= this.OnSelectionChanged;
            GlobalControlEvents.SelectionChanged -= this.OnSelectionChanged;
        }

        public void UpdateFromModel()
        {
            // If the parent has been collected, the loaded state is kept, but IsLocked is still
            // re-announced.
            if (rootViewModel.Target is ExcelViewModel)
            {
                Protection prot = null;
                Format fmt = null;
                if (ExcelLib.GetSelectionFormat(out fmt))
                    prot = fmt.Protection;
                if (prot == null)
                {
                    // With no readable format, the cell is shown as locked with its formula not
                    // hidden.
                    prot = new Protection();
                    prot.FormulaHidden = false;
                    prot.Locked = true;
                }
                this.Set(prot);
            }
            OnPropertyChanged("IsLocked");
        }

        public void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (args.Changed)
                UpdateFromModel();
        }

        internal void SetupCommandBindings(CommandBindingCollection collection)
        {
            collection.Add(new CommandBinding(ExcelCommands.LockCell, new ExecutedRoutedEventHandler(DoLockCell), new CanExecuteRoutedEventHandler(CommonCanExecute)));
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This test checks only formula-box editing and cell-format availability; the
            // long-operation and browse checks used by the other ribbon view models are not
            // applied.
            e.CanExecute =
                  !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited &&
                ExcelLib.CanApplyCellFormat();
        }

        internal void DoLockCell(object sender, ExecutedRoutedEventArgs e)
        {
            Protection prot = new Protection();
            // The current FormulaHidden value is carried over, so only the lock changes. If Locked
            // was true, the applied value is false. The state is re-read only when the apply
            // succeeds.
            prot.Locked = !Locked;
            prot.FormulaHidden = FormulaHidden;

            Format fmt = new Format();
            fmt.Protection = prot;
            if (ExcelLib.ApplySelectionFormat(fmt))
                this.UpdateFromModel();
        }
    }
}
