/*
 * Launch first keeps the jobs that have a non-empty source path, then looks up the editor's
 * program path in the local machine registry. The XML launch file is written to the temp folder
 * only after the editor is found, so a missing editor leaves no file behind. The editor is then
 * started with the file's path as its only argument.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.ViewModels;
using Microsoft.Win32;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Sends the source files of jobs to the video editor: writes a launch file listing them and
    /// starts the editor with it. Without an installed editor it tells the user.
    /// </summary>
    public static class EllemexVideoProjectBuilder
    {
        public const string EditorRegistryKey = @"SOFTWARE\Ellemex\SelleVan";
        public const string LaunchFileName = "RecodeToEditor" + App.LAUNCH_INFO_XML;

        /// <summary>
        /// Writes the launch file for the jobs' sources and returns its path.
        /// </summary>
        public static string WriteLaunchFile(IEnumerable<string> sourcePaths, TargetMediaType target, string folder)
        {
            // The root carries the target type as text and one file element per source path, in
            // the order given; the tag and attribute names come from KwikXML.
            XElement root = new XElement("LaunchInfo",
                new XAttribute("Target", target.ToString()),
                new XElement(KwikXML.FilesTag, sourcePaths.Select(p => new XElement(KwikXML.FileTag, new XAttribute(KwikXML.PathAttribute, p)))));
            string path = Path.Combine(folder, LaunchFileName);
            // The file name is fixed, so a save replaces any earlier launch file in the same
            // folder.
            new XDocument(root).Save(path);
            return path;
        }

        public static void Launch(IEnumerable<JobVMBase> jobs, TargetMediaType target)
        {
            List<string> sources = jobs.Where(j => j.Job != null && !string.IsNullOrEmpty(j.Job.MediaSourcePath))
                .Select(j => j.Job.MediaSourcePath).ToList();
            if (sources.Count == 0)
            {
                return;
            }
            string editor = GetEditorPath();
            if (string.IsNullOrEmpty(editor))
            {
                RecodeMessageBox.ShowLocalized("idsVideoEditorNotInstalled", "idsDlgCaptionError");
                return;
            }
            string launchFile = WriteLaunchFile(sources, target, Path.GetTempPath());
            // The path is quoted so that a temp folder with spaces still reaches the editor as a
            // single argument.
            Process.Start(editor, "\"" + launchFile + "\"");
        }

        private static string GetEditorPath()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(EditorRegistryKey))
                {
                    // Null comes back when the key or its Path value is missing, when the named
                    // file does not exist, or when reading the registry throws.
                    string path = key != null ? key.GetValue("Path") as string : null;
                    return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
