using System;
using System.IO;
using SelleVan.Common;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// NVCommon (015): the parts of its jobs that load without WPF. The editor's user settings file
    /// (UserDataConfig, kept by AppSolution) is read back with defaults when it is absent or broken;
    /// analytics and the settings that feed them stay shut without the data-sharing licence;
    /// VMDHelper decides overscan for the preview. (Configuration, the players, the drag and drop
    /// helpers, the rulers and CompositeWpfEvent.Subscribe, which reads the WPF dispatcher, do not
    /// load here.)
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
        [InlineData("<?xml version=\"1.0\"?><SomethingElse />")]
        [InlineData("")]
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

        #region Preview aspect (VMDHelper)

        [Theory]
        [InlineData(720, 576, false, true)]    // PAL 4:3, 12:11 pixels
        [InlineData(720, 480, true, true)]     // NTSC 16:9, 40:33 pixels
        [InlineData(1920, 1080, true, false)]  // square pixels
        [InlineData(1280, 720, true, false)]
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
