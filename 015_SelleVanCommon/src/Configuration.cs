/*
 * Holds the application's persisted settings as a tree of section objects, and reads and writes
 * that tree as XML in one file under the application data folder. The public fields and their
 * initializers define both the stored layout and the defaults. Load deserializes the file. On a
 * first run it instead builds defaults, writes them out and returns them. FixConfig then overrides
 * a machine-dependent value. ReLoad calls Load and swaps the freshly read sections into an
 * existing instance, and Save serializes the whole instance back over the file.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;

namespace SelleVan.Common
{
    /// <summary>
    /// Window placement: ShowMode keeps an enum as its integer, so the XML holds a number.
    /// StarupRect starts as an empty Rect at the origin.
    /// </summary>
    public class MainWindowSection
    {
        public int ShowMode = (int)WindowStyle.None;
        public Rect StarupRect = new Rect();
    }

    public class EditingSection
    {
        public int ScaleUIToolTipTimes = 0;

        public ToolTipShowType ToolTipsDisplay = ToolTipShowType.Long;

        /// <summary>
        /// Path defaults are computed when the section is constructed, so each resolves for the
        /// current user. Once Save runs, the resolved absolute text is written to the file, and
        /// later loads use that stored text instead of recomputing it.
        /// </summary>
        public string SavePictureDirectory = Environment.GetFolderPath( Environment.SpecialFolder.MyPictures );

        /// <summary>
        /// Built by plain concatenation onto the TEMP variable. If the variable is absent, the null
        /// reads as empty, leaving only the backslash-prefixed suffix.
        /// </summary>
        public string TemporaryFilePath = Environment.GetEnvironmentVariable( "TEMP" ) + "\\EllemexVideo";

        public string ImportPath = Environment.GetFolderPath( Environment.SpecialFolder.Personal ) + "\\EllemexVideo\\ImportedVideo";



        public SavedPictureFormat SavePictureFormat = SavedPictureFormat.Png;

        public bool UseSystemDefaultStyle = false;

        public string OpenFileDialogInitialDirectory = string.Empty;

        public int NEEOOPRemainMemory = 2000;

        // Settings the editor's dialogs read and write (001: ApplicationSettingDlg, DurationSettings, detection dialogs).
        public bool IsAutoRemoveBlackBar = false;
        public int ImportUnsupportedAudioOption = 0;
        public bool IsDarkMode = false;
        public string ExportMusicDirectory = string.Empty;
        public bool IsAdDetectionCombine = false;
        public int HWAToolTipCount = 0;
        public double SceneDetectionSensitivity = 50;
        public bool IsEnableHardware4Decode = false;
        public bool IsFirstUseHWA = true;
        public int SelectedDecodeHardwareIndex = 0;
        public DefaultScaleType DefaultScale = DefaultScaleType.Fit;
    }

    /// <summary>
    /// Fields without an initializer, such as TrackOperateMode here, take their type's default
    /// value (zero for enums, false for bools) whenever the XML omits them, as well as on a fresh
    /// instance.
    /// </summary>
    public class EffectSection
    {
        public TrackOperateMode TrackOperateMode;
        public LinkedAudioBehavior LinkedAudioBehavior = LinkedAudioBehavior.UnlinkAndDelete;
    }

    public class PreviewSection
    {
        public bool IsSnappingToGuide = true;

        public bool IsSnappingToObject = true;

        public bool IsGuidelineVisible = false;

        public bool IsRulerVisible = false;

        public bool IsSafeAreaVisible = false;

        public PreviewRenderMode RenderMode;

        public bool IsPreviewLog = false;
        public PreviewSize PreviewSize = PreviewSize.QualityMedium;

        public FullScreenMode FullScreenMode = FullScreenMode.FullScreenNormal;
        public bool IsAutoQualityMode = true;

        /// <summary>
        /// The d suffix forces floating division, giving about 1.778; integer 16 / 9 would give 1.
        /// </summary>
        public double PreviewAdvModeAspectRatio = 16d / 9;
        public double PreviewExpModeAspectRatio = 16d / 9;

        public double PretrimWidth = 600;
        public double PretrimHeight = 500;
    }

    public class AssetsSection
    {
        public int PictureDuration = 4;
        public int VideoEffectDuration = 4;
        public int TextEffectDuration = 4;
        public int VideoTransitionDuration = 1;
        public int AudioTransitionDuration = 1;

        public GroupMode VideoGroupGroupMode = GroupMode.None;
        public GroupMode AudioGroupGroupMode = GroupMode.MyAudio;
        public GroupMode PictureGroupGroupMode = GroupMode.None;

        public SortMode VideoGroupSortMode = SortMode.Name;
        public SortMode AudioGroupSortMode = SortMode.MyAudio;
        public SortMode PictureGroupSortMode = SortMode.Name;

        public ViewMode EffectViewMode = ViewMode.ThumbnailMode;
        public ViewMode MediaDataViewMode = ViewMode.SmallThumbnailMode;

        public int EffectSelectedTab = 5;
        public int MedidaDataSelectedTab = 0;

        public double EffectCategoryViewWidth = 1;
        public double EffectViewWidth = 1;

        public double PropertyViewWidth = 0;
        public double PrePropertyViewWidth = 0;

        public bool IsPropertyShowed = true;

        public int ImportLimitation = 2000;

        public bool StablizeVideoVisible = true;
        public bool FastSlowMotionVisible = true;

        public double RhythmDetectSensitivity = 50;
    }

    public class TimelineSetion
    {
        public ProjectMode LastProjectMode;

        public AudioChannel AudioChannel = Common.AudioChannel.Stereo;        
        public int CustomWidth = 720;
        public int CustomHeight = 576;
        public VideoResolution VideoResolution = VideoResolution.TV_Widescreen;
        public SampleFormat VideoFormat = SampleFormat.PAL;
        public double FrameRate = 25;
        public int ObjectLimitation = 2000;
        public double TimelineHeight = 307;
        public double StoryBoardHeight = 266;
    }

    /// <summary>
    /// Answers to confirmation prompts. Every flag starts false, with or without an initializer.
    /// LastChangeVideModeRet keeps an integer result rather than a flag.
    /// </summary>
    public class ConfirmDialogSection
    {
        public bool ProjectSettingChanged;
        public bool TimelineSettingChanged = false;
        public bool TimelineSettingNotCompatible;
        public bool DeleteAsset;

        public bool PreviewFailed;

        public bool NotEnoughHandlingLength = false;
        public bool EasyModeToAdvancedMode = false;
        public bool OpenExpandWarnningInEasyMode = false;
        public bool OpenExpandWarnningInAdvancedMode = false;

        public bool OverwritePip;
        public bool UnlinkAndDeleteWarning;
        public bool LinkedAudioDeleteWarningInAdvancedMode;
        public bool SnapToBeatMarkerWarningInEasyMode;
        public bool SnapToBeatMarkerWarningInAdvancedMode;
        public bool UseTransitionsWhenSnappingClips;
        public bool SeamlessMusicRhythmDetectWarning;
        public bool KeepManuallyRhythmDetectMarkers;

        // "Don't show again" answers of the editor's dialogs (001 ContinueQueryDlg, SubtitleTrackViewModel).
        public bool BatteryWarning;
        public bool MultiExport;
        public bool MultiExportWarning;
        public bool AdCombineWarning;
        public bool SpeechRecognitionDisclaimerAgreed = false;
        public bool ChangeVideoModeWanring;
        public int LastChangeVideModeRet;
    }

    public class MovieWizardSection
    {
        public bool ApplySceneDetection = false;
        public bool IsPanZoomEnabled = true;
        public bool IsThemeMusicEnabled = true;
        public double MusicBalance = 40;
        public string ThemeUnexpandedCategory = string.Empty;
        public Guid ThemeGuid = Guid.Empty;

        // The movie wizard's balloon tip: shown while CanShowTip, counted up to 10 times.
        public int TipCount = 0;
        public bool CanShowTip = true;
        // The theme dialog's one-click balloon tip: shown while CanShowDefaultOneClickTip, counted like TipCount.
        public int DefaultOneClickTipCount = 0;
        public bool CanShowDefaultOneClickTip = true;
    }

    public class BGRenderingSection
    {
        public bool IsEnabled = false;

        public BGRenderingMode Mode;

        public bool ShowIndicator = false;

        /// <summary>
        /// Taken from AppData when the section is built, then persisted like the other paths.
        /// </summary>
        public string MainFolder = AppData.AppDataRenderedFolder;

        /// <summary>
        /// Declared uint, so a negative number in the file makes deserialization throw, and Load
        /// then falls back to a full default instance.
        /// </summary>
        public uint MaxRenderedSize = 1024 * 5; // 5 Gb

        public BGRenderingCodec Codec = BGRenderingCodec.Mpeg2;

        public int Sensitivity = 20000;

        public uint RefreshPeriod = 1000; // in milliseconds
    }

    public class PipEffectSection
    {
        public int PipEffectDuration = 0;

        public StretchType StretchType;
        public StretchOption StretchOption;

        public Guid TemplateGuid = Guid.Empty;

        public double ScrollPosition = 0;

        public string BackgroundImage = string.Empty;

        public string PipUnexpandedCategory = string.Empty;

        public string BackgroundImageThumbnail = string.Empty;
    }

    public class DebugSection
    {
        public bool IsMovieWizardLogged = false;
        public bool IsEditingDebugLogged = false;
        public bool AllowDefaultPropertyUI = false;
        public bool IsEditingDebugEnable = false;
        public bool UseTestServer = false;
    }

    public class ProjectsSection
    {
        public int MaxProjectsCount = 20;

        public bool IsRecentProjectsVisible = true;

        public bool IsAutoLoadEnable = false;

        public bool IsAutoSaveEnable = true;

        public int AutoSaveInterval = 10;

        public string AutoSaveDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Personal ) + "\\EllemexVideo\\AutoSave";

        public string AutoLoadProject = string.Empty;

        public string LastAutoSavedProject = string.Empty;

        public string DocPathNameForAutoSave = string.Empty;

        public bool IsExitNormally = false;

        public bool IsFXHardwareAccelerateEnable;

        public bool IsAISRHardwareEnabled = false;
    }

    public class DropZoneSection
    {
        public DropZoneProjectType DropZoneProjectType;
    }



    /// <summary>
    /// Root of the XML document. Each section field is created eagerly, so a section element
    /// missing from the file leaves that section at its defaults, while the sections that are
    /// present replace theirs.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Static members are not serialized, so the path never appears in the file. It is fixed
        /// once per process from AppData.AppDataFolder.
        /// </summary>
        private static string configFilePath = AppData.AppDataFolder + "\\SelleVan.config";

        public MainWindowSection MainWindow = new MainWindowSection();
        public EditingSection Editing = new EditingSection();
        public PreviewSection Preview = new PreviewSection();
        public AssetsSection Assets = new AssetsSection();
        public TimelineSetion Timeline = new TimelineSetion();

        public ConfirmDialogSection ConfirmDialog = new ConfirmDialogSection();
        public MovieWizardSection MovieWizard = new MovieWizardSection();
        public BGRenderingSection BGRendering = new BGRenderingSection();
        public PipEffectSection PipEffect = new PipEffectSection();
        public EffectSection Effect = new EffectSection();
        public DebugSection Debug = new DebugSection();
        public ProjectsSection Projects = new ProjectsSection();
        public DropZoneSection DropZone = new DropZoneSection();



        /// <summary>
        /// Returns a usable instance on every path. If any exception occurs, such as an unreadable
        /// file, malformed XML or a value that doesn't parse, the error is traced and a plain
        /// default instance is returned. That fallback skips FixConfig and is not saved, so the
        /// existing file on disk is left untouched.
        /// </summary>
        internal static Configuration Load()
        {
            try
            {
                if ( File.Exists( configFilePath ) )
                {
                    Configuration ret;

                    // This FileStream constructor requests read and write access, so a file that
                    // permits only reading fails to open here, and Load returns defaults.
                    using ( FileStream stream = new FileStream( configFilePath, FileMode.Open ) )
                    {
                        stream.Seek( 0, SeekOrigin.Begin );
                        XmlSerializer ds = new XmlSerializer( typeof( Configuration ) );
                        ret = ds.Deserialize( stream ) as Configuration;

                        stream.Close();
                    }

                    // Runs after deserialization so the machine-derived value replaces whatever
                    // the file stored.
                    ret.FixConfig();

                    return ret;
                }
                else
                {
                    Configuration cfg = new Configuration();
                    cfg.FixConfig();

                    // Writes the default file on first run, so the next Load takes the
                    // deserialization branch.
                    cfg.Save();

                    return cfg;
                }
            }
            catch ( Exception ex )
            {
                Trace.TraceError( ex.ToString() );
            }

            return new Configuration();
        }

        /// <summary>
        /// Replaces ten of the thirteen section references with those from a fresh Load;
        /// MainWindow, Effect and DropZone keep their current objects. Code holding a reference to
        /// an old section object keeps seeing its old values. Because Load can write a default file
        /// when none exists, calling this may create the file.
        /// </summary>
        public void ReLoad()
        {
            Configuration cfg = Configuration.Load();

            this.Editing = cfg.Editing;
            this.Assets = cfg.Assets;
            this.BGRendering = cfg.BGRendering;
            this.ConfirmDialog = cfg.ConfirmDialog;
            this.Debug = cfg.Debug;
            this.MovieWizard = cfg.MovieWizard;
            this.PipEffect = cfg.PipEffect;
            this.Preview = cfg.Preview;
            this.Timeline = cfg.Timeline;
            this.Projects = cfg.Projects;
        }

        /// <summary>
        /// Serializes into memory first and opens the file only afterwards, because FileMode.Create
        /// truncates an existing file. A failure during serialization therefore leaves the previous
        /// file as it was. Exceptions are handed to NVTrace.ExceptionOutput and not rethrown, so
        /// callers get no signal that saving failed.
        /// </summary>
        public void Save()
        {
            try
            {
                using ( MemoryStream ms = new MemoryStream() )
                {
                    XmlSerializer _xs = new XmlSerializer( typeof( Configuration ) );
                    _xs.Serialize( ms, this );

                    ms.Seek( 0, SeekOrigin.Begin );
                    using ( Stream stream = new FileStream( configFilePath, FileMode.Create, FileAccess.ReadWrite ) )
                    {
                        // ToArray returns exactly Length bytes, so the count passed matches the
                        // buffer.
                        stream.Write( ms.ToArray(), 0, (int)ms.Length );
                    }
                }
            }
            catch ( Exception ex )
            {
                NVTrace.ExceptionOutput( ex );
            }
        }

        #region config fix
        /// <summary>
        /// Sets IsEditingDebugEnable from whether the editing debug folder exists, overriding the
        /// stored value. Any exception while checking is swallowed, and the flag keeps its previous
        /// value.
        /// </summary>
        void FixConfig()
        {
            try
            {
                Debug.IsEditingDebugEnable = Directory.Exists( AppData.EditingDebugFolder );
            }
            catch
            { }
        }
        #endregion
    }
}
