using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using SelleVan.Common;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// NVCommon (015): the parts of its jobs that load without WPF. The editor's user settings file
    /// (UserDataConfig, kept by AppSolution) is read back with defaults when it is absent or broken;
    /// analytics and the settings that feed them stay shut without the data-sharing licence;
    /// VMDHelper decides overscan for the preview; AMCMethods tells modeless dialogs to close before
    /// a native dialog and hands the core ids it knows; the event aggregator's events deliver,
    /// filter, drop and keep their subscribers. (Configuration (Rect), DirectShowBuilder
    /// (DispatcherObject), PlayBackSource (Size), the players, the drag and drop helpers and drop
    /// event args, the rulers and the film strip, and CompositeWpfEvent's own Subscribe, which
    /// reaches for the WPF dispatcher, do not load here.)
    /// </summary>
    public class NVCommonTests : IDisposable
    {
        // The same path UserDataConfig builds from the app data folder.
        private static readonly string UserDataPath = AppData.AppDataFolder + @"\UserData.config";
        private readonly byte[] _savedFile;

        public NVCommonTests()
        {
            _savedFile = File.Exists(UserDataPath) ? File.ReadAllBytes(UserDataPath) : null;
        }

        public void Dispose()
        {
            if (_savedFile != null)
            {
                File.WriteAllBytes(UserDataPath, _savedFile);
            }
            else if (File.Exists(UserDataPath))
            {
                File.Delete(UserDataPath);
            }
        }

        #region Settings (AppSolution.UserDataConfig)

        [Fact]
        public void UserSettings_ReloadReadsTheSavedFile()
        {
            File.WriteAllText(UserDataPath,
                "<?xml version=\"1.0\"?>\n<UserDataConfig xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n" +
                "  <UserData>\n    <LastDataCollectTime>2020-05-06T07:08:09</LastDataCollectTime>\n    <ClientId>client-42</ClientId>\n  </UserData>\n</UserDataConfig>\n");

            AppSolution.UserDataConfig.ReLoad();

            Assert.Equal("client-42", AppSolution.UserDataConfig.UserData.ClientId);
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), AppSolution.UserDataConfig.UserData.LastDataCollectTime);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("this is not xml")]
        public void UserSettings_AbsentOrBrokenFileGivesDefaults(string content)
        {
            if (content == null)
            {
                if (File.Exists(UserDataPath))
                {
                    File.Delete(UserDataPath);
                }
            }
            else
            {
                File.WriteAllText(UserDataPath, content);
            }

            AppSolution.UserDataConfig.ReLoad();

            Assert.Equal(string.Empty, AppSolution.UserDataConfig.UserData.ClientId);
            Assert.Equal(DateTime.MinValue, AppSolution.UserDataConfig.UserData.LastDataCollectTime);
            // A broken file is left on disk as it was.
            if (content != null)
            {
                Assert.Equal(content, File.ReadAllText(UserDataPath));
            }
        }

        #endregion

        #region Analytics gated by the data-sharing licence

        [Fact]
        public void Analytics_RefusedWithoutDataSharingLicence()
        {
            Assert.False(GAnalyticsHelper.Instance.CanCollectData);
            // Tracking calls return without effect and never throw into the caller.
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Open", "General");
            GAnalyticsHelper.Instance.TrackPageView("Editing screen", "/edit");
            GAnalyticsHelper.Instance.TrackCustomData("value");
        }

        [Fact]
        public void Analytics_UserDataIsNotWrittenWithoutLicence()
        {
            if (File.Exists(UserDataPath))
            {
                File.Delete(UserDataPath);
            }

            // A missing file gives defaults that Load would save, and Reset saves again: both
            // are refused while data collection is not allowed.
            AppSolution.UserDataConfig.ReLoad();
            AppSolution.UserDataConfig.Reset();
            AppSolution.UserDataConfig.Save();

            Assert.False(File.Exists(UserDataPath));
        }

        [Fact]
        public void Analytics_ClientIdIsNotKeptWithoutLicence()
        {
            if (File.Exists(UserDataPath))
            {
                File.Delete(UserDataPath);
            }
            AppSolution.UserDataConfig.ReLoad();

            string clientId = EllemexVideoTrack.GetClientId();

            Guid parsed;
            Assert.True(Guid.TryParse(clientId, out parsed));
            Assert.False(File.Exists(UserDataPath));
            // The next run reads no file and so gets another id.
            AppSolution.UserDataConfig.ReLoad();
            Assert.NotEqual(clientId, EllemexVideoTrack.GetClientId());
        }

        #endregion

        #region Commands and page switches to the native core (AMCMethods)

        [Fact]
        public void NativeCore_DialogFirstClosesModelessDialogs_ThenReportsTheCoreAbsent()
        {
            // CompositeWpfEvent's own Subscribe reaches for the WPF dispatcher, so the publisher-thread
            // subscription it makes is added to the program's event as it would add it.
            NotifyCloseModelessDialogEvent closeEvent = AppSolution.GetEvent<NotifyCloseModelessDialogEvent>();
            var published = new List<EventArgs>();
            Action<EventArgs> onClose = published.Add;
            var subscription = new EventSubscription<EventArgs>(new DelegateReference(onClose, true),
                new DelegateReference((Predicate<EventArgs>)(e => true), true));
            var token = (SubscriptionToken)typeof(EventBase)
                .GetMethod("InternalSubscribe", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(closeEvent, new object[] { subscription });
            try
            {
                var ex = Assert.Throws<DllNotFoundException>(() => AMCMethods.DialogHandler(AMCDialogId.KeysDlg, IntPtr.Zero, IntPtr.Zero));

                Assert.Contains("ExpressUI", ex.Message);
                Assert.Equal(new[] { EventArgs.Empty }, published);
            }
            finally
            {
                closeEvent.Unsubscribe(token);
            }
        }

        /// <summary>
        /// The core reads each id as a number: the first-commit members keep their places (the pages'
        /// other names for the same command are aliases of them).
        /// </summary>
        [Theory]
        [InlineData(typeof(AMCCommandId), "EditingPageLoaded", 37)]
        [InlineData(typeof(AMCPageCmdId), "GetStartPageType", 6)]
        [InlineData(typeof(AMCDialogId), "KwikMediaDlg", 9)]
        public void NativeCore_IdsKeepTheirNumbers(Type idType, string lastFirstCommitId, int expected)
        {
            Assert.Equal(expected, Convert.ToInt32(Enum.Parse(idType, lastFirstCommitId)));
        }

        #endregion

        #region Event aggregator (EventAggregator, CompositeWpfEvent, subscriptions)

        /// <summary>
        /// An event of the program's kind. Only the subscription-making step is given here, as
        /// CompositeWpfEvent makes it for the publisher and background threads (its own reaches for
        /// the WPF dispatcher); the other Subscribe forms, Publish, Unsubscribe and Contains are its own.
        /// </summary>
        private class TextEvent : CompositeWpfEvent<string>
        {
            public override SubscriptionToken Subscribe(Action<string> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<string> filter)
            {
                IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
                IDelegateReference filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
                IEventSubscription subscription = threadOption == ThreadOption.BackgroundThread
                    ? new BackgroundEventSubscription<string>(actionReference, filterReference)
                    : new EventSubscription<string>(actionReference, filterReference);
                return InternalSubscribe(subscription);
            }
        }

        private class Subscriber
        {
            private readonly List<string> _received;

            public Subscriber(List<string> received)
            {
                _received = received;
            }

            public void OnText(string text)
            {
                _received.Add(text);
            }
        }

        [Fact]
        public void Events_OneInstancePerTypeThroughTheProgramsAggregator()
        {
            Assert.Same(AppSolution.GetEvent<NotifySwitchPageEvent>(), AppSolution.GetEvent<NotifySwitchPageEvent>());

            var aggregator = new EventAggregator();
            Assert.Same(aggregator.GetEvent<TextEvent>(), aggregator.GetEvent<TextEvent>());
            Assert.NotSame(aggregator.GetEvent<TextEvent>(), new EventAggregator().GetEvent<TextEvent>());
        }

        [Fact]
        public void Events_PublishReachesSubscribersUntilUnsubscribed()
        {
            TextEvent textEvent = new EventAggregator().GetEvent<TextEvent>();
            var first = new List<string>();
            var second = new List<string>();
            Action<string> onFirst = first.Add;
            Action<string> onSecond = second.Add;

            SubscriptionToken firstToken = textEvent.Subscribe(onFirst);
            textEvent.Subscribe(onSecond);
            textEvent.Subscribe(onSecond);
            textEvent.Publish("a");

            textEvent.Unsubscribe(firstToken);
            // Unsubscribing by handler removes one of its two subscriptions.
            textEvent.Unsubscribe(onSecond);
            textEvent.Publish("b");

            Assert.Equal(new[] { "a" }, first);
            Assert.Equal(new[] { "a", "a", "b" }, second);
            Assert.False(textEvent.Contains(firstToken));
            Assert.False(textEvent.Contains(onFirst));
            Assert.True(textEvent.Contains(onSecond));
        }

        [Fact]
        public void Events_FilterDecidesWhichPayloadsArrive()
        {
            TextEvent textEvent = new EventAggregator().GetEvent<TextEvent>();
            var received = new List<string>();

            textEvent.Subscribe(received.Add, ThreadOption.PublisherThread, true, text => text.StartsWith("page"));
            textEvent.Publish("page 2");
            textEvent.Publish("undo");
            textEvent.Publish("page 3");

            Assert.Equal(new[] { "page 2", "page 3" }, received);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SubscriptionToken SubscribeOnlyTheEventHolds(TextEvent textEvent, List<string> received, bool keepAlive)
        {
            return textEvent.Subscribe(new Subscriber(received).OnText, keepAlive);
        }

        /// <summary>
        /// By default the event holds a subscriber weakly: once nothing else holds it, it is dropped at
        /// the next publish. Kept alive, the event holds it itself.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Events_WeakSubscriberIsDroppedOnceCollected_KeptAliveOneStays(bool keepAlive)
        {
            TextEvent textEvent = new EventAggregator().GetEvent<TextEvent>();
            var received = new List<string>();
            SubscriptionToken token = SubscribeOnlyTheEventHolds(textEvent, received, keepAlive);

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            textEvent.Publish("after collect");

            Assert.Equal(keepAlive, textEvent.Contains(token));
            Assert.Equal(keepAlive ? new[] { "after collect" } : new string[0], received);
        }

        [Fact]
        public void Events_BackgroundSubscriberRunsOffThePublishingThread()
        {
            TextEvent textEvent = new EventAggregator().GetEvent<TextEvent>();
            int publisherThread = Thread.CurrentThread.ManagedThreadId;
            int subscriberThread = publisherThread;
            string payload = null;
            using (var done = new ManualResetEventSlim())
            {
                Action<string> onText = text =>
                {
                    payload = text;
                    subscriberThread = Thread.CurrentThread.ManagedThreadId;
                    done.Set();
                };
                textEvent.Subscribe(onText, ThreadOption.BackgroundThread, true);
                textEvent.Publish("in background");

                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }

            Assert.Equal("in background", payload);
            Assert.NotEqual(publisherThread, subscriberThread);
        }

        [Fact]
        public void Events_SubscribingNothingIsRefused()
        {
            TextEvent textEvent = new EventAggregator().GetEvent<TextEvent>();

            Assert.Throws<ArgumentNullException>(() => textEvent.Subscribe(null));
        }

        #endregion

        #region Preview aspect (VMDHelper)

        [Theory]
        [InlineData(720, 576, false, true)]    // PAL 4:3, 12:11 pixels
        [InlineData(720, 480, true, true)]     // NTSC 16:9, 40:33 pixels
        [InlineData(1920, 1080, true, false)]  // square pixels
        [InlineData(800, 600, false, false)]   // not in the table
        public void PreviewAspect_OverscanFollowsThePixelTable(int width, int height, bool is16x9, bool expected)
        {
            VMDAspectRatio dar = is16x9 ? VMDAspectRatio.From16x9() : VMDAspectRatio.From4x3();

            Assert.Equal(expected, VMDHelper.HasOverScan(VMDResolution.FromInt(width, height), dar));
        }

        [Fact]
        public void PreviewAspect_RealRatioUsesPixelShapeOrFrameShape()
        {
            // 720x576 at 4:3 with 12:11 pixels: 8640 / 6336.
            Assert.Equal(8640d / 6336d, VMDHelper.GetRealDisplayAspectRatio(VMDResolution.FromInt(720, 576), VMDAspectRatio.From4x3()), 6);
            // A ratio other than 4:3 or 16:9 falls back to the frame's own shape.
            Assert.Equal(1080d / 1920d, VMDHelper.GetRealDisplayAspectRatio(VMDResolution.FromInt(1080, 1920), VMDAspectRatio.From9x16()), 6);
            // A 16:9 frame missing from the table uses 16:9 itself.
            Assert.Equal(16d / 9d, VMDHelper.GetRealDisplayAspectRatio(VMDResolution.FromInt(1000, 500), VMDAspectRatio.From16x9()), 6);
        }

        #endregion
    }
}
