/*
 * Maintains the recent-projects list of `.nvc` paths, with the newest entry at index 0, persisted
 * to Projects.xml in the app-data folder. Add, OpenProject and RemoveProject change or reorder the
 * list and save immediately. Load replaces the list from the file and reads the cap that Save uses
 * for truncation. `_maxCount` stays 0 until Load runs, so a Save before Load writes an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using SelleVan.Common;
using System.Runtime.InteropServices;

namespace SelleVan
{
    public class RecentProjectsManager : SingletonObject<RecentProjectsManager>
    {
        #region variables
        public ObservableCollection<IRecentProject> Projects { get; private set; }

        private string _projectsPath = AppData.AppDataFolder + @"\Projects.xml";

        /// <summary>
        /// Read from configuration in Load. Save writes at most this many entries.
        /// </summary>
        private int _maxCount = 0;
        #endregion

        private RecentProjectsManager()
        {
            Projects = new ObservableCollection<IRecentProject>();
        }

        /// <summary>
        /// Index 0 returns without saving. Otherwise the entry moves to the front and the others
        /// shift down. For example, [A,B,C] with index 2 becomes [C,A,B].
        /// </summary>
        private void MoveToTop(int oldIndex)
        {
            if (oldIndex == 0)
                return;

            Projects.Move(oldIndex, 0);

            Save();
        }

        /// <summary>
        /// Saves even when the project was not in the list. The result reports whether a removal
        /// happened.
        /// </summary>
        public bool RemoveProject(IRecentProject project)
        {
            bool result = Projects.Remove(project);
            Save();

            return result;
        }

        public void OpenProject(IRecentProject project)
        {
            string filePath = project.FullPath;

            if (string.IsNullOrEmpty(filePath))
                return;

            GAnalyticsHelper.Instance.TrackEvent(
                "Level 3",
                "Open Ellemex Video project",
                "General",
                "Home screen");

            // The open command is sent before the file's existence is checked. Its result is used
            // only to decide on autoload.
            bool ret = AMCMethods.CommandHandler(AMCCommandId.OpenProject, Marshal.StringToHGlobalUni(filePath), IntPtr.Zero);

            // An entry whose file is missing is dropped from the list.
            if (!File.Exists(project.FullPath))
            {
                RemoveProject(project);
            }
            else
            {
                // Only a successful open of an `.nvc` file becomes the autoload project.
                // Configuration is saved only when that value changes.
                if (ret && Path.GetExtension(filePath).ToLower() == ".nvc")
                {
                    if (AppSolution.Configuration.Projects.AutoLoadProject != filePath)
                    {
                        AppSolution.Configuration.Projects.AutoLoadProject = filePath;
                        AppSolution.Configuration.Save();
                    }
                }
                MoveToTop(Projects.IndexOf(project));
            }
        }

        public void Add(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            // The extension check is case-insensitive, so `.NVC` is accepted.
            if (Path.GetExtension(path).ToLower() != ".nvc")
            {
                return;
            }

            foreach (var item in Projects)
            {
                // Full paths are compared case-insensitively. Adding "x.NVC" when "x.nvc" is
                // already listed moves the existing entry to the top instead of adding a
                // duplicate.
                if (item.FullPath.ToLower().CompareTo(path.ToLower()) == 0)
                {
                    MoveToTop(Projects.IndexOf(item));
                    return;
                }
            }

            IRecentProject newIRecentProject = new RecentProject(path);
            // The in-memory list is not trimmed here; Save only truncates what it writes.
            Projects.Insert(0, newIRecentProject);

            Save();
        }

        public bool Load()
        {
            _maxCount = AppSolution.Configuration.Projects.MaxProjectsCount;
            try
            {
                SerializableProjects serProject = null;

                // With no file, serProject stays null and the method returns false, leaving the
                // list untouched.
                if (File.Exists(_projectsPath))
                {
                    using (FileStream fs = new FileStream(_projectsPath, FileMode.Open))
                    {
                        fs.Seek(0, SeekOrigin.Begin);

                        XmlSerializer xmlSer = new XmlSerializer(typeof(SerializableProjects));
                        XmlReaderSettings readerSettings = new XmlReaderSettings();
                        // With DTDs prohibited and no resolver, external entities are not
                        // resolved.
                        readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                        readerSettings.XmlResolver = null;
                        using (XmlReader reader = XmlReader.Create(fs, readerSettings))
                            serProject = xmlSer.Deserialize(reader) as SerializableProjects;

                        fs.Close();
                    }
                }

                if (serProject == null)
                {
                    return false;
                }

                // The list is cleared before the paths are read. If the path array is null, the
                // exception leaves the list empty and returns false. Every stored path is loaded,
                // even beyond the cap.
                Projects.Clear();
                for (int i = 0; i < serProject.FullPaths.Length; ++i)
                {
                    Projects.Add(new RecentProject(serProject.FullPaths[i]));
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return false;
            }
            return true;
        }

        public bool Save()
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    SerializableProjects serProjects = new SerializableProjects();
                    // Example: 12 entries with a cap of 10 save the first 10.
                    int count = Projects.Count > _maxCount ? _maxCount : Projects.Count;
                    serProjects.FullPaths = new string[count];
                    for (int i = 0; i < count; ++i)
                    {
                        serProjects.FullPaths[i] = Projects[i].FullPath;
                    }

                    // Serialization goes to memory first, so a serializer error throws before
                    // FileMode.Create truncates the existing file.
                    XmlSerializer xmlSer = new XmlSerializer(typeof(SerializableProjects));
                    xmlSer.Serialize(ms, serProjects);
                    ms.Seek(0, SeekOrigin.Begin);

                    using (Stream outStream = new FileStream(_projectsPath, FileMode.Create, FileAccess.ReadWrite))
                        outStream.Write(ms.ToArray(), 0, (int)ms.Length);
                }
            }
            catch (System.Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                return false;
            }
            return true;
        }
    }
}
