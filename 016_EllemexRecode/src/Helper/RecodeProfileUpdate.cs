using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Watches the profiles file and tells, on the thread that subscribed, when it was changed from
    /// outside: it holds a profile the job manager does not know (the program's own save holds none).
    /// </summary>
    public sealed class RecodeProfileUpdate : IDisposable
    {
        private static readonly RecodeProfileUpdate instance = new RecodeProfileUpdate();
        private FileSystemWatcher _watcher;
        private Dispatcher _dispatcher;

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
            _dispatcher = Dispatcher.CurrentDispatcher;
            _watcher = new FileSystemWatcher(folder, Path.GetFileName(path));
            _watcher.Changed += (s, e) =>
            {
                Action handler = _updateAvailable;
                if (handler != null && HasNewProfiles(path))
                {
                    _dispatcher.BeginInvoke(handler);
                }
            };
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// True when the file holds a profile the job manager does not know; false while the file
        /// is still being written.
        /// </summary>
        private static bool HasNewProfiles(string path)
        {
            try
            {
                RecodeJobManager jobManager = Locator.Instance.JobStack.JobManager;
                return XDocument.Load(path).Descendants(RecodeBaseProfile.NodeName)
                    .Any(p => jobManager.GetProfileByGUID((string)p.Attribute("GUID")) == null);
            }
            catch (Exception)
            {
                return false;
            }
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
