/*
 * Mirrors the formula references highlighted on the grid for binding. ReferencesStateChanged
 * events show, hide or refresh them, and selection changes also refresh them. UpdateReferneces
 * reads ExcelLib.GetRefInfos and stores every entry in a new AllReferences list. It keeps
 * References as an observable list of only the entries with a non-empty box, updating existing
 * items in place so bound visuals are reused rather than recreated. Initialize and Shutdown must
 * be paired, since the events are static.
 */
using ExcelLibInterop;
using Spreadsheet.EventSources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    public class RefSelectionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Becomes null when references are hidden; UpdateReferneces recreates it on demand.
        /// </summary>
        private ObservableCollection<ReferenceProperties> refs;
        private bool referencesVisible;
        private List<ReferenceProperties> all_refs;
        private bool hasActiveRef;

        public bool HasActiveRef
        {
            get => hasActiveRef;
            set
            {
                if (value != hasActiveRef)
                {
                    hasActiveRef = value;
                    RaisePropertyChanged(nameof(HasActiveRef));
                }
            }
        }

        public List<ReferenceProperties> AllReferences
        {
            get => all_refs;
            private set
            {
                all_refs = value;
                RaisePropertyChanged(nameof(AllReferences));
            }
        }

        public ObservableCollection<ReferenceProperties> References
        {
            get => refs;
            private set
            {
                refs = value;
                RaisePropertyChanged(nameof(References));
            }
        }

        public bool ReferencesVisible
        {
            get => referencesVisible;
            set
            {
                if (referencesVisible != value)
                {
                    referencesVisible = value;
                    RaisePropertyChanged(nameof(ReferencesVisible));
                    // A visibility change is passed on to the selection view model, which may not
                    // exist yet.
                    ViewModelsFactory.SelectionViewModel?.UpdateSelectionByFingerVisibility();
                }
            }
        }

        internal RefSelectionViewModel()
        {
            refs = new ObservableCollection<ReferenceProperties>();
            all_refs = new List<ReferenceProperties>();
        }

        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.ReferencesStateChanged += OnReferencesStateChanged;
            GlobalControlEvents.SelectionChanged += GlobalControlEvents_SelectionChanged;
        }

        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.ReferencesStateChanged -= OnReferencesStateChanged;
            GlobalControlEvents.SelectionChanged -= GlobalControlEvents_SelectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void OnReferencesStateChanged(object sender, ReferencesStateChangedArgs e)
        {
            switch (e.event_type)
            {
                case ReferenceNotificationType.Shown:
                    ReferencesVisible = true;
                    break;
                case ReferenceNotificationType.Hidden:
                    ReferencesVisible = false;
                    // Hiding drops the visible list entirely, so the next update starts with a new
                    // collection.
                    References = null;
                    break;
                case ReferenceNotificationType.Changed:
                    UpdateReferneces();
                    break;
            }
        }

        internal void UpdateReferneces()
        {
            if (References == null)
            {
                References = new ObservableCollection<ReferenceProperties>();
            }
            var all_infos = new List<ReferenceProperties>();
            var rectInfos = ExcelLib.GetRefInfos();
            bool hasActive = false;
            int i = 0, visibleIndex = 0;
            foreach (var info in rectInfos)
            {
                var formulaViewModel = ViewModelsFactory.FormulaBoxViewModel;
                // An entry is marked active only while the formula box allows keyboard selection.
                bool isActive = info.IsActive && formulaViewModel.AllowKeyboardSelection;
                // Index is the position among all entries, not among visible ones: if the entries
                // are [empty box, box], the visible item at References[0] gets Index 1.
                var tempInfo = new ReferenceProperties(i, info.Color, info.BoundingBox, info.TextPos, info.TextLen, isActive);

                if (!info.BoundingBox.IsEmpty)
                {
                    // An existing slot is overwritten rather than replaced, so bound items persist
                    // between updates.
                    if (References.Count > visibleIndex)
                    {
                        References[visibleIndex].Color = new SolidColorBrush(info.Color);
                        References[visibleIndex].Index = i;
                        References[visibleIndex].TextPos = info.TextPos;
                        References[visibleIndex].TextLen = info.TextLen;
                        References[visibleIndex].IsActive = isActive;
                        References[visibleIndex].SetBox(info.BoundingBox);
                    }
                    else
                    {
                        References.Add(tempInfo);
                    }
                    visibleIndex++;
                }

                all_infos.Add(tempInfo);
                // Unlike the per-item flag, HasActiveRef ignores AllowKeyboardSelection.
                hasActive = hasActive || info.IsActive;
                i++;
            }

            if (visibleIndex < References.Count)
            {
                // Surplus items are removed from the end backward, so the indices still to be
                // removed stay valid.
                for (int j = References.Count - 1; j >= visibleIndex; j--)
                {
                    References.RemoveAt(j);
                }
            }

            // A new list is assigned on every update, so AllReferences raises a change notice each
            // time.
            AllReferences = all_infos;

            HasActiveRef = hasActive;
        }

        private void GlobalControlEvents_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            UpdateReferneces();
        }
    }
}
