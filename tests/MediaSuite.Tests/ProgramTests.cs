/*
 * Tests the recent project list and the disc format permission checks without WPF. A static
 * constructor sends XDG_DATA_HOME to a folder of its own before any test runs. Each
 * recent-projects test clears the shared singleton manager's list before adding paths. The
 * permission tests put a recording IExpressFunctions into the static AMCMethods.ExpressFunc, call
 * each DocTypePermission check, and put the previous core back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SelleVan;
using SelleVan.Common;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The SelleVan program (011): the parts of its jobs that load without WPF. The start page
    /// keeps RecentProjectsManager's list (WM_RECENT_PROJECT adds to it), and the start page and
    /// the disc format dialog ask DocTypePermission which projects may be made.
    /// </summary>
    [Collection("EditingTitles")]
    public class ProgramTests
    {
        #region Recent projects (RecentProjectsManager)

        private static readonly string DataHome = Path.Combine(Path.GetTempPath(), "SelleVanProgramTests");

        /// <summary>
        /// Runs once, before any test in the class, so the variable is already set when a test
        /// first reaches RecentProjectsManager.
        /// </summary>
        static ProgramTests()
        {
            // AppData keeps the project list under the user's local data folder; the tests keep it
            // in a folder of their own.
            Directory.CreateDirectory(DataHome);
            // The variable is process-wide and is not reset afterwards, so other tests in the same
            // process see it too.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        }

        /// <summary>
        /// The manager is one instance for the whole process. Each test clears the list instead of
        /// making a new manager, since entries left by earlier tests would change the results.
        /// </summary>
        private static RecentProjectsManager EmptyRecentProjects()
        {
            RecentProjectsManager manager = SingletonObject<RecentProjectsManager>.Instance;
            manager.Projects.Clear();
            return manager;
        }

        [Fact]
        public void RecentProjects_ReopenedProjectMovesToTop_PathsCompareWithoutCase()
        {
            RecentProjectsManager manager = EmptyRecentProjects();
            manager.Add(@"C:\Movies\first.nvc");
            manager.Add(@"C:\Movies\second.nvc");

            // Trace: after the two adds, second.nvc is on top. Re-adding first.nvc in another case
            // moves the existing entry to the top, giving first, second. The stored spelling stays
            // as first added, with no duplicate.
            manager.Add(@"c:\MOVIES\FIRST.NVC");

            Assert.Equal(new[] { @"C:\Movies\first.nvc", @"C:\Movies\second.nvc" }, manager.Projects.Select(p => p.FullPath));
        }

        /// <summary>
        /// Null and a .nvcx path both leave the list empty. The .nvcx row shows the extension is
        /// matched whole, not by its leading letters.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData(@"C:\Movies\disc.nvcx")]
        public void RecentProjects_OnlyNvcProjectFilesAreListed(string path)
        {
            RecentProjectsManager manager = EmptyRecentProjects();

            manager.Add(path);

            Assert.Empty(manager.Projects);
        }

        [Fact]
        public void RecentProjects_RemovingAProjectNotListedReportsFalse()
        {
            RecentProjectsManager manager = EmptyRecentProjects();
            manager.Add(@"C:\Movies\first.nvc");

            // An unlisted project returns false and leaves the list as it was. The listed entry
            // itself returns true and empties the list.
            Assert.False(manager.RemoveProject(new RecentProject(@"C:\Movies\other.nvc")));
            Assert.True(manager.RemoveProject(manager.Projects[0]));
            Assert.Empty(manager.Projects);
        }

        #endregion

        #region Which projects may be made (DocTypePermission)

        /// <summary>
        /// The core's answer to CheckDocTypePermission, recording what it was asked.
        /// </summary>
        private sealed class PermissionCore : IExpressFunctions
        {
            /// <summary>
            /// Holds the project type, importVideoToHD and checkRecorder of each call. The global,
            /// displayError and adverConsume arguments are not recorded, so the tests don't check
            /// them.
            /// </summary>
            public readonly List<Tuple<ProjectType, bool, bool>> Asked = new List<Tuple<ProjectType, bool, bool>>();
            public bool Answer;

            public bool CheckDocTypePermission(int docTypeID, bool global, bool displayError, bool importVideoToHD, bool checkRecorder, bool adverConsume)
            {
                // The document type ID is cast to ProjectType so it can be compared with the
                // expected values in PermissionChecks.
                Asked.Add(Tuple.Create((ProjectType)docTypeID, importVideoToHD, checkRecorder));
                return Answer;
            }

            /// <summary>
            /// Every other core call throws, so a permission check that reaches anything but
            /// CheckDocTypePermission fails the test.
            /// </summary>
            public Collection<ClipInfo> DoMediaDetection(ExtDetectionType type, string filePath, ClipInfo itemInfo, ref bool isUseTransitions, int streamIndex = -1, bool silenceMode = false) { throw new NotSupportedException(); }
            public void CancelDetection(ExtDetectionType type) { throw new NotSupportedException(); }
            public Collection<ImportFileInfo> ImportFromSources(string importType) { throw new NotSupportedException(); }
            public bool IsImportingPPT() { throw new NotSupportedException(); }
            public Collection<DeviceInfo> GetDeviceNameList(ExEllemexDeviceType type, string importType) { throw new NotSupportedException(); }
            public void OnMissingFile(ref string fullName, ref bool isLoaded) { throw new NotSupportedException(); }
            public ExtMediaInfo GetMediaInfo(string fileName) { throw new NotSupportedException(); }
            public TitleLoadInfo GetTitleInfo() { throw new NotSupportedException(); }
            public void SetTitleInfo(TitleLoadInfo info, bool quiet = false) { throw new NotSupportedException(); }
            public void OnEditingUndoChanged() { throw new NotSupportedException(); }
            public void SaveProject(bool bSaveAs) { throw new NotSupportedException(); }
            public Collection<string> GetCaptureFiles() { throw new NotSupportedException(); }
            public Collection<string> GetContentPageFiles() { throw new NotSupportedException(); }
            public Collection<MenuStatusInfo> UpdateExpressButtonStatus(int pageType) { throw new NotSupportedException(); }
            public Collection<ClipInfo> DoBeatDetection(ExBeatDetectionOperation type, string filePath, int iStreamIndex, ClipInfo itemInfo, double sensitivity, ref double progress, ref bool finish) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Each row holds a check, the project type it must ask for, and the expected
        /// importVideoToHD and checkRecorder flags. For example, IsImportAVCHDEnabled asks
        /// Type_AVCHD with importVideoToHD true, and IsDVDVREnabled asks Type_DVDPVRVideo with
        /// checkRecorder true.
        /// </summary>
        public static IEnumerable<object[]> PermissionChecks()
        {
            yield return new object[] { (Func<bool>)DocTypePermission.IsDVDVideoEnabled, ProjectType.Type_DVDVideo, false, false };
            yield return new object[] { (Func<bool>)DocTypePermission.IsDVDVREnabled, ProjectType.Type_DVDPVRVideo, false, true };
            yield return new object[] { (Func<bool>)DocTypePermission.IsMiniDVDEnabled, ProjectType.Type_MiniDVD, false, false };
            yield return new object[] { (Func<bool>)DocTypePermission.IsAVCHDEnabled, ProjectType.Type_AVCHD, false, false };
            yield return new object[] { (Func<bool>)DocTypePermission.IsImportAVCHDEnabled, ProjectType.Type_AVCHD, true, false };
            yield return new object[] { (Func<bool>)DocTypePermission.IsBluRayEnabled, ProjectType.Type_BDMV, false, false };
            yield return new object[] { (Func<bool>)DocTypePermission.IsMovieEnabled, ProjectType.Type_Movie, false, false };
        }

        [Theory]
        [MemberData(nameof(PermissionChecks))]
        public void DiscFormats_AskTheCoreForTheirProjectType(Func<bool> check, ProjectType expected, bool importVideoToHD, bool checkRecorder)
        {
            // ExpressFunc is static, so the previous core is kept and restored in finally even
            // when an assert throws.
            IExpressFunctions previous = AMCMethods.ExpressFunc;
            var core = new PermissionCore { Answer = true };
            AMCMethods.ExpressFunc = core;
            try
            {
                // Calling with Answer true, then false, shows the check returns the core's answer
                // each time rather than a value kept from the first call.
                Assert.True(check());
                core.Answer = false;
                Assert.False(check());
            }
            finally
            {
                AMCMethods.ExpressFunc = previous;
            }

            // Runs after the core is restored. Every recorded call, from both answers, must carry
            // the same type and flags.
            Assert.All(core.Asked, a => Assert.Equal(Tuple.Create(expected, importVideoToHD, checkRecorder), a));
        }

        #endregion
    }
}
