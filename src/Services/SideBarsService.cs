/*
 * Keeps one sidebar instance per name, taken from application resources on first show and cached
 * in _sideBars. Later shows re-expand the cached instance and keep its first position, close
 * command and DataContext. Each show raises the open event and each close raises the closed event;
 * only DoCloseSideBar also collapses the bar.
 */
using MSAppNS;
using Spreadsheet.EventSources;
using System.Collections.Generic;

namespace Spreadsheet.Services
{
    class SideBarsService
    {
        public static SideBarBase ShowSideBar(string name, SideBarPosition pos, object DataContext = null)
        {
            SideBarBase sidebar = null;
            if (_sideBars.ContainsKey(name) && _sideBars[name] != null)
            {
                _sideBars[name].IsExpanded = true;
                sidebar = _sideBars[name];
            }
            else
            {
                // The resource key is the sidebar name; the close command set below only raises
                // the closed event and does not collapse the bar.
                sidebar = System.Windows.Application.Current.Resources[name] as SideBarBase;
                _sideBars.Add(name, sidebar);
                sidebar.Position = pos;
                sidebar.IsExpanded = true;
                sidebar.CloseCommand = new DelegateCommand((arg) => { CloseSideBar(name); });
                sidebar.DataContext = DataContext;
            }
            GlobalControlEvents.OnSideBarOpen(null, new System.ComponentModel.PropertyChangedEventArgs(name));
            return sidebar;
        }

        public static bool IsSideBarVisible(string name)
        {
            return _sideBars.ContainsKey(name) && _sideBars[name] != null && _sideBars[name].IsExpanded;
        }

        /// <summary>
        /// Does nothing for a bar that is unknown or already collapsed, so no closed event is
        /// raised twice from here.
        /// </summary>
        public static void DoCloseSideBar(string name)
        {
            if (IsSideBarVisible(name))
            {
                _sideBars[name].IsExpanded = false;
                CloseSideBar(name);
            }
        }

        public static void CloseSideBar(string name)
        {
            GlobalControlEvents.OnSideBarClosed(null, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        private static Dictionary<string, SideBarBase> _sideBars = new Dictionary<string, SideBarBase>();
    }
}
