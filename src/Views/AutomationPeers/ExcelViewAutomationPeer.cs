/*
 * Exposes the spreadsheet view to UI Automation as a custom control whose children are rectangle
 * peers: one for each auto-filter button and each shape reported by ExcelLib.baseView, plus one
 * for the grid selection's bounding box. ExcelViewAutomationPeer builds these children lazily in
 * GetChildrenCore and caches them. The global events it subscribes to in AttachToEvents clear that
 * cache and raise StructureChanged, so clients re-query and the next GetChildrenCore rebuilds from
 * the current state. ExcelViewROIAutomationPeer reports a fixed class name, control type and
 * automation ID, and computes its screen bounds from a logical rectangle through the owner view.
 */
using Spreadsheet.EventSources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Spreadsheet.Views.AutomationPeers
{

    class ExcelViewAutomationPeer : FrameworkElementAutomationPeer
    {
        ExcelView _owner;
        /// <summary>
        /// Cached child peers. An empty list means the next GetChildrenCore call must rebuild it,
        /// which is how every event handler below forces a refresh.
        /// </summary>
        List<ExcelViewROIAutomationPeer> _children = new List<ExcelViewROIAutomationPeer>();

        public ExcelViewAutomationPeer(ExcelView owner) : base(owner) { _owner = owner; }

        protected override string GetClassNameCore()
        {
            return "ExcelView";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base peer can return null when the element has no children, so a fresh list is
            // substituted before the region peers are appended.
            var peers = base.GetChildrenCore();
            if (peers == null)
            {
                peers = new List<AutomationPeer>();
            }

            // Children are built only when the cache is empty; otherwise the same peer objects are
            // returned, so their identities stay stable between structure changes.
            if (_children.Count == 0)
            {
                if (ExcelLibInterop.ExcelLib.baseView?.AutoFilterRects != null)
                {
                    // Numbering starts at 1 for each kind, so three filter buttons get the
                    // automation IDs AutoFilter1, AutoFilter2 and AutoFilter3, and shapes start
                    // again at Shape1.
                    int i = 1;
                    foreach (var rect in ExcelLibInterop.ExcelLib.baseView?.AutoFilterRects)
                    {
                        _children.Add(new ExcelViewROIAutomationPeer(AutomationControlType.Button, "AutoFilter", "AutoFilter" + i.ToString(), _owner, rect));
                        ++i;
                    }
                }

                if (ExcelLibInterop.ExcelLib.baseView?.ShapesRects != null)
                {
                    int i = 1;
                    foreach (var rect in ExcelLibInterop.ExcelLib.baseView?.ShapesRects)
                    {
                        _children.Add(new ExcelViewROIAutomationPeer(AutomationControlType.Button, "Shape", "Shape" + i.ToString(), _owner, rect));
                        ++i;
                    }
                }

                // The grid-selection peer is added on every rebuild, even when no sheet view
                // exists, using the selection bounding box as it is at build time.
                _children.Add(new ExcelViewROIAutomationPeer(AutomationControlType.Button, "GridSelection",  "GridSelection", _owner,
                    ViewModels.ViewModelsFactory.SelectionViewModel.BoundingBox));
            }

            peers.AddRange(_children);


            return peers;
        }

        /// <summary>
        /// Each subscription here must be matched by DetachFromEvents, because the static events
        /// hold references to this peer's handlers for as long as they stay attached.
        /// </summary>
        public void AttachToEvents()
        {
            GlobalControlEvents.FiltersChanged += GlobalControlEvents_FiltersChanged;

            GlobalControlEvents.ObjectSelected += new ObjectSelectedEventHandler(GlobalControlEvents_ObjectSelected);

            GlobalControlEvents.SelectionDidChange += GlobalControlEvents_SelectionChanged;

            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
        }

        public void DetachFromEvents()
        {
            GlobalControlEvents.FiltersChanged -= GlobalControlEvents_FiltersChanged;

            // Removing with a newly created delegate works because delegates compare equal by
            // target and method.
            GlobalControlEvents.ObjectSelected -= new ObjectSelectedEventHandler(GlobalControlEvents_ObjectSelected);

            GlobalControlEvents.SelectionDidChange -= GlobalControlEvents_SelectionChanged;

            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
        }

        /// <summary>
        /// Same effect as Rebuild: dropping the cache and raising StructureChanged makes clients
        /// re-query the children, which are then rebuilt from the current view state.
        /// </summary>
        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            _children.Clear();
            this.RaiseAutomationEvent(AutomationEvents.StructureChanged);
        }

        private void Rebuild()
        {
            _children.Clear();
            this.RaiseAutomationEvent(AutomationEvents.StructureChanged);
        }

        private void GlobalControlEvents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            Rebuild();
        }

        private void GlobalControlEvents_FiltersChanged(object sender)
        {
            Rebuild();
        }

        private void GlobalControlEvents_FiltersChanged1(object sender, EventArgs e)
        {
            
        }
    }

    /// <summary>
    /// Peer for one rectangular region inside the owner view. It has no element of its own, so its
    /// identity data comes from the constructor, and its position is kept in the view's logical
    /// coordinates.
    /// </summary>
    class ExcelViewROIAutomationPeer : FrameworkElementAutomationPeer
    {
        ExcelView _owner;
        string _class_name;
        AutomationControlType _type;
        string _automation_id;

        Rect _logical_rect;

        /// <summary>
        /// StructureChanged is raised only when the rectangle actually differs, so repeated calls
        /// with the same value are silent.
        /// </summary>
        public void setRect(Rect rect)
        {
            if(_logical_rect != rect)
            {
                _logical_rect = rect;
                this.RaiseAutomationEvent(AutomationEvents.StructureChanged);
            }
        }

        public Rect BoundingRect { get { return _logical_rect; } }

        public ExcelViewROIAutomationPeer(AutomationControlType type, string class_name, string automation_id, ExcelView owner, Rect logical_rect) : base(owner)
        {
            _owner = owner;
            _class_name = class_name;
            _type = type;
            _automation_id = automation_id;
            _logical_rect = logical_rect;
        }

        protected override string GetClassNameCore()
        {
            return _class_name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return _type;
        }

        /// <summary>
        /// The logical rectangle first goes through the owner's LogicalRectToScreen, then both
        /// corners of that result are mapped with PointToScreen to form the rectangle reported to
        /// clients.
        /// </summary>
        protected override Rect GetBoundingRectangleCore()
        {
            Rect _screen_rect = _owner.LogicalRectToScreen(BoundingRect);

            return new Rect(_owner.PointToScreen(_screen_rect.TopLeft), _owner.PointToScreen(_screen_rect.BottomRight));
        }

        protected override string GetAutomationIdCore()
        {
            return _automation_id;
        }
    }
}
