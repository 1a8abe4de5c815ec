/*
 * Receives table-view callbacks from the spreadsheet library through ITableViewListener and
 * republishes them to the WPF UI. Most callback methods queue work on
 * Application.Current.Dispatcher. Many of them queue an On* method that itself queues again, so
 * subscribers run two dispatcher cycles after the callback. Selection, scroll, context-control and
 * filter-menu notifications are raised as this listener's own events, and the rest go to the
 * static GlobalControlEvents. Library points arrive boxed as ValueType and are unboxed to
 * ExcelLibInterop.Point. Where an event carries a screen position, that point is converted to a
 * WPF point.
 */
using ExcelLibInterop;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Wraps one int in an internal field set by the constructor.
    /// </summary>
    public class IntEventArgs : EventArgs
    {
        internal int Value;
        internal IntEventArgs(int val)
        {
            Value = val;
        }
    }

    /// <summary>
    /// Used by the selection notifications: it carries the resized flag for SelectionDidChange and
    /// redrawHeaders for SelectionUpdated.
    /// </summary>
    public class BooleanEventArgs : EventArgs
    {
        internal bool Value;
        internal BooleanEventArgs(bool val)
        {
            Value = val;
        }
    }

    /// <summary>
    /// Carries the library's own Point type rather than a WPF point; used for scroll offsets.
    /// </summary>
    class PointEventArgs : EventArgs
    {
        internal ExcelLibInterop.Point Value;
        internal PointEventArgs(ExcelLibInterop.Point val)
        {
            Value = val;
        }
    }

    /// <summary>
    /// The position is already converted to a WPF point, and htk is the library's hit-test kind
    /// passed through unchanged.
    /// </summary>
    class ContextControlsEventArgs
    {
        internal HitTestKind htk;
        internal System.Windows.Point pos;
        public ContextControlsEventArgs(System.Windows.Point pos, HitTestKind htk)
        {
            this.pos = pos;
            this.htk = htk;
        }
    }

    /// <summary>
    /// Shared by the autofilter event and the pivot filter-menu events.
    /// </summary>
    class FiltersUIRequestedEventArgs
    {
        internal CellAddress cell;
        internal System.Windows.Point pos;
        public FiltersUIRequestedEventArgs(System.Windows.Point pos, CellAddress cell)
        {
            this.pos = pos;
            this.cell = cell;
        }
    }

    class ExcelTableViewListener : ITableViewListener
    {
        /// <summary>
        /// Unlike the other notifications, this one raises synchronously on the calling thread with
        /// no dispatcher hop.
        /// </summary>
        internal void OnReferencePicked(ReferencePickedArgs args)
        {
            GlobalControlEvents.OnReferencePicked(this, args);
        }
        /// <summary>
        /// These three map the library's reference callbacks onto one ReferencesStateChanged event
        /// distinguished by event_type. Each queues on Application.Current.Dispatcher, so a null
        /// Application.Current throws NullReferenceException here, with no fallback dispatcher.
        /// </summary>
        internal void OnReferenceChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnReferencesStateChanged(this, new ReferencesStateChangedArgs { event_type = ReferenceNotificationType.Changed });
            }));

        }
        internal void OnReferenceHidden()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnReferencesStateChanged(this, new ReferencesStateChangedArgs { event_type = ReferenceNotificationType.Hidden });
            }));
        }
        internal void OnReferenceShown()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnReferencesStateChanged(this, new ReferencesStateChangedArgs { event_type = ReferenceNotificationType.Shown });
            }));
        }
        /// <summary>
        /// Called from referenceReplaced, which has already queued once, so handlers get args two
        /// dispatcher cycles after the library callback.
        /// </summary>
        internal void OnReferenceReplaced(ReferenceReplacedArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnReferenceReplaced(this, args);
            }));
        }

        /// <summary>
        /// Both selectionDidChange overloads feed this event through OnSelectionDidChange.
        /// </summary>
        internal event SelectionDidChangeEventHandler SelectionDidChange;
        internal void OnSelectionDidChange(bool resized)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                SelectionDidChange?.Invoke(this, new BooleanEventArgs(resized));
            }));
        }

        internal event SelectionWillChangeEventHandler SelectionWillChange;
        internal void OnSelectionWillChange()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                SelectionWillChange?.Invoke(this, EventArgs.Empty);
            }));
        }

        /// <summary>
        /// Its BooleanEventArgs carries the redrawHeaders flag from selectionUpdated.
        /// </summary>
        internal event SelectionUpdatedEventHandler SelectionUpdated;
        internal void OnSelectionUpdated(BooleanEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                SelectionUpdated?.Invoke(this, args);
            }));
        }

        /// <summary>
        /// The offset stays in library coordinates as an ExcelLibInterop.Point.
        /// </summary>
        internal event ScrollOffsetChangedEventHandler ScrollOffsetChanged;
        internal void OnScrollOffsetChanged(PointEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                ScrollOffsetChanged?.Invoke(this, args);
            }));
        }

        internal event ContextControlsRequestedEventHandler ContextControlsRequested;
        internal void OnContextControlsRequested(ContextControlsEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                ContextControlsRequested?.Invoke(this, args);
            }));
        }

        /// <summary>
        /// Raised for autofilter menu requests from showFilterMenu.
        /// </summary>
        internal event FiltersUIRequestedEventHandler FiltersUIRequested;
        internal void OnFiltersUIRequested(FiltersUIRequestedEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                FiltersUIRequested?.Invoke(this, args);
            }));
        }

        /// <summary>
        /// Raised by showPivotFilterMenu.
        /// </summary>
        internal event FiltersUIRequestedEventHandler PivotPageFiltersUIRequested;
        internal void OnPivotPageFiltersUIRequested(FiltersUIRequestedEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                PivotPageFiltersUIRequested?.Invoke(this, args);
            }));
        }

        internal event FiltersUIRequestedEventHandler PivotFieldFiltersUIRequested;
        internal void OnPivotFieldFiltersUIRequested(FiltersUIRequestedEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                PivotFieldFiltersUIRequested?.Invoke(this, args);
            }));
        }

        /// <summary>
        /// Overload without a text position: pos and length become -1 and add is false. Like the
        /// other overload, delivery is synchronous.
        /// </summary>
        public void referencePicked(TableSelection sel, string sheetName)
        {
            OnReferencePicked(new ReferencePickedArgs(sel, -1, -1, sheetName, false));
        }
        /// <summary>
        /// Passes every argument through unchanged into ReferencePickedArgs.
        /// </summary>
        public void referencePicked(int pos, int length, TableSelection sel, string sheetName, bool add)
        {
            OnReferencePicked(new ReferencePickedArgs(sel, pos, length, sheetName, add));
        }
        public void referenceReplaced(int pos, int length, TableSelection sel, string sheetName, string newRefRange)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnReferenceReplaced(new ReferenceReplacedArgs(pos, length, sel, sheetName, newRefRange));
            }));
        }
        /// <summary>
        /// These three each queue an On* method that queues again, so the state change reaches
        /// subscribers after two dispatcher cycles.
        /// </summary>
        public void referencesChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnReferenceChanged();
            }));
        }
        public void referencesHidden()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnReferenceHidden();
            }));
        }
        public void referencesShown()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnReferenceShown();
            }));
        }
        /// <summary>
        /// Ignores processedString; no notification is raised.
        /// </summary>
        public void refreshContentBar(string processedString)
        {

        }
        /// <summary>
        /// The parameterless variant reports resized as false; the overload below forwards the
        /// library's flag.
        /// </summary>
        public void selectionDidChange()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnSelectionDidChange(false);
            }));
        }
        public void selectionUpdated(bool redrawHeaders)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnSelectionUpdated(new BooleanEventArgs(redrawHeaders));
            }));
        }
        public void selectionWillChange()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnSelectionWillChange();
            }));
        }
        /// <summary>
        /// Sheet size changes trigger no action.
        /// </summary>
        public void sheetSizeChanged()
        {

        }

        /// <summary>
        /// pos must box an ExcelLibInterop.Point, or the unboxing cast throws InvalidCastException.
        /// The cast and the conversion run inside the queued action on the dispatcher, not on the
        /// caller's thread.
        /// </summary>
        public void showFilterMenu(System.ValueType pos, CellAddress cell)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnFiltersUIRequested(new FiltersUIRequestedEventArgs(new System.Windows.Point(((ExcelLibInterop.Point)pos).X, ((ExcelLibInterop.Point)pos).Y), cell));
            }));
        }

        /// <summary>
        /// Routed to the pivot page filter event, not the pivot field one.
        /// </summary>
        public void showPivotFilterMenu(System.ValueType pos, CellAddress cell)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnPivotPageFiltersUIRequested(new FiltersUIRequestedEventArgs(new System.Windows.Point(((ExcelLibInterop.Point)pos).X, ((ExcelLibInterop.Point)pos).Y), cell));
            }));
        }

        /// <summary>
        /// The offset is unboxed but, unlike the menu positions, not converted to a WPF point.
        /// </summary>
        public void updateScrollOffset(System.ValueType offset)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnScrollOffsetChanged(new PointEventArgs((ExcelLibInterop.Point)offset));
            }));
        }

        public void showContextControls(System.ValueType pos, HitTestKind htk)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnContextControlsRequested(new ContextControlsEventArgs(new System.Windows.Point(((ExcelLibInterop.Point)pos).X, ((ExcelLibInterop.Point)pos).Y), htk));
            }));
        }

        public void selectionDidChange(bool selectionResized)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnSelectionDidChange(selectionResized);
            }));

        }

        /// <summary>
        /// This and the methods below take a single dispatcher hop straight to GlobalControlEvents
        /// instead of chaining through an On* method.
        /// </summary>
        public void objectSelected(int objectId)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnObjectSelected(this, objectId);
            }));
        }

        /// <summary>
        /// Reuses ReferenceReplacedArgs but raises GlobalControlEvents.OnReferenceChanged, a
        /// different route from referenceReplaced.
        /// </summary>
        public void referenceChanged(int pos, int lenght, TableSelection sel, string sheetName, string newRefRange)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnReferenceChanged(this, new ReferenceReplacedArgs(pos, lenght, sel, sheetName,
                    newRefRange));
            }));
        }

        public void selectionExpanded(TableSelection sel)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnSelectionExpanded(this, new SelectionExpandedEventArgs(sel));


            }));
        }

        /// <summary>
        /// level goes into Index; outlineGroupButtonPressed fills the same args type with itemIndex
        /// instead.
        /// </summary>
        public void outlineHeaderSelected(bool isForRows, int level)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnOutlineHeaderSelected(this, new OutlineSelectionEventArgs
                {
                    IsForRows = isForRows,
                    Index = level
                });
            }));
        }

        public void outlineGroupButtonPressed(bool isForRows, int itemIndex)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnOutlineGroupButtonPressed(this, new OutlineSelectionEventArgs
                {
                    IsForRows = isForRows,
                    Index = itemIndex
                });
            }));
        }
        /// <summary>
        /// Sends no payload, only a fresh empty EventArgs.
        /// </summary>
        public void pivotExpandButtonPressed()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                GlobalControlEvents.OnPivotExpandButtonPressed(this, new EventArgs());
            }));
        }
    }
}
