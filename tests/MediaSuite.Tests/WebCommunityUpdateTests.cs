using System;
using System.Runtime.InteropServices;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Web;
using MITETORWebDSPluginLib;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// Job 7 of the web-community export: a required update of the web plug-in. ExportFactory.HandleUpdates
    /// asks the WebUpdateManager that CoreFactory.CreateWebUpdateManager builds on the web instance pool
    /// whether an update is required; if so it shows UpdateView, whose UpdateViewModel.DoUpdate runs
    /// WebUpdateManager.Update and sets DidUpdate only when Update returns. The dialog, its view model and
    /// HandleUpdates' dialog branch don't load on net10.0 (ViewModelBase reads Dispatcher.CurrentDispatcher,
    /// the views are WPF), so the tests drive the update manager as those two callers do. The local
    /// replacement of the web plug-in never requires an update; the answer "update required" comes from
    /// the update service below.
    /// </summary>
    public class WebCommunityUpdateTests
    {
        #region Test doubles

        /// <summary>
        /// The web plug-in's update service: says whether an update is required, counts the updates run,
        /// and answers each with the given result or a COM failure.
        /// </summary>
        private sealed class UpdateService : INOSWebUpdate
        {
            public bool Required;
            public bool Succeeds;
            public bool ComFailure;
            public int Updates;

            public bool IsUpdateAvailable
            {
                get { return Required; }
            }

            public bool Update()
            {
                Updates++;
                if (ComFailure) throw new COMException("The update service failed.", unchecked((int)0x80004005));
                return Succeeds;
            }
        }

        /// <summary>
        /// Hands out the given update interface and the local replacement for the rest, as WebInstancePool
        /// does per thread.
        /// </summary>
        private sealed class UpdatePool : IWebInstancePool
        {
            private readonly MITETORWebClass _web = new MITETORWebClass();
            private readonly INOSWebUpdate _update;

            public UpdatePool(INOSWebUpdate update) { _update = update ?? _web; }
            public INOSWebUpload MITETORWebUpload { get { return _web; } }
            public INOSWebUpdate MITETORWebUpdate { get { return _update; } }
            public INOSWebAuthorization MITETORWebAuthorization { get { return _web; } }
            public INOSWebAuthorization2 MITETORWebAuthorization2 { get { return _web; } }
            public INOSWebLogin MITETORWebLogin { get { return _web; } }
            public INOSWeb MITETORWeb { get { return _web; } }
            public INOSWebInfo MITETORWebInfo { get { return _web; } }
            public INOSWebErrorInfo MITETORWebErrorInfo { get { return _web; } }
            public void Clear() { }
        }

        #endregion

        /// <summary>
        /// As CoreFactory.CreateWebUpdateManager (its pool hook is shared by every test class, so the
        /// manager is built here as that one line does).
        /// </summary>
        private static IWebUpdateManager UpdateManager(INOSWebUpdate update)
        {
            return new WebUpdateManager(new UpdatePool(update));
        }

        [Fact]
        public void RequiredUpdate_IsReportedAndRunByTheWebPlugIn()
        {
            var service = new UpdateService { Required = true, Succeeds = true };
            var manager = UpdateManager(service);

            // HandleUpdates shows the update dialog only for this answer.
            Assert.True(manager.IsUpdateAvailable);
            // The dialog's Update button: DoUpdate sets DidUpdate once this returns.
            manager.Update();

            Assert.Equal(1, service.Updates);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RequiredUpdate_AnUpdateThatFailsIsNotTakenAsDone(bool comFailure)
        {
            // The local replacement requires no update and refuses one through ErrorMessage; a broken
            // plug-in fails with a COM error. Either way Update throws, DoUpdate leaves DidUpdate false,
            // and CreateDirector refuses the export ("Required updates weren't performed").
            var manager = UpdateManager(comFailure ? new UpdateService { Required = true, ComFailure = true } : null);

            Assert.Throws<ApplicationException>(() => manager.Update());
        }
    }
}
