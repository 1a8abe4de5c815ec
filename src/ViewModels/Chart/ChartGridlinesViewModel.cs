/*
 * Combines gridline state for the chart panel from a horizontal and a vertical axis view model,
 * which are assigned after construction. Support for gridlines and their presence are computed on
 * demand from whichever axes are set. The remove command delegates to each axis's own command. The
 * setters subscribe to the assigned axis's PropertyChanged, so a change there re-raises
 * HasAnyGridlines.
 */
using System.Windows.Input;
using DocumentLibrary;
using MSAppNS;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartGridlinesViewModel : ChartBaseViewModel
    {
        private ChartAxisViewModel _chartHorizontalAxisViewModel;
        private ChartAxisViewModel _chartVerticalAxisViewModel;

        /// <summary>
        /// Axes start unset, so SupportGridlines and HasAnyGridlines report false until they are
        /// assigned.
        /// </summary>
        public ChartGridlinesViewModel(ShapesSheetEditor shapeEditor, bool isExpanded = false)
            : base(shapeEditor, isExpanded)
        {
        }

        #region Commands

        public ICommand RemoveAllGridlinesCommand => new
            DelegateCommand(arg =>
            {
                RemoveAllGridlines();
            }, arg => CommonCanExecute());

        #endregion Commands

        #region Helpers

        private void RemoveAllGridlines()
        {
            // Does nothing when no gridlines exist. Otherwise each axis's own remove command runs
            // with this view model as its parameter; a missing axis or command is skipped.
            if (HasAnyGridlines)
            {
                HorizontalAxisViewModel?.RemoveAllGridlinesCommand?.Execute(this);
                VerticalAxisViewModel?.RemoveAllGridlinesCommand?.Execute(this);
                RaisePropertyChanged(nameof(HasAnyGridlines));
            }
        }

        /// <summary>
        /// True when either axis supports gridlines; a missing axis counts as false.
        /// </summary>
        public bool SupportGridlines =>
            (HorizontalAxisViewModel?.SupportGridlines ?? false) ||
            (VerticalAxisViewModel?.SupportGridlines ?? false);

        /// <summary>
        /// True when any of four flags is set: major or minor gridlines on either axis.
        /// </summary>
        public bool HasAnyGridlines =>
            (HorizontalAxisViewModel?.HasMinorGridLines ?? false) ||
            (HorizontalAxisViewModel?.HasMajorGridLines ?? false) ||
            (VerticalAxisViewModel?.HasMinorGridLines ?? false) ||
            (VerticalAxisViewModel?.HasMajorGridLines ?? false);

        #region Properties
        //horizontal axis
        public ChartAxisViewModel HorizontalAxisViewModel
        {
            get => _chartHorizontalAxisViewModel;
            set
            {
                // Unsubscribes from the previous axis before storing the new one, so only the
                // current axis can trigger HasAnyGridlines here; assigning null just detaches.
                if (!ReferenceEquals(value, _chartHorizontalAxisViewModel))
                {
                    DetachFrom(_chartHorizontalAxisViewModel);
                    _chartHorizontalAxisViewModel = value;
                    AttachTo(_chartHorizontalAxisViewModel);
                    RaisePropertyChanged(nameof(HorizontalAxisViewModel));
                    RaisePropertyChanged(nameof(HasAnyGridlines));
                }
            }
        }

        //vertical axis
        public ChartAxisViewModel VerticalAxisViewModel
        {
            get => _chartVerticalAxisViewModel;
            set
            {
                // Same swap as the horizontal setter; this one also raises SupportGridlines.
                if (!ReferenceEquals(value, _chartVerticalAxisViewModel))
                {
                    DetachFrom(_chartVerticalAxisViewModel);
                    _chartVerticalAxisViewModel = value;
                    AttachTo(_chartVerticalAxisViewModel);
                    RaisePropertyChanged(nameof(VerticalAxisViewModel));
                    RaisePropertyChanged(nameof(HasAnyGridlines));
                    RaisePropertyChanged(nameof(SupportGridlines));
                }
            }
        }

        private void AttachTo(ChartAxisViewModel chartAxisViewModel)
        {
            if (chartAxisViewModel != null)
            {
                chartAxisViewModel.PropertyChanged += OnAxisViewModelPropertyChanges;
            }
        }

        private void DetachFrom(ChartAxisViewModel chartAxisViewModel)
        {
            if (chartAxisViewModel != null)
            {
                chartAxisViewModel.PropertyChanged -= OnAxisViewModelPropertyChanges;
            }
        }

        private void OnAxisViewModelPropertyChanges(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-raised for any property name, since the sender's change may alter one of its
            // gridline flags.
            RaisePropertyChanged(nameof(HasAnyGridlines));
        }

        #endregion Properties
    }

    #endregion Helpers
}
