/*
 * Connects the application to ExcelLib. Initialize prepares the selection caches, starts the
 * library with a resource provider and the localized-functions setting, installs the crash
 * reporter, the HTML clipboard converter and the events bridge, sets the screen DPI, and
 * subscribes to selection and sheet events. The static selection and active-cell rectangles come
 * from two CachedProperty objects whose refresh methods read ExcelLib.baseView; the event handlers
 * invalidate both caches when a change is reported. Initialize must run before any static property
 * is read, because the caches are created there. Shutdown detaches the HTML converter before
 * shutting the library down.
 */
using System;
using ExcelLibInterop;
using MobiSystems.Telemetry;
using MobiSystems.Logging;
using Spreadsheet.MVVM;
using Spreadsheet;
using System.Collections.Generic;
using System.Windows;
using Spreadsheet.EventSources;
using MSAppNS.Utils;

namespace Spreadsheet.Utils
{
    internal class ExcelLibInterface
    {
        ExcelEventsBridge _eventsBridge;
        ExcelLibCrashlytics _crashlytics;
        HTMLClipboardConverter _htmlClipboardConverter;
        ExcelTableViewListener _tableViewListener;
        /// <summary>
        /// This field is static but is created in Initialize, so reading ActiveCellBoundingBox or
        /// SelectionBoundingBoxes before Initialize dereferences null.
        /// </summary>
        private static CachedProperty<Rect> _activeCellBoundingBox;
        private static CachedProperty<List<Rect>> _selectionBoundingBoxes;
        /// <summary>
        /// Returns the last rectangle of the selection list, or Rect.Empty when there is no list or
        /// the list is empty.
        /// </summary>
        internal static Rect SelectionBoundingBox
        {
            get
            {
                if (SelectionBoundingBoxes != null && SelectionBoundingBoxes.Count > 0)
                {
                    return SelectionBoundingBoxes[SelectionBoundingBoxes.Count - 1];
                }

                return Rect.Empty;
            }
        }
        internal static List<Rect> SelectionBoundingBoxes
        {
            get
            {
                return _selectionBoundingBoxes.Value;
            }
        }

        internal static Rect ActiveCellBoundingBox
        {
            get
            {
                return _activeCellBoundingBox.Value;
            }
        }

        private void GetSelection()
        {
            // With no base view the list becomes null, which SelectionBoundingBox turns into
            // Rect.Empty; the active cell likewise falls back to Rect.Empty.
            _selectionBoundingBoxes.Value = ExcelLib.baseView?.SelectionBoundingBoxes;
        }

        private void GetActiveCellBoundingBox()
        {
            _activeCellBoundingBox.Value = ExcelLib.baseView?.ActiveCellBoundingBox ?? Rect.Empty;
        }

        internal ExcelEventsBridge EventsBridge
        {
            get
            {
                return _eventsBridge;
            }
        }

        internal ExcelTableViewListener TableViewListener { get { return _tableViewListener; } }

        internal void Initialize()
        {
            _selectionBoundingBoxes = new CachedProperty<List<Rect>>(null, GetSelection, false);
            _activeCellBoundingBox = new CachedProperty<Rect>(Rect.Empty, GetActiveCellBoundingBox, false);
            // Reading ExcelSharedSettings here also runs its static constructor, so the settings
            // service locator must be ready before Initialize.
            ExcelLib.Initialize(new ResourceProvider(), ExcelSharedSettings.UseLocalizedFunctions.UseLocalizedFunctions);
            _crashlytics = new ExcelLibCrashlytics();
            _htmlClipboardConverter = new HTMLClipboardConverter();
            ExcelLib.SetCrashlytics(_crashlytics);
            ExcelLib.SetClipboardConverter(EClipboardFormat.HTML, _htmlClipboardConverter);
            _eventsBridge = new ExcelEventsBridge();
            _tableViewListener = new ExcelTableViewListener();
            ExcelLib.Register(EventsBridge);
            ExcelLib.SetScreenDPI(UIHelper.GetCurrentDPI());
            GlobalControlEvents.SelectionChanged += OnSelectionChanged;
            GlobalControlEvents.SelectionDidChange += GlobalControlEvents_SelectionDidChange;
            GlobalControlEvents.SelectionExpanded += GlobalControlEvents_SelectionExpanded;
            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
        }

        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            InvalidateCache();
        }

        private void GlobalControlEvents_SelectionExpanded(object sender, SelectionExpandedEventArgs args)
        {
            InvalidateCache();
        }

        /// <summary>
        /// Selection events invalidate the caches only when e.Updated is set, while sheet changes
        /// and selection expansion always do.
        /// </summary>
        private void GlobalControlEvents_SelectionDidChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.Updated)
            {
                InvalidateCache();
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Updated)
            {
                InvalidateCache();
            }
        }

        /// <summary>
        /// Both caches are always invalidated together.
        /// </summary>
        private void InvalidateCache()
        {
            _activeCellBoundingBox.Invalidate();
            _selectionBoundingBoxes.Invalidate();
        }

        internal void Shutdown()
        {
            _tableViewListener = null;
            _eventsBridge = null;
            ExcelLib.SetClipboardConverter(EClipboardFormat.HTML, null);
            ExcelLib.Shutdown();
            _crashlytics = null;
            _htmlClipboardConverter = null;
        }

    }
}
