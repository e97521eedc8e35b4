using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Ellemex.Framework.UXLibrary.Dialogs;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Resources;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Reads the files handed to Recode: a launch-info file (*.launchinfo.xml) names the view to
    /// open and the files to import; a Kwik media list names files to convert. A second start hands
    /// its file over to the running copy, which raises LaunchInfoAdding.
    /// </summary>
    /// <remarks>
    /// Launch-info layout: &lt;LaunchInfo ViewMode="MainViewMode.X"&gt;&lt;Files&gt;&lt;File Path="..."/&gt;&lt;/Files&gt;&lt;/LaunchInfo&gt;.
    /// Kwik layout: &lt;RecodeFiles&gt;&lt;Files&gt;&lt;File Path="..."/&gt;&lt;/Files&gt;&lt;/RecodeFiles&gt; (KwikXML).
    /// </remarks>
    public class LaunchInfoManager
    {
        public const string RootTag = "LaunchInfo";
        public const string ViewModeAttribute = "ViewMode";

        private static readonly LaunchInfoManager instance = new LaunchInfoManager();
        private static readonly string[] ViewModes = { Locator.HomeMode, Locator.VideoTranscodingMode, Locator.AudioTranscodingMode, Locator.DiscRippingMode, Locator.BDRippingMode, Locator.VideoPlaybackMode };

        public delegate void LaunchInfoAddEventHandler(object sender, LaunchInfoArgs e);

        /// <summary>
        /// Raised when a file list was handed over.
        /// </summary>
        public event LaunchInfoAddEventHandler LaunchInfoAdding;

        public static LaunchInfoManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The view mode a launch-info file names; the default when the file can't be read or
        /// names none that the program has.
        /// </summary>
        public string GetViewModeFromXml(string filePath, string defaultViewMode)
        {
            try
            {
                XElement root = XDocument.Load(filePath).Root;
                if (root == null || root.Name.LocalName != RootTag)
                {
                    return defaultViewMode;
                }
                XAttribute viewMode = root.Attribute(ViewModeAttribute);
                return viewMode != null && ViewModes.Contains(viewMode.Value) ? viewMode.Value : defaultViewMode;
            }
            catch (Exception)
            {
                return defaultViewMode;
            }
        }

        /// <summary>
        /// The file paths a launch-info file or Kwik list names (empty when it can't be read).
        /// </summary>
        public string[] ReadFileList(string filePath)
        {
            try
            {
                XElement root = XDocument.Load(filePath).Root;
                if (root == null)
                {
                    return new string[] { };
                }
                return root.Descendants(KwikXML.FileTag)
                    .Select(f => (string)f.Attribute(KwikXML.PathAttribute))
                    .Where(p => !string.IsNullOrEmpty(p))
                    .ToArray();
            }
            catch (Exception)
            {
                return new string[] { };
            }
        }

        /// <summary>
        /// Imports the files of a launch-info file into the current job list.
        /// </summary>
        public void LoadLaunchInfoXml(string filePath)
        {
            string[] paths = ReadFileList(filePath);
            JobListVMBase jobList = Locator.Instance.MasterVM.CurrentViewModel as JobListVMBase;
            if (jobList != null && paths.Length > 0)
            {
                jobList.StartImport(paths);
            }
        }

        /// <summary>
        /// Imports the files of a Kwik media list into the video conversion list.
        /// </summary>
        public void ParseKwikFileList(string filePath)
        {
            string[] paths = ReadFileList(filePath);
            if (paths.Length > 0)
            {
                Locator.Instance.TranscodeVideoJobListVM.StartImport(paths);
            }
        }

        /// <summary>
        /// Takes the path a second start handed over: a launch-info file comes from Recode, any
        /// other file from Kwik. An empty path hands over nothing. The video conversion list takes
        /// the hand-over while it is shown; on any other view (Home) it is taken here the same way.
        /// </summary>
        public void ReceiveHandOver(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            SourceType sourceType = path.EndsWith(App.LAUNCH_INFO_XML, StringComparison.CurrentCultureIgnoreCase)
                ? SourceType.FromRecode
                : SourceType.FromKwik;
            LaunchInfoAddEventHandler handler = LaunchInfoAdding;
            if (handler != null)
            {
                handler(this, new LaunchInfoArgs(path, sourceType));
            }
            else
            {
                HandOver(new LaunchInfoArgs(path, sourceType));
            }
        }

        /// <summary>
        /// Asks the user, opens the job list the hand-over names and imports its files there.
        /// </summary>
        private void HandOver(LaunchInfoArgs e)
        {
            if (!RecodeMessageBox.ShowYesNo(StringLoader.Load("idsImportingFromOtherApp"), StringLoader.Load("idsImportingMediaFiles"), PredefinedButtonId.ButtonNo))
            {
                return;
            }
            string targetMode = e.SourceType == SourceType.FromKwik ? Locator.VideoTranscodingMode : GetViewModeFromXml(e.FilePath, "MainViewMode.Undefined");
            if (targetMode != "MainViewMode.Undefined")
            {
                CloseAllDialogs(App.Current.MainWindow);
                if (Locator.Instance.MasterVM.TrySelectView(targetMode))
                {
                    if (e.SourceType == SourceType.FromRecode)
                    {
                        LoadLaunchInfoXml(e.FilePath.Trim());
                    }
                    else
                    {
                        ParseKwikFileList(e.FilePath.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Closes the dialogs the main window owns.
        /// </summary>
        public static void CloseAllDialogs(Window mainWindow)
        {
            if (mainWindow == null)
            {
                return;
            }
            foreach (Window owned in mainWindow.OwnedWindows.Cast<Window>().ToList())
            {
                owned.Close();
            }
        }
    }
}
