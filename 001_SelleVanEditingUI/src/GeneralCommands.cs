/*
 * Holds one static CompositeCommand for each general editing action, so views and code anywhere in
 * the program can reach the same command objects. Each field is readonly and is created once when
 * the class is first used. Every reference therefore points to the same instance for the life of
 * the program. The Edit view calls CanExecute and then Execute on OpenNarrationCommand when N is
 * pressed. It reaches the command through this class instead of holding its own reference.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The class is static and its fields are readonly, so no code can replace a command after it
    /// is created.
    /// </summary>
    public static class GeneralCommands
    {
        public static readonly CompositeCommand OpenMyMediaCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenPropertiesCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenEffectsCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenPipWizardCommand = new CompositeCommand();
        /// <summary>
        /// The N key in the Edit view runs this command, provided its CanExecute returns true.
        /// </summary>
        public static readonly CompositeCommand OpenNarrationCommand = new CompositeCommand();
        public static readonly CompositeCommand ImportSubtitleFileCommand = new CompositeCommand();
        public static readonly CompositeCommand ExportSubtitleFileCommand = new CompositeCommand();
        public static readonly CompositeCommand SpeechRecognitionCommand = new CompositeCommand();
        public static readonly CompositeCommand SubtitleGuideNextCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenMovieWizardCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenTimeStretchCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenMusicDetectionCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenCommercialDetectionCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenSceneDetectionCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenBeatDetectionCommand = new CompositeCommand();
        public static readonly CompositeCommand BeatDetectionReadjustCommand = new CompositeCommand();
        public static readonly CompositeCommand BeatDetectionReadjustAllCommand = new CompositeCommand();
        public static readonly CompositeCommand AddNewBeatDetectionCommand = new CompositeCommand();
        public static readonly CompositeCommand RemoveAllBeatRhythmMarkersCommand = new CompositeCommand();
        public static readonly CompositeCommand TimelineSettingCommand = new CompositeCommand();
        /// <summary>
        /// These three cover going to expert mode, going to easy mode, and toggling between the
        /// two, as three separate command objects.
        /// </summary>
        public static readonly CompositeCommand SwitchToAdvancedModeCommand = new CompositeCommand();
        public static readonly CompositeCommand SwitchToEasyModeCommand = new CompositeCommand();
        public static readonly CompositeCommand SwitchBetweenEasyAndAdvancedCommand = new CompositeCommand();
        public static readonly CompositeCommand OpenEditExpandCommand = new CompositeCommand();
        public static readonly CompositeCommand DumpTitleCommand = new CompositeCommand();
        public static readonly CompositeCommand DumpMovieThemeCommand = new CompositeCommand();
        /// <summary>
        /// The two zoom commands are separate instances, so each has its own CanExecute.
        /// </summary>
        public static readonly CompositeCommand ZoomInCommand = new CompositeCommand();
        public static readonly CompositeCommand ZoomOutCommand = new CompositeCommand();
        public static readonly CompositeCommand FitSlideShowToMusicCommand = new CompositeCommand();
        public static readonly CompositeCommand FitMusicToProjectCommand = new CompositeCommand();
        public static readonly CompositeCommand MotionTrackerCommand = new CompositeCommand();
        public static readonly CompositeCommand PhotoSnapCommand = new CompositeCommand();
    }
}
