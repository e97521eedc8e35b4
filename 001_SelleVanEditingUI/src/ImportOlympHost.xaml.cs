/*
 * Launches an external browser process located beside the configured install path and relays the
 * files it reports back as an OnFileAdding event. StartImport resolves the ImportModule executable
 * and the preselected category, then blocks in ShowDialog. Becoming visible runs OnVisibleChanged,
 * which starts the process with a per-instance pipe name and then opens the server pipe worker.
 * MessageHandler turns each AddFiles payload into local paths and hides the window on a message
 * whose command and data are both null, and the process exit disposes the worker.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using SelleVan.Common;
using SelleVan.NVResources;
using System.Diagnostics;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Carries the local paths of the chosen files; the getter returns the same array instance
    /// passed to the constructor, so a change made by one handler is seen by later handlers.
    /// </summary>
    public class AddingFileEventArgs : EventArgs
    {
        private string[] _filePaths;

        public AddingFileEventArgs(string[] filePaths)
        {
            _filePaths = filePaths;
        }

        public string[] FilePaths
        {
            get { return _filePaths; }
        }
    }

    /// <summary>
    /// Interaction logic for ImportOlympHost.xaml
    /// </summary>
    public partial class ImportOlympHost : Window
    {
        //============================================================================
        // Common Parameter for Olymp

        const string ImportModule = "MediaLibBrowser.exe";

        const string VideoLib = "Videos";
        const string AudioLib = "Music";
        const string PictureLib = "Pictures";

        /// <summary>
        /// Passed to TimeSpan.FromSeconds when the pipe worker is created, so the value counts
        /// seconds.
        /// </summary>
        const int ConnectionTimeOut = 5000;
        const string AddFileCommand = "AddFiles";


        public ImportOlympHost()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Although marked as flags, StartImport matches only single values; None or a combination
        /// such as Video | Audio (3) falls to the default and selects the video category.
        /// </summary>
        [Flags]
        public enum ImportType
        {
            None = 0x00,
            Video = 0x0001,
            Audio = 0x0002,
            Picture = 0x0004,
        }

        private string _OlympPath;
        private PipeWorker _piper;
        public event AddingFileEventHandler OnFileAdding;
        /// <summary>
        /// A new GUID per window instance, handed to the child through -PipeName so that both ends
        /// use the same pipe name.
        /// </summary>
        private string PipeName = Guid.NewGuid().ToString();
        string selectedLib = VideoLib;

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                List<string> lbi = new List<string>();
                lbi.Add(AudioLib);
                lbi.Add(PictureLib);
                lbi.Add(VideoLib);
                string VisibleCategories = string.Join(",", lbi.ToArray()); //seperate each category must by comma
                string olympTitle = Strings.GetString("EditingUI.ImportOlympTitle");
                string olympButton = Strings.GetString("EditingUI.ImportOlympButton");
                string ownerhandle = AppSolution.MainWindowHandle.ToString();
                Process process = new Process();
                process.StartInfo.FileName = _OlympPath;
                // The visible-category list and the dialog title are quoted so that commas and
                // spaces stay inside one argument; the thumbnail size is fixed at 180.
                process.StartInfo.Arguments = "-VisibleCategories=\"" + VisibleCategories.ToString() + "\"" + " -SelectedCategory=" + selectedLib + " -PipeName=" + PipeName
                                + " -DialogTitle=\"" + olympTitle + "\"" + " -AddButtonText=" + olympButton + " -ThumbnailSize=" + 180 + " -OwnerHandle=" + ownerhandle;
                process.EnableRaisingEvents = true;
                process.Exited += new EventHandler(MediaHubSession_Exited);

                process.Start();

                // The worker is created only after the process has started, under the name passed
                // in its arguments, and every command it receives goes to MessageHandler.
                _piper = new ServerPipeWorker(PipeName, TimeSpan.FromSeconds(ConnectionTimeOut), MessageHandler);
                _piper.Connect();
            }
        }

        /// <summary>
        /// Releases the pipe worker once the child exits; the null check makes a repeated or late
        /// exit harmless.
        /// </summary>
        private void MediaHubSession_Exited(object sender, EventArgs e)
        {
            if (_piper != null)
            {
                _piper.Dispose();
                _piper = null;
            }
        }

        private void MessageHandler(string command, string data)
        {
            if (command == AddFileCommand)
            {
                string[] filepaths = data.Split('|');
                int count = filepaths.Length;
                var paths = new string[count];
                for (int i = 0; i < count; ++i)
                {
                    var uri = new Uri(filepaths[i]);
                    paths[i] = uri.LocalPath;
                }
                // Notify to MainWindow for adding candidate file to asset.
                if (OnFileAdding != null)
                    OnFileAdding(this, new AddingFileEventArgs(paths));
            }
            // A message with both values null hides the window instead of adding files.
            if (command == null && data == null)
                this.Hide();
        }

        public void StartImport(ImportType importType)
        {
            string mediaHubInstallPath = EllemexSolution.Instance.MediaHubPath;

            // The module is expected in the same folder as the configured path: for
            // C:\App\Hub.exe, the substring before the last backslash is C:\App, and the module
            // name is appended to it.
            try { _OlympPath = System.IO.Path.Combine(mediaHubInstallPath.Substring(0, mediaHubInstallPath.LastIndexOf('\\')), ImportModule); }
            catch (ArgumentException)
            {
                // A path with no backslash makes LastIndexOf return -1, and Substring(0, -1)
                // throws ArgumentOutOfRangeException, which derives from ArgumentException, so the
                // import ends without showing anything.
                return;
            }

            if (File.Exists(_OlympPath))
            {
                switch (importType)
                {
                    case ImportType.Video:
                        {
                            selectedLib = VideoLib;
                            break;
                        }
                    case ImportType.Audio:
                        {
                            selectedLib = AudioLib;
                            break;
                        }
                    case ImportType.Picture:
                        {
                            selectedLib = PictureLib;
                            break;
                        }
                    default:
                        {
                            selectedLib = VideoLib;
                            break;
                        }
                }
                try
                {
                    // ShowDialog blocks until the window closes; showing it triggers
                    // OnVisibleChanged, which launches the child and opens the pipe.
                    ShowDialog();
                }
                catch (ArgumentNullException) /*Show must call in STA Thread*/
                {
                }
                catch (InvalidOperationException) /*Not yet call Show()*/
                {
                }
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
        }
    }
}
