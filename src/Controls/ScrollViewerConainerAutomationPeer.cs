/*
 * Automation peer for a user control that adds a ScrollViewerAutomationPeer for the first
 * ScrollViewer found under the owner to the default child peers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    class ScrollViewerConainerAutomationPeer : UserControlAutomationPeer
    {
        public ScrollViewerConainerAutomationPeer(UserControl owner)
            : base(owner)
        {


        }
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var children= base.GetChildrenCore();
            try
            {
                IEnumerable<ScrollViewer> svChildren = ((DependencyObject)this.Owner).ChildrenOfType<ScrollViewer>();
                if (svChildren != null)
                {
                    // If no ScrollViewer is found, an empty list is returned and the default child
                    // peers are dropped. A null sequence or any exception leaves the default peers
                    // unchanged.
                    if (svChildren.Count() == 0)
                        return new List<AutomationPeer>();
                    ScrollViewer scrollViewer = svChildren.First();
                    if (scrollViewer != null)
                    {
                        if (children == null)
                            children = new List<AutomationPeer>();
                        children.Add(new ScrollViewerAutomationPeer(scrollViewer));
                    }
                }
            }
            catch
            {
                return children;
            }
            return children;
        }
    }
}
