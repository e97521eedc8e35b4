/*
 * Fixed English text constants in four static classes (actions, categories, labels and screens),
 * each a plain string with no behavior of its own. Callers pick a constant rather than typing the
 * text, so every caller shares one spelling. Because every member is const, its text is copied
 * into each referencing assembly when that assembly compiles, so a changed value reaches another
 * assembly only after that assembly is rebuilt.
 */
using System.Linq;

namespace SelleVan.Common
{
    /// <summary>
    /// Action names, grouped by feature: import, capture, drag and drop, project opening, playback
    /// quality, full screen, editing tools and editing functions.
    /// </summary>
    public static class EventActions
    {
        // Import
        public const string ImportFileInEditing = "Import File in editing";
        public const string ImportAVCHDInEditing = "Import AVCHD in editing";
        public const string ImportFromMediaBrowserInEditing = "Import from MediaBrowser in editing";
        public const string ImportPowerPointInEditing = "Import Power Point in editing";

        // Capture
        public const string ClickCaptureInEditing = "Click capture in editing";

        // Drag'n'Drop
        public const string DragFilesFromWindowsExplorerToMyMedia = "Drag files from Windows Explorer to My Media";
        public const string DragFilesFromWindowsExplporerToProject = "Drag files from Windows Explporer to Project";

        // NVP
        public const string OpenEllemexVideoProject = "Open Ellemex Video project";

        // Playback Quality
        public const string LowPlaybackQuality       = "Low playback quality";
        /// <summary>
        /// The quality levels carry no number, so sorting them as text does not give quality order:
        /// ordinal order is High, Low, Medium, Very High.
        /// </summary>
        public const string MediumPlaybackQuality    = "Medium playback quality";
        public const string HighPlaybackQuality      = "High playback quality";
        public const string VeryHighPlaybackQuality  = "Very High playback quality";

        // Fullscreen Playback
        public const string FullScreenPlayback     = "Full screen playback";
        public const string ExtendedScreenPlayback = "Extended screen playback";

        // Editing Tools
        public const string UseMusicFitTools        = "Use music fit tools";
        public const string FitSlideShowToMusic     = "Fit Slide Show to Music";
        public const string FitMusicToProject       = "Fit Music to Project";

        /// <summary>
        /// A general entry followed by three specific tools; the favorites and template groups
        /// below follow the same pattern.
        /// </summary>
        public const string UseDetectionTools       = "Use detection tools";
        public const string SceneDetection          = "Scene Detection";
        public const string AdSpotter               = "Ad Spotter";
        public const string MusicGrabber            = "Music Grabber";

        /// <summary>
        /// Equal in text to EventLabels.UseAddToFavorites, so comparing by value cannot tell which
        /// class a string came from.
        /// </summary>
        public const string UseAddToFavorites       = "Use add to favorites";
        public const string AddClipToFavorite       = "Add clip to favorite";
        public const string AddVideoEffectToFavorite= "Add video effect to favorite";
        public const string AddAudioEffectToFavorite= "Add audio effect to favorite";
        public const string AddTransitionToFavorite = "Add transition to favorite";
        public const string AddTextToFavorite       = "Add text to favorite";

        /// <summary>
        /// The four entries below name what is saved and where, one string for each kind of effect
        /// or template.
        /// </summary>
        public const string SaveOwnTemplate                 =   "Save own template";
        public const string SaveVideoEffectToMyEffects      =   "Save video effect to my effects";
        public const string SaveAudioEffectToMyEffects      =   "Save audio effect to my effects";
        public const string SaveTextEffectToMyTexts         =   "Save text effect to my texts";
        public const string SaveTransitionToMyTransitions   =   "Save transition to my transitions";

        // Editing Functions

        public const string UseKeyframes   = "Use Keyframes";
        /// <summary>
        /// Each editing-function entry names one feature, with no grouping beyond the blank lines.
        /// </summary>
        public const string UsePiP         = "Use PiP";

        public const string UseTheme       = "Use Theme";
        public const string UseRhythmSnap  = "Use RhythmSnap";

        public const string RecordAudio    = "Record audio";
        public const string TakeSnapshot   = "Take snapshot";
        public const string JogShuttle     = "Jog / Shuttle";
    }
    
    /// <summary>
    /// Navigation depth as text "Level 1" to "Level 4"; a higher number means deeper navigation,
    /// but the order exists only in the digit inside the text.
    /// </summary>
    public static class EventCategories
    {   
        /// <summary>
        /// First Level navigation: FE? content? Project?
        /// </summary>
        public const string Level1 = "Level 1";

        /// <summary>
        /// Second Level navigation: Filter, Drag-and-drop etc.
        /// </summary>
        public const string Level2 = "Level 2";

        /// <summary>
        /// Third Level navigation: playback: fast forward, slow frame stepping etc.
        /// </summary>
        public const string Level3 = "Level 3";

        /// <summary>
        /// Fourth Level navigation:
        /// </summary>
        public const string Level4 = "Level 4";

    }

    /// <summary>
    /// Label texts for settings, authoring, content, menus, burning and export.
    /// </summary>
    public static class EventLabels
    {
        // Settings
        public const string Editing = "Editing";
        public const string General = "General";
       
        /// <summary>
        /// These four values equal their EventActions counterparts character for character, so a
        /// value match cannot show which class supplied the string.
        /// </summary>
        public const string UseMusicFitTools        = "Use music fit tools";
        public const string UseDetectionTools       = "Use detection tools";
        public const string UseAddToFavorites       = "Use add to favorites";
        public const string SaveOwnTemplate         =  "Save own template";

        // Authoring
        public const string Authoring = "Authoring";

        // Content Tab and select
        public const string   ChangeDiscFormat      =   "Change disc format";

        // Content
        public const string UseAssetOptionsInContentScreen      =   "Use Asset Options in Content screen";
        public const string UseTrimOptionsInContentScreen       =   "Use Trim Options in Content screen";

        // Menu
        public const string CreateMenus                         =   "Create menus";

        /// <summary>
        /// The three menu kinds, each with its own string; CreateMenus above covers menu creation
        /// in general.
        /// </summary>
        public const string Standard2DMenu                      =   "Standard 2D menu";
        public const string Animated2DMenu                      =   "Animated 2D menu";
        public const string Smart3DMenu                         =   "Smart 3D menu";

        // Burn
        public const string BurnVideoDisc                       =   "Burn Video Disc";
        /// <summary>
        /// One burn entry for video discs and one for AVCHD, so the two can be counted apart.
        /// </summary>
        public const string BurnAVCHD                           =   "Burn AVCHD";

        // Export
        public const string ExportToFile                        =   "Export to File";
        public const string ExportToAudio                       =   "Export to audio";
    }

    /// <summary>
    /// Five screen names, one constant per screen.
    /// </summary>
    public static class EventScreens
    {
        public const string HomeScreen          =   "Home screen";

        public const string EditingScreen       =   "Editing screen";

        public const string ContentScreen       =   "Content screen";

        public const string ExportScreen        =   "Export screen";

        public const string MenuEditingScreen   =   "Menu editing screen";
    }
}
