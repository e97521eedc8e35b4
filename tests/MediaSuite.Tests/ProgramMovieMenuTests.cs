using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SelleVan;
using SelleVan.Common;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The SelleVan program's movie projects (011): App.OnStartup puts 010's ExpressProxy over the
    /// core's bridge table (IExpressInterface), and the start page offers Make a slide show / express
    /// movie / advanced movie and Start a new project when DocTypePermission.IsMovieEnabled, asked
    /// through that bridge, says yes (PageStartViewModel.AppendMakeMovieMenu; the view model is a
    /// DependencyObject and does not load here).
    /// </summary>
    [Collection("EditingTitles")]
    public class ProgramMovieMenuTests
    {
        private static readonly List<ProjectType> Asked = new List<ProjectType>();

        /// <summary>
        /// The core's entry: the movie project is permitted, the disc kinds are not. A native entry
        /// point (a managed delegate's pointer would come back from the bridge as that delegate).
        /// </summary>
        [UnmanagedCallersOnly]
        private static int CheckDocTypePermission(int docType, int global, int displayError, int importVideoToHD, int checkRecorder, int adverConsume)
        {
            Asked.Add((ProjectType)docType);
            return docType == (int)ProjectType.Type_Movie ? 1 : 0;
        }

        /// <summary>
        /// A table like the core's, with only CheckDocTypePermission filled.
        /// </summary>
        [Fact]
        public unsafe void StartPage_MovieMenusOffered_WhenTheCoresTableGrantsTheMovieProject()
        {
            Asked.Clear();
            IExpressInterface table = new IExpressInterface();
            table.CheckDocTypePermission = (IntPtr)(delegate* unmanaged<int, int, int, int, int, int, int>)&CheckDocTypePermission;

            IExpressFunctions previous = AMCMethods.ExpressFunc;
            AMCMethods.ExpressFunc = new ExpressProxy(&table);
            try
            {
                Assert.True(DocTypePermission.IsMovieEnabled());
                Assert.False(DocTypePermission.IsDVDVideoEnabled());
                Assert.False(DocTypePermission.IsBluRayEnabled());
                // The empty entries answer as the bridge with no table does.
                Assert.Empty(AMCMethods.ExpressFunc.GetDeviceNameList(ExEllemexDeviceType.Recorder, "DISC"));
                Assert.Null(AMCMethods.ExpressFunc.GetTitleInfo());
            }
            finally
            {
                AMCMethods.ExpressFunc = previous;
            }

            Assert.Equal(new[] { ProjectType.Type_Movie, ProjectType.Type_DVDVideo, ProjectType.Type_BDMV }, Asked);
        }
    }
}
