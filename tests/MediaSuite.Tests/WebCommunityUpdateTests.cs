using System;
using System.IO;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Web;
using MITETORWebDSPluginLib;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The web-community export's update: a required update of the web plug-in. ExportFactory.HandleUpdates
    /// asks the WebUpdateManager that CoreFactory.CreateWebUpdateManager builds on the web instance pool
    /// whether an update is required; if so it shows UpdateView, whose UpdateViewModel.DoUpdate runs
    /// WebUpdateManager.Update and sets DidUpdate only when Update returns. The dialog, its view model and
    /// HandleUpdates' dialog branch don't load on net10.0 (ViewModelBase reads Dispatcher.CurrentDispatcher,
    /// the views are WPF), so the tests drive the update manager as those two callers do, on the web
    /// plug-in's local replacement, whose communities file says whether an update is required.
    /// </summary>
    [Collection("CommunitiesFolder")]
    public class WebCommunityUpdateTests : IDisposable
    {
        private readonly string _folder;

        public WebCommunityUpdateTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "WebCommunityUpdateTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            WebCommunityTests.SetCommunitiesFolder(_folder);
        }

        public void Dispose()
        {
            WebCommunityTests.SetCommunitiesFolder(null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// As CoreFactory.CreateWebUpdateManager (its pool hook is shared by every test class, so the
        /// manager is built here as that one line does).
        /// </summary>
        private static IWebUpdateManager UpdateManager()
        {
            return new WebUpdateManager(new WebCommunityTests.OnePool(new MITETORWebClass()));
        }

        private void WriteCommunities(string text)
        {
            File.WriteAllText(Path.Combine(_folder, "providers.xml"), text);
        }

        [Fact]
        public void RequiredUpdate_IsReportedAndPerformedByTheWebPlugIn()
        {
            WriteCommunities("<communities updateRequired=\"true\"><provider id=\"youtube\" /></communities>");

            // HandleUpdates shows the update dialog only for this answer.
            Assert.True(UpdateManager().IsUpdateAvailable);
            // The dialog's Update button, on a thread-pool thread: DoUpdate sets DidUpdate once this returns.
            UpdateManager().Update();

            // The next export asks for no update.
            Assert.False(UpdateManager().IsUpdateAvailable);
        }

        [Fact]
        public void RequiredUpdate_AnUpdateThatFailsIsNotTakenAsDone()
        {
            // Update throws, DoUpdate leaves DidUpdate false, and CreateDirector refuses the export
            // ("Required updates weren't performed").
            WriteCommunities("<communities updateRequired=\"true\">");

            Assert.Throws<ApplicationException>(() => UpdateManager().Update());
        }
    }
}
