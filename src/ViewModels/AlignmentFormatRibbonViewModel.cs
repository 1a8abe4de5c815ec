/*
 * Keeps the ribbon's alignment toggles in step with the current cell selection and applies
 * alignment commands to that selection. Initialize subscribes to global control events and holds
 * the parent weakly; Shutdown removes the same handlers, and because the events are static they
 * keep this instance alive until it runs. Selection and sheet-direction changes reread the
 * selection's alignment from ExcelLib into the base class and raise change notices for every
 * toggle. Each command handler starts from a new Alignment, sets one field, and calls Apply, which
 * writes that format to the selection and rereads it. Editing events queue the same notices at
 * idle priority so CanExecute is queried again.
 */
using MSAppNS;
using Spreadsheet.EventSources;
using ExcelLibInterop;
using System;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.ViewModels
{
    public class AlignmentFormatRibbonViewModel : BindableAlignmentFormatBase
    {
        /// <summary>
        /// Weak so this view model does not keep the parent ExcelViewModel alive; ParentIsReady
        /// reads false once the target is cleared by Shutdown or collected.
        /// </summary>
        private WeakReference rootViewModel;
        /// <summary>
        /// True between BrowseForArgStarted and BrowseForArgFinished, and while true CanExecute
        /// reports false for every alignment command.
        /// </summary>
        private bool inBrowseForArgs;

        #region Ribbon AlignmentCommands properties

        public bool IsTopAlignment => Vertical == EAlignVert.eavTop;

        /// <summary>
        /// A null Vertical counts as bottom, and so does eavVAlignTextAuto: with Vertical null the
        /// fallback eavBottom matches, so the bottom toggle shows as pressed.
        /// </summary>
        public bool IsBottomAlignment => ((Vertical ?? EAlignVert.eavBottom) == EAlignVert.eavBottom) ||
            ((Vertical ?? EAlignVert.eavBottom) == EAlignVert.eavVAlignTextAuto);

        public bool IsVCenterAlignment => Vertical == EAlignVert.eavCenter;

        public bool IsLeftAlignment => Horizontal == EAlignHor.eahLeft;

        public bool IsRightAlignment => Horizontal == EAlignHor.eahRight;

        public bool IsHCenterAlignment => Horizontal == EAlignHor.eahCenter;

        public bool IsAngle45 => Angle == 45;

        public bool IsAngle_45 => Angle == 135;

        /// <summary>
        /// Both 90 and 255 count as rotated up, so DoTextRotateUp resets to 0 from either value.
        /// </summary>
        public bool IsAngle90 => Angle == 90 || Angle == 255;

        public bool IsAngle_90 => Angle == 180;

        #endregion

        /// <summary>
        /// SelectionChanged and SelectionDidChange share one handler, so either event triggers a
        /// reread.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionChanged += OnSelectionChanged;
            GlobalControlEvents.SelectionDidChange += OnSelectionChanged;
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted += OnBrowseForArgStarted;
            GlobalControlEvents.ActiveSheetRtlChanged += OnActiveSheetRtlChanged;
            GlobalControlEvents.RequestCellEditing += GlobalControlEvents_RequestCellEditing;
            GlobalControlEvents.FinishedCellEditing += GlobalControlEvents_FinishedCellEditing;
            GlobalControlEvents.FormulaBoxEditingStarted += GlobalControlEvents_FormulaBoxEditingStarted;
            rootViewModel = new WeakReference(parent);
        }

        private void GlobalControlEvents_FormulaBoxEditingStarted(object sender, EventArgs e)
        {
            // Deferred to ApplicationIdle so the refresh runs after the editing state change has
            // been processed, when CanExecute can see the formula box's new state.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                InvalidateRibbonProperties();
            }));
        }

        private void GlobalControlEvents_FinishedCellEditing(object sender, BooleanEventArgs args)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                InvalidateRibbonProperties();
            }));
        }

        private void GlobalControlEvents_RequestCellEditing(object sender, RequestCellEditingEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                InvalidateRibbonProperties();
            }));
        }

        /// <summary>
        /// Must detach the same handlers Initialize attached; clearing the weak target makes
        /// ParentIsReady return false from then on.
        /// </summary>
        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.SelectionChanged -= OnSelectionChanged;
            GlobalControlEvents.SelectionDidChange -= OnSelectionChanged;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted -= OnBrowseForArgStarted;
            GlobalControlEvents.ActiveSheetRtlChanged -= OnActiveSheetRtlChanged;
            GlobalControlEvents.RequestCellEditing -= GlobalControlEvents_RequestCellEditing;
            GlobalControlEvents.FinishedCellEditing -= GlobalControlEvents_FinishedCellEditing;
            GlobalControlEvents.FormulaBoxEditingStarted -= GlobalControlEvents_FormulaBoxEditingStarted;
            rootViewModel.Target = null;
        }

        /// <summary>
        /// False when the parent is gone or its CanExecuteCommands says no.
        /// </summary>
        protected bool ParentIsReady()
        {
            ExcelViewModel vm = rootViewModel.Target as ExcelViewModel;
            return vm != null ? vm.CanExecuteCommands() : false;
        }

        /// <summary>
        /// Sends a Format whose only alignment is the freshly built Data, so only the field the
        /// handler just set is meant to change on the selection.
        /// </summary>
        protected void Apply()
        {
            Format format = new Format();
            format.Alignment = Data;
            InvalidateRibbonProperties();
            ExcelLib.ApplySelectionFormat(format);
            // Reread the whole alignment so every toggle reflects the selection again.
            UpdateFromModel();
        }

        /// <summary>
        /// Raises change notices for every toggle and for CanExecute, so bound ribbon controls read
        /// the getters again; it does not reread the selection.
        /// </summary>
        public void InvalidateRibbonProperties()
        {
            OnPropertiesChanged(new string[]
            {
                nameof(IsTopAlignment),
                nameof(IsBottomAlignment),
                nameof(IsVCenterAlignment),
                nameof(IsLeftAlignment), nameof(IsRightAlignment),
                nameof(IsHCenterAlignment),
                // Angle
                nameof(IsAngle45),
                nameof(IsAngle_45),
                nameof(IsAngle90),
                nameof(IsAngle_90),
                nameof(CanExecute)
            });
        }

        private void UpdateFromModel()
        {
            Alignment alignment = null;
            Format format;
            // If reading the selection format fails, or it has no alignment, a blank Alignment is
            // used so the toggles clear rather than keep the previous selection's state.
            if (ExcelLib.GetSelectionFormat(out format))
            {
                alignment = format.Alignment;
            }
            if (alignment == null)
            {
                alignment = new Alignment();
            }
            Set(alignment);
            InvalidateRibbonProperties();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Only reread when the event reports an actual change.
            if (args.Changed)
            {
                UpdateFromModel();
            }
        }

        private void OnPropertiesChanged(string[] names)
        {
            foreach (var name in names)
            {
                OnPropertyChanged(name);
            }
        }

        #region Command handlers

        internal void DoToggleWrapText(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles wrap, treating an unset value as off: null or false becomes true, true
            // becomes false.
            bool wrap = Wrap.HasValue ? !Wrap.Value : true;
            Data = new Alignment();
            Wrap = wrap;
            Apply();
        }

        internal void DoSetRightHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            // Pressing right on an already right-aligned selection returns it to eahGeneral; any
            // other alignment becomes right. The left and center handlers below follow the same
            // rule.
            EAlignHor type = Horizontal == EAlignHor.eahRight ? EAlignHor.eahGeneral : EAlignHor.eahRight;
            Data = new Alignment();
            Horizontal = type;
            Apply();
        }

        internal void DoSetCenterHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            EAlignHor type = Horizontal == EAlignHor.eahCenter ? EAlignHor.eahGeneral : EAlignHor.eahCenter;
            Data = new Alignment();
            Horizontal = type;
            Apply();
        }

        internal void DoSetLeftHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            EAlignHor type = Horizontal == EAlignHor.eahLeft ? EAlignHor.eahGeneral : EAlignHor.eahLeft;
            Data = new Alignment();
            Horizontal = type;
            Apply();
        }

        internal void DoSetBottomVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            // Vertical commands are not toggles: they always set their value, even if it is
            // already set.
            Data = new Alignment();
            Vertical = EAlignVert.eavBottom;
            Apply();
        }

        internal void DoSetCenterVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            Data = new Alignment();
            Vertical = EAlignVert.eavCenter;
            Apply();
        }

        internal void DoSetTopVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            Data = new Alignment();
            Vertical = EAlignVert.eavTop;
            Apply();
        }

        internal void DoTextAngleClockwise(object sender, ExecutedRoutedEventArgs e)
        {
            // Clockwise rotation uses 135: if the angle is already 135 it resets to 0, otherwise
            // it becomes 135, so from 45 it goes straight to 135.
            int angle = IsAngle_45 ? 0 : 135;
            Data = new Alignment();
            Angle = angle;
            Apply();
        }

        internal void DoTextAngleCounterclockwise(object sender, ExecutedRoutedEventArgs e)
        {
            int angle = IsAngle45 ? 0 : 45;
            Data = new Alignment();
            Angle = angle;
            Apply();
        }

        internal void DoTextRotateDown(object sender, ExecutedRoutedEventArgs e)
        {
            int angle = IsAngle_90 ? 0 : 180;
            Data = new Alignment();
            Angle = angle;
            Apply();
        }

        internal void DoTextRotateUp(object sender, ExecutedRoutedEventArgs e)
        {
            int angle = IsAngle90 ? 0 : 90;
            Data = new Alignment();
            Angle = angle;
            Apply();
        }

        internal void DoParagraphIncreaseIndent(object sender, ExecutedRoutedEventArgs e)
        {
            // A null indent counts as 0; the value is capped at 250, so at 250 the command does
            // nothing.
            uint indent = Indent != null ? (uint)Indent : 0;
            if (indent < 250)
            {
                Data = new Alignment();
                Indent = indent + 1;
                Apply();
            }
        }

        internal void DoParagraphDecreaseIndent(object sender, ExecutedRoutedEventArgs e)
        {
            // At 0 nothing is applied, which also keeps the unsigned subtraction from wrapping
            // around.
            uint indent = Indent != null ? (uint)Indent : 0;
            if (indent > 0)
            {
                Data = new Alignment();
                Indent = indent - 1;
                Apply();
            }
        }

        #endregion

        #region Command management

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecute;
        }

        #region CanExecute utils

        /// <summary>
        /// False during a long document operation, while browsing for function arguments, when
        /// ExcelLib refuses cell formatting, or while the formula box is being edited.
        /// </summary>
        public bool CanExecute
        {
            get
            {
                DocumentViewModel documentViewModel = ViewModelsFactory.DocumentViewModel;
                bool isLongOperation = documentViewModel.IsInLongOperation;
                return
                    !isLongOperation && !inBrowseForArgs &&
                    ExcelLib.CanApplyCellFormat() &&
                    !(ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited);
            }
        }

        private void OnBrowseForArgStarted(object sender, EventArgs e)
        {
            inBrowseForArgs = true;
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            inBrowseForArgs = false;
        }

        #endregion

        #endregion

        /// <summary>
        /// A change in the sheet's text direction rereads the alignment for the current selection.
        /// </summary>
        private void OnActiveSheetRtlChanged(object sender, EventArgs e)
        {
            UpdateFromModel();
        }
    }
}
