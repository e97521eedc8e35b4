/*
 * Supplies the default indexed-folder settings that a shared settings object wraps. Initialize
 * turns on inclusion of the Windows library and turns off small-file indexing. Below Windows NT
 * 6.1 it also gathers the user's pictures and music folders and several shell video and common
 * media folders. Each of those folders is turned into a media path, and the whole set is mapped to
 * object ids through the injected path mapper. Create yields a fresh instance that shares the same
 * mapper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using Ellemex.Framework.Toolkit.ShellLib;

namespace Ellemex.Framework.SmmAppConfig
{
    internal class IndexedFolderSettingsN11Common : IndexedFolderSettings
    {
        private IObjectIdPathMapper pathMapper;

        /// <summary>
        /// Fixes the shared-object id and the change message that identify these settings; the
        /// mapper is kept for later folder-to-id mapping.
        /// </summary>
        public IndexedFolderSettingsN11Common(IObjectIdPathMapper pathMapper)
        {
            Id = SharedObjectId.SharedIndexedFolderSettings;
            ChangeMessageId = SmmContracts.SimpleIpcMessage.SharedSettingsIndexedFolderChanged;
            this.pathMapper = pathMapper;
        }

        public override IndexedFolderSettings Create()
        {
            return new IndexedFolderSettingsN11Common(pathMapper);
        }

        /// <summary>
        /// Defaults are set first; the folder list is only filled where Windows libraries are
        /// unavailable.
        /// </summary>
        public override void Initialize()
        {
            IncludeWindowsLibrary = true;
            IndexSmallFiles = false;
            if (!LibrariesSupported())
            {
                this.AddSpecialFolders();
            }
        }

        private static bool LibrariesSupported()
        {
            Version version = Environment.OSVersion.Version;
            // For example, version 6.0 compares below 6.1, so this returns false and the special
            // folders are added; 6.1 or 10.0 returns true. Any non-NT platform also returns false.
            return Environment.OSVersion.Platform == PlatformID.Win32NT && (version.CompareTo(new Version(6, 1)) >= 0);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void AddSpecialFolders()
        {
            List<string> folders = new List<string>();
            string myPictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            // GetFolderPath yields an empty string when a folder is absent, and such folders are
            // skipped.
            if (!String.IsNullOrEmpty(myPictures))
            {
                folders.Add(myPictures);
            }

            string myMusic = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            if (!String.IsNullOrEmpty(myMusic))
            {
                folders.Add(myMusic);
            }

            // Any exception from the shell lookups is swallowed, so folders already collected,
            // including earlier shell folders, are still used.
            try
            {
                AddSpecialFolderPath(folders, ShellApi.CSIDL.CSIDL_MYVIDEO);
                AddSpecialFolderPath(folders, ShellApi.CSIDL.CSIDL_COMMON_PICTURES);
                AddSpecialFolderPath(folders, ShellApi.CSIDL.CSIDL_COMMON_MUSIC);
                AddSpecialFolderPath(folders, ShellApi.CSIDL.CSIDL_COMMON_VIDEO);
            }
            catch (System.Exception)
            {
            }

            List<IMediaPath> specialFolders = new List<IMediaPath>();
            IMediaPathFactory factory = new MediaPathFactory();
            foreach (var folder in folders)
            {
                var mediaPath = factory.CreateFromFullPath(folder, true);
                specialFolders.Add(mediaPath);
            }

            // The whole list is mapped in one call and added to Folders as a single entry.
            this.Folders.Add(pathMapper.GetObjectIds(specialFolders));
        }

        private static void AddSpecialFolderPath(List<string> folders, ShellApi.CSIDL specialFolderId)
        {
            // Capacity 260 matches the Windows MAX_PATH buffer that SHGetFolderPath writes into.
            StringBuilder sb = new StringBuilder(260);
            // A zero HRESULT means success; an empty result is still skipped.
            if ((NativeMethods.SHGetFolderPath(System.IntPtr.Zero, specialFolderId, System.IntPtr.Zero, 0, sb) == 0) && (sb.Length > 0))
            {
                folders.Add(sb.ToString());
            }
        }
    }
}
