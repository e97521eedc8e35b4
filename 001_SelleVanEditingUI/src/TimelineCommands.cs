/*
 * Holds one shared CompositeCommand per timeline action, covering clipboard, tracks, zoom,
 * selection, editing tools, marks and markers, black bars, clip effects, waveform, grouping, music
 * fitting and rhythm markers. Each field is static readonly, so it is created once when the class
 * is first used, and every caller that names it gets that same object for the life of the process.
 * The fields cannot be reassigned, but the command objects themselves can still change, so
 * whatever is attached to one is seen by all code that uses it.
 */
namespace SelleVan.EditingUI
{
    using System.Runtime.CompilerServices;
    using SelleVan.Common;

    public static class TimelineCommands
    {
        /// <summary>
        /// Copy, cut, paste and delete of timeline items.
        /// </summary>
        public static readonly CompositeCommand CopyItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand CutItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand PasteItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand DeleteItemsCommand = new CompositeCommand();
        /// <summary>
        /// Track commands: remove an empty track and add a track.
        /// </summary>
        public static readonly CompositeCommand RemoveEmptyTrackCommand = new CompositeCommand();
        public static readonly CompositeCommand AddTrackCommand = new CompositeCommand();
        /// <summary>
        /// Switches the timeline view.
        /// </summary>
        public static readonly CompositeCommand SwitchTimelineViewCommand = new CompositeCommand();
        /// <summary>
        /// Zoom commands: step in, step out, set a zoom level, and full scale.
        /// </summary>
        public static readonly CompositeCommand ZoomInCommand = new CompositeCommand();
        public static readonly CompositeCommand ZoomOutCommand = new CompositeCommand();
        public static readonly CompositeCommand SetZoomCommand = new CompositeCommand();
        public static readonly CompositeCommand FullScaleCommand = new CompositeCommand();
        /// <summary>
        /// Changes track height.
        /// </summary>
        public static readonly CompositeCommand ChangeTrackHeightCommand = new CompositeCommand();
        /// <summary>
        /// Selection commands: all, nothing, and selection toward the left, right, up and down.
        /// </summary>
        public static readonly CompositeCommand SelectAllCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectNothingCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectLeftSideCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectRightSideCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectUpSideCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectDownSideCommand = new CompositeCommand();
        /// <summary>
        /// Moves the current track up or down, or the selection left or right.
        /// </summary>
        public static readonly CompositeCommand TrackUpCommand = new CompositeCommand();
        public static readonly CompositeCommand TrackDownCommand = new CompositeCommand();
        public static readonly CompositeCommand MoveLeftCommand = new CompositeCommand();
        public static readonly CompositeCommand MoveRightCommand = new CompositeCommand();
        /// <summary>
        /// Editing-tool choice: cutter, slip, roll, standard, rectangular marquee and magnet.
        /// </summary>
        public static readonly CompositeCommand SelectCutterCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectSlipCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectRollCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectStandardToolCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectRectangularMarqueeCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectMagnetCommand = new CompositeCommand();
        /// <summary>
        /// Mark-in and mark-out points.
        /// </summary>
        public static readonly CompositeCommand SetMarkInCommand = new CompositeCommand();
        public static readonly CompositeCommand SetMarkOutCommand = new CompositeCommand();
        /// <summary>
        /// Marker commands: add, remove, remove at the current time, clear all, go to next or
        /// previous, rename, and add-or-remove.
        /// </summary>
        public static readonly CompositeCommand AddMarkerCommand = new CompositeCommand();
        public static readonly CompositeCommand RemoveMarkerCommand = new CompositeCommand();
        public static readonly CompositeCommand RemoveCurrentTimeMarkerCommand = new CompositeCommand();
        public static readonly CompositeCommand ClearAllMarkersCommand = new CompositeCommand();
        public static readonly CompositeCommand GoToNextMarkerCommand = new CompositeCommand();
        public static readonly CompositeCommand GoToPrevMarkerCommand = new CompositeCommand();
        public static readonly CompositeCommand RenameMarkerCommand = new CompositeCommand();
        /// <summary>
        /// Turns on the work space.
        /// </summary>
        public static readonly CompositeCommand EnableWorkSpaceCommand = new CompositeCommand();
        public static readonly CompositeCommand AddOrRemoveMarkerCommand = new CompositeCommand();
        /// <summary>
        /// Black-bar commands: a master command, for a clip, for all clips, for newly applied
        /// clips, and undo.
        /// </summary>
        public static readonly CompositeCommand RidBlackBarsMasterCommand = new CompositeCommand();
        public static readonly CompositeCommand RidBlackBarsCommand = new CompositeCommand();
        public static readonly CompositeCommand RidBlackBarsForAllClipsCommand = new CompositeCommand();
        public static readonly CompositeCommand RidBlackBarsForApplyNewClipsCommand = new CompositeCommand();
        public static readonly CompositeCommand UndoRidBlackBarsCommand = new CompositeCommand();
        /// <summary>
        /// Clip tools: pre-trim, motion tracker and photo snap.
        /// </summary>
        public static readonly CompositeCommand PreTrimCommand = new CompositeCommand();
        public static readonly CompositeCommand MotionTrackerCommand = new CompositeCommand();
        public static readonly CompositeCommand PhotoSnapCommand = new CompositeCommand();
        /// <summary>
        /// Transition and effect commands: one transition for all clips, fade in, fade out, and
        /// removal of all effects.
        /// </summary>
        public static readonly CompositeCommand SetTransitionForAllClipsCommand = new CompositeCommand();
        public static readonly CompositeCommand FadeInCommand = new CompositeCommand();
        public static readonly CompositeCommand FadeOutCommand = new CompositeCommand();
        public static readonly CompositeCommand DelecteAllEffectsCommand = new CompositeCommand();

        /// <summary>
        /// Shows the waveform.
        /// </summary>
        public static readonly CompositeCommand ShowWaveFormCommand = new CompositeCommand();
        /// <summary>
        /// Ungroups items.
        /// </summary>
        public static readonly CompositeCommand UnGroupCommand = new CompositeCommand();

        /// <summary>
        /// Fits the slideshow length to the music, or the music to the slideshow.
        /// </summary>
        public static readonly CompositeCommand FitSlideshowToMusicCommand = new CompositeCommand();
        public static readonly CompositeCommand FitMusicToSlideshowCommand = new CompositeCommand();

        /// <summary>
        /// Rhythm-marker commands: remove all beat markers, readjust to the rhythm, and add a new
        /// rhythm marker.
        /// </summary>
        public static readonly CompositeCommand RemoveAllBeatRhythmMarkersCommand = new CompositeCommand();
        public static readonly CompositeCommand ReadjustToRhythmCommand = new CompositeCommand();
        public static readonly CompositeCommand AddNewRhythmMarkerCommand = new CompositeCommand();
    }

}
