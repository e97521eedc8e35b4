using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using MITETOR.Utils.Client.IO;
using MITETOR.Utils.Client.NotificationCenter;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Core.Model.IO;
using MITETOR.WebCommunity.Core.Model.Web;
using MITETOR.WebCommunity.Core.Exceptions;
using MITETOR.WebCommunity.Export.Interop.CoClasses;
using MITETOR.WebCommunity.Export.Interop.Interfaces;
using MITETOR.WebCommunity.Export.Model;
using MITETORCredentialStorageLib;
using MITETORWebDSPluginLib;
using NMCoFoundationLib;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The web-community export (004, 008, 009): the host creates CommunityExport, which builds
    /// the director, view models and these model classes. WPF does not run here, so the tests
    /// drive the model classes the way the export's view models do: validation against a
    /// community's limits, sign-in with kept credentials, web sign-in, upload through the web
    /// plug-in with a transfer stream, and the results and progress the host is told of.
    /// </summary>
    public class WebCommunityTests : IDisposable
    {
        #region Test doubles

        /// <summary>
        /// A community server for the tests: one account, scripted upload answers, and the bytes
        /// and properties it was sent.
        /// </summary>
        private sealed class ScriptedWeb : INOSWeb, INOSWebLogin, INOSWebUpload, INOSWebErrorInfo,
            INOSWebAuthorization, INOSWebAuthorization2, INOSWebUpdate, INOSWebInfo
        {
            private readonly Dictionary<string, object> _property = new Dictionary<string, object>();

            public string Provider { get; set; }
            public IDictionary<string, object> Property { get { return _property; } }
            public MITETORAuthType AuthType { get { return MITETORAuthType.AuthTypeLogin; } }
            public string AccessTokenParameterName { get { return "token"; } }
            public INMCFStringEnumerator EnumProviderIds(MITETORUsageType usageType) { throw new COMException("not scripted"); }

            public string AccountUser = "anna";
            public string AccountPassword = "secret";
            public int LoginCalls;
            public bool LoggedIn { get; private set; }
            public string UserName { get { return LoggedIn ? AccountUser : string.Empty; } }

            public bool Login()
            {
                LoginCalls++;
                LoggedIn = Equals(_property["login"], AccountUser) && Equals(_property["password"], AccountPassword);
                return LoggedIn;
            }

            public bool Logout()
            {
                LoggedIn = false;
                return true;
            }

            public bool AcceptUpload = true;
            public string ServerMessage;
            public string ErrorMessage { get; private set; }
            public byte[] ReceivedBytes;
            public string ReceivedName;
            public Dictionary<string, object> ReceivedProperties;

            public bool UploadStream(IStream stream, string fileName)
            {
                var received = new MemoryStream();
                var buffer = new byte[4];
                IntPtr readPtr = Marshal.AllocCoTaskMem(sizeof(int));
                try
                {
                    while (true)
                    {
                        stream.Read(buffer, buffer.Length, readPtr);
                        int read = Marshal.ReadInt32(readPtr);
                        if (read == 0) break;
                        received.Write(buffer, 0, read);
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(readPtr);
                }
                ReceivedBytes = received.ToArray();
                ReceivedName = fileName;
                ReceivedProperties = new Dictionary<string, object>(_property);
                ErrorMessage = AcceptUpload ? null : ServerMessage;
                return AcceptUpload;
            }

            public bool Upload(string fileName) { return AcceptUpload; }

            public bool AuthorizationRequired = true;
            public string FinishedWith;

            public bool IsAuthorizationRequired() { return AuthorizationRequired; }
            public string GetAuthorizationUrl() { return "http://localhost/authorize?app=export"; }
            public void FinishAuthorization() { AuthorizationRequired = false; }
            public bool ResetAuthorization() { AuthorizationRequired = true; return true; }
            public void ProcessAuthResponseUrlTitle(string url, string title) { FinishedWith = url + " | " + title; }

            public bool IsUpdateAvailable { get { return false; } }
            public bool Update() { return false; }

            public string[] MediaTypes = new string[0];
            public string[][] Categories = new string[0][];
            public Dictionary<string, object> Restrictions = new Dictionary<string, object>();
            public Dictionary<MITETORInfoLinkType, string> Links = new Dictionary<MITETORInfoLinkType, string>();

            public INMCFConstStringStringDictionary AvailableCategories { get { return new ScriptedPairs(Categories); } }
            public INMCFConstStringList SupportedMediaTypes { get { return new ScriptedStrings(MediaTypes); } }
            public object GetRestriction(string name) { return Restrictions[name]; }

            public string GetLink(MITETORInfoLinkType linkType)
            {
                if (!Links.ContainsKey(linkType)) throw new COMException("no such link");
                return Links[linkType];
            }
        }

        private sealed class ScriptedStrings : INMCFConstStringList, INMCFStringEnumerator
        {
            private readonly string[] _items;
            private int _index = -1;
            public ScriptedStrings(string[] items) { _items = items; }
            public INMCFStringEnumerator GetEnumerator() { return new ScriptedStrings(_items); }
            public bool MoveNext() { return ++_index < _items.Length; }
            public string GetCurrent() { return _items[_index]; }
        }

        private sealed class ScriptedPairs : INMCFConstStringStringDictionary, INMCFStringStringDictionaryEnumerator
        {
            private readonly string[][] _pairs;
            private int _index = -1;
            public ScriptedPairs(string[][] pairs) { _pairs = pairs; }
            public INMCFStringStringDictionaryEnumerator GetEnumerator() { return new ScriptedPairs(_pairs); }
            public bool MoveNext() { return ++_index < _pairs.Length; }
            public string GetKey() { return _pairs[_index][0]; }
            public string GetValue() { return _pairs[_index][1]; }
        }

        /// <summary>
        /// Hands out one web object for every interface, as WebInstancePool does per thread.
        /// </summary>
        private sealed class OnePool : IWebInstancePool
        {
            public OnePool(object web) { Web = web; }
            public object Web { get; private set; }
            public int Cleared;
            public INOSWebUpload MITETORWebUpload { get { return (INOSWebUpload)Web; } }
            public INOSWebUpdate MITETORWebUpdate { get { return (INOSWebUpdate)Web; } }
            public INOSWebAuthorization MITETORWebAuthorization { get { return (INOSWebAuthorization)Web; } }
            public INOSWebAuthorization2 MITETORWebAuthorization2 { get { return (INOSWebAuthorization2)Web; } }
            public INOSWebLogin MITETORWebLogin { get { return (INOSWebLogin)Web; } }
            public INOSWeb MITETORWeb { get { return (INOSWeb)Web; } }
            public INOSWebInfo MITETORWebInfo { get { return (INOSWebInfo)Web; } }
            public INOSWebErrorInfo MITETORWebErrorInfo { get { return (INOSWebErrorInfo)Web; } }
            public void Clear() { Cleared++; }
        }

        /// <summary>
        /// Delivers each post at once to the observers of its name (the real centre delivers on the
        /// WPF dispatcher).
        /// </summary>
        private sealed class ImmediateNotificationCenter : INotificationCenter
        {
            private readonly List<Tuple<string, NotificationCallback>> _observations = new List<Tuple<string, NotificationCallback>>();
            public readonly List<string> Posted = new List<string>();

            public void Observe(IObserver observer, string notificationName, string notifierId, NotificationCallback callback)
            {
                _observations.Add(Tuple.Create(notificationName, callback));
            }
            public void StopObserving(IObserver observer, string notificationName, string notifierId) { }
            public void StopObserving(IObserver observer) { }
            public void Post(INotifier notifier, string notificationName, IDictionary<string, object> data, bool instantPost)
            {
                Posted.Add(notificationName);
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
            public string NotifierId { get { return "test.poster"; } }
        }

        #endregion

        private readonly string _folder;

        public WebCommunityTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "WebCommunityTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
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
            credentialManager.Init(Path.Combine(_folder, "webcommunity.bin"), true);
            return new WebAuthenticationPersistence(credentialManager, new[] { "username", "password" });
        }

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
            return new Community(Community.Youtube)
            {
                FriendlyName = "YouTube",
                IsUploadSupported = true,
                AcceptedMediaTypes = new List<string> { "video/mp4", "video/mpeg" },
                MaxAllowedSize = 1000,
                MaxAllowedDuration = 60
            };
        }

        #region Job 1: the communities' limits and links

        [Fact]
        public void WebCommunityInfoProvider_ReportsTheCommunitysLimitsAndLinks()
        {
            // CommunityProvider fills each community from this provider.
            var web = new ScriptedWeb
            {
                MediaTypes = new[] { "video/mp4", "", "video/mpeg" },
                Categories = new[] { new[] { "10", "Music" }, new[] { "22", "People" }, new[] { "10", "Music videos" } }
            };
            web.Restrictions["MITETOR.WebDSPlugin.MaxMediaSize"] = "1000";
            web.Restrictions["MITETOR.WebDSPlugin.MaxMediaDuration"] = "600";
            web.Links[MITETORInfoLinkType.LINK_REGISTER] = "http://localhost/register";
            var info = new WebCommunityInfoProvider(new OnePool(web), new MITETOR.Utils.Client.Tools.NMCoFoundationConverter());

            info.SetCommunity(Community.Youtube);

            Assert.Equal(new[] { "video/mp4", "video/mpeg" }, info.AcceptedMediaTypes);
            Assert.Equal(1000, info.MaxAllowedSize);
            Assert.Equal(600, info.MaxAllowedDuration);
            Assert.Equal(new Uri("http://localhost/register"), info.CreateAccountURL);
            Assert.Equal(new Uri("http://youtube.com"), info.TermsOfUseURL);
            Assert.Equal("Music videos", info.SupportedCategories["10"]);
            Assert.Equal(2, info.SupportedCategories.Count);
            Assert.Equal(Community.Youtube, web.Provider);
        }

        [Fact]
        public void WebCommunityInfoProvider_WithTheServiceUnreachableReportsNoLimits()
        {
            var info = new WebCommunityInfoProvider(new OnePool(new MITETORWebClass()), new MITETOR.Utils.Client.Tools.NMCoFoundationConverter());

            info.SetCommunity(Community.Kwick);

            Assert.Empty(info.AcceptedMediaTypes);
            Assert.Empty(info.SupportedCategories);
            Assert.Equal(0, info.MaxAllowedSize);
            Assert.Equal(0, info.MaxAllowedDuration);
            Assert.Equal(new Uri("http://kwick.com"), info.CreateAccountURL);
        }

        [Fact]
        public void WebCommunityInfoProvider_AMalformedLimitIsAnError()
        {
            var web = new ScriptedWeb();
            web.Restrictions["MITETOR.WebDSPlugin.MaxMediaSize"] = "90MB";
            var info = new WebCommunityInfoProvider(new OnePool(web), new MITETOR.Utils.Client.Tools.NMCoFoundationConverter());
            info.SetCommunity(Community.Youtube);

            Assert.Throws<FormatException>(() => info.MaxAllowedSize);
        }

        [Theory]
        [InlineData(Community.Kwick, new[] { "DEU", "ENG" })]
        [InlineData(Community.Youtube, new[] { "ENG", "ESP", "JPN", "DEU", "FRA", "ITA" })]
        public void WebCommunityInfoProvider_OffersTheCommunitysLanguages(string communityId, string[] languages)
        {
            var info = new WebCommunityInfoProvider(new OnePool(new ScriptedWeb()), new MITETOR.Utils.Client.Tools.NMCoFoundationConverter());

            info.SetCommunity(communityId);

            Assert.Equal(languages, info.SupportedLanguages.Keys);
            Assert.Equal("German", info.SupportedLanguages["DEU"]);
        }

        #endregion

        #region Job 4: check the items against the community's limits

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

            new MediaItemValidator().ValidateMediaItems(new List<IMediaItem> { item }, VideoCommunity());

            Assert.Equal(expected, item.Result);
        }

        [Fact]
        public void ValidateMediaItems_ItemsThatPassAreTheOnesTheScreensOfferForUpload()
        {
            // MainExportViewModel validates, then keeps the items whose Result is Ready.
            var items = new List<IMediaItem> { Item("ok", "video/mp4", 10, 10), Item("big", "video/mp4", 5000, 10) };
            IMediaItemSource source = new MediaItemCollection(items);

            new MediaItemValidator().ValidateMediaItems(source.GetMediaItems(), VideoCommunity());

            Assert.Equal(new[] { "ok" }, source.GetMediaItems(item => item.Result == ResultType.Ready).Select(item => item.Id));
            Assert.Equal(2, source.GetMediaItems().Count);
        }

        [Fact]
        public void ValidateMediaItems_ACommunityWithoutLimitsAcceptsEverything()
        {
            var community = new Community(Community.Kwick) { AcceptedMediaTypes = new List<string>() };
            var item = Item("a", "image/png", long.MaxValue, long.MaxValue);

            new MediaItemValidator().ValidateMediaItems(new List<IMediaItem> { item }, community);

            Assert.Equal(ResultType.Ready, item.Result);
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void IsReadyForUpload_ItemsThatNeedTranscodingWaitForTheHost(bool needsTranscoding, bool ready)
        {
            Assert.Equal(ready, new MediaItemValidator().IsReadyForUpload(Item("a", "video/avi", 1, 1, needsTranscoding)));
        }

        #endregion

        #region Job 2: sign in with user name and password, sign out

        [Fact]
        public void WebLogin_GoodCredentialsSignInAndAreKeptForTheNextSession()
        {
            var persistence = CreatePersistence();
            var login = new WebLogin(Community.Kwick, new OnePool(new ScriptedWeb())) { LoginPersistence = persistence };

            login.StartAuthentication(new Dictionary<string, string> { { "username", "anna" }, { "password", "secret" } });

            Assert.Equal("secret", persistence.LoadAuthenticationData(Community.Kwick)["password"]);

            // A new session against a server that has not seen the user signs in from the store.
            var nextWeb = new ScriptedWeb();
            var nextLogin = new WebLogin(Community.Kwick, new OnePool(nextWeb)) { LoginPersistence = CreatePersistence() };
            Assert.True(nextLogin.IsAuthenticated);
            Assert.True(nextWeb.LoggedIn);
            Assert.Equal("anna", nextLogin.AuthenticatedAs);
        }

        [Fact]
        public void WebLogin_WrongPasswordIsRefusedAndNotKept()
        {
            var persistence = CreatePersistence();
            var login = new WebLogin(Community.Kwick, new OnePool(new ScriptedWeb())) { LoginPersistence = persistence };

            Assert.Throws<ApplicationException>(() =>
                login.StartAuthentication(new Dictionary<string, string> { { "username", "anna" }, { "password", "wrong" } }));

            Assert.Null(persistence.LoadAuthenticationData(Community.Kwick));
            Assert.False(login.IsAuthenticated);
        }

        [Fact]
        public void WebLogin_SignOutForgetsTheKeptCredentials()
        {
            // CommunityPlaceholderViewModel.ChangeUserCommand calls CloseAuthentication.
            var persistence = CreatePersistence();
            var web = new ScriptedWeb();
            var login = new WebLogin(Community.Kwick, new OnePool(web)) { LoginPersistence = persistence };
            login.StartAuthentication(new Dictionary<string, string> { { "username", "anna" }, { "password", "secret" } });

            login.CloseAuthentication();

            Assert.Null(persistence.LoadAuthenticationData(Community.Kwick));
            web.LoginCalls = 0;
            Assert.False(login.IsAuthenticated);
            Assert.Equal(0, web.LoginCalls);
        }

        [Fact]
        public void WebLogin_TheUnreachableServiceRefusesTheSignIn()
        {
            var login = new WebLogin(Community.Kwick, new OnePool(new MITETORWebClass())) { LoginPersistence = CreatePersistence() };

            Assert.Throws<ApplicationException>(() =>
                login.StartAuthentication(new Dictionary<string, string> { { "username", "anna" }, { "password", "secret" } }));
            Assert.False(login.IsAuthenticated);
        }

        [Fact]
        public void WebLogin_CredentialsMissingAKeyAreNotKept()
        {
            var persistence = CreatePersistence();

            Assert.Throws<ApplicationException>(() =>
                persistence.StoreAuthenticationData(Community.Kwick, new Dictionary<string, string> { { "username", "anna" } }));
            Assert.Null(persistence.LoadAuthenticationData(Community.Kwick));
        }

        #endregion

        #region Job 3: sign in through a web page

        [Theory]
        [InlineData(AuthType.Token, false)]
        [InlineData(AuthType.Any, true)]
        public void WebAuthorization_SignsInWithThePageTheBrowserEndedOn(AuthType authType, bool pageHandedOn)
        {
            var web = new ScriptedWeb();
            var factoryPool = new OnePool(web);
            CoreFactory.TestFakeCommunityProvider = true;
            CoreFactory.TestFakeWebInstancePool = factoryPool;
            IWebAuthentication authorization;
            try
            {
                // MainExportViewModel shows the web sign-in for Token and Any, which CoreFactory
                // builds from the plug-in's Authorization and Authorization2.
                authorization = new CoreFactory().CreateWebAuthentication(Community.Facebook, authType);
            }
            finally
            {
                CoreFactory.TestFakeCommunityProvider = false;
                CoreFactory.TestFakeWebInstancePool = null;
            }
            Assert.IsType<WebAuthorization>(authorization);
            Assert.False(authorization.IsAuthenticated);

            var response = authorization.StartAuthentication(null);
            authorization.CommitAuthentication("http://localhost/done?token=1", "Done");

            Assert.Equal("http://localhost/authorize?app=export", response["url"]);
            Assert.True(authorization.IsAuthenticated);
            Assert.Equal(pageHandedOn ? "http://localhost/done?token=1 | Done" : null, web.FinishedWith);
        }

        [Fact]
        public void WebAuthorization_TheUnreachableServiceGivesNoSignInPage()
        {
            var authorization = new WebAuthorization(Community.Facebook, new OnePool(new MITETORWebClass()), AuthType.Authorization);

            Assert.Throws<ApplicationException>(() => authorization.StartAuthentication(null));
            Assert.False(authorization.IsAuthenticated);
        }

        #endregion

        #region Job 6: upload with progress

        private Community SignedInCommunity(ScriptedWeb web, OnePool pool)
        {
            var login = new WebLogin(Community.Youtube, pool);
            login.StartAuthentication(new Dictionary<string, string> { { "username", "anna" }, { "password", "secret" } });
            var community = VideoCommunity();
            community.AuthenticationManager = login;
            return community;
        }

        [Fact]
        public void Upload_SendsTheWholeFileWithItsPropertiesAndReportsProgress()
        {
            var web = new ScriptedWeb();
            var pool = new OnePool(web);
            var community = SignedInCommunity(web, pool);
            byte[] content = Enumerable.Range(0, 10).Select(i => (byte)i).ToArray();
            var item = Item("clip", "video/mp4", content.Length, 5);
            item.URI = WriteFile("clip.mp4", content);

            // As UploadViewModel.UploadUsingStream: a stream per item, its progress into the
            // calculator, then the result.
            ITransferStream stream = new StreamProvider().ConvertToStream(item);
            var calculator = new TransferCalculator();
            calculator.Start(item.Size);
            stream.OnTransferProgress += (sender, args) => calculator.ReportTransferedBytes(args.BytesRead);
            var properties = new Dictionary<UploadProperty, string>
            {
                { UploadProperty.Title, item.Title },
                { UploadProperty.PrivacySetting, "public" }
            };

            new WebUploadManager(pool).Upload(community, stream, item.URI, properties);

            Assert.Equal(content, web.ReceivedBytes);
            Assert.Equal("clip.mp4", stream.StreamName);
            Assert.Equal("Title clip", web.ReceivedProperties["title"]);
            Assert.Equal("public", web.ReceivedProperties["privacysetting"]);
            Assert.Equal(100, calculator.PercentageTransfered);
        }

        [Theory]
        [InlineData("Quota exceeded", typeof(ServerResponseErrorException))]
        [InlineData(null, typeof(ApplicationException))]
        public void Upload_ARefusedUploadRaisesTheServersMessage(string serverMessage, Type expected)
        {
            var web = new ScriptedWeb { AcceptUpload = false, ServerMessage = serverMessage };
            var pool = new OnePool(web);
            var community = SignedInCommunity(web, pool);
            var item = Item("clip", "video/mp4", 3, 5);
            item.URI = WriteFile("clip.mp4", new byte[] { 1, 2, 3 });

            var error = Assert.ThrowsAny<ApplicationException>(() =>
                new WebUploadManager(pool).Upload(community, new StreamProvider().ConvertToStream(item), item.URI));

            Assert.IsType(expected, error);
            if (serverMessage != null) Assert.Equal(serverMessage, error.Message);
        }

        [Fact]
        public void Upload_NothingIsSentWhenTheUserIsNotSignedIn()
        {
            var web = new ScriptedWeb();
            var pool = new OnePool(web);
            var community = VideoCommunity();
            community.AuthenticationManager = new WebLogin(Community.Youtube, pool);
            var item = Item("clip", "video/mp4", 3, 5);
            item.URI = WriteFile("clip.mp4", new byte[] { 1, 2, 3 });

            new WebUploadManager(pool).Upload(community, new StreamProvider().ConvertToStream(item), item.URI);

            Assert.Null(web.ReceivedBytes);
        }

        [Fact]
        public void StreamProvider_AMissingFileGivesNoStream()
        {
            Assert.Null(new StreamProvider().ConvertToStream(Item("gone", "video/mp4", 3, 5)));
        }

        [Fact]
        public void TransferCalculator_GivesPercentageAndTimeLeftOfTheBytesReported()
        {
            var calculator = new TransferCalculator();
            calculator.Start(2048);

            calculator.ReportTransferedBytes(512);

            Assert.Equal(25, calculator.PercentageTransfered);
            Assert.Equal(512, calculator.TransferedBytes);
            // Under a second of transfer the rate is 0, and the time left is unknown.
            Assert.Equal(0, calculator.TransferRate);
            Assert.Equal(Int32.MaxValue, calculator.TimeLeft);
        }

        [Fact]
        public void TransferCalculator_NothingToSendIsZeroPercent()
        {
            var calculator = new TransferCalculator();
            calculator.Start(0);

            Assert.Equal(0, calculator.PercentageTransfered);
        }

        [Fact]
        public void TransferStream_ReadsBackThroughComStreamAsTheWebPluginSeesIt()
        {
            byte[] content = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            var item = Item("clip", "video/mp4", content.Length, 5);
            var transfer = new TransferStream(item, new MemoryStream(content)) { StreamName = "clip.mp4" };
            long reported = 0;
            bool started = false;
            transfer.OnTransferStarted += () => started = true;
            transfer.OnTransferProgress += (sender, args) => reported += args.BytesRead;

            var comStream = new ComStream(transfer);
            var read = new MemoryStream();
            comStream.CopyTo(read);

            Assert.Equal(content, read.ToArray());
            Assert.Equal(100, comStream.Length);
            Assert.True(started);
            Assert.Equal(100, reported);
        }

        [Fact]
        public void TransferStream_ACancelledTransferStopsReading()
        {
            // UploadViewModel.CancelUpload sets CanDoTransfer to false on the stream in progress.
            var transfer = new TransferStream(Item("clip", "video/mp4", 3, 5), new MemoryStream(new byte[] { 1, 2, 3 }));
            transfer.CanDoTransfer = obj => false;

            Assert.ThrowsAny<ExternalException>(() => new ComStream(transfer).ReadByte());
        }

        #endregion

        #region Job 6 and 4: what the host is told through CommunityExportCommunicator

        private ExportMediaItemFactory ExportItemFactory()
        {
            return new ExportMediaItemFactory(new MediaFileInfoProvider(), null);
        }

        [Fact]
        public void Communicator_HandsUploadProgressToTheHost()
        {
            var center = new ImmediateNotificationCenter();
            var communicator = new CommunityExportCommunicator(center, new NotificationDataConverter(), ExportItemFactory(), new OnePool(new ScriptedWeb()));
            IUploadProgressInfo progress = null;
            int started = 0, finished = 0;
            communicator.DoWhenUploadProgressIsAvailable += info => progress = info;
            communicator.DoBeforeUpload += () => started++;
            communicator.DoAfterUpload += () => finished++;
            var poster = new Poster { NotificationCenter = center };

            // The keys UploadViewModel.SendUploadProgressUpdatedNotification posts.
            center.Post(poster, Notifications.UploadWillStart, null, true);
            center.Post(poster, Notifications.UploadProgessUpdated, new Dictionary<string, object>
            {
                { "CurrentItemNo", 2 }, { "CurrentTitle", "Holiday" }, { "PercentageSent", 40 },
                { "CommunityName", "YouTube" }, { "TimeLeft", 12L }, { "TotalItemCount", 3 }, { "TransferRate", 2500.0 },
                { "UploadingTo", "Uploading to YouTube" }, { "Speed", "Transfer rate: 20 kbps" }
            });
            center.Post(poster, Notifications.UploadDidFinish, null, true);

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
            var communicator = new CommunityExportCommunicator(center, new NotificationDataConverter(), ExportItemFactory(), new OnePool(new ScriptedWeb()));
            string transcoded = WriteFile("clip.mp4", new byte[] { 1, 2, 3, 4, 5 });
            var needsIt = Item("avi", null, 0, 5, true);
            needsIt.URI = transcoded;
            var ready = Item("mp4", "video/mp4", 5, 5);
            communicator.RegisterMediaItems(new List<IMediaItem> { needsIt, ready });
            IFileMediaItem[] asked = null;
            communicator.DoIfMediaItemsNeedTranscoding += items => asked = items;

            // UploadViewModel.WillTranscodingTakePlace posts the ids of the items not ready.
            center.Post(new Poster { NotificationCenter = center }, Notifications.MediaItemsNeedTranscoding,
                new Dictionary<string, object> { { NotificationDataKeys.MediaItemIDsKey, new List<string> { "avi" } } });
            communicator.UpdateTranscodedMediaItemsAndUpload();

            Assert.Equal(new[] { transcoded }, asked.Select(item => item.FileName));
            Assert.True(asked[0].NeedsTranscoding);
            Assert.False(needsIt.NeedsTranscoding);
            Assert.Equal("video/mp4", needsIt.MimeType);
            Assert.Equal(5, needsIt.Size);
            Assert.Contains(Notifications.TranscodingDone, center.Posted);
        }

        [Fact]
        public void Communicator_AFileLostInTranscodingIsMarkedFailed()
        {
            var center = new ImmediateNotificationCenter();
            var communicator = new CommunityExportCommunicator(center, new NotificationDataConverter(), ExportItemFactory(), new OnePool(new ScriptedWeb()));
            var lost = Item("avi", null, 0, 5, true);
            lost.URI = Path.Combine(_folder, "never-written.mp4");
            communicator.RegisterMediaItems(new List<IMediaItem> { lost });

            communicator.UpdateTranscodedMediaItemsAndUpload();

            Assert.Equal(ResultType.TranscodingFailed, lost.Result);
        }

        [Fact]
        public void Communicator_ClosingTheDialogsReleasesTheWebAndTellsTheHost()
        {
            var center = new ImmediateNotificationCenter();
            var pool = new OnePool(new ScriptedWeb());
            var communicator = new CommunityExportCommunicator(center, new NotificationDataConverter(), ExportItemFactory(), pool);
            var thumbnail = new MemoryStream(new byte[] { 1 });
            var item = Item("a", "video/mp4", 1, 1);
            item.ThumbnailStream = thumbnail;
            communicator.RegisterMediaItems(new List<IMediaItem> { item });
            int done = 0;
            communicator.DoWhenDone += () => done++;

            center.Post(new Poster { NotificationCenter = center }, Notifications.DialogDidClose, null, true);

            Assert.Equal(1, done);
            Assert.Equal(1, pool.Cleared);
            Assert.False(thumbnail.CanRead);
        }

        [Fact]
        public void CommunityExport_BeforeAnyShowTheHostGetsNoResults()
        {
            var export = new CommunityExport();

            export.Cancel();
            export.Close();

            Assert.Empty(export.ObtainTransferResults());
            Assert.False(export.Activate());
        }

        [Fact]
        public void MediaFileInfoProvider_ReadsTypeAndLengthOfTheFile()
        {
            var info = new MediaFileInfoProvider();
            info.PointToFile(WriteFile("song.MP3", new byte[7]));

            Assert.Equal("audio/mpeg", info.GetMimeTypeFromCoreComponents());
            Assert.Equal(7, info.Length);
            Assert.Throws<FileNotFoundException>(() => info.PointToFile(Path.Combine(_folder, "none.mp4")));
        }

        #endregion
    }
}
