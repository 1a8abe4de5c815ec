/*
 * Keeps one FileWatcher per distinct path and turns a change in any of them into the app-wide
 * external-files-changed event on the UI thread. stopWatching unsubscribes, disposes and forgets
 * every watcher, so startWatching can begin again from empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels
{
    internal class ExternalLinksWatcher
    {
        internal void startWatching(List<string> paths) {
            foreach(string path in paths)
            {
                // Tracked paths are skipped, so overlapping calls never add a second watcher for
                // one path.
                if (!_watchers.ContainsKey(path))
                {
                    var fileWatcher = new FileWatcher(path);
                    fileWatcher.FileChanged += OnFileChanged;
                    _watchers.Add(path, fileWatcher);
                }
            }
        }

        private Dictionary<string, FileWatcher> _watchers = new Dictionary<string, FileWatcher>();

        private void OnFileChanged(object sender, EventArgs e)
        {
            // Watcher events come from a worker thread, so the dispatcher moves the notification
            // onto the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                GlobalControlEvents.OnExternalFilesChanged(this, EventArgs.Empty);
            }));
        }

        internal void stopWatching()
        {
            foreach (KeyValuePair<string, FileWatcher> pair in _watchers)
            {
                pair.Value.FileChanged -= OnFileChanged;
                pair.Value.Dispose();
            }
            _watchers.Clear();
        }
    }
}
