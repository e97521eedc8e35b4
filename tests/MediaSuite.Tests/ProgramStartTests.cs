using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using SelleVan;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The SelleVan program's start (011): App.OnStartup hands in the bridge (010's ExpressProxy
    /// over the core's table, whose title entry is empty), MainWindow loads the recent projects, and a page-opening command
    /// brings the core's WM_SWITCHPAGE to PageEditing.OnSwitchPage. (App, MainWindow, the pages and
    /// PageStartViewModel are WPF types, and Configuration holds a Rect: none of them loads here.)
    /// </summary>
    [Collection("EditingTitles")]
    public class ProgramStartTests
    {
        /// <summary>
        /// The start page lists the projects newest first (WM_RECENT_PROJECT adds each one), and
        /// the saved list keeps the configured number of them (Load reads it from the
        /// configuration, set here in its place).
        /// </summary>
        [Fact]
        public void RecentProjects_SeveralNewestFirst_SavedUpToTheLimit()
        {
            RecentProjectsManager manager = SingletonObject<RecentProjectsManager>.Instance;
            FieldInfo maxCount = typeof(RecentProjectsManager).GetField("_maxCount", BindingFlags.Instance | BindingFlags.NonPublic);
            object previous = maxCount.GetValue(manager);
            manager.Projects.Clear();
            maxCount.SetValue(manager, 2);
            try
            {
                manager.Add(@"C:\Movies\first.nvc");
                manager.Add(@"C:\Movies\second.nvc");
                manager.Add(@"C:\Movies\third.nvc");

                Assert.Equal(new[] { @"C:\Movies\third.nvc", @"C:\Movies\second.nvc", @"C:\Movies\first.nvc" }, manager.Projects.Select(p => p.FullPath));
                string file = (string)typeof(RecentProjectsManager).GetField("_projectsPath", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
                using (FileStream stream = File.OpenRead(file))
                {
                    var saved = (SerializableProjects)new XmlSerializer(typeof(SerializableProjects)).Deserialize(stream);
                    Assert.Equal(new[] { @"C:\Movies\third.nvc", @"C:\Movies\second.nvc" }, saved.FullPaths);
                }
            }
            finally
            {
                maxCount.SetValue(manager, previous);
                manager.Projects.Clear();
            }
        }

        /// <summary>
        /// After a make-a-movie command the editing page asks the bridge App.OnStartup handed in for
        /// the core's title (PageEditing.OnSwitchPage), and its Loaded opens it
        /// (EditingViewManager.StartMovieLoad): with no core, a new empty movie.
        /// </summary>
        [Fact]
        public unsafe void Start_EditingPageOpensTheTitleTheBridgeHandsIn()
        {
            IExpressFunctions previousBridge = AMCMethods.ExpressFunc;
            int previousTitle = EditingSolution.Manager.CurrentTitleId;
            bool hadTitle = EditingSolution.Manager.IsValidTitleId(0);
            AMCMethods.ExpressFunc = new ExpressProxy(null);
            try
            {
                EditingSolution.Manager.Loader.PreLoad(AMCMethods.ExpressFunc.GetTitleInfo());
                bool settingLoaded = true;
                EditingSolution.Manager.Loader.LoadAsync(ref settingLoaded);

                Assert.False(settingLoaded);
                Assert.Equal(0, EditingSolution.Manager.CurrentTitleId);
                Assert.NotNull(EditingViewSolution.Current.Movie);
                Assert.True(SingletonObject<EditingMethods>.Instance.IsEmpty);
            }
            finally
            {
                AMCMethods.ExpressFunc = previousBridge;
                if (!hadTitle)
                {
                    EditingSolution.Manager.RemoveEditTitle(0);
                }
                EditingSolution.Manager.CurrentTitleId = previousTitle;
            }
        }
    }
}
