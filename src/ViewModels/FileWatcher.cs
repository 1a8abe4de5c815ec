/*
 * Watches one file with a FileSystemWatcher and re-raises its last-write changes as a plain
 * FileChanged event. The input may be a file URI or a plain path. If the folder does not exist or
 * setup throws, no watcher is created, FileChanged is never raised, and Dispose then has nothing
 * to release.
 */
using System;
using System.IO;

namespace Spreadsheet.ViewModels
{
    internal class FileWatcher : IDisposable
    {
        public FileWatcher(string pathToFile) { 
            _fileName = pathToFile;
            string localPath = string.Empty;
            try
            {
                Uri uri = new Uri(pathToFile);
                localPath = uri.LocalPath;
            }
            catch {
                localPath = pathToFile;
            }
            
            try
            {
                string directory = Path.GetDirectoryName(localPath);
                if (Directory.Exists(directory))
                {
                    // The filter comes from the local path, so a URI input is matched by its
                    // unescaped file name.
                    _fileWatcher = new FileSystemWatcher(directory, Path.GetFileName(localPath));
                    // Only last-write changes are reported, so renames and deletions do not raise
                    // FileChanged.
                    _fileWatcher.NotifyFilter = NotifyFilters.LastWrite;
                    _fileWatcher.Changed += FileWatcher_Changed;
                    _fileWatcher.EnableRaisingEvents = true;
                }
            }
            catch 
            { 
                //Not important
            }
        }

        public event EventHandler<EventArgs> FileChanged;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _fileWatcher?.Dispose();
                }

                _disposedValue = true;
            }
        }

        private readonly string _fileName;
        private FileSystemWatcher _fileWatcher;
        private bool _disposedValue;

        private void FileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            FileChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
