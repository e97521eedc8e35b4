using System;
using System.IO;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Watches the profiles file and tells when it was changed from outside (new profiles are
    /// there to load).
    /// </summary>
    public sealed class RecodeProfileUpdate : IDisposable
    {
        private static readonly RecodeProfileUpdate instance = new RecodeProfileUpdate();
        private FileSystemWatcher _watcher;

        private RecodeProfileUpdate()
        {
        }

        public static RecodeProfileUpdate Instance
        {
            get { return instance; }
        }

        private event Action _updateAvailable;

        /// <summary>
        /// Raised when the profiles file changes; watching starts with the first handler.
        /// </summary>
        public event Action UpdateAvailable
        {
            add
            {
                _updateAvailable += value;
                StartWatching();
            }
            remove { _updateAvailable -= value; }
        }

        private void StartWatching()
        {
            if (_watcher != null)
            {
                return;
            }
            string path = Locator.Instance.JobStack.JobManager != null ? Locator.Instance.JobStack.JobManager.ProfilesFilePath : null;
            string folder = string.IsNullOrEmpty(path) ? null : Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }
            _watcher = new FileSystemWatcher(folder, Path.GetFileName(path));
            _watcher.Changed += (s, e) =>
            {
                Action handler = _updateAvailable;
                if (handler != null)
                {
                    handler();
                }
            };
            _watcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            if (_watcher != null)
            {
                _watcher.Dispose();
                _watcher = null;
            }
        }
    }
}
