/*
 * Tests the web-community export's model classes without WPF, driving them as the export's view
 * models would. Each test gets its own temporary folder holding a providers.xml of communities,
 * limits, links and accounts, and the folder is published through an application setting before
 * any model object is built. The doubles below choose which web plug-in object each interface or
 * thread sees, run work on one fixed thread, and deliver notifications at once so that
 * communicator callbacks can be checked synchronously. Tests then check validation results,
 * sign-in state and stored credentials, uploaded files and their property sidecar, transfer
 * arithmetic, and what the host is told.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using MITETOR.Utils.Client.NotificationCenter;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Core.Model.IO;
using MITETOR.WebCommunity.Core.Model.Web;
using MITETOR.WebCommunity.Core.Exceptions;
using MITETOR.WebCommunity.Export.Interop.Interfaces;
using MITETOR.WebCommunity.Export.Model;
using MITETORCredentialStorageLib;
using MITETORWebDSPluginLib;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The web-community export (004, 008, 009): the host creates CommunityExport, which builds
    /// the director, view models and these model classes. WPF does not run here, so the tests
    /// drive the model classes the way the export's view models do: validation against a
    /// community's limits, sign-in with kept credentials, web sign-in, upload through the web
    /// plug-in with a transfer stream, and the results and progress the host is told of. The web
    /// plug-in is its local replacement, pointed by the setting MITETOR.WebCommunity.CommunitiesFolder
    /// at a folder of each test with the communities and accounts below.
    /// </summary>
    [Collection("CommunitiesFolder")]
    public class WebCommunityTests : IDisposable
    {
        #region Test doubles

        /// <summary>
        /// Hands out one web plug-in object for every interface, as WebInstancePool does per thread.
        /// </summary>
        internal sealed class OnePool : IWebInstancePool
        {
            public OnePool(MITETORWebClass web) { Web = web; }
            public MITETORWebClass Web { get; private set; }
            /// <summary>
            /// Counts calls to Clear, so a test can check that closing the dialogs released the web
            /// objects exactly once.
            /// </summary>
            public int Cleared;
            /// <summary>
            /// Every property returns the same object. Sign-in done through the login interface is
            /// therefore visible to the upload and info interfaces of that pool.
            /// </summary>
            public INOSWebUpload MITETORWebUpload { get { return Web; } }
            public INOSWebUpdate MITETORWebUpdate { get { return Web; } }
            public INOSWebAuthorization MITETORWebAuthorization { get { return Web; } }
            public INOSWebAuthorization2 MITETORWebAuthorization2 { get { return Web; } }
            public INOSWebLogin MITETORWebLogin { get { return Web; } }
            public INOSWeb MITETORWeb { get { return Web; } }
            public INOSWebInfo MITETORWebInfo { get { return Web; } }
            public INOSWebErrorInfo MITETORWebErrorInfo { get { return Web; } }
            public void Clear() { Cleared++; }
        }

        /// <summary>
        /// Hands each thread its own web plug-in object, as WebInstancePool does.
        /// </summary>
        private sealed class PerThreadPool : IWebInstancePool
        {
            /// <summary>
            /// ThreadLocal builds a fresh web object the first time each thread reads Value and
            /// returns that same object to that thread afterwards. Two threads never share one, so
            /// any sign-in state that has to be seen across threads must live outside the object.
            /// </summary>
            private readonly ThreadLocal<MITETORWebClass> _web = new ThreadLocal<MITETORWebClass>(() => new MITETORWebClass());
            public INOSWebUpload MITETORWebUpload { get { return _web.Value; } }
            public INOSWebUpdate MITETORWebUpdate { get { return _web.Value; } }
            public INOSWebAuthorization MITETORWebAuthorization { get { return _web.Value; } }
            public INOSWebAuthorization2 MITETORWebAuthorization2 { get { return _web.Value; } }
            public INOSWebLogin MITETORWebLogin { get { return _web.Value; } }
            public INOSWeb MITETORWeb { get { return _web.Value; } }
            public INOSWebInfo MITETORWebInfo { get { return _web.Value; } }
            public INOSWebErrorInfo MITETORWebErrorInfo { get { return _web.Value; } }
            /// <summary>
            /// Does nothing, because no test here checks release through this pool.
            /// </summary>
            public void Clear() { }
        }

        /// <summary>
        /// One thread that runs each action handed to it, in turn.
        /// </summary>
        private sealed class DedicatedThread
        {
            /// <summary>
            /// Unbounded queue of work. The worker blocks on it while it is empty.
            /// </summary>
            private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

            public DedicatedThread()
            {
                // GetConsumingEnumerable waits for each added action and runs them in the order
                // they were added, all on this one thread. The thread is a background thread, so
                // it does not keep the test process alive.
                new Thread(() => { foreach (var action in _work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            }

            public void Run(Action action)
            {
                // Set only after the action returns, so the caller sees every effect of the action
                // once Wait succeeds.
                var done = new ManualResetEventSlim();
                _work.Add(() => { action(); done.Set(); });
                // Blocks the test thread for up to 10 seconds. If the action has not finished by
                // then, Wait returns false and the test fails here rather than hanging.
                Assert.True(done.Wait(10000));
            }
        }

        /// <summary>
        /// Delivers each post at once to the observers of its name (the real centre delivers on the
        /// WPF dispatcher).
        /// </summary>
        private sealed class ImmediateNotificationCenter : INotificationCenter
        {
            /// <summary>
            /// Pairs of notification name and callback. The observer and notifier id are not kept,
            /// so every callback for a name fires regardless of who posts it.
            /// </summary>
            private readonly List<Tuple<string, NotificationCallback>> _observations = new List<Tuple<string, NotificationCallback>>();
            /// <summary>
            /// Records every posted name in order, whether or not anyone observes it. Tests use it
            /// to check that the code under test posted a notification.
            /// </summary>
            public readonly List<string> Posted = new List<string>();

            public void Observe(IObserver observer, string notificationName, string notifierId, NotificationCallback callback)
            {
                _observations.Add(Tuple.Create(notificationName, callback));
            }
            /// <summary>
            /// Observations are never removed, which is enough for these tests because each test
            /// builds its own centre.
            /// </summary>
            public void StopObserving(IObserver observer, string notificationName, string notifierId) { }
            public void StopObserving(IObserver observer) { }
            public void Post(INotifier notifier, string notificationName, IDictionary<string, object> data, bool instantPost)
            {
                Posted.Add(notificationName);
                // ToList copies the matches before calling back. A callback that calls Observe
                // therefore does not change the list while it is being enumerated. The instantPost
                // flag is ignored, and delivery always happens before Post returns.
                foreach (var observation in _observations.Where(item => item.Item1 == notificationName).ToList())
                    observation.Item2(notificationName, notifier, data);
            }
            public void Post(INotifier notifier, string notificationName, IDictionary<string, object> data)
            {
                Post(notifier, notificationName, data, false);
            }
            public bool IsNull() { return false; }
        }

        private sealed class Poster : INotifier
        {
            public INotificationCenter NotificationCenter { get; set; }
            /// <summary>
            /// A fixed id, since the centre here never filters on it.
            /// </summary>
            public string NotifierId { get { return "test.poster"; } }
        }

        #endregion

        /// <summary>
        /// Key under which the program reads the folder of communities and accounts.
        /// </summary>
        private const string CommunitiesFolderSetting = "MITETOR.WebCommunity.CommunitiesFolder";

        private readonly string _folder;

        public WebCommunityTests()
        {
            // Format "N" writes the Guid as 32 hex digits without hyphens. This gives each test
            // instance its own folder, so stores, sessions and uploads from one test never reach
            // another.
            _folder = Path.Combine(Path.GetTempPath(), "WebCommunityTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // Builds the communities file the web plug-in reads. The first provider accepts two
            // video types up to 1000 bytes and 600 seconds, lists two categories and a register
            // link, and has an account for Login. The second has only an account. The third has a
            // size limit that is not a plain number. The last two sign in through Authorization
            // and Authorization2 and have no accounts.
            new XElement("communities",
                new XElement("provider", new XAttribute("id", Community.Youtube), new XAttribute("usage", "Upload"), new XAttribute("auth", "Login"),
                    new XElement("mediaType", "video/mp4"), new XElement("mediaType", "video/mpeg"),
                    new XElement("restriction", new XAttribute("name", "MITETOR.WebDSPlugin.MaxMediaSize"), "1000"),
                    new XElement("restriction", new XAttribute("name", "MITETOR.WebDSPlugin.MaxMediaDuration"), "600"),
                    new XElement("category", new XAttribute("id", "10"), "Music"), new XElement("category", new XAttribute("id", "22"), "People"),
                    new XElement("link", new XAttribute("type", "LINK_REGISTER"), "http://localhost/register"),
                    new XElement("account", new XAttribute("user", "anna"), new XAttribute("password", "secret"))),
                new XElement("provider", new XAttribute("id", Community.Kwick), new XAttribute("auth", "Login"),
                    new XElement("account", new XAttribute("user", "anna"), new XAttribute("password", "secret"))),
                new XElement("provider", new XAttribute("id", Community.MySpace),
                    new XElement("restriction", new XAttribute("name", "MITETOR.WebDSPlugin.MaxMediaSize"), "90MB")),
                new XElement("provider", new XAttribute("id", Community.Flickr), new XAttribute("auth", "Authorization")),
                new XElement("provider", new XAttribute("id", Community.Facebook), new XAttribute("auth", "Authorization2")))
                .Save(Path.Combine(_folder, "providers.xml"));
            // Done last, after the file exists, so anything that reads the setting finds a
            // complete folder.
            SetCommunitiesFolder(_folder);
        }

        public void Dispose()
        {
            // Clears the setting before deleting the folder, so no later reader is pointed at a
            // folder that is gone. The recursive delete also removes stores, sessions and uploads
            // the tests created.
            SetCommunitiesFolder(null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Sets the program's setting as a host's App.config would.
        /// </summary>
        internal static void SetCommunitiesFolder(string folder)
        {
            // Opens the running executable's own configuration file. The collection attribute on
            // the class keeps tests that share this file from running in parallel.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Removing first means null leaves the key absent, and a new folder replaces the old
            // value instead of sitting beside it.
            config.AppSettings.Settings.Remove(CommunitiesFolderSetting);
            if (folder != null) config.AppSettings.Settings.Add(CommunitiesFolderSetting, folder);
            // Modified writes only the changed settings back to the file.
            config.Save(ConfigurationSaveMode.Modified);
            // Drops the cached appSettings section, so the next read of
            // ConfigurationManager.AppSettings loads the value just saved.
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// A service CoreFactory builds on the pool, through its own test hook (the real
        /// WebInstancePool needs a named system event, which only Windows has).
        /// </summary>
        private static T FromCoreFactory<T>(IWebInstancePool pool, Func<CoreFactory, T> create)
        {
            // Static hooks that CoreFactory reads when it builds services. They stay set only
            // while create runs.
            CoreFactory.TestFakeCommunityProvider = true;
            CoreFactory.TestFakeWebInstancePool = pool;
            try
            {
                // The service has to be built inside create. Whatever it receives from the pool
                // while being built is what it keeps once the hooks are reset.
                return create(new CoreFactory());
            }
            finally
            {
                // Runs even when create throws, so a failing test does not leave the hooks set for
                // the tests that follow.
                CoreFactory.TestFakeCommunityProvider = false;
                CoreFactory.TestFakeWebInstancePool = null;
            }
        }

        private static Dictionary<string, string> Credentials(string password)
        {
            // The keys match the key list that CreatePersistence gives the store, and the user
            // name matches the account in providers.xml. Only the password varies between tests.
            return new Dictionary<string, string> { { "username", "anna" }, { "password", password } };
        }

        private string WriteFile(string name, byte[] content)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        private WebAuthenticationPersistence CreatePersistence()
        {
            // As CoreFactory.CreateWebLogin keeps credentials, with the store in the test folder.
            var credentialManager = new MITETORCredentialManagerClass();
            // Each test gets a fresh store file inside its own folder. The meaning of the second
            // argument is not shown here.
            credentialManager.Init(Path.Combine(_folder, "webcommunity.bin"), true);
            // The array names the keys the store keeps. The test for missing keys expects a store
            // call without the password to throw.
            return new WebAuthenticationPersistence(credentialManager, new[] { "username", "password" });
        }

        /// <summary>
        /// The default URI is not a file on disk. Tests that read content overwrite it with
        /// WriteFile, and the missing-file test depends on this default.
        /// </summary>
        private static MediaItem Item(string id, string mimeType, long size, long duration, bool needsTranscoding = false)
        {
            return new MediaItem(id, "Title " + id, "Description " + id)
            {
                MimeType = mimeType,
                Size = size,
                Duration = duration,
                NeedsTranscoding = needsTranscoding,
                URI = "/media/" + id
            };
        }

        private static Community VideoCommunity()
        {
            // Built by hand rather than read from providers.xml. Its duration limit of 60 seconds,
            // not 600, is what makes the 90-second row in the validation theory too long.
            return new Community(Community.Youtube)
            {
                FriendlyName = "YouTube",
                IsUploadSupported = true,
                AcceptedMediaTypes = new List<string> { "video/mp4", "video/mpeg" },
                MaxAllowedSize = 1000,
                MaxAllowedDuration = 60
            };
        }

        #region The communities' limits and links

        [Fact]
        public void WebCommunityInfoProvider_ReportsTheCommunitysLimitsAndLinks()
        {
            // CommunityProvider fills each community from this provider.
            var web = new MITETORWebClass();
            // Both the pool and the converter are real objects, so the limits come straight from
            // providers.xml through the web plug-in.
            var info = new WebCommunityInfoProvider(new OnePool(web), new MITETOR.Utils.Client.Tools.NMCoFoundationConverter());

            // Must come first: it points the shared web object at the community, which the last
            // assertion checks through web.Provider.
            info.SetCommunity(Community.Youtube);

            Assert.Equal(new[] { "video/mp4", "video/mpeg" }, info.AcceptedMediaTypes);
            Assert.Equal(1000, info.MaxAllowedSize);
            Assert.Equal(600, info.MaxAllowedDuration);
            Assert.Equal(new Uri("http://localhost/register"), info.CreateAccountURL);
            // Not in providers.xml. The test expects this link even though the file gives only a
            // register link for this community.
            Assert.Equal(new Uri("http://youtube.com"), info.TermsOfUseURL);
            Assert.Equal(new Dictionary<string, string> { { "10", "Music" }, { "22", "People" } }, info.SupportedCategories);
            Assert.Equal(Community.Youtube, web.Provider);
        }

        [Fact]
        public void WebCommunityInfoProvider_ACommunityNotOfferedReportsNoLimits()
        {
            var info = new WebCommunityInfoProvider(new OnePool(new MITETORWebClass()), new MITETOR.Utils.Client.Tools.NMCoFoundationConverter());

            // This community has no provider entry in providers.xml.
            info.SetCommunity(Community.MyEllemex);

            Assert.Empty(info.AcceptedMediaTypes);
            Assert.Empty(info.SupportedCategories);
            Assert.Equal(0, info.MaxAllowedSize);
            Assert.Equal(0, info.MaxAllowedDuration);
            // The test expects a register link to be reported even when the community has no entry
            // in the file.
            Assert.Equal(new Uri("http://mynero.com"), info.CreateAccountURL);
        }

        [Fact]
        public void WebCommunityInfoProvider_AMalformedLimitIsAnError()
        {
            var info = new WebCommunityInfoProvider(new OnePool(new MITETORWebClass()), new MITETOR.Utils.Client.Tools.NMCoFoundationConverter());
            info.SetCommunity(Community.MySpace);

            // The value in the file is text with a unit, not a plain number. Reading it throws
            // when the property is read, not when SetCommunity runs.
            Assert.Throws<FormatException>(() => info.MaxAllowedSize);
        }

        [Theory]
        [InlineData(Community.Kwick, new[] { "DEU", "ENG" })]
        [InlineData(Community.Youtube, new[] { "ENG", "ESP", "JPN", "DEU", "FRA", "ITA" })]
        public void WebCommunityInfoProvider_OffersTheCommunitysLanguages(string communityId, string[] languages)
        {
            var info = new WebCommunityInfoProvider(new OnePool(new MITETORWebClass()), new MITETOR.Utils.Client.Tools.NMCoFoundationConverter());

            info.SetCommunity(communityId);

            // The order of the keys is part of the expectation, because Assert.Equal compares the
            // sequences element by element. Both rows include German.
            Assert.Equal(languages, info.SupportedLanguages.Keys);
            Assert.Equal("German", info.SupportedLanguages["DEU"]);
        }

        #endregion

        #region Check the items against the community's limits

        /// <summary>
        /// The rows give the check order. In the fifth row the type, size and duration are all
        /// wrong, and WrongMimeType wins. In the sixth, size and duration are both wrong, and
        /// FileSizeTooLarge wins. An item marked for transcoding passes with an audio type, and an
        /// empty type passes too.
        /// </summary>
        [Theory]
        [InlineData("video/mp4", 500, 30, false, ResultType.Ready)]
        [InlineData("audio/mpeg", 500, 30, false, ResultType.WrongMimeType)]
        [InlineData("video/mp4", 2000, 30, false, ResultType.FileSizeTooLarge)]
        [InlineData("video/mpeg", 500, 90, false, ResultType.DurationTooLong)]
        [InlineData("audio/mpeg", 2000, 90, false, ResultType.WrongMimeType)]
        [InlineData("video/mp4", 2000, 90, false, ResultType.FileSizeTooLarge)]
        [InlineData("audio/wav", 500, 30, true, ResultType.Ready)]
        [InlineData("", 500, 30, false, ResultType.Ready)]
        public void ValidateMediaItems_MarksTheFirstLimitAnItemBreaks(string mimeType, long size, long duration, bool needsTranscoding, ResultType expected)
        {
            var item = Item("a", mimeType, size, duration, needsTranscoding);

            // Sets Result on each item in place instead of returning a result, which is why the
            // test reads item.Result afterwards.
            new MediaItemValidator().ValidateMediaItems(new List<IMediaItem> { item }, VideoCommunity());

            Assert.Equal(expected, item.Result);
        }

        [Fact]
        public void ValidateMediaItems_ItemsThatPassAreTheOnesTheScreensOfferForUpload()
        {
            // MainExportViewModel validates, then keeps the items whose Result is Ready.
            var items = new List<IMediaItem> { Item("ok", "video/mp4", 10, 10), Item("big", "video/mp4", 5000, 10) };
            // The source wraps the same item objects, so the results the validator writes are seen
            // through the source.
            IMediaItemSource source = new MediaItemCollection(items);

            new MediaItemValidator().ValidateMediaItems(source.GetMediaItems(), VideoCommunity());

            // 5000 bytes is over the 1000-byte limit, so only the first item is Ready. The
            // unfiltered call still returns both items, which shows that validation marks items
            // but does not remove them.
            Assert.Equal(new[] { "ok" }, source.GetMediaItems(item => item.Result == ResultType.Ready).Select(item => item.Id));
            Assert.Equal(2, source.GetMediaItems().Count);
        }

        [Fact]
        public void ValidateMediaItems_ACommunityWithoutLimitsAcceptsEverything()
        {
            // Only the accepted types are set. The size and duration limits stay at their
            // defaults.
            var community = new Community(Community.Kwick) { AcceptedMediaTypes = new List<string>() };
            // Sizes and durations at long.MaxValue, and an image type, still pass when the limits
            // are zero and the type list is empty.
            var item = Item("a", "image/png", long.MaxValue, long.MaxValue);

            new MediaItemValidator().ValidateMediaItems(new List<IMediaItem> { item }, community);

            Assert.Equal(ResultType.Ready, item.Result);
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void IsReadyForUpload_ItemsThatNeedTranscodingWaitForTheHost(bool needsTranscoding, bool ready)
        {
            // A file with a non-video type still counts as ready when it needs no transcoding.
            // Marked for transcoding, it is not ready until the host has converted it.
            Assert.Equal(ready, new MediaItemValidator().IsReadyForUpload(Item("a", "video/avi", 1, 1, needsTranscoding)));
        }

        #endregion

        #region Sign in with user name and password, sign out

        [Fact]
        public void WebLogin_GoodCredentialsSignInAndAreKeptForTheNextSession()
        {
            var persistence = CreatePersistence();
            var login = new WebLogin(Community.Kwick, new OnePool(new MITETORWebClass())) { LoginPersistence = persistence };

            // The password is checked against the account in providers.xml, and the credentials
            // are written to the store only after sign-in succeeds.
            login.StartAuthentication(Credentials("secret"));

            Assert.Equal("secret", persistence.LoadAuthenticationData(Community.Kwick)["password"]);

            // A new session, not signed in yet (the server's session has ended), signs in from the store.
            Directory.Delete(Path.Combine(_folder, "sessions"), true);
            // The deleted sessions folder must exist by then, or Directory.Delete would throw, so
            // the first sign-in is expected to create it. The next web object therefore starts
            // signed out.
            var nextWeb = new MITETORWebClass();
            var nextLogin = new WebLogin(Community.Kwick, new OnePool(nextWeb)) { LoginPersistence = CreatePersistence() };
            // Reading IsAuthenticated is expected to sign the new web object in from the
            // credentials kept in the store. The next two assertions check that effect.
            Assert.True(nextLogin.IsAuthenticated);
            Assert.True(nextWeb.LoggedIn);
            Assert.Equal("anna", nextLogin.AuthenticatedAs);
        }

        [Fact]
        public void WebLogin_WrongPasswordIsRefusedAndNotKept()
        {
            var persistence = CreatePersistence();
            var login = new WebLogin(Community.Kwick, new OnePool(new MITETORWebClass())) { LoginPersistence = persistence };

            // Sign-in failure surfaces as ApplicationException, and the store stays empty for that
            // community.
            Assert.Throws<ApplicationException>(() => login.StartAuthentication(Credentials("wrong")));

            Assert.Null(persistence.LoadAuthenticationData(Community.Kwick));
            Assert.False(login.IsAuthenticated);
        }

        [Fact]
        public void WebLogin_SignOutForgetsTheKeptCredentials()
        {
            // CommunityPlaceholderViewModel.ChangeUserCommand calls CloseAuthentication.
            var persistence = CreatePersistence();
            var login = new WebLogin(Community.Kwick, new OnePool(new MITETORWebClass())) { LoginPersistence = persistence };
            login.StartAuthentication(Credentials("secret"));

            // Signing out also clears the store, so the next session will not sign in again from
            // it.
            login.CloseAuthentication();

            Assert.Null(persistence.LoadAuthenticationData(Community.Kwick));
            Assert.False(login.IsAuthenticated);
        }

        [Fact]
        public void WebLogin_SignInStateHoldsAcrossThreads()
        {
            // LoginViewModel signs in, ChangeUserCommand signs out and MainExportViewModel checks again,
            // each on a thread-pool thread, and WebInstancePool hands each thread its own web object.
            var pool = new PerThreadPool();
            // No persistence is set, so sign-in state has to carry across threads even though each
            // thread has its own web object.
            var login = new WebLogin(Community.Kwick, pool);
            var signInThread = new DedicatedThread();
            // Signs in on the worker thread, whose thread-local web object is then the one signed
            // in.
            signInThread.Run(() => login.StartAuthentication(Credentials("secret")));

            Assert.True(login.IsAuthenticated);
            // Runs on the test thread, which gets a different web object from the pool than the
            // worker.
            login.CloseAuthentication();

            bool signedIn = true;
            // Checks the state back on the worker thread, whose web object was the one that signed
            // in. The sign-out on the other thread must be visible there.
            signInThread.Run(() => signedIn = login.IsAuthenticated);
            Assert.False(signedIn);
        }

        [Fact]
        public void WebLogin_CredentialsMissingAKeyAreNotKept()
        {
            var persistence = CreatePersistence();

            // The username alone is not enough when both keys are required, and nothing is written
            // for that community.
            Assert.Throws<ApplicationException>(() =>
                persistence.StoreAuthenticationData(Community.Kwick, new Dictionary<string, string> { { "username", "anna" } }));
            Assert.Null(persistence.LoadAuthenticationData(Community.Kwick));
        }

        #endregion

        #region Sign in through a web page

        /// <summary>
        /// The second row ends on a page whose fragment carries an access token. The third ends on
        /// a page with an error query, which is refused.
        /// </summary>
        [Theory]
        [InlineData(Community.Flickr, AuthType.Token, "http://localhost/done", true)]
        [InlineData(Community.Facebook, AuthType.Any, "http://localhost/done#access_token=a1b2", true)]
        [InlineData(Community.Facebook, AuthType.Any, "http://localhost/done?error=access_denied", false)]
        public void WebAuthorization_SignsInWithThePageTheBrowserEndedOn(string communityId, AuthType authType, string endPage, bool signedIn)
        {
            // MainExportViewModel shows the web sign-in for Token and Any, which CoreFactory
            // builds from the plug-in's Authorization and Authorization2; AuthorizationViewModel
            // opens the page, then commits with the page the browser ended on.
            var authorization = FromCoreFactory(new OnePool(new MITETORWebClass()), factory => factory.CreateWebAuthentication(communityId, authType));
            // The factory picks the web sign-in class both for Token and for Any. The second flag
            // in the file decides whether Authorization or Authorization2 backs it.
            Assert.IsType<WebAuthorization>(authorization);
            Assert.False(authorization.IsAuthenticated);

            // Returns the page to open under the key url.
            var response = authorization.StartAuthentication(null);
            // Record.Exception returns null when the commit does not throw, so refused being null
            // means the commit was accepted.
            Exception refused = Record.Exception(() => authorization.CommitAuthentication(endPage, "Done"));

            // The page to open is expected to be a local address.
            Assert.StartsWith("http://localhost/", response["url"]);
            Assert.Equal(signedIn, refused == null);
            Assert.Equal(signedIn, authorization.IsAuthenticated);
            // Only a refused commit is checked for the exception type.
            if (!signedIn) Assert.IsType<ApplicationException>(refused);

            // Changing the user signs out.
            authorization.CloseAuthentication();
            Assert.False(authorization.IsAuthenticated);
        }

        [Fact]
        public void WebAuthorization_ACommunityNotOfferedGivesNoSignInPage()
        {
            // Built directly with a community that has no entry in providers.xml.
            var authorization = new WebAuthorization(Community.MyEllemex, new OnePool(new MITETORWebClass()), AuthType.Authorization);

            // The test expects a missing entry to be refused with ApplicationException rather than
            // to return an empty page.
            Assert.Throws<ApplicationException>(() => authorization.StartAuthentication(null));
            Assert.False(authorization.IsAuthenticated);
        }

        #endregion

        #region Upload with progress

        /// <summary>
        /// Signs in through the given pool with the account from providers.xml. An upload made
        /// through the same OnePool then uses that signed-in web object.
        /// </summary>
        private static Community SignedInCommunity(IWebInstancePool pool)
        {
            var login = new WebLogin(Community.Youtube, pool);
            login.StartAuthentication(Credentials("secret"));
            var community = VideoCommunity();
            // The upload code reads the sign-in from the community through this property.
            community.AuthenticationManager = login;
            return community;
        }

        private string UploadsFolder
        {
            // The folder where the web plug-in is expected to write each uploaded file together
            // with a sidecar .xml of its properties.
            get { return Path.Combine(_folder, "uploads", Community.Youtube); }
        }

        [Fact]
        public void Upload_SendsTheWholeFileWithItsPropertiesAndReportsProgress()
        {
            var pool = new OnePool(new MITETORWebClass());
            var community = SignedInCommunity(pool);
            // Bytes 0 to 9, so a truncated or reordered copy would fail the byte-for-byte
            // comparison below.
            byte[] content = Enumerable.Range(0, 10).Select(i => (byte)i).ToArray();
            var item = Item("clip", "video/mp4", content.Length, 5);
            item.URI = WriteFile("clip.mp4", content);

            // As UploadViewModel.UploadUsingStream: a stream per item, its progress into the
            // calculator, then the result.
            ITransferStream stream = new StreamProvider().ConvertToStream(item);
            var calculator = new TransferCalculator();
            // Start takes the total size, which is the denominator of the percentage.
            calculator.Start(item.Size);
            // Each progress event adds the bytes read in that step. Ten bytes out of ten gives 100
            // at the end.
            stream.OnTransferProgress += (sender, args) => calculator.ReportTransferedBytes(args.BytesRead);
            var properties = new Dictionary<UploadProperty, string>
            {
                { UploadProperty.Title, item.Title },
                { UploadProperty.PrivacySetting, "public" }
            };

            // Sent through the same pool as the sign-in, so the upload sees the signed-in web
            // object.
            FromCoreFactory(pool, factory => factory.CreateWebUploadManager()).Upload(community, stream, item.URI, properties);

            Assert.Equal(content, File.ReadAllBytes(Path.Combine(UploadsFolder, "clip.mp4")));
            var sent = XElement.Load(Path.Combine(UploadsFolder, "clip.mp4.xml")).Elements("property")
                .ToDictionary(property => (string)property.Attribute("name"), property => property.Value);
            // Property names come out in lower case, and the title is the item's generated title.
            Assert.Equal("Title clip", sent["title"]);
            Assert.Equal("public", sent["privacysetting"]);
            // The credentials used to sign in are not among the properties sent with the file.
            Assert.False(sent.ContainsKey("password"));
            Assert.Equal(100, calculator.PercentageTransfered);
        }

        [Fact]
        public void Upload_ARefusedUploadRaisesTheServersMessage()
        {
            // The community takes at most 1000 bytes.
            var pool = new OnePool(new MITETORWebClass());
            var community = SignedInCommunity(pool);
            // 1001 bytes is one byte over the 1000-byte limit in providers.xml. That limit is the
            // one the web plug-in applies, not the item validator.
            var item = Item("clip", "video/mp4", 1001, 5);
            item.URI = WriteFile("clip.mp4", new byte[1001]);

            // The failure surfaces as ServerResponseErrorException, and its message is expected to
            // contain the word larger.
            var error = Assert.Throws<ServerResponseErrorException>(() =>
                new WebUploadManager(pool).Upload(community, new StreamProvider().ConvertToStream(item), item.URI));

            Assert.Contains("larger", error.Message);
            // GetFiles would throw if the folder were missing, so the refused upload is expected
            // to create the folder but leave no file in it.
            Assert.Empty(Directory.GetFiles(UploadsFolder));
        }

        [Fact]
        public void Upload_ACancelledUploadFailsAndLeavesNoFile()
        {
            // UploadViewModel.CancelUpload sets CanDoTransfer to false on the stream in progress,
            // and takes the ApplicationException as the cancel.
            var pool = new OnePool(new MITETORWebClass());
            var community = SignedInCommunity(pool);
            var item = Item("clip", "video/mp4", 3, 5);
            item.URI = WriteFile("clip.mp4", new byte[] { 1, 2, 3 });
            var stream = new StreamProvider().ConvertToStream(item);
            // A predicate that always says no stops the transfer at its first check.
            stream.CanDoTransfer = obj => false;

            // Cancelling surfaces as ApplicationException.
            Assert.Throws<ApplicationException>(() => new WebUploadManager(pool).Upload(community, stream, item.URI));

            // The upload folder exists, but the partly sent file has been removed.
            Assert.Empty(Directory.GetFiles(UploadsFolder));
        }

        [Fact]
        public void Upload_FailsAndSendsNothingWhenTheUserIsNotSignedIn()
        {
            // UploadViewModel marks the item UPLOAD_UNKNOWN_ERROR on this exception, not DONE.
            var pool = new OnePool(new MITETORWebClass());
            var community = VideoCommunity();
            // The login is never started, so the community is not signed in.
            community.AuthenticationManager = new WebLogin(Community.Youtube, pool);
            var item = Item("clip", "video/mp4", 3, 5);
            item.URI = WriteFile("clip.mp4", new byte[] { 1, 2, 3 });

            Assert.Throws<ApplicationException>(() =>
                new WebUploadManager(pool).Upload(community, new StreamProvider().ConvertToStream(item), item.URI));

            // Unlike the refused and cancelled uploads, nothing is attempted here, so not even the
            // folder is created.
            Assert.False(Directory.Exists(UploadsFolder));
        }

        [Fact]
        public void StreamProvider_AMissingFileGivesNoStream()
        {
            // The default URI points to no file, so the stream provider returns null rather than
            // throwing.
            Assert.Null(new StreamProvider().ConvertToStream(Item("gone", "video/mp4", 3, 5)));
        }

        [Fact]
        public void TransferCalculator_GivesPercentageAndTimeLeftOfTheBytesReported()
        {
            var calculator = new TransferCalculator();
            calculator.Start(2048);

            calculator.ReportTransferedBytes(512);

            // 512 of 2048 bytes is 512 / 2048 = 0.25, reported as 25.
            Assert.Equal(25, calculator.PercentageTransfered);
            Assert.Equal(512, calculator.TransferedBytes);
            // Under a second of transfer the rate is 0, and the time left is unknown.
            Assert.Equal(0, calculator.TransferRate);
            // With a rate of 0, no time left can be computed, and Int32.MaxValue marks it as
            // unknown.
            Assert.Equal(Int32.MaxValue, calculator.TimeLeft);
        }

        [Fact]
        public void TransferCalculator_ASecondTransferStartsFromNoBytes()
        {
            var calculator = new TransferCalculator();
            calculator.Start(1000);
            calculator.ReportTransferedBytes(1000);

            // Starting again resets the count of bytes. Without that reset the total would be 1500
            // and the percentage 150.
            calculator.Start(1000);
            calculator.ReportTransferedBytes(500);

            Assert.Equal(500, calculator.TransferedBytes);
            // 500 of 1000 is 50.
            Assert.Equal(50, calculator.PercentageTransfered);
        }

        #endregion

        #region Upload and item check: what the host is told through CommunityExportCommunicator

        private ExportMediaItemFactory ExportItemFactory()
        {
            // The second argument is null; none of the paths used below is expected to need it.
            return new ExportMediaItemFactory(new MediaFileInfoProvider(), null);
        }

        [Fact]
        public void Communicator_HandsUploadProgressToTheHost()
        {
            var center = new ImmediateNotificationCenter();
            // The communicator observes the centre when it is built, which is why posts on the
            // same centre reach its callbacks at once.
            var communicator = new CommunityExportCommunicator(center, new NotificationDataConverter(), ExportItemFactory(), new OnePool(new MITETORWebClass()));
            IUploadProgressInfo progress = null;
            int started = 0, finished = 0;
            // Keeps the last progress object delivered, which is the only one since a single
            // progress update is posted.
            communicator.DoWhenUploadProgressIsAvailable += info => progress = info;
            communicator.DoBeforeUpload += () => started++;
            communicator.DoAfterUpload += () => finished++;
            var poster = new Poster { NotificationCenter = center };

            // The keys UploadViewModel.SendUploadProgressUpdatedNotification posts.
            center.Post(poster, Notifications.UploadWillStart, null, true);
            // RawData keeps the numbers as posted, and Strings keeps the display texts. The
            // numeric rate and the speed text are posted separately.
            center.Post(poster, Notifications.UploadProgessUpdated, new Dictionary<string, object>
            {
                { "CurrentItemNo", 2 }, { "CurrentTitle", "Holiday" }, { "PercentageSent", 40 },
                { "CommunityName", "YouTube" }, { "TimeLeft", 12L }, { "TotalItemCount", 3 }, { "TransferRate", 2500.0 },
                { "UploadingTo", "Uploading to YouTube" }, { "Speed", "Transfer rate: 20 kbps" }
            });
            center.Post(poster, Notifications.UploadDidFinish, null, true);

            // One start and one finish were posted, and each callback ran once.
            Assert.Equal(1, started);
            Assert.Equal(1, finished);
            Assert.Equal(2, progress.RawData.CurrentItemNo);
            Assert.Equal("Holiday", progress.RawData.CurrentTitle);
            Assert.Equal(40, progress.RawData.PercentageSent);
            Assert.Equal(12L, progress.RawData.TimeLeft);
            Assert.Equal("Uploading to YouTube", progress.Strings.UploadingTo);
            Assert.Equal("Transfer rate: 20 kbps", progress.Strings.Speed);
        }

        [Fact]
        public void Communicator_AsksTheHostToTranscodeAndUploadsAfterwards()
        {
            var center = new ImmediateNotificationCenter();
            var communicator = new CommunityExportCommunicator(center, new NotificationDataConverter(), ExportItemFactory(), new OnePool(new MITETORWebClass()));
            string transcoded = WriteFile("clip.mp4", new byte[] { 1, 2, 3, 4, 5 });
            // Null type and size 0 stand for an item not yet converted. Its URI points at a real
            // 5-byte mp4 so the details can be read back after conversion.
            var needsIt = Item("avi", null, 0, 5, true);
            needsIt.URI = transcoded;
            var ready = Item("mp4", "video/mp4", 5, 5);
            // Registers the items so the communicator can find them by id when the host is asked
            // to transcode.
            communicator.RegisterMediaItems(new List<IMediaItem> { needsIt, ready });
            IFileMediaItem[] asked = null;
            communicator.DoIfMediaItemsNeedTranscoding += items => asked = items;

            // UploadViewModel.WillTranscodingTakePlace posts the ids of the items not ready.
            center.Post(new Poster { NotificationCenter = center }, Notifications.MediaItemsNeedTranscoding,
                new Dictionary<string, object> { { NotificationDataKeys.MediaItemIDsKey, new List<string> { "avi" } } });
            // Is expected to re-read each registered item that needed transcoding from its file,
            // update it, and post TranscodingDone.
            communicator.UpdateTranscodedMediaItemsAndUpload();

            Assert.Equal(new[] { transcoded }, asked.Select(item => item.FileName));
            // The objects handed to the host still say they need transcoding, even though the
            // registered item is cleared afterwards.
            Assert.True(asked[0].NeedsTranscoding);
            Assert.False(needsIt.NeedsTranscoding);
            // Type and size now come from the 5-byte mp4 file, replacing the null type and size 0
            // the item started with.
            Assert.Equal("video/mp4", needsIt.MimeType);
            Assert.Equal(5, needsIt.Size);
            Assert.Contains(Notifications.TranscodingDone, center.Posted);
        }

        [Fact]
        public void Communicator_AFileLostInTranscodingIsMarkedFailed()
        {
            var center = new ImmediateNotificationCenter();
            var communicator = new CommunityExportCommunicator(center, new NotificationDataConverter(), ExportItemFactory(), new OnePool(new MITETORWebClass()));
            var lost = Item("avi", null, 0, 5, true);
            // A path inside the test folder that no test writes, so the file after conversion does
            // not exist.
            lost.URI = Path.Combine(_folder, "never-written.mp4");
            communicator.RegisterMediaItems(new List<IMediaItem> { lost });

            // Called without any transcoding notification, so only the registered items decide
            // what is refreshed.
            communicator.UpdateTranscodedMediaItemsAndUpload();

            // A missing file after conversion marks the item TranscodingFailed rather than
            // throwing.
            Assert.Equal(ResultType.TranscodingFailed, lost.Result);
        }

        [Fact]
        public void Communicator_ClosingTheDialogsReleasesTheWebAndTellsTheHost()
        {
            var center = new ImmediateNotificationCenter();
            var pool = new OnePool(new MITETORWebClass());
            var communicator = new CommunityExportCommunicator(center, new NotificationDataConverter(), ExportItemFactory(), pool);
            // One byte is enough; the test only checks that the stream gets closed.
            var thumbnail = new MemoryStream(new byte[] { 1 });
            var item = Item("a", "video/mp4", 1, 1);
            item.ThumbnailStream = thumbnail;
            communicator.RegisterMediaItems(new List<IMediaItem> { item });
            int done = 0;
            communicator.DoWhenDone += () => done++;

            // Closing the dialogs is expected to tell the host once, clear the pool once, and
            // dispose each registered item's thumbnail stream.
            center.Post(new Poster { NotificationCenter = center }, Notifications.DialogDidClose, null, true);

            Assert.Equal(1, done);
            Assert.Equal(1, pool.Cleared);
            // A MemoryStream reports CanRead as false once it has been disposed.
            Assert.False(thumbnail.CanRead);
        }

        #endregion
    }
}
