/*
 * Maps each user-visible text of the application to a static string property that resolves a
 * dotted key against one WPF ResourceDictionary, loaded from NVStringResources.xaml in the
 * NVResources assembly. The static constructor loads that dictionary once, before any property
 * runs. Every property then goes through GetString, which returns the stored text or, when the key
 * is absent, the key itself, so a missing entry shows up on screen as its key instead of throwing.
 * Most getters do one lookup and cache nothing, so each read queries the dictionary again. A few
 * getters change the text afterwards: some turn escaped line breaks into real ones, one replaces a
 * placeholder, one joins two entries, and the file browser filter builds and caches a complete
 * dialog filter string from a private pattern table.
 */
namespace SelleVan.NVResources
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using System.Windows;

    /// <summary>
    /// Only the static constructor assigns _resources, so every member reads the same dictionary
    /// for the life of the process; the only other cached state belongs to the file browser filter.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// The string table that every lookup uses. It is assigned in the static constructor before
        /// the first property access, and it keeps the instance created there even when loading the
        /// XAML source fails afterwards.
        /// </summary>
        private static System.Windows.ResourceDictionary _resources;
        /// <summary>
        /// Visible description of the AC3 entry in the file browser filter, used in place of a
        /// resource lookup, so that entry reads the same in every language. Because it is a public
        /// const, its value is compiled into any assembly that reads it, and such assemblies must
        /// be rebuilt to see a change.
        /// </summary>
        public const string EditPageFileBrowserFilterAudioCodec2 = "AC3 2.0";
        /// <summary>
        /// Cache for the assembled dialog filter. It stays null until
        /// EditingUIEditPageFileBrowserFilter first builds it and is reused after that, so the
        /// descriptions are resolved through GetString only on that first build.
        /// </summary>
        private static string editingUIEditPageFileBrowserFilter;

        /// <summary>
        /// Runs once, before the first access to any static member other than the constant, so the
        /// whole table is loaded before any property can read it.
        /// </summary>
        static Strings()
        {
            try
            {
                // The dictionary is created before Source is set. If loading the XAML then throws,
                // _resources still points to this instance, and later lookups run against it
                // instead of failing on a null field; keys it lacks come back unchanged from
                // GetString.
                _resources = new ResourceDictionary();
                // Setting Source loads the XAML at once. The pack URI names the NVResources
                // assembly and the NVStringResources.xaml resource compiled into it, so that
                // assembly must be loadable by the running process.
                _resources.Source = new Uri("pack://application:,,,/NVResources;component/NVStringResources.xaml");
            }
            catch (Exception exception)
            {
                // A failed load is only written to trace output. Catching it here stops the
                // exception from escaping the static constructor, which would otherwise make every
                // later access to this type throw a TypeInitializationException.
                Trace.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Central lookup behind every property. It returns the resource stored under key when that
        /// resource is a string, the key itself when nothing is stored, and null when the stored
        /// object is of another type. Example: GetString("EditingUI.OK") gives the localized OK
        /// caption when the XAML defines it, and otherwise the literal text EditingUI.OK.
        /// </summary>
        public static string GetString(string key)
        {
            // The ResourceDictionary indexer yields null for an absent key instead of throwing,
            // and the fallback below depends on that. Key comparison is exact, so a key that
            // differs from the XAML entry in case or in any character counts as absent.
            object result = _resources[key];
            if (result != null)
            {
                // The as cast does not throw. A non-string resource stored under the same key,
                // such as a brush, produces null here, and that null reaches the caller instead of
                // the key.
                return result as string;
            }

            // Falling back to the key keeps the UI readable when an entry is missing and makes the
            // gap visible as a raw dotted key, for example Editing.Audio shown as a label.
            return key;
        }

        /// <summary>
        /// Reads from the Track group. This getter and the plain getters after it do a fresh lookup
        /// on every read and return the resource text unchanged, with no trimming or formatting.
        /// </summary>
        public static string VideoTrackPrefix
        {
            get
            {
                return GetString("Track.VideoPrefix");
            }
        }

        /// <summary>
        /// Returned exactly as stored under Vision.AboutPrefix; no version text or other value is
        /// appended here.
        /// </summary>
        public static string VisionAboutPrefix
        {
            get
            {
                return GetString("Vision.AboutPrefix");
            }
        }

        /// <summary>
        /// Uses the same Track group as VideoTrackPrefix, but under its own key, so the audio and
        /// video prefixes can be translated independently.
        /// </summary>
        public static string AudioTrackPrefix
        {
            get
            {
                return GetString("Track.AudioPrefix");
            }
        }

        /// <summary>
        /// The getters from here through EditingY read the Editing group. Each key is the property
        /// name with a dot after Editing; for example, EditingAnchorPoint reads
        /// Editing.AnchorPoint.
        /// </summary>
        public static string EditingAnchorPoint
        {
            get
            {
                return GetString("Editing.AnchorPoint");
            }
        }

        public static string EditingAudio
        {
            get
            {
                return GetString("Editing.Audio");
            }
        }

        /// <summary>
        /// Returns only the caption for the audio level. No numeric level is involved in this
        /// lookup.
        /// </summary>
        public static string EditingAudioLevel
        {
            get
            {
                return GetString("Editing.AudioLevel");
            }
        }

        public static string EditingChapter
        {
            get
            {
                return GetString("Editing.Chapter");
            }
        }

        /// <summary>
        /// Resolves like its neighbours. When the entry is missing, the visible text is
        /// Editing.Dummy.
        /// </summary>
        public static string EditingDummy
        {
            get
            {
                return GetString("Editing.Dummy");
            }
        }

        public static string EditingHorizontal
        {
            get
            {
                return GetString("Editing.Horizontal");
            }
        }

        /// <summary>
        /// A key of its own, separate from the effect category names read later under the
        /// AssetsManager prefix.
        /// </summary>
        public static string EditingMasterEffects
        {
            get
            {
                return GetString("Editing.MasterEffects");
            }
        }

        public static string EditingMusic
        {
            get
            {
                return GetString("Editing.Music");
            }
        }

        public static string EditingNarration
        {
            get
            {
                return GetString("Editing.Narration");
            }
        }

        /// <summary>
        /// Opacity, Position, Rotation and Scale are plain captions. Any unit or value shown beside
        /// them is not part of these strings.
        /// </summary>
        public static string EditingOpacity
        {
            get
            {
                return GetString("Editing.Opacity");
            }
        }

        public static string EditingPosition
        {
            get
            {
                return GetString("Editing.Position");
            }
        }

        public static string EditingRotation
        {
            get
            {
                return GetString("Editing.Rotation");
            }
        }

        public static string EditingScale
        {
            get
            {
                return GetString("Editing.Scale");
            }
        }

        public static string EditingVertical
        {
            get
            {
                return GetString("Editing.Vertical");
            }
        }

        public static string EditingSubtitle
        {
            get
            {
                return GetString("Editing.Subtitle");
            }
        }

        /// <summary>
        /// Resolves to whatever sample text the resource holds. It is returned unchanged, including
        /// any spacing or line breaks stored in the XAML.
        /// </summary>
        public static string EditingSubtitleSampleText
        {
            get
            {
                return GetString("Editing.SubtitleSampleText");
            }
        }

        public static string EditingVideo
        {
            get
            {
                return GetString("Editing.Video");
            }
        }

        /// <summary>
        /// Single-letter axis captions. A missing entry shows Editing.X instead of the letter.
        /// </summary>
        public static string EditingX
        {
            get
            {
                return GetString("Editing.X");
            }
        }

        /// <summary>
        /// Pairs with EditingX. Each axis has its own key, so the two letters can differ by
        /// language.
        /// </summary>
        public static string EditingY
        {
            get
            {
                return GetString("Editing.Y");
            }
        }

        /// <summary>
        /// From here on most getters use the EditingUI prefix, so a property named
        /// EditingUISomething reads the key EditingUI.Something. Getters whose key departs from
        /// that pattern say so.
        /// </summary>
        public static string EditingUITimelineTabHeader
        {
            get
            {
                return GetString("EditingUI.TimelineTabHeader");
            }
        }

        /// <summary>
        /// Timeline and storyboard tab headers are separate entries. Both are resolved on each
        /// read, not when the tabs are created.
        /// </summary>
        public static string EditingUIStoryboardTabHeader
        {
            get
            {
                return GetString("EditingUI.StoryboardTabHeader");
            }
        }

        public static string EditingUIDownloadClipArt
        {
            get
            {
                return GetString("EditingUI.DownloadClipArt");
            }
        }

        public static string EditingUIEffect
        {
            get
            {
                return GetString("EditingUI.Effect");
            }
        }

        public static string EditingUITransition
        {
            get
            {
                return GetString("EditingUI.Transition");
            }
        }

        public static string EditingUITextProperty
        {
            get
            {
                return GetString("EditingUI.TextProperty");
            }
        }

        /// <summary>
        /// The two drag tips are independent keys. Their text is returned as stored, with no
        /// line-break conversion, unlike the getters below that call Replace.
        /// </summary>
        public static string EditingUIDragAssetsTip
        {
            get
            {
                return GetString("EditingUI.DragAssetsTip");
            }
        }

        public static string EditingUIDragVisualItemsTip
        {
            get
            {
                return GetString("EditingUI.DragVisualItemsTip");
            }
        }

        /// <summary>
        /// The long and short forms of this tip (NoEmptyPositionTip and NoEmptyPositionTipShort)
        /// are different keys, so each can be worded for the space it is shown in.
        /// </summary>
        public static string EditingUINoEmptyPositionTip
        {
            get
            {
                return GetString("EditingUI.NoEmptyPositionTip");
            }
        }

        public static string EditingUIUnableToInsert
        {
            get
            {
                return GetString("EditingUI.UnableToInsert");
            }
        }

        public static string EditingUINoEmptyPositionTipShort
        {
            get
            {
                return GetString("EditingUI.NoEmptyPositionTipShort");
            }
        }

        public static string EditingUIGroupedPiPAddEffectWarning
        {
            get
            {
                return GetString("EditingUI.GroupedPiPAddEffectWarning");
            }
        }

        /// <summary>
        /// Even the OK and Cancel captions come from the table. When the XAML fails to load, the
        /// buttons show EditingUI.OK and EditingUI.Cancel.
        /// </summary>
        public static string EditingUIOK
        {
            get
            {
                return GetString("EditingUI.OK");
            }
        }

        public static string EditingUICancel
        {
            get
            {
                return GetString("EditingUI.Cancel");
            }
        }

        /// <summary>
        /// These three AddTrackMenu keys are separate from the TrackMenuAdd keys further down.
        /// Because each property reads its own key, the two sets can carry different wording.
        /// </summary>
        public static string EditingUIAddTrackMenuAV
        {
            get
            {
                return GetString("EditingUI.AddTrackMenuAV");
            }
        }

        public static string EditingUIAddTrackMenuVideo
        {
            get
            {
                return GetString("EditingUI.AddTrackMenuVideo");
            }
        }

        public static string EditingUIAddTrackMenuAudio
        {
            get
            {
                return GetString("EditingUI.AddTrackMenuAudio");
            }
        }

        /// <summary>
        /// The Detect menu entries here, the ClipMenu detection entries and the StoryboardMenuItem
        /// detection entries are three independent key sets that can be translated differently.
        /// </summary>
        public static string EditingUIDetectMenuSceneDetection
        {
            get
            {
                return GetString("EditingUI.DetectMenuSceneDetection");
            }
        }

        public static string EditingUIDetectMenuAdSpotter
        {
            get
            {
                return GetString("EditingUI.DetectMenuAdSpotter");
            }
        }

        public static string EditingUIDetectMenuMusicGrabber
        {
            get
            {
                return GetString("EditingUI.DetectMenuMusicGrabber");
            }
        }

        public static string EditingUIDetectMenuBeatDetection
        {
            get
            {
                return GetString("EditingUI.DetectMenuBeatDetection");
            }
        }

        public static string EditingUIClipMenuAudioStream
        {
            get
            {
                return GetString("EditingUI.ClipMenuAudioStream");
            }
        }

        /// <summary>
        /// Track context menu captions. Each key is EditingUI.TrackMenu followed by the action
        /// name.
        /// </summary>
        public static string EditingUITrackMenuRename
        {
            get
            {
                return GetString("EditingUI.TrackMenuRename");
            }
        }

        public static string EditingUITrackMenuViewMode
        {
            get
            {
                return GetString("EditingUI.TrackMenuViewMode");
            }
        }

        public static string EditingUITrackMenuRemoveEmptyTrack
        {
            get
            {
                return GetString("EditingUI.TrackMenuRemoveEmptyTrack");
            }
        }

        public static string EditingUITrackMenuAdd
        {
            get
            {
                return GetString("EditingUI.TrackMenuAdd");
            }
        }

        public static string EditingUITrackMenuAddVideoAudio
        {
            get
            {
                return GetString("EditingUI.TrackMenuAddVideoAudio");
            }
        }

        public static string EditingUITrackMenuAddVideo
        {
            get
            {
                return GetString("EditingUI.TrackMenuAddVideo");
            }
        }

        public static string EditingUITrackMenuAddAudio
        {
            get
            {
                return GetString("EditingUI.TrackMenuAddAudio");
            }
        }

        /// <summary>
        /// Hide and Show are distinct keys. Neither getter looks at any track state, so choosing
        /// between the two is left to the code that builds the menu.
        /// </summary>
        public static string EditingUITrackMenuHideTrack
        {
            get
            {
                return GetString("EditingUI.TrackMenuHideTrack");
            }
        }

        public static string EditingUITrackMenuShowTrack
        {
            get
            {
                return GetString("EditingUI.TrackMenuShowTrack");
            }
        }

        /// <summary>
        /// The same pairing as hide and show: unlock and lock are separate entries, and no state is
        /// checked here.
        /// </summary>
        public static string EditingUITrackMenuUnlockTrack
        {
            get
            {
                return GetString("EditingUI.TrackMenuUnlockTrack");
            }
        }

        public static string EditingUITrackMenuLockTrack
        {
            get
            {
                return GetString("EditingUI.TrackMenuLockTrack");
            }
        }

        /// <summary>
        /// TrackSize is the submenu caption; the three getters after it read the Minimal, Mixed and
        /// Extended entries as separate keys.
        /// </summary>
        public static string EditingUITrackMenuTrackSize
        {
            get
            {
                return GetString("EditingUI.TrackMenuTrackSize");
            }
        }

        public static string EditingUITrackMenuTrackSizeMinimal
        {
            get
            {
                return GetString("EditingUI.TrackMenuTrackSizeMinimal");
            }
        }

        public static string EditingUITrackMenuTrackSizeMixed
        {
            get
            {
                return GetString("EditingUI.TrackMenuTrackSizeMixed");
            }
        }

        public static string EditingUITrackMenuTrackSizeExtended
        {
            get
            {
                return GetString("EditingUI.TrackMenuTrackSizeExtended");
            }
        }

        /// <summary>
        /// A storyboard item placed among the clip and track entries; its key still follows the
        /// StoryboardMenuItem pattern.
        /// </summary>
        public static string EditingUIStoryboardMenuItemSplit
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemSplit");
            }
        }

        /// <summary>
        /// The ClipMenu captions from Cut through DeleteAllKeyframes each map to EditingUI.ClipMenu
        /// followed by the action name.
        /// </summary>
        public static string EditingUIClipMenuCut
        {
            get
            {
                return GetString("EditingUI.ClipMenuCut");
            }
        }

        public static string EditingUIClipMenuCopy
        {
            get
            {
                return GetString("EditingUI.ClipMenuCopy");
            }
        }

        public static string EditingUIClipMenuPaste
        {
            get
            {
                return GetString("EditingUI.ClipMenuPaste");
            }
        }

        public static string EditingUIClipMenuDelete
        {
            get
            {
                return GetString("EditingUI.ClipMenuDelete");
            }
        }

        public static string EditingUIClipMenuDeleteAndCloseGap
        {
            get
            {
                return GetString("EditingUI.ClipMenuDeleteAndCloseGap");
            }
        }

        /// <summary>
        /// Fade is the submenu caption, and FadeIn and FadeOut below it are separate entries.
        /// </summary>
        public static string EditingUIClipMenuFade
        {
            get
            {
                return GetString("EditingUI.ClipMenuFade");
            }
        }

        public static string EditingUIClipMenuFadeIn
        {
            get
            {
                return GetString("EditingUI.ClipMenuFadeIn");
            }
        }

        public static string EditingUIClipMenuFadeOut
        {
            get
            {
                return GetString("EditingUI.ClipMenuFadeOut");
            }
        }

        public static string EditingUIClipMenuTimeStretch
        {
            get
            {
                return GetString("EditingUI.ClipMenuTimeStretch");
            }
        }

        /// <summary>
        /// ShowKeyframes is its own key, distinct from the Keyframes submenu caption further down.
        /// </summary>
        public static string EditingUIClipMenuShowKeyframes
        {
            get
            {
                return GetString("EditingUI.ClipMenuShowKeyframes");
            }
        }

        public static string EditingUIClipMenuLabel
        {
            get
            {
                return GetString("EditingUI.ClipMenuLabel");
            }
        }

        public static string EditingUIClipMenuSetDuration
        {
            get
            {
                return GetString("EditingUI.ClipMenuSetDuration");
            }
        }

        public static string EditingUIClipMenuSetTransition
        {
            get
            {
                return GetString("EditingUI.ClipMenuSetTransition");
            }
        }

        public static string EditingUIClipMenuDetect
        {
            get
            {
                return GetString("EditingUI.ClipMenuDetect");
            }
        }

        public static string EditingUIClipMenuScene
        {
            get
            {
                return GetString("EditingUI.ClipMenuScene");
            }
        }

        public static string EditingUIClipMenuAdSpotter
        {
            get
            {
                return GetString("EditingUI.ClipMenuAdSpotter");
            }
        }

        public static string EditingUIClipMenuMusicGrabber
        {
            get
            {
                return GetString("EditingUI.ClipMenuMusicGrabber");
            }
        }

        public static string EditingUIClipMenuBeatDetection
        {
            get
            {
                return GetString("EditingUI.ClipMenuBeatDetection");
            }
        }

        /// <summary>
        /// Link and unlink are two separate captions. Nothing here reports whether a clip is
        /// linked.
        /// </summary>
        public static string EditingUIClipMenuLinkVideoAndAudio
        {
            get
            {
                return GetString("EditingUI.ClipMenuLinkVideoAndAudio");
            }
        }

        public static string EditingUIClipMenuUnlinkVideoAndAudio
        {
            get
            {
                return GetString("EditingUI.ClipMenuUnlinkVideoAndAudio");
            }
        }

        /// <summary>
        /// Hide and show waveform are separate entries, and so are the hide and show effect track
        /// entries after them.
        /// </summary>
        public static string EditingUIClipMenuHideWaveform
        {
            get
            {
                return GetString("EditingUI.ClipMenuHideWaveform");
            }
        }

        public static string EditingUIClipMenuShowWaveform
        {
            get
            {
                return GetString("EditingUI.ClipMenuShowWaveform");
            }
        }

        public static string EditingUIClipMenuHideEffectTracks
        {
            get
            {
                return GetString("EditingUI.ClipMenuHideEffectTracks");
            }
        }

        public static string EditingUIClipMenuShowEffectTracks
        {
            get
            {
                return GetString("EditingUI.ClipMenuShowEffectTracks");
            }
        }

        public static string EditingUIClipMenuDeleteAllEffects
        {
            get
            {
                return GetString("EditingUI.ClipMenuDeleteAllEffects");
            }
        }

        public static string EditingUIClipMenuKeyframes
        {
            get
            {
                return GetString("EditingUI.ClipMenuKeyframes");
            }
        }

        /// <summary>
        /// Keyframe commands: set, select, select all, previous, next, delete and delete all. Each
        /// reads its own key under EditingUI.ClipMenu.
        /// </summary>
        public static string EditingUIClipMenuSetKeyframe
        {
            get
            {
                return GetString("EditingUI.ClipMenuSetKeyframe");
            }
        }

        public static string EditingUIClipMenuSelectKeyframe
        {
            get
            {
                return GetString("EditingUI.ClipMenuSelectKeyframe");
            }
        }

        public static string EditingUIClipMenuSelectAllKeyframes
        {
            get
            {
                return GetString("EditingUI.ClipMenuSelectAllKeyframes");
            }
        }

        public static string EditingUIClipMenuGoPreviousKeyframe
        {
            get
            {
                return GetString("EditingUI.ClipMenuGoPreviousKeyframe");
            }
        }

        public static string EditingUIClipMenuGoNextKeyframe
        {
            get
            {
                return GetString("EditingUI.ClipMenuGoNextKeyframe");
            }
        }

        public static string EditingUIClipMenuDeleteKeyframe
        {
            get
            {
                return GetString("EditingUI.ClipMenuDeleteKeyframe");
            }
        }

        public static string EditingUIClipMenuDeleteAllKeyframes
        {
            get
            {
                return GetString("EditingUI.ClipMenuDeleteAllKeyframes");
            }
        }

        /// <summary>
        /// Storyboard menu captions. Trim, TrimVideo and TrimAudio are independent keys, with an
        /// EasymodeMenuItem key placed between them.
        /// </summary>
        public static string EditingUIStoryboardMenuItemTrim
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemTrim");
            }
        }

        public static string EditingUIStoryboardMenuItemTrimVideo
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemTrimVideo");
            }
        }

        /// <summary>
        /// Its key uses the EasymodeMenuItem pattern even though it sits among the storyboard
        /// getters.
        /// </summary>
        public static string EditingUIEasymodeMenuItemChangeVolume
        {
            get
            {
                return GetString("EditingUI.EasymodeMenuItemChangeVolume");
            }
        }

        public static string EditingUIStoryboardMenuItemTrimAudio
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemTrimAudio");
            }
        }

        public static string EditingUIStoryboardMenuItemOpenProperties
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemOpenProperties");
            }
        }

        public static string EditingUIStoryboardMenuItemDeleteItem
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemDeleteItem");
            }
        }

        public static string EditingUIStoryboardMenuItemDeleteLinkedAudio
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemDeleteLinkedAudio");
            }
        }

        public static string EditingUIStoryboardMenuItemDeleteAllEffects
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemDeleteAllEffects");
            }
        }

        public static string EditingUIStoryboardMenuItemDeleteAndCloseGap
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemDeleteAndCloseGap");
            }
        }

        public static string EditingUIStoryboardMenuItemDetect
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemDetect");
            }
        }

        public static string EditingUIStoryboardMenuItemSceneDetect
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemSceneDetect");
            }
        }

        public static string EditingUIStoryboardMenuItemCommercialDetect
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemCommercialDetect");
            }
        }

        public static string EditingUIStoryboardMenuItemMusicDetect
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemMusicDetect");
            }
        }

        public static string EditingUIStoryboardMenuItemLabel
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemLabel");
            }
        }

        public static string EditingUIStoryboardMenuItemSetDuration
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemSetDuration");
            }
        }

        /// <summary>
        /// Separate from the single-item SetDuration caption above, so the variant for all pictures
        /// can carry its own text.
        /// </summary>
        public static string EditingUIStoryboardMenuItemSetDurationForAllPictures
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemSetDurationForAllPictures");
            }
        }

        public static string EditingUIStoryboardMenuItemFade
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemFade");
            }
        }

        public static string EditingUIStoryboardMenuItemFadeIn
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemFadeIn");
            }
        }

        public static string EditingUIStoryboardMenuItemFadeOut
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemFadeOut");
            }
        }

        public static string EditingUIStoryboardMenuItemDeleteTransition
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemDeleteTransition");
            }
        }

        public static string EditingUIStoryboardMenuItemSetTransitionForAllClips
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemSetTransitionForAllClips");
            }
        }

        /// <summary>
        /// Four apply-transition variants, selected or random, applied to all clips or only to
        /// empty ones. Each is a separate key.
        /// </summary>
        public static string EditingUIStoryboardMenuItemApplySelectedTransitionToAllClips
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemApplySelectedTransitionToAllClips");
            }
        }

        public static string EditingUIStoryboardMenuItemApplySelectedTransitionToEmptyClips
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemApplySelectedTransitionToEmptyClips");
            }
        }

        public static string EditingUIStoryboardMenuItemApplyRandomTransitionToAllClips
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemApplyRandomTransitionToAllClips");
            }
        }

        public static string EditingUIStoryboardMenuItemApplyRandomTransitionToEmptyClips
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemApplyRandomTransitionToEmptyClips");
            }
        }

        /// <summary>
        /// The resource stores line breaks as the escape text backslash-r backslash-n, because XAML
        /// text does not turn backslash escapes into control characters. The C# literal "\\r\\n"
        /// matches those four characters and replaces them with a real carriage return and line
        /// feed, so stored A\r\nB becomes the two lines A and B. A missing key comes back unchanged
        /// because it holds no such sequence. Replace needs a string, so a non-string resource
        /// under this key makes the call throw.
        /// </summary>
        public static string EditingUIQuickTimeNeed
        {
            get
            {
                return GetString("EditingUI.QuickTimeNeed").Replace("\\r\\n", "\r\n");
            }
        }

        /// <summary>
        /// Singular and plural forms are separate keys. Neither getter takes a count, so the choice
        /// between them is made outside this class.
        /// </summary>
        public static string EditingUIUnableImportFileFromMediaHub
        {
            get
            {
                return GetString("EditingUI.UnableImportFileFromMediaHub");
            }
        }

        public static string EditingUIUnableImportFilesFromMediaHub
        {
            get
            {
                return GetString("EditingUI.UnableImportFilesFromMediaHub");
            }
        }

        /// <summary>
        /// Maps each filter description key to its pattern segment. It is built once by
        /// EditingUIEditPageFileBrowserFilter and not changed afterwards. Each value starts with a
        /// pipe and, except the last one, also ends with one, so a description followed by its
        /// value forms one complete Description|patterns| pair in the FileDialog Filter syntax.
        /// </summary>
        private static Dictionary<string, string> fileFilterDic;
        /// <summary>
        /// Builds the Filter string for the edit page file dialog from 35 description/pattern
        /// pairs. Each description is resolved through GetString and each pattern segment is taken
        /// from fileFilterDic, joined in a fixed order and cached. Example of one pair: when the
        /// MPEG-4 description resolves to the text T, the builder appends T and then
        /// |*.mp4;*.divx|. With the key missing, it appends
        /// EditingUI.EditPageFileBrowserFilterMPEG4Files|*.mp4;*.divx| instead.
        /// </summary>
        public static string EditingUIEditPageFileBrowserFilter
        {
            get
            {
                // The table is built on first use instead of in the static constructor. Once it
                // exists the Add calls are skipped, so later reads never reach Dictionary.Add
                // again and cannot raise its duplicate-key exception.
                if (fileFilterDic == null)
                {
                    fileFilterDic = new Dictionary<string, string>();
                    // The all-supported pattern list is the video list, the picture list and the
                    // audio list below, joined in that order. Adding an extension to one of the
                    // specific groups therefore needs the matching edit here to keep the lists in
                    // step.
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterAllSupportedFiles", "|*.mpg;*.mpeg;*.mpe;*.m2p;*.m2v;*.mod;*.mp4;*.divx;*.m2ts;*.m2t;*.mts;*.ts;*.tod;*.trp;*.vob;*.avi;*.asf;*.wmv;*.flv;*.mov;*.mkv;*.wtv;*.dvr-ms;*.dv;*.dvsd;*.dat;*.3gp;*.ts4;*.jpg;*.jpeg;*.jif;*.png;*.bmp;*.dib;*.rle;*.gif;*.pcx;*.pbm;*.ppm;*.tif;*.tiff;*.tga;*.wmf;*.mp3;*.m4a;*.aac;*.ac3;*.wav;*.wma;*.nsla;*.ogg|");
                    // Covers every per-format video entry below, plus .wtv, .3gp and .ts4, which
                    // have no entry of their own and are reachable only through this list and the
                    // all-supported list.
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterAllSupportedVideoFiles", "|*.mpg;*.mpeg;*.mpe;*.m2p;*.m2v;*.mod;*.mp4;*.divx;*.m2ts;*.m2t;*.mts;*.ts;*.tod;*.trp;*.vob;*.avi;*.asf;*.wmv;*.flv;*.mov;*.mkv;*.wtv;*.dvr-ms;*.dv;*.dvsd;*.dat;*.3gp;*.ts4|");
                    // Exactly the union of the per-format picture entries from JPEG through
                    // Windows Metafile.
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterAllSupportedPictureFiles", "|*.jpg;*.jpeg;*.jif;*.png;*.bmp;*.dib;*.rle;*.gif;*.pcx;*.pbm;*.ppm;*.tif;*.tiff;*.tga;*.wmf|");
                    // Exactly the union of the per-format audio entries, from MP3 through Ogg.
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterAllSupportedAudioFiles", "|*.mp3;*.m4a;*.aac;*.ac3;*.wav;*.wma;*.nsla;*.ogg|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterMPEGVideoFiles", "|*.mpg;*.mpeg;*.mpe;*.m2p;*.m2v;*.mod|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterMPEG4Files", "|*.mp4;*.divx|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterMPEG2TransportStreamFiles", "|*.m2ts;*.m2t;*.mts;*.ts;*.tod;*.trp|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterDVDFiles", "|*.vob|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterAudioVideoInterchange", "|*.avi|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterAdvancedSystemsFormat", "|*.asf|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterWindowsMediaVideo", "|*.wmv|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterFlashVideoFiles", "|*.flv|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterQuickTimeMovie", "|*.mov|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterMatroskaFiles", "|*.mkv|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterMicrosoftdvrmsFiles", "|*.dvr-ms|");
                    // One entry can hold several patterns separated by semicolons; here .dv and
                    // .dvsd share one description.
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterDVFiles", "|*.dv;*.dvsd|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterVCDFiles", "|*.dat|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterJPEGFileInterchangeFormat", "|*.jpg;*.jpeg;*.jif|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterPortableNetworkGraphics", "|*.png|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterWindowsBitmap", "|*.bmp;*.dib;*.rle|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterCompuServeGIF", "|*.gif|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterPCPaintbrushFileFormat", "|*.pcx|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterPortableBitmap", "|*.pbm|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterPortablePixmap", "|*.ppm|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterTaggedImageFileFormat", "|*.tif;*.tiff|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterTruevisionTarga", "|*.tga|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterWindowsMetafile", "|*.wmf|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterMPEGLayerIIIAudio", "|*.mp3|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterMPEG4AudioFiles", "|*.m4a;*.aac|");
                    // The key is used only to find this pattern segment. The matching description
                    // is the constant EditPageFileBrowserFilterAudioCodec2, not a resource.
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterAudioCodec2", "|*.ac3|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterMicrosoftWaveFiles", "|*.wav|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterWindowsMediaAudio", "|*.wma|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterEllemexSeamlessAudioFiles", "|*.nsla|");
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterOggVorbisFiles", "|*.ogg|");
                    // The All Files segment is the only one without a trailing pipe. It closes the
                    // string, and a trailing separator would leave an odd number of pipe-separated
                    // parts, which the FileDialog Filter syntax rejects.
                    fileFilterDic.Add("EditingUI.EditPageFileBrowserFilterAllFiles", "|*.*");
                }

                // After the first build the cached string is never empty, because the pattern
                // segments alone are non-empty, so this branch runs only once.
                if (string.IsNullOrEmpty(editingUIEditPageFileBrowserFilter))
                {
                    // Descriptions and segments are appended directly one after another. Each
                    // segment brings its own leading pipe, so no separator is added between a
                    // description and its patterns.
                    StringBuilder builder = new StringBuilder();
                    // The order of the pairs below is the order of the entries in the dialog's
                    // file type list. All supported files comes first, then the three media
                    // groups, then single formats, and All Files last.
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterAllSupportedFiles"));
                    // Indexing the dictionary throws KeyNotFoundException for an unknown key.
                    // Every key read below is one of those added above, so each lookup here
                    // succeeds.
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterAllSupportedFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterAllSupportedVideoFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterAllSupportedVideoFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterAllSupportedPictureFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterAllSupportedPictureFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterAllSupportedAudioFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterAllSupportedAudioFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterMPEGVideoFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterMPEGVideoFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterMPEG4Files"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterMPEG4Files"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterMPEG2TransportStreamFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterMPEG2TransportStreamFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterDVDFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterDVDFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterAudioVideoInterchange"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterAudioVideoInterchange"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterAdvancedSystemsFormat"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterAdvancedSystemsFormat"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterWindowsMediaVideo"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterWindowsMediaVideo"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterFlashVideoFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterFlashVideoFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterQuickTimeMovie"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterQuickTimeMovie"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterMatroskaFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterMatroskaFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterMicrosoftdvrmsFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterMicrosoftdvrmsFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterDVFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterDVFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterVCDFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterVCDFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterJPEGFileInterchangeFormat"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterJPEGFileInterchangeFormat"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterPortableNetworkGraphics"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterPortableNetworkGraphics"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterWindowsBitmap"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterWindowsBitmap"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterCompuServeGIF"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterCompuServeGIF"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterPCPaintbrushFileFormat"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterPCPaintbrushFileFormat"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterPortableBitmap"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterPortableBitmap"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterPortablePixmap"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterPortablePixmap"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterTaggedImageFileFormat"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterTaggedImageFileFormat"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterTruevisionTarga"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterTruevisionTarga"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterWindowsMetafile"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterWindowsMetafile"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterMPEGLayerIIIAudio"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterMPEGLayerIIIAudio"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterMPEG4AudioFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterMPEG4AudioFiles"]);
                    // Uses the constant instead of GetString, so this description is the same in
                    // every language and never falls back to a key.
                    builder.Append(EditPageFileBrowserFilterAudioCodec2);
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterAudioCodec2"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterMicrosoftWaveFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterMicrosoftWaveFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterWindowsMediaAudio"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterWindowsMediaAudio"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterEllemexSeamlessAudioFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterEllemexSeamlessAudioFiles"]);
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterOggVorbisFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterOggVorbisFiles"]);
                    // Appended last, so its segment, the only one without a trailing pipe, ends
                    // the string with *.*.
                    builder.Append(GetString("EditingUI.EditPageFileBrowserFilterAllFiles"));
                    builder.Append(fileFilterDic["EditingUI.EditPageFileBrowserFilterAllFiles"]);
                    // Cached for every later read. The text produced here is the result on every
                    // later call.
                    editingUIEditPageFileBrowserFilter = builder.ToString();
                }
                return editingUIEditPageFileBrowserFilter;
            }
        }

        public static string EditingUIBackgroundRenderingInfo
        {
            get
            {
                return GetString("EditingUI.BackgroundRenderingInfo");
            }
        }

        /// <summary>
        /// Playback tooltips: play, pause, stop, previous and next edit, previous and next frame.
        /// Each is resolved on every read.
        /// </summary>
        public static string EditingUIToolTipPlay
        {
            get
            {
                return GetString("EditingUI.ToolTipPlay");
            }
        }

        public static string EditingUIToolTipPause
        {
            get
            {
                return GetString("EditingUI.ToolTipPause");
            }
        }

        public static string EditingUIToolTipStop
        {
            get
            {
                return GetString("EditingUI.ToolTipStop");
            }
        }

        public static string EditingUIToolTipPreviousEdit
        {
            get
            {
                return GetString("EditingUI.ToolTipPreviousEdit");
            }
        }

        public static string EditingUIToolTipNextEdit
        {
            get
            {
                return GetString("EditingUI.ToolTipNextEdit");
            }
        }

        public static string EditingUIToolTipPreviousFrame
        {
            get
            {
                return GetString("EditingUI.ToolTipPreviousFrame");
            }
        }

        public static string EditingUIToolTipNextFrame
        {
            get
            {
                return GetString("EditingUI.ToolTipNextFrame");
            }
        }

        /// <summary>
        /// The PiP-related messages here and GroupedPiPAddEffectWarning above are independent keys.
        /// </summary>
        public static string EditingUIUnGroupPip
        {
            get
            {
                return GetString("EditingUI.UnGroupPip");
            }
        }

        public static string EditingUIUnableInsertPiPObjects
        {
            get
            {
                return GetString("EditingUI.UnableInsertPiPObjects");
            }
        }

        /// <summary>
        /// The option to remove black bars, its three scope choices and its undo caption are five
        /// independent keys. No scope logic lives here.
        /// </summary>
        public static string EditingUIRidBlackBars
        {
            get
            {
                return GetString("EditingUI.RidBlackBars");
            }
        }

        public static string EditingUIRemoveFromThisClipOnly
        {
            get
            {
                return GetString("EditingUI.RemoveFromThisClipOnly");
            }
        }

        public static string EditingUIRemoveFromAllClips
        {
            get
            {
                return GetString("EditingUI.RemoveFromAllClips");
            }
        }

        public static string EditingUIApplyToNewlyAddedClips
        {
            get
            {
                return GetString("EditingUI.ApplyToNewlyAddedClips");
            }
        }

        public static string EditingUIUndoRidBlackBars
        {
            get
            {
                return GetString("EditingUI.UndoRidBlackBars");
            }
        }

        /// <summary>
        /// The key string must match the XAML entry character for character. A mismatch does not
        /// fail at build time; it shows the key text at run time.
        /// </summary>
        public static string EditingUIMessageSnapshorFail
        {
            get
            {
                return GetString("EditingUI.MessageSnapshorFail");
            }
        }

        public static string EditingUIMessgaeSaveFileFail
        {
            get
            {
                return GetString("EditingUI.MessgaeSaveFileFail");
            }
        }

        public static string EditingUIMessageError
        {
            get
            {
                return GetString("EditingUI.MessageError");
            }
        }

        /// <summary>
        /// Returned as stored. No characters that are invalid in a file name are removed here, so
        /// the resource text itself must be usable as part of a file name.
        /// </summary>
        public static string EditingUISnapshotFileName
        {
            get
            {
                return GetString("EditingUI.SnapshotFileName");
            }
        }

        /// <summary>
        /// Default name text. No number or suffix is added here to tell several timelines apart.
        /// </summary>
        public static string EditingUIDefaultTimelineName
        {
            get
            {
                return GetString("EditingUI.DefaultTimelineName");
            }
        }

        public static string EditingUIInitializingAudioStream
        {
            get
            {
                return GetString("EditingUI.InitializingAudioStream");
            }
        }

        public static string EditingUIMessageMissingDirect3D
        {
            get
            {
                return GetString("EditingUI.MessageMissingDirect3D");
            }
        }

        public static string EditingUIMessageDeleteAssets
        {
            get
            {
                return GetString("EditingUI.MessageDeleteAssets");
            }
        }

        public static string EditingUIMessageProjectSettingChanged
        {
            get
            {
                return GetString("EditingUI.MessageProjectSettingChanged");
            }
        }

        public static string EditingUIMessageTimelineSettingChanged
        {
            get
            {
                return GetString("EditingUI.MessageTimelineSettingChanged");
            }
        }

        public static string EditingUIMessageTLSettingNotCompatible
        {
            get
            {
                return GetString("EditingUI.MessageTLSettingNotCompatible");
            }
        }

        public static string EditingUIMessageNotEnoughHandlingLength
        {
            get
            {
                return GetString("EditingUI.MessageNotEnoughHandlingLength");
            }
        }

        public static string EditingUIMessageOverwritePip
        {
            get
            {
                return GetString("EditingUI.MessageOverwritePip");
            }
        }

        /// <summary>
        /// Same escaped line-break conversion as EditingUIQuickTimeNeed, applied to the text for
        /// unlinking and deleting.
        /// </summary>
        public static string EditingUIMessageUnlinkAndDelete
        {
            get
            {
                return GetString("EditingUI.MessageUnlinkAndDelete").Replace("\\r\\n", "\r\n");
            }
        }

        /// <summary>
        /// Same line-break conversion. It also needs a string resource under its key, otherwise
        /// Replace throws.
        /// </summary>
        public static string EditingUIMessageLinkedAudioDelete
        {
            get
            {
                return GetString("EditingUI.MessageLinkedAudioDelete").Replace("\\r\\n", "\r\n");
            }
        }

        public static string EditingUIMessageSnapToBeatMarker
        {
            get
            {
                return GetString("EditingUI.MessageSnapToBeatMarker");
            }
        }

        public static string EditingUICannotApplyTheme
        {
            get
            {
                return GetString("EditingUI.CannotApplyTheme");
            }
        }

        public static string EditingUIExtendMonitorError
        {
            get
            {
                return GetString("EditingUI.ExtendMonitorError");
            }
        }

        /// <summary>
        /// Reads Vision.ApplicationName, the same key that VisionApplicationName reads, so both
        /// properties always return identical text.
        /// </summary>
        public static string EditingUIDialogSelleVan
        {
            get
            {
                return GetString("Vision.ApplicationName");
            }
        }

        /// <summary>
        /// The property name has no EditingUI prefix, but the key does. The escaped line-break
        /// sequences are converted as in EditingUIQuickTimeNeed.
        /// </summary>
        public static string ScaleToFitWarning
        {
            get
            {
                return GetString("EditingUI.ScaleToFitWarning").Replace("\\r\\n", "\r\n");
            }
        }

        /// <summary>
        /// The PAL, NTSC and custom video format captions are labels only; no frame rate or
        /// resolution comes with them.
        /// </summary>
        public static string EditingUIPAL
        {
            get
            {
                return GetString("EditingUI.PAL");
            }
        }

        public static string EditingUINTSC
        {
            get
            {
                return GetString("EditingUI.NTSC");
            }
        }

        public static string EditingUIVideoFormatCustom
        {
            get
            {
                return GetString("EditingUI.VideoFormatCustom");
            }
        }

        public static string EditingUIDurationSettingSeconds
        {
            get
            {
                return GetString("EditingUI.DurationSettingSeconds");
            }
        }

        /// <summary>
        /// Pixel aspect ratio names. The ratio is encoded only in the key name, such as D1_2_3, and
        /// no numeric ratio is computed here.
        /// </summary>
        public static string EditingUIPixelNameSquare
        {
            get
            {
                return GetString("EditingUI.PixelNameSquare");
            }
        }

        public static string EditingUIPixelNameHD
        {
            get
            {
                return GetString("EditingUI.PixelNameHD");
            }
        }

        public static string EditingUIPixelNameD1S
        {
            get
            {
                return GetString("EditingUI.PixelNameD1S");
            }
        }

        public static string EditingUIPixelNameD1W
        {
            get
            {
                return GetString("EditingUI.PixelNameD1W");
            }
        }

        public static string EditingUIPixelNameD1_2_3
        {
            get
            {
                return GetString("EditingUI.PixelNameD1_2_3");
            }
        }

        public static string EditingUIPixelNameD1_1_2
        {
            get
            {
                return GetString("EditingUI.PixelNameD1_1_2");
            }
        }

        public static string EditingUIPixelNameD1_1_4
        {
            get
            {
                return GetString("EditingUI.PixelNameD1_1_4");
            }
        }

        /// <summary>
        /// The AudioChannel captions and the Caption captions below are separate key sets, and the
        /// PreTrim Mono and Stereo keys further down are a third set.
        /// </summary>
        public static string EditingUIAudioChannelMono
        {
            get
            {
                return GetString("EditingUI.AudioChannelMono");
            }
        }

        public static string EditingUIAudioChannelStereo
        {
            get
            {
                return GetString("EditingUI.AudioChannelStereo");
            }
        }

        public static string EditingUIAudioChannelSurround
        {
            get
            {
                return GetString("EditingUI.AudioChannelSurround");
            }
        }

        public static string EditingUICaptionMono
        {
            get
            {
                return GetString("EditingUI.CaptionMono");
            }
        }

        public static string EditingUICaptionStereo
        {
            get
            {
                return GetString("EditingUI.CaptionStereo");
            }
        }

        public static string EditingUICaptionSurround
        {
            get
            {
                return GetString("EditingUI.CaptionSurround");
            }
        }

        /// <summary>
        /// SettingNotes is the general note. The getters after it read one note per format, with
        /// the format written into the key.
        /// </summary>
        public static string EditingUISettingNotes
        {
            get
            {
                return GetString("EditingUI.SettingNotes");
            }
        }

        public static string EditingUISettingNotesD1
        {
            get
            {
                return GetString("EditingUI.SettingNotesD1");
            }
        }

        public static string EditingUISettingNotesHDFull
        {
            get
            {
                return GetString("EditingUI.SettingNotesHDFull");
            }
        }

        /// <summary>
        /// Each 4K resolution variant is its own entry, because the resolution is part of the key
        /// name; adding another resolution needs both a new key and a new getter.
        /// </summary>
        public static string EditingUISettingNotesUHDTV_4K_3840x2160
        {
            get
            {
                return GetString("EditingUI.SettingNotesUHDTV_4K_3840x2160");
            }
        }

        public static string EditingUISettingNotesUHDTV_4K_4096x2160
        {
            get
            {
                return GetString("EditingUI.SettingNotesUHDTV_4K_4096x2160");
            }
        }

        public static string EditingUISettingNotesUHDTV_4K_4096x2048
        {
            get
            {
                return GetString("EditingUI.SettingNotesUHDTV_4K_4096x2048");
            }
        }

        public static string EditingUISettingNotesFullHd_PortraitVideo
        {
            get
            {
                return GetString("EditingUI.SettingNotesFullHd_PortraitVideo");
            }
        }

        public static string EditingUISettingNotesUHDTV_4K_4096x2304
        {
            get
            {
                return GetString("EditingUI.SettingNotesUHDTV_4K_4096x2304");
            }
        }

        public static string EditingUISettingNotesHDBasic
        {
            get
            {
                return GetString("EditingUI.SettingNotesHDBasic");
            }
        }

        public static string EditingUISettingNotesHDNormal
        {
            get
            {
                return GetString("EditingUI.SettingNotesHDNormal");
            }
        }

        /// <summary>
        /// Disc and movie type names. Each key is EditingUI.MovieType followed by the type.
        /// </summary>
        public static string EditingUIMovieTypeVCD
        {
            get
            {
                return GetString("EditingUI.MovieTypeVCD");
            }
        }

        public static string EditingUIMovieTypeSVCD
        {
            get
            {
                return GetString("EditingUI.MovieTypeSVCD");
            }
        }

        public static string EditingUIMovieTypeDVDVideo
        {
            get
            {
                return GetString("EditingUI.MovieTypeDVDVideo");
            }
        }

        public static string EditingUIMovieTypeMiniDVD
        {
            get
            {
                return GetString("EditingUI.MovieTypeMiniDVD");
            }
        }

        public static string EditingUIMovieTypeDVDVFR
        {
            get
            {
                return GetString("EditingUI.MovieTypeDVDVFR");
            }
        }

        public static string EditingUIMovieTypeDVDVR
        {
            get
            {
                return GetString("EditingUI.MovieTypeDVDVR");
            }
        }

        public static string EditingUIMovieTypeAVCHD
        {
            get
            {
                return GetString("EditingUI.MovieTypeAVCHD");
            }
        }

        public static string EditingUIMovieTypeBDMV
        {
            get
            {
                return GetString("EditingUI.MovieTypeBDMV");
            }
        }

        /// <summary>
        /// Resolution class names, distinct from the SettingNotes texts for the same classes above.
        /// </summary>
        public static string EditingUIResolutionHDBasic
        {
            get
            {
                return GetString("EditingUI.ResolutionHDBasic");
            }
        }

        public static string EditingUIResolutionHDNormal
        {
            get
            {
                return GetString("EditingUI.ResolutionHDNormal");
            }
        }

        public static string EditingUIResolutionFullHD
        {
            get
            {
                return GetString("EditingUI.ResolutionFullHD");
            }
        }

        public static string EditingUIResolutionUHDTV_4K
        {
            get
            {
                return GetString("EditingUI.ResolutionUHDTV_4K");
            }
        }

        public static string EditingUIResolutionTVStandard
        {
            get
            {
                return GetString("EditingUI.ResolutionTVStandard");
            }
        }

        public static string EditingUIResolutionTVWidescreen
        {
            get
            {
                return GetString("EditingUI.ResolutionTVWidescreen");
            }
        }

        public static string EditingUIResolutionCustom
        {
            get
            {
                return GetString("EditingUI.ResolutionCustom");
            }
        }

        /// <summary>
        /// Label strings ending in String. They are returned unformatted, so any value shown next
        /// to them is added elsewhere.
        /// </summary>
        public static string EditingUIVideoFormatString
        {
            get
            {
                return GetString("EditingUI.VideoFormatString");
            }
        }

        public static string EditingUIFrameRateString
        {
            get
            {
                return GetString("EditingUI.FrameRateString");
            }
        }

        public static string EditingUIResolutionString
        {
            get
            {
                return GetString("EditingUI.ResolutionString");
            }
        }

        public static string EditingUIPixelAspectRatioString
        {
            get
            {
                return GetString("EditingUI.PixelAspectRatioString");
            }
        }

        public static string EditingUIChannelsString
        {
            get
            {
                return GetString("EditingUI.ChannelsString");
            }
        }

        public static string EditingUISampleRateString
        {
            get
            {
                return GetString("EditingUI.SampleRateString");
            }
        }

        /// <summary>
        /// Unit label only; no sample rate value is part of it.
        /// </summary>
        public static string EditingUIHertzString
        {
            get
            {
                return GetString("EditingUI.HertzString");
            }
        }

        public static string EditingUISettingCompliant
        {
            get
            {
                return GetString("EditingUI.SettingCompliant");
            }
        }

        /// <summary>
        /// The closing texts TheEnd and CreatedWith are returned as stored. No application name is
        /// inserted into them here.
        /// </summary>
        public static string EditingUITheEnd
        {
            get
            {
                return GetString("EditingUI.TheEnd");
            }
        }

        public static string EditingUICreatedWith
        {
            get
            {
                return GetString("EditingUI.CreatedWith");
            }
        }

        /// <summary>
        /// Same key as EditingUIDialogSelleVan above; changing Vision.ApplicationName in the XAML
        /// changes both properties.
        /// </summary>
        public static string VisionApplicationName
        {
            get
            {
                return GetString("Vision.ApplicationName");
            }
        }

        public static string EditingUIApplyingTheme
        {
            get
            {
                return GetString("EditingUI.ApplyingTheme");
            }
        }

        /// <summary>
        /// Marker menu captions for clip and chapter markers. Set, delete, delete all, previous and
        /// next are separate keys for each marker kind.
        /// </summary>
        public static string EditingUIMenuClipMarker
        {
            get
            {
                return GetString("EditingUI.MenuClipMarker");
            }
        }

        public static string EditingUIMenuSetClipMarker
        {
            get
            {
                return GetString("EditingUI.MenuSetClipMarker");
            }
        }

        public static string EditingUIMenuSetChapterMarker
        {
            get
            {
                return GetString("EditingUI.MenuSetChapterMarker");
            }
        }

        public static string EditingUIMenuDeleteChapterMarker
        {
            get
            {
                return GetString("EditingUI.MenuDeleteChapterMarker");
            }
        }

        public static string EditingUIMenuDeleteAllChapterMarker
        {
            get
            {
                return GetString("EditingUI.MenuDeleteAllChapterMarker");
            }
        }

        public static string EditingUIMenuNextChapterMarker
        {
            get
            {
                return GetString("EditingUI.MenuNextChapterMarker");
            }
        }

        public static string EditingUIMenuPreviousChapterMarker
        {
            get
            {
                return GetString("EditingUI.MenuPreviousChapterMarker");
            }
        }

        public static string EditingUIMenuPreviousClipMarker
        {
            get
            {
                return GetString("EditingUI.MenuPreviousClipMarker");
            }
        }

        public static string EditingUIMenuNextClipMarker
        {
            get
            {
                return GetString("EditingUI.MenuNextClipMarker");
            }
        }

        public static string EditingUIMenuDeleteClipMarker
        {
            get
            {
                return GetString("EditingUI.MenuDeleteClipMarker");
            }
        }

        public static string EditingUIMenuDeleteAllClipMarker
        {
            get
            {
                return GetString("EditingUI.MenuDeleteAllClipMarker");
            }
        }

        /// <summary>
        /// The beat marker menu starts here; its navigation and delete captions appear much later
        /// in the class under the same EditingUI.Menu pattern.
        /// </summary>
        public static string EditingUIMenuSetBeatMarker
        {
            get
            {
                return GetString("EditingUI.MenuSetBeatMarker");
            }
        }

        /// <summary>
        /// The key is EditingUI.AddToFavorites, without the Menu part that the property name
        /// contains.
        /// </summary>
        public static string EditingUIMenuAddToFavorites
        {
            get
            {
                return GetString("EditingUI.AddToFavorites");
            }
        }

        public static string EditingUIMovieOptions
        {
            get
            {
                return GetString("EditingUI.MovieOptions");
            }
        }

        public static string EditingUIAskFitNarrationToSlideshow
        {
            get
            {
                return GetString("EditingUI.AskFitNarrationToSlideshow");
            }
        }

        /// <summary>
        /// Start and Apply are general button captions, separate from OK and Cancel above.
        /// </summary>
        public static string EditingUIStart
        {
            get
            {
                return GetString("EditingUI.Start");
            }
        }

        public static string EditingUIApply
        {
            get
            {
                return GetString("EditingUI.Apply");
            }
        }

        /// <summary>
        /// Beat detection dialog texts: title, running title, readjust, running state, time
        /// remaining and analysed markers. Any counts or times shown with them are not inserted
        /// here.
        /// </summary>
        public static string EditingUIBeatDetectTitle
        {
            get
            {
                return GetString("EditingUI.BeatDetectTitle");
            }
        }

        public static string EditingUIBeatDetectTitleRunning
        {
            get
            {
                return GetString("EditingUI.BeatDetectTitleRunning");
            }
        }

        public static string EditingUIBeatDetectReadjust
        {
            get
            {
                return GetString("EditingUI.BeatDetectReadjust");
            }
        }

        public static string EditingUIBeatDetectRunning
        {
            get
            {
                return GetString("EditingUI.BeatDetectRunning");
            }
        }

        public static string EditingUIBeatDetectTimeRemain
        {
            get
            {
                return GetString("EditingUI.BeatDetectTimeRemain");
            }
        }

        public static string EditingUIBeatDetectAnalyzedMarkers
        {
            get
            {
                return GetString("EditingUI.BeatDetectAnalyzedMarkers");
            }
        }

        /// <summary>
        /// Nine shadow offset tooltips: the four diagonals, the four sides and the centre. Each
        /// direction is its own key.
        /// </summary>
        public static string EditingUIShadowOffsetDiagonalBottomRightToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetDiagonalBottomRightToolTip");
            }
        }

        public static string EditingUIShadowOffsetBottomToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetBottomToolTip");
            }
        }

        public static string EditingUIShadowOffsetDiagonalBottomLeftToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetDiagonalBottomLeftToolTip");
            }
        }

        public static string EditingUIShadowOffsetRightToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetRightToolTip");
            }
        }

        public static string EditingUIShadowOffsetCenterToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetCenterToolTip");
            }
        }

        public static string EditingUIShadowOffsetLeftToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetLeftToolTip");
            }
        }

        public static string EditingUIShadowOffsetDiagonalTopRightToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetDiagonalTopRightToolTip");
            }
        }

        public static string EditingUIShadowOffsetTopToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetTopToolTip");
            }
        }

        public static string EditingUIShadowOffsetDiagonalTopLeftToolTip
        {
            get
            {
                return GetString("EditingUI.ShadowOffsetDiagonalTopLeftToolTip");
            }
        }

        /// <summary>
        /// Eight gradient direction tooltips. As with the shadow offsets, the direction is only
        /// part of the key name.
        /// </summary>
        public static string EditingUIGradientTopLeftToBottomRightToolTip
        {
            get
            {
                return GetString("EditingUI.GradientTopLeftToBottomRightToolTip");
            }
        }

        public static string EditingUIGradientDownToolTip
        {
            get
            {
                return GetString("EditingUI.GradientDownToolTip");
            }
        }

        public static string EditingUIGradientTopRightToBottomLeftToolTip
        {
            get
            {
                return GetString("EditingUI.GradientTopRightToBottomLeftToolTip");
            }
        }

        public static string EditingUIGradientRightToolTip
        {
            get
            {
                return GetString("EditingUI.GradientRightToolTip");
            }
        }

        public static string EditingUIGradientLeftToolTip
        {
            get
            {
                return GetString("EditingUI.GradientLeftToolTip");
            }
        }

        public static string EditingUIGradientBottomLeftToTopRightToolTip
        {
            get
            {
                return GetString("EditingUI.GradientBottomLeftToTopRightToolTip");
            }
        }

        public static string EditingUIGradientUpToolTip
        {
            get
            {
                return GetString("EditingUI.GradientUpToolTip");
            }
        }

        public static string EditingUIGradientBottomRightToTopLeftToolTip
        {
            get
            {
                return GetString("EditingUI.GradientBottomRightToTopLeftToolTip");
            }
        }

        /// <summary>
        /// Country names from here through Puerto Rico read EditingUI.Country_ followed by the
        /// name, with underscores in place of spaces and punctuation. Each country is a separate
        /// resource, so each can be translated on its own.
        /// </summary>
        public static string EditingUICountry_Saudi_Arabia
        {
            get
            {
                return GetString("EditingUI.Country_Saudi_Arabia");
            }
        }

        public static string EditingUICountry_Bulgaria
        {
            get
            {
                return GetString("EditingUI.Country_Bulgaria");
            }
        }

        public static string EditingUICountry_Czech_Republic
        {
            get
            {
                return GetString("EditingUI.Country_Czech_Republic");
            }
        }

        public static string EditingUICountry_Denmark
        {
            get
            {
                return GetString("EditingUI.Country_Denmark");
            }
        }

        public static string EditingUICountry_Germany
        {
            get
            {
                return GetString("EditingUI.Country_Germany");
            }
        }

        public static string EditingUICountry_Greece
        {
            get
            {
                return GetString("EditingUI.Country_Greece");
            }
        }

        public static string EditingUICountry_Spain
        {
            get
            {
                return GetString("EditingUI.Country_Spain");
            }
        }

        public static string EditingUICountry_Finland
        {
            get
            {
                return GetString("EditingUI.Country_Finland");
            }
        }

        public static string EditingUICountry_France
        {
            get
            {
                return GetString("EditingUI.Country_France");
            }
        }

        public static string EditingUICountry_Israel
        {
            get
            {
                return GetString("EditingUI.Country_Israel");
            }
        }

        public static string EditingUICountry_Hungary
        {
            get
            {
                return GetString("EditingUI.Country_Hungary");
            }
        }

        public static string EditingUICountry_Iceland
        {
            get
            {
                return GetString("EditingUI.Country_Iceland");
            }
        }

        public static string EditingUICountry_Italy
        {
            get
            {
                return GetString("EditingUI.Country_Italy");
            }
        }

        public static string EditingUICountry_Netherlands
        {
            get
            {
                return GetString("EditingUI.Country_Netherlands");
            }
        }

        public static string EditingUICountry_Norway
        {
            get
            {
                return GetString("EditingUI.Country_Norway");
            }
        }

        public static string EditingUICountry_Poland
        {
            get
            {
                return GetString("EditingUI.Country_Poland");
            }
        }

        public static string EditingUICountry_Brazil
        {
            get
            {
                return GetString("EditingUI.Country_Brazil");
            }
        }

        public static string EditingUICountry_Romania
        {
            get
            {
                return GetString("EditingUI.Country_Romania");
            }
        }

        public static string EditingUICountry_Russia
        {
            get
            {
                return GetString("EditingUI.Country_Russia");
            }
        }

        public static string EditingUICountry_Croatia
        {
            get
            {
                return GetString("EditingUI.Country_Croatia");
            }
        }

        public static string EditingUICountry_Slovakia
        {
            get
            {
                return GetString("EditingUI.Country_Slovakia");
            }
        }

        public static string EditingUICountry_Albania
        {
            get
            {
                return GetString("EditingUI.Country_Albania");
            }
        }

        public static string EditingUICountry_Sweden
        {
            get
            {
                return GetString("EditingUI.Country_Sweden");
            }
        }

        public static string EditingUICountry_Thailand
        {
            get
            {
                return GetString("EditingUI.Country_Thailand");
            }
        }

        public static string EditingUICountry_Turkey
        {
            get
            {
                return GetString("EditingUI.Country_Turkey");
            }
        }

        public static string EditingUICountry_Pakistan
        {
            get
            {
                return GetString("EditingUI.Country_Pakistan");
            }
        }

        public static string EditingUICountry_Indonesia
        {
            get
            {
                return GetString("EditingUI.Country_Indonesia");
            }
        }

        public static string EditingUICountry_Ukraine
        {
            get
            {
                return GetString("EditingUI.Country_Ukraine");
            }
        }

        public static string EditingUICountry_Belarus
        {
            get
            {
                return GetString("EditingUI.Country_Belarus");
            }
        }

        public static string EditingUICountry_Slovenia
        {
            get
            {
                return GetString("EditingUI.Country_Slovenia");
            }
        }

        public static string EditingUICountry_Estonia
        {
            get
            {
                return GetString("EditingUI.Country_Estonia");
            }
        }

        public static string EditingUICountry_Latvia
        {
            get
            {
                return GetString("EditingUI.Country_Latvia");
            }
        }

        public static string EditingUICountry_Lithuania
        {
            get
            {
                return GetString("EditingUI.Country_Lithuania");
            }
        }

        public static string EditingUICountry_Iran
        {
            get
            {
                return GetString("EditingUI.Country_Iran");
            }
        }

        public static string EditingUICountry_Viet_Nam
        {
            get
            {
                return GetString("EditingUI.Country_Viet_Nam");
            }
        }

        public static string EditingUICountry_Armenia
        {
            get
            {
                return GetString("EditingUI.Country_Armenia");
            }
        }

        public static string EditingUICountry_Azerbaijan
        {
            get
            {
                return GetString("EditingUI.Country_Azerbaijan");
            }
        }

        public static string EditingUICountry_Macedonia
        {
            get
            {
                return GetString("EditingUI.Country_Macedonia");
            }
        }

        public static string EditingUICountry_South_Africa
        {
            get
            {
                return GetString("EditingUI.Country_South_Africa");
            }
        }

        public static string EditingUICountry_Georgia
        {
            get
            {
                return GetString("EditingUI.Country_Georgia");
            }
        }

        public static string EditingUICountry_Faeroe_Islands
        {
            get
            {
                return GetString("EditingUI.Country_Faeroe_Islands");
            }
        }

        public static string EditingUICountry_Malaysia
        {
            get
            {
                return GetString("EditingUI.Country_Malaysia");
            }
        }

        public static string EditingUICountry_Kazakstan
        {
            get
            {
                return GetString("EditingUI.Country_Kazakstan");
            }
        }

        public static string EditingUICountry_Kenya
        {
            get
            {
                return GetString("EditingUI.Country_Kenya");
            }
        }

        public static string EditingUICountry_Uzbekistan
        {
            get
            {
                return GetString("EditingUI.Country_Uzbekistan");
            }
        }

        public static string EditingUICountry_Tatarstan
        {
            get
            {
                return GetString("EditingUI.Country_Tatarstan");
            }
        }

        public static string EditingUICountry_India
        {
            get
            {
                return GetString("EditingUI.Country_India");
            }
        }

        public static string EditingUICountry_Iraq
        {
            get
            {
                return GetString("EditingUI.Country_Iraq");
            }
        }

        public static string EditingUICountry_China_Peoples_Republic
        {
            get
            {
                return GetString("EditingUI.Country_China_Peoples_Republic");
            }
        }

        public static string EditingUICountry_Switzerland
        {
            get
            {
                return GetString("EditingUI.Country_Switzerland");
            }
        }

        public static string EditingUICountry_United_Kingdom
        {
            get
            {
                return GetString("EditingUI.Country_United_Kingdom");
            }
        }

        public static string EditingUICountry_Belgium
        {
            get
            {
                return GetString("EditingUI.Country_Belgium");
            }
        }

        public static string EditingUICountry_Portugal
        {
            get
            {
                return GetString("EditingUI.Country_Portugal");
            }
        }

        public static string EditingUICountry_Serbia
        {
            get
            {
                return GetString("EditingUI.Country_Serbia");
            }
        }

        public static string EditingUICountry_Brunei
        {
            get
            {
                return GetString("EditingUI.Country_Brunei");
            }
        }

        public static string EditingUICountry_Egypt
        {
            get
            {
                return GetString("EditingUI.Country_Egypt");
            }
        }

        public static string EditingUICountry_China_Hong_Kong
        {
            get
            {
                return GetString("EditingUI.Country_China_Hong_Kong");
            }
        }

        public static string EditingUICountry_Austria
        {
            get
            {
                return GetString("EditingUI.Country_Austria");
            }
        }

        public static string EditingUICountry_Australia
        {
            get
            {
                return GetString("EditingUI.Country_Australia");
            }
        }

        public static string EditingUICountry_Libya
        {
            get
            {
                return GetString("EditingUI.Country_Libya");
            }
        }

        public static string EditingUICountry_Singapore
        {
            get
            {
                return GetString("EditingUI.Country_Singapore");
            }
        }

        public static string EditingUICountry_Luxembourg
        {
            get
            {
                return GetString("EditingUI.Country_Luxembourg");
            }
        }

        public static string EditingUICountry_Algeria
        {
            get
            {
                return GetString("EditingUI.Country_Algeria");
            }
        }

        public static string EditingUICountry_China_Macau
        {
            get
            {
                return GetString("EditingUI.Country_China_Macau");
            }
        }

        public static string EditingUICountry_Liechtenstein
        {
            get
            {
                return GetString("EditingUI.Country_Liechtenstein");
            }
        }

        public static string EditingUICountry_New_Zealand
        {
            get
            {
                return GetString("EditingUI.Country_New_Zealand");
            }
        }

        public static string EditingUICountry_Morocco
        {
            get
            {
                return GetString("EditingUI.Country_Morocco");
            }
        }

        public static string EditingUICountry_Ireland
        {
            get
            {
                return GetString("EditingUI.Country_Ireland");
            }
        }

        public static string EditingUICountry_Monaco
        {
            get
            {
                return GetString("EditingUI.Country_Monaco");
            }
        }

        public static string EditingUICountry_Tunisia
        {
            get
            {
                return GetString("EditingUI.Country_Tunisia");
            }
        }

        public static string EditingUICountry_Oman
        {
            get
            {
                return GetString("EditingUI.Country_Oman");
            }
        }

        public static string EditingUICountry_Yemen
        {
            get
            {
                return GetString("EditingUI.Country_Yemen");
            }
        }

        public static string EditingUICountry_Syria
        {
            get
            {
                return GetString("EditingUI.Country_Syria");
            }
        }

        public static string EditingUICountry_Jordan
        {
            get
            {
                return GetString("EditingUI.Country_Jordan");
            }
        }

        public static string EditingUICountry_Argentina
        {
            get
            {
                return GetString("EditingUI.Country_Argentina");
            }
        }

        public static string EditingUICountry_Lebanon
        {
            get
            {
                return GetString("EditingUI.Country_Lebanon");
            }
        }

        public static string EditingUICountry_Zimbabwe
        {
            get
            {
                return GetString("EditingUI.Country_Zimbabwe");
            }
        }

        public static string EditingUICountry_Kuwait
        {
            get
            {
                return GetString("EditingUI.Country_Kuwait");
            }
        }

        /// <summary>
        /// The key ends in an underscore, matching the property name; the lookup needs that exact
        /// form.
        /// </summary>
        public static string EditingUICountry_U_A_E_
        {
            get
            {
                return GetString("EditingUI.Country_U_A_E_");
            }
        }

        public static string EditingUICountry_Bahrain
        {
            get
            {
                return GetString("EditingUI.Country_Bahrain");
            }
        }

        public static string EditingUICountry_Paraguay
        {
            get
            {
                return GetString("EditingUI.Country_Paraguay");
            }
        }

        public static string EditingUICountry_Qatar
        {
            get
            {
                return GetString("EditingUI.Country_Qatar");
            }
        }

        public static string EditingUICountry_El_Salvador
        {
            get
            {
                return GetString("EditingUI.Country_El_Salvador");
            }
        }

        public static string EditingUICountry_Taiwan
        {
            get
            {
                return GetString("EditingUI.Country_Taiwan");
            }
        }

        public static string EditingUICountry_United_States
        {
            get
            {
                return GetString("EditingUI.Country_United_States");
            }
        }

        public static string EditingUICountry_Japan
        {
            get
            {
                return GetString("EditingUI.Country_Japan");
            }
        }

        public static string EditingUICountry_Korea
        {
            get
            {
                return GetString("EditingUI.Country_Korea");
            }
        }

        public static string EditingUICountry_Mexico
        {
            get
            {
                return GetString("EditingUI.Country_Mexico");
            }
        }

        public static string EditingUICountry_Canada
        {
            get
            {
                return GetString("EditingUI.Country_Canada");
            }
        }

        public static string EditingUICountry_Guatemala
        {
            get
            {
                return GetString("EditingUI.Country_Guatemala");
            }
        }

        public static string EditingUICountry_Costa_Rica
        {
            get
            {
                return GetString("EditingUI.Country_Costa_Rica");
            }
        }

        public static string EditingUICountry_Panama
        {
            get
            {
                return GetString("EditingUI.Country_Panama");
            }
        }

        public static string EditingUICountry_Dominican_Republic
        {
            get
            {
                return GetString("EditingUI.Country_Dominican_Republic");
            }
        }

        public static string EditingUICountry_Jamaica
        {
            get
            {
                return GetString("EditingUI.Country_Jamaica");
            }
        }

        public static string EditingUICountry_Venezuela
        {
            get
            {
                return GetString("EditingUI.Country_Venezuela");
            }
        }

        public static string EditingUICountry_Colombia
        {
            get
            {
                return GetString("EditingUI.Country_Colombia");
            }
        }

        public static string EditingUICountry_Belize
        {
            get
            {
                return GetString("EditingUI.Country_Belize");
            }
        }

        public static string EditingUICountry_Peru
        {
            get
            {
                return GetString("EditingUI.Country_Peru");
            }
        }

        public static string EditingUICountry_Trinidad
        {
            get
            {
                return GetString("EditingUI.Country_Trinidad");
            }
        }

        public static string EditingUICountry_Ecuador
        {
            get
            {
                return GetString("EditingUI.Country_Ecuador");
            }
        }

        public static string EditingUICountry_Philippines
        {
            get
            {
                return GetString("EditingUI.Country_Philippines");
            }
        }

        public static string EditingUICountry_Chile
        {
            get
            {
                return GetString("EditingUI.Country_Chile");
            }
        }

        public static string EditingUICountry_Uruguay
        {
            get
            {
                return GetString("EditingUI.Country_Uruguay");
            }
        }

        public static string EditingUICountry_Bolivia
        {
            get
            {
                return GetString("EditingUI.Country_Bolivia");
            }
        }

        public static string EditingUICountry_Honduras
        {
            get
            {
                return GetString("EditingUI.Country_Honduras");
            }
        }

        public static string EditingUICountry_Nicaragua
        {
            get
            {
                return GetString("EditingUI.Country_Nicaragua");
            }
        }

        public static string EditingUICountry_Puerto_Rico
        {
            get
            {
                return GetString("EditingUI.Country_Puerto_Rico");
            }
        }

        /// <summary>
        /// AssetsManager category names. The key prefix switches here from EditingUI to
        /// AssetsManager.
        /// </summary>
        public static string AssetsManagerCategoryEffect
        {
            get
            {
                return GetString("AssetsManager.CategoryEffect");
            }
        }

        public static string AssetsManagerCategoryAudioEffect
        {
            get
            {
                return GetString("AssetsManager.CategoryAudioEffect");
            }
        }

        public static string AssetsManagerCategoryVideoEffect
        {
            get
            {
                return GetString("AssetsManager.CategoryVideoEffect");
            }
        }

        public static string AssetsManagerCategoryTextEffect
        {
            get
            {
                return GetString("AssetsManager.CategoryTextEffect");
            }
        }

        public static string AssetsManagerCategoryTransition
        {
            get
            {
                return GetString("AssetsManager.CategoryTransition");
            }
        }

        public static string AssetsManagerCategoryAudioTransition
        {
            get
            {
                return GetString("AssetsManager.CategoryAudioTransition");
            }
        }

        public static string AssetsManagerCategoryVideoTransition
        {
            get
            {
                return GetString("AssetsManager.CategoryVideoTransition");
            }
        }

        public static string AssetsManagerCategoryGraphics
        {
            get
            {
                return GetString("AssetsManager.CategoryGraphics");
            }
        }

        public static string AssetsManagerCategoryMediaFile
        {
            get
            {
                return GetString("AssetsManager.CategoryMediaFile");
            }
        }

        public static string AssetsManagerCategoryMovieWizard
        {
            get
            {
                return GetString("AssetsManager.CategoryMovieWizard");
            }
        }

        public static string AssetsManagerCategoryMusic
        {
            get
            {
                return GetString("AssetsManager.CategoryMusic");
            }
        }

        public static string AssetsManagerCategorySampleFile
        {
            get
            {
                return GetString("AssetsManager.CategorySampleFile");
            }
        }

        /// <summary>
        /// Names of the media file groups on the edit page: my media files, sample videos,
        /// snapshots and the top group.
        /// </summary>
        public static string AssetsManagerEditPageMediaFileMyMediaFilesGroupName
        {
            get
            {
                return GetString("AssetsManager.EditPageMediaFileMyMediaFilesGroupName");
            }
        }

        public static string AssetsManagerEditPageMediaFileSampleVideosGroupName
        {
            get
            {
                return GetString("AssetsManager.EditPageMediaFileSampleVideosGroupName");
            }
        }

        public static string AssetsManagerEditPageMediaFileSnapshotsGroupName
        {
            get
            {
                return GetString("AssetsManager.EditPageMediaFileSnapshotsGroupName");
            }
        }

        public static string AssetsManagerEditPageMediaFileTopGroupName
        {
            get
            {
                return GetString("AssetsManager.EditPageMediaFileTopGroupName");
            }
        }

        public static string AssetsManagerGroupAll
        {
            get
            {
                return GetString("AssetsManager.GroupAll");
            }
        }

        /// <summary>
        /// Reads AssetsManager.MenuItemMyFavorites, the same key as
        /// AssetsManagerMenuItemMyFavorites, so the group name and the menu item always show the
        /// same text.
        /// </summary>
        public static string AssetsManagerGroupFavorites
        {
            get
            {
                return GetString("AssetsManager.MenuItemMyFavorites");
            }
        }

        /// <summary>
        /// GroupMyEffects, GroupMyTexts and GroupMyTransitions here are different keys from the
        /// singular GroupMyEffect, GroupMyText and GroupMyTransition read further down, so each set
        /// can carry its own wording.
        /// </summary>
        public static string AssetsManagerGroupMyEffects
        {
            get
            {
                return GetString("AssetsManager.GroupMyEffects");
            }
        }

        public static string AssetsManagerGroupMyTexts
        {
            get
            {
                return GetString("AssetsManager.GroupMyTexts");
            }
        }

        public static string AssetsManagerGroupMyTransitions
        {
            get
            {
                return GetString("AssetsManager.GroupMyTransitions");
            }
        }

        public static string AssetsManagerGroupTransitionPack1
        {
            get
            {
                return GetString("AssetsManager.GroupTransitionPack1");
            }
        }

        public static string AssetsManagerGroupAudioFile
        {
            get
            {
                return GetString("AssetsManager.GroupAudioFile");
            }
        }

        public static string AssetsManagerGroupPictureFile
        {
            get
            {
                return GetString("AssetsManager.GroupPictureFile");
            }
        }

        public static string AssetsManagerGroupVideoFile
        {
            get
            {
                return GetString("AssetsManager.GroupVideoFile");
            }
        }

        public static string AssetsManagerSubClip
        {
            get
            {
                return GetString("AssetsManager.SubClip");
            }
        }

        public static string AssetsManagerUnnamed
        {
            get
            {
                return GetString("AssetsManager.Unnamed");
            }
        }

        /// <summary>
        /// These three names, and the three Save texts after them, read EditingUI keys even though
        /// the property names start with Assets.
        /// </summary>
        public static string AssetsEffectName
        {
            get
            {
                return GetString("EditingUI.EffectName");
            }
        }

        public static string AssetsTextName
        {
            get
            {
                return GetString("EditingUI.TextName");
            }
        }

        public static string AssetsTransitionName
        {
            get
            {
                return GetString("EditingUI.TransitionName");
            }
        }

        public static string AssetsSaveEffect
        {
            get
            {
                return GetString("EditingUI.SaveEffect");
            }
        }

        public static string AssetsSaveText
        {
            get
            {
                return GetString("EditingUI.SaveText");
            }
        }

        public static string AssetsSaveTransition
        {
            get
            {
                return GetString("EditingUI.SaveTransition");
            }
        }

        public static string AssetsManagerGroupMyEffect
        {
            get
            {
                return GetString("AssetsManager.GroupMyEffect");
            }
        }

        public static string AssetsManagerGroupMyText
        {
            get
            {
                return GetString("AssetsManager.GroupMyText");
            }
        }

        public static string AssetsManagerGroupMyTransition
        {
            get
            {
                return GetString("AssetsManager.GroupMyTransition");
            }
        }

        /// <summary>
        /// Returned as stored. Any effect name shown in this message is not inserted here.
        /// </summary>
        public static string OverwriteMyEffectMessage
        {
            get
            {
                return GetString("AssetsManager.OverwriteMyEffectMessage");
            }
        }

        /// <summary>
        /// From Trim through ToolTipZoomOut, the property names leave out the PreTrim prefix that
        /// their keys carry. Names such as Path, Length or FileSize here are only caption texts,
        /// unrelated to System.IO or to any measured value.
        /// </summary>
        public static string Trim
        {
            get
            {
                return GetString("PreTrim.Trim");
            }
        }

        /// <summary>
        /// The key is PreTrim.PreTrimWarn, which differs from the property name.
        /// </summary>
        public static string PreTrimWarning
        {
            get
            {
                return GetString("PreTrim.PreTrimWarn");
            }
        }

        public static string OverwriteButton
        {
            get
            {
                return GetString("PreTrim.OverwriteButton");
            }
        }

        public static string MoveButton
        {
            get
            {
                return GetString("PreTrim.MoveButton");
            }
        }

        public static string FileName
        {
            get
            {
                return GetString("PreTrim.FileName");
            }
        }

        public static string Path
        {
            get
            {
                return GetString("PreTrim.Path");
            }
        }

        public static string FileSize
        {
            get
            {
                return GetString("PreTrim.FileSize");
            }
        }

        public static string ModifiedDate
        {
            get
            {
                return GetString("PreTrim.ModifiedDate");
            }
        }

        /// <summary>
        /// Media property captions for the pre-trim view: format, duration, size, aspect ratio,
        /// frame rate and the rest. Only the labels come from here.
        /// </summary>
        public static string VideoFormat
        {
            get
            {
                return GetString("PreTrim.VideoFormat");
            }
        }

        public static string Duration
        {
            get
            {
                return GetString("PreTrim.Duration");
            }
        }

        public static string MovieSize
        {
            get
            {
                return GetString("PreTrim.MovieSize");
            }
        }

        public static string AspectRatio
        {
            get
            {
                return GetString("PreTrim.AspectRatio");
            }
        }

        public static string FrameRate
        {
            get
            {
                return GetString("PreTrim.FrameRate");
            }
        }

        public static string PixelAspectRatio
        {
            get
            {
                return GetString("PreTrim.PixelAspectRatio");
            }
        }

        public static string SampleFormat
        {
            get
            {
                return GetString("PreTrim.SampleFormat");
            }
        }

        public static string Bitrate
        {
            get
            {
                return GetString("PreTrim.Bitrate");
            }
        }

        public static string AudioFormat
        {
            get
            {
                return GetString("PreTrim.AudioFormat");
            }
        }

        public static string SampleRate
        {
            get
            {
                return GetString("PreTrim.SampleRate");
            }
        }

        public static string Channel
        {
            get
            {
                return GetString("PreTrim.Channel");
            }
        }

        public static string ImageFormat
        {
            get
            {
                return GetString("PreTrim.ImageFormat");
            }
        }

        public static string PictureSize
        {
            get
            {
                return GetString("PreTrim.PictureSize");
            }
        }

        public static string BitDepth
        {
            get
            {
                return GetString("PreTrim.BitDepth");
            }
        }

        /// <summary>
        /// Interlaced and Progressive are separate captions. No scan-type detection happens here.
        /// </summary>
        public static string Interlaced
        {
            get
            {
                return GetString("PreTrim.Interlaced");
            }
        }

        public static string Progressive
        {
            get
            {
                return GetString("PreTrim.Progressive");
            }
        }

        public static string Unknown
        {
            get
            {
                return GetString("PreTrim.Unknown");
            }
        }

        public static string ChannelNumber
        {
            get
            {
                return GetString("PreTrim.ChannelNumber");
            }
        }

        /// <summary>
        /// The PreTrim Mono and Stereo keys are independent of the EditingUI audio channel captions
        /// above.
        /// </summary>
        public static string Mono
        {
            get
            {
                return GetString("PreTrim.Mono");
            }
        }

        public static string Stereo
        {
            get
            {
                return GetString("PreTrim.Stereo");
            }
        }

        /// <summary>
        /// PreTrimVideo, PreTrimAudio and PreTrimPicture are prefixed in the property name so they
        /// do not clash with the unprefixed captions above; their keys are PreTrim.Video,
        /// PreTrim.Audio and PreTrim.Picture.
        /// </summary>
        public static string PreTrimVideo
        {
            get
            {
                return GetString("PreTrim.Video");
            }
        }

        public static string PreTrimAudio
        {
            get
            {
                return GetString("PreTrim.Audio");
            }
        }

        public static string PreTrimPicture
        {
            get
            {
                return GetString("PreTrim.Picture");
            }
        }

        public static string MetaData
        {
            get
            {
                return GetString("PreTrim.MetaData");
            }
        }

        public static string Length
        {
            get
            {
                return GetString("PreTrim.Length");
            }
        }

        public static string Preview
        {
            get
            {
                return GetString("PreTrim.Preview");
            }
        }

        public static string MakeSubClips
        {
            get
            {
                return GetString("PreTrim.MakeSubClips");
            }
        }

        public static string ToolTipJumpToMarkIn
        {
            get
            {
                return GetString("PreTrim.ToolTipJumpToMarkIn");
            }
        }

        public static string ToolTipJumpToMarkOut
        {
            get
            {
                return GetString("PreTrim.ToolTipJumpToMarkOut");
            }
        }

        public static string TrimMode
        {
            get
            {
                return GetString("PreTrim.TrimMode");
            }
        }

        public static string ToolTipMarkIn
        {
            get
            {
                return GetString("PreTrim.ToolTipMarkIn");
            }
        }

        public static string ToolTipMarkOut
        {
            get
            {
                return GetString("PreTrim.ToolTipMarkOut");
            }
        }

        public static string ToolTipSlipButton
        {
            get
            {
                return GetString("PreTrim.ToolTipSlipButton");
            }
        }

        public static string ToolTipZoomIn
        {
            get
            {
                return GetString("PreTrim.ToolTipZoomIn");
            }
        }

        public static string ToolTipZoomOut
        {
            get
            {
                return GetString("PreTrim.ToolTipZoomOut");
            }
        }

        /// <summary>
        /// The three shorter-item warning parts, reason, solution and replace, are separate keys.
        /// Nothing here combines them into one message.
        /// </summary>
        public static string ShorterWarningReason
        {
            get
            {
                return GetString("EditingUI.ShorterWarningReason");
            }
        }

        public static string ShorterWarningSolution
        {
            get
            {
                return GetString("EditingUI.ShorterWarningSolution");
            }
        }

        public static string ShorterWarningReplace
        {
            get
            {
                return GetString("EditingUI.ShorterWarningReplace");
            }
        }

        /// <summary>
        /// The advanced and express editing button captions and the VideoPicture label read
        /// EditingUI keys under property names without that prefix.
        /// </summary>
        public static string AdvancedEditingButton
        {
            get
            {
                return GetString("EditingUI.AdvancedEditingButton");
            }
        }

        public static string VideoPicture
        {
            get
            {
                return GetString("EditingUI.VideoPicture");
            }
        }

        public static string ExpressEditingButton
        {
            get
            {
                return GetString("EditingUI.ExpressEditingButton");
            }
        }

        public static string EmptyItemTip
        {
            get
            {
                return GetString("EditingUI.EmptyItemTip");
            }
        }

        public static string InsufficientSpace
        {
            get
            {
                return GetString("EditingUI.InsufficientSpace");
            }
        }

        /// <summary>
        /// The effect deletion texts from here to DeleteAllEffect are separate from the ClipMenu
        /// and storyboard delete-all-effects captions above.
        /// </summary>
        public static string EffectDeleteWarning
        {
            get
            {
                return GetString("EditingUI.EffectDeleteWarning");
            }
        }

        public static string DeletingEffect
        {
            get
            {
                return GetString("EditingUI.DeletingEffect");
            }
        }

        public static string DeleteEffectTip
        {
            get
            {
                return GetString("EditingUI.DeleteEffectTip");
            }
        }

        public static string DeleteThisClip
        {
            get
            {
                return GetString("EditingUI.DeleteThisClip");
            }
        }

        public static string DeleteAllClips
        {
            get
            {
                return GetString("EditingUI.DeleteAllClips");
            }
        }

        public static string DeleteAllEffect
        {
            get
            {
                return GetString("EditingUI.DeleteAllEffect");
            }
        }

        public static string EllemexPIP
        {
            get
            {
                return GetString("EditingUI.EllemexPIP");
            }
        }

        public static string SceneContent
        {
            get
            {
                return GetString("EditingUI.SceneContent");
            }
        }

        /// <summary>
        /// Converts escaped line breaks as in EditingUIQuickTimeNeed, so the tooltip can span
        /// several lines.
        /// </summary>
        public static string NestedObjectToolTip
        {
            get
            {
                return GetString("EditingUI.NestedObjectToolTip").Replace("\\r\\n", "\r\n");
            }
        }

        /// <summary>
        /// The texts for switching between easy and advanced mode. Only SwitchBackToEasyModeTip
        /// below converts line breaks.
        /// </summary>
        public static string EasyModeToAdvancedModeTip
        {
            get
            {
                return GetString("EditingUI.EasyModeToAdvancedModeTip");
            }
        }

        public static string SwitchToAdvancedModeTitle
        {
            get
            {
                return GetString("EditingUI.SwitchToAdvancedModeTitle");
            }
        }

        public static string SwitchToAdvancedModeTip
        {
            get
            {
                return GetString("EditingUI.SwitchToAdvancedModeTip");
            }
        }

        public static string SwitchBackToEasyModeTitle
        {
            get
            {
                return GetString("EditingUI.SwitchBackToEasyModeTitle");
            }
        }

        public static string SwitchBackToEasyModeQuestion
        {
            get
            {
                return GetString("EditingUI.SwitchBackToEasyModeQuestion");
            }
        }

        /// <summary>
        /// The same line-break conversion, applied only to this tip among the mode-switch texts.
        /// </summary>
        public static string SwitchBackToEasyModeTip
        {
            get
            {
                return GetString("EditingUI.SwitchBackToEasyModeTip").Replace("\\r\\n", "\r\n");
            }
        }

        /// <summary>
        /// Replaces every occurrence of the [APPLICATION_NAME] token with the fixed literal in this
        /// call, not with the Vision.ApplicationName resource, so that part does not change with
        /// the language. Example: stored text "Use [APPLICATION_NAME] to export" has the token
        /// swapped for that literal. Escaped line breaks are not converted here.
        /// </summary>
        public static string MultiExportTip
        {
            get
            {
                return GetString("EditingUI.MultiExportTip").Replace("[APPLICATION_NAME]", "Ellemex Video");
            }
        }

        public static string MultiExportWarning
        {
            get
            {
                return GetString("EditingUI.MultiExportWarning");
            }
        }

        /// <summary>
        /// The key repeats the property name exactly; any change has to be made in both places.
        /// </summary>
        public static string ProjectSelectorWarnning
        {
            get
            {
                return GetString("EditingUI.ProjectSelectorWarnning");
            }
        }

        public static string FormerAdvancedProjectTitle
        {
            get
            {
                return GetString("EditingUI.FormerAdvancedProjectTitle");
            }
        }

        public static string OpenFormerAdvancedProject
        {
            get
            {
                return GetString("EditingUI.OpenFormerAdvancedProject");
            }
        }

        public static string StartNewAdvancedProject
        {
            get
            {
                return GetString("EditingUI.StartNewAdvancedProject");
            }
        }

        public static string OpenExpandTitle
        {
            get
            {
                return GetString("EditingUI.OpenExpandTitle");
            }
        }

        public static string MultiExport
        {
            get
            {
                return GetString("EditingUI.MultiExport");
            }
        }

        public static string OpenExpandWarnningInEasyMode
        {
            get
            {
                return GetString("EditingUI.OpenExpandWarnningInEasyMode");
            }
        }

        public static string OpenExpandWarnningInAdvancedMode
        {
            get
            {
                return GetString("EditingUI.OpenExpandWarnningInAdvancedMode");
            }
        }

        public static string OnePixeMusiclTip
        {
            get
            {
                return GetString("EditingUI.OnePixeMusiclTip");
            }
        }

        /// <summary>
        /// Fit-slideshow-to-audio and fit-audio-to-slideshow are separate storyboard captions, and
        /// both are distinct from the AskFitNarrationToSlideshow prompt above.
        /// </summary>
        public static string EditingUIStoryboardMenuItemFitSlideshowToAudio
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemFitSlideshowToAudio");
            }
        }

        public static string EditingUIStoryboardMenuItemFitAudioToSlideshow
        {
            get
            {
                return GetString("EditingUI.StoryboardMenuItemFitAudioToSlideshow");
            }
        }

        public static string EllemexMeidaHomeBackupRestoreWarning
        {
            get
            {
                return GetString("EditingUI.EllemexMeidaHomeBackupRestoreWarning");
            }
        }

        /// <summary>
        /// Converts escaped line breaks like the other multi-line tips.
        /// </summary>
        public static string PlaceHoldThemeTips
        {
            get
            {
                return GetString("EditingUI.PlaceHoldThemeTips").Replace("\\r\\n", "\r\n");
            }
        }

        /// <summary>
        /// Using and Use theme captions, each in a normal and a bonus form: four keys, with no
        /// theme state checked here.
        /// </summary>
        public static string UsingMovieTheme
        {
            get
            {
                return GetString("EditingUI.UsingMovieTheme");
            }
        }

        public static string UseMovieTheme
        {
            get
            {
                return GetString("EditingUI.UseMovieTheme");
            }
        }

        public static string UsingBonusMovieTheme
        {
            get
            {
                return GetString("EditingUI.UsingBonusMovieTheme");
            }
        }

        public static string UseBonusMovieTheme
        {
            get
            {
                return GetString("EditingUI.UseBonusMovieTheme");
            }
        }

        /// <summary>
        /// Arrange-by option captions for the asset list. Any sorting is done elsewhere; only the
        /// option names come from here.
        /// </summary>
        public static string AssetsManagerArrangeByName
        {
            get
            {
                return GetString("AssetsManager.ArrangeByName");
            }
        }

        public static string AssetsManagerArrangeByDay
        {
            get
            {
                return GetString("AssetsManager.ArrangeByDay");
            }
        }

        public static string AssetsManagerArrangeByMonth
        {
            get
            {
                return GetString("AssetsManager.ArrangeByMonth");
            }
        }

        public static string AssetsManagerArrangeByYear
        {
            get
            {
                return GetString("AssetsManager.ArrangeByYear");
            }
        }

        public static string AssetsManagerArrangeByDuration
        {
            get
            {
                return GetString("AssetsManager.ArrangeByDuration");
            }
        }

        public static string AssetsManagerArrangeByColorLabel
        {
            get
            {
                return GetString("AssetsManager.ArrangeByColorLabel");
            }
        }

        public static string AssetsManagerArrangeByMyAudio
        {
            get
            {
                return GetString("AssetsManager.ArrangeByMyAudio");
            }
        }

        public static string AssetsManagerArrangeByAlbum
        {
            get
            {
                return GetString("AssetsManager.ArrangeByAlbum");
            }
        }

        public static string AssetsManagerArrangeByArtist
        {
            get
            {
                return GetString("AssetsManager.ArrangeByArtist");
            }
        }

        public static string AssetsManagerArrangeByGenre
        {
            get
            {
                return GetString("AssetsManager.ArrangeByGenre");
            }
        }

        /// <summary>
        /// Filter-by captions, independent of the file dialog filter built in
        /// EditingUIEditPageFileBrowserFilter.
        /// </summary>
        public static string AssetsManagerFilterByAll
        {
            get
            {
                return GetString("AssetsManager.FilterByAll");
            }
        }

        public static string AssetsManagerFilterByLastImported
        {
            get
            {
                return GetString("AssetsManager.FilterByLastImported");
            }
        }

        public static string AssetsManagerFilterByUsed
        {
            get
            {
                return GetString("AssetsManager.FilterByUsed");
            }
        }

        public static string AssetsManagerFilterByUnused
        {
            get
            {
                return GetString("AssetsManager.FilterByUnused");
            }
        }

        public static string AssetsManagerFilterByMyFavorites
        {
            get
            {
                return GetString("AssetsManager.FilterByMyFavorites");
            }
        }

        public static string AssetsManagerFilterBySampleMusic
        {
            get
            {
                return GetString("AssetsManager.FilterBySampleMusic");
            }
        }

        public static string AssetsManagerFilterByMyMusic
        {
            get
            {
                return GetString("AssetsManager.FilterByMyMusic");
            }
        }

        public static string AssetsManagerNameGroupOther
        {
            get
            {
                return GetString("AssetsManager.NameGroupOther");
            }
        }

        /// <summary>
        /// Captions for five duration buckets. The bucket limits are only written in the key names,
        /// such as Less30Seconds; no limit is enforced here.
        /// </summary>
        public static string AssetsManagerDurationGroupLess30Seconds
        {
            get
            {
                return GetString("AssetsManager.DurationGroupLess30Seconds");
            }
        }

        public static string AssetsManagerDurationGroup30SecondsTo5Miniutes
        {
            get
            {
                return GetString("AssetsManager.DurationGroup30SecondsTo5Miniutes");
            }
        }

        public static string AssetsManagerDurationGroup5MinutesTo30Miniutes
        {
            get
            {
                return GetString("AssetsManager.DurationGroup5MinutesTo30Miniutes");
            }
        }

        public static string AssetsManagerDurationGroup30MinutesTo60Miniutes
        {
            get
            {
                return GetString("AssetsManager.DurationGroup30MinutesTo60Miniutes");
            }
        }

        public static string AssetsManagerDurationGroupLonger60Miniutes
        {
            get
            {
                return GetString("AssetsManager.DurationGroupLonger60Miniutes");
            }
        }

        /// <summary>
        /// Joins two entries with a spaced hyphen. With both present it gives text1 - text2. With
        /// both missing it gives the two keys around the hyphen. A non-string resource counts as an
        /// empty string in the concatenation, for example " - text2".
        /// </summary>
        public static string AssetsManagerAudioTypeGroupSampleMusic
        {
            get
            {
                return GetString("AssetsManager.AudioTypeGroupSampleMusic") + " - " + GetString("AssetsManager.AudioTypeGroupSampleMusicExplain");
            }
        }

        public static string AssetsManagerAudioTypeGroupMyMusic
        {
            get
            {
                return GetString("AssetsManager.AudioTypeGroupMyMusic");
            }
        }

        /// <summary>
        /// Group and category names from the asset manager, read from separate keys so that a group
        /// and a category with the same subject can still be worded differently.
        /// </summary>
        public static string AssetsManagerVideoEffectTemplatesGroupName
        {
            get
            {
                return GetString("AssetsManager.VideoEffectTemplatesGroupName");
            }
        }

        public static string AssetsManagerAudioEffectTemplatesGroupName
        {
            get
            {
                return GetString("AssetsManager.AudioEffectTemplatesGroupName");
            }
        }

        public static string AssetsManagerVideoEffectCategoryName
        {
            get
            {
                return GetString("AssetsManager.VideoEffectCategoryName");
            }
        }

        public static string AssetsManagerAudioEffectCategoryName
        {
            get
            {
                return GetString("AssetsManager.AudioEffectCategoryName");
            }
        }

        public static string AssetsManagerTextCategoryName
        {
            get
            {
                return GetString("AssetsManager.TextCategoryName");
            }
        }

        public static string AssetsManagerTransitionCategoryName
        {
            get
            {
                return GetString("AssetsManager.TransitionCategoryName");
            }
        }

        public static string AssetsManagerGraphicCategoryName
        {
            get
            {
                return GetString("AssetsManager.GraphicCategoryName");
            }
        }

        /// <summary>
        /// Reads EditingUI.ClipArtHeader instead of an AssetsManager key, so it shares its text
        /// with wherever that header key is used.
        /// </summary>
        public static string AssetsManagerClipArtCategoryName
        {
            get
            {
                return GetString("EditingUI.ClipArtHeader");
            }
        }

        public static string AssetsManagerMovieWizardCategoryName
        {
            get
            {
                return GetString("AssetsManager.MovieWizardCategoryName");
            }
        }

        public static string AssetsManagerSampleFileCategoryName
        {
            get
            {
                return GetString("AssetsManager.SampleFileCategoryName");
            }
        }

        public static string AssetsManagerGraphicObjectCategoryName
        {
            get
            {
                return GetString("AssetsManager.GraphicObjectCategoryName");
            }
        }

        public static string AssetsManagerPictureInPictureCategoryName
        {
            get
            {
                return GetString("AssetsManager.PictureInPictureCategoryName");
            }
        }

        public static string AssetsManagerBackgroundCategoryName
        {
            get
            {
                return GetString("AssetsManager.BackgroundCategoryName");
            }
        }

        public static string AssetsManagerMediaFileCategoryName
        {
            get
            {
                return GetString("AssetsManager.MediaFileCategoryName");
            }
        }

        public static string AssetsManagerVideoGroupName
        {
            get
            {
                return GetString("AssetsManager.VideoGroupName");
            }
        }

        public static string AssetsManagerPictureGroupName
        {
            get
            {
                return GetString("AssetsManager.PictureGroupName");
            }
        }

        public static string AssetsManagerAudioGroupName
        {
            get
            {
                return GetString("AssetsManager.AudioGroupName");
            }
        }

        public static string AssetsManagerSubClipDefaultName
        {
            get
            {
                return GetString("AssetsManager.SubClipDefaultName");
            }
        }

        /// <summary>
        /// Names of the audio filter groups, distinct from the audio property names that
        /// PropertyPalette reads below.
        /// </summary>
        public static string AssetsManagerFrequencyFiltersGroupName
        {
            get
            {
                return GetString("AssetsManager.FrequencyFiltersGroupName");
            }
        }

        public static string AssetsManagerAdvancedAudioFiltersGroupName
        {
            get
            {
                return GetString("AssetsManager.AdvancedAudioFiltersGroupName");
            }
        }

        /// <summary>
        /// Column captions for the asset list: favourite, category and size.
        /// </summary>
        public static string AssetsManagerColumnFavorite
        {
            get
            {
                return GetString("AssetsManager.ColumnFavorite");
            }
        }

        public static string AssetsManagerColumnCategory
        {
            get
            {
                return GetString("AssetsManager.ColumnCategory");
            }
        }

        public static string AssetsManagerColumnSize
        {
            get
            {
                return GetString("AssetsManager.ColumnSize");
            }
        }

        /// <summary>
        /// Rotation preset headers: clockwise 0, 45, 90 and 180, and counterclockwise 45 and 90.
        /// The angle is only part of the key; no numeric value is returned.
        /// </summary>
        public static string PropertyPaletteClockwise45ItemHeader
        {
            get
            {
                return GetString("PropertyPalette.Clockwise45ItemHeader");
            }
        }

        public static string PropertyPaletteClockwise90ItemHeader
        {
            get
            {
                return GetString("PropertyPalette.Clockwise90ItemHeader");
            }
        }

        public static string PropertyPaletteClockwise180ItemHeader
        {
            get
            {
                return GetString("PropertyPalette.Clockwise180ItemHeader");
            }
        }

        public static string PropertyPaletteCounterclockwise45ItemHeader
        {
            get
            {
                return GetString("PropertyPalette.Counterclockwise45ItemHeader");
            }
        }

        public static string PropertyPaletteCounterclockwise90ItemHeader
        {
            get
            {
                return GetString("PropertyPalette.Counterclockwise90ItemHeader");
            }
        }

        public static string PropertyPaletteCustomItemHeader
        {
            get
            {
                return GetString("PropertyPalette.CustomItemHeader");
            }
        }

        /// <summary>
        /// Sizing preset headers: fit to screen, scale and fit, and original size. These are
        /// captions only.
        /// </summary>
        public static string PropertyPaletteFitToScreenItemHeader
        {
            get
            {
                return GetString("PropertyPalette.FitToScreenItemHeader");
            }
        }

        public static string PropertyPaletteScaleAndFitItemHeader
        {
            get
            {
                return GetString("PropertyPalette.ScaleAndFitItemHeader");
            }
        }

        public static string PropertyPaletteOriginalSizeItemHeader
        {
            get
            {
                return GetString("PropertyPalette.OriginalSizeItemHeader");
            }
        }

        /// <summary>
        /// Audio property names for the property palette: bass, treble, low pass, high pass and
        /// audio level.
        /// </summary>
        public static string PropertyPaletteBassLevelPropertyName
        {
            get
            {
                return GetString("PropertyPalette.BassLevelPropertyName");
            }
        }

        public static string PropertyPaletteTrebleLevelPropertyName
        {
            get
            {
                return GetString("PropertyPalette.TrebleLevelPropertyName");
            }
        }

        public static string PropertyPaletteLowPassPropertyName
        {
            get
            {
                return GetString("PropertyPalette.LowPassPropertyName");
            }
        }

        public static string PropertyPaletteHighPassPropertyName
        {
            get
            {
                return GetString("PropertyPalette.HighPassPropertyName");
            }
        }

        public static string PropertyPaletteAudioLevelPropertyName
        {
            get
            {
                return GetString("PropertyPalette.AudioLevelPropertyName");
            }
        }

        public static string PropertyPaletteClockwise0ItemHeader
        {
            get
            {
                return GetString("PropertyPalette.Clockwise0ItemHeader");
            }
        }

        /// <summary>
        /// Texts shown for the selection state: no items, several items, or the slider outside the
        /// selected item.
        /// </summary>
        public static string EditingUINoItemsSelected
        {
            get
            {
                return GetString("EditingUI.NoItemsSelected");
            }
        }

        public static string EditingUIMultipleItemsSelected
        {
            get
            {
                return GetString("EditingUI.MultipleItemsSelected");
            }
        }

        public static string EditingUISliderOutOfSelectedItem
        {
            get
            {
                return GetString("EditingUI.SliderOutOfSelectedItem");
            }
        }

        public static string PropertyPaletteUnableViewGroupedPiPProperty
        {
            get
            {
                return GetString("PropertyPalette.UnableViewGroupedPiPProperty");
            }
        }

        /// <summary>
        /// Asset context menu captions. Each key is EditingUI.AssetMenu followed by the action,
        /// except EditImageWithPSN below, which reads EditingUI.EditImageWithPSN.
        /// </summary>
        public static string EditingUIAssetMenuPretrim
        {
            get
            {
                return GetString("EditingUI.AssetMenuPretrim");
            }
        }

        public static string EditingUIAssetMenuOpenWithExplorer
        {
            get
            {
                return GetString("EditingUI.AssetMenuOpenWithExplorer");
            }
        }

        /// <summary>
        /// Reads EditingUI.AssetMenuOpenWithMT; the property name has no EditingUI prefix.
        /// </summary>
        public static string AssetMenuOpenWithMT
        {
            get
            {
                return GetString("EditingUI.AssetMenuOpenWithMT");
            }
        }

        public static string EditImageWithPSN
        {
            get
            {
                return GetString("EditingUI.EditImageWithPSN");
            }
        }

        public static string EditingUIMotionTracker
        {
            get
            {
                return GetString("EditingUI.MotionTracker");
            }
        }

        public static string EditingUIOpenProjectWithLegacyMotionTracker
        {
            get
            {
                return GetString("EditingUI.OpenProjectWithLegacyMotionTracker");
            }
        }

        public static string EditingUIAssetMenuDuplicate
        {
            get
            {
                return GetString("EditingUI.AssetMenuDuplicate");
            }
        }

        public static string EditingUIAssetMenuDelete
        {
            get
            {
                return GetString("EditingUI.AssetMenuDelete");
            }
        }

        public static string EditingUIAssetMenuRename
        {
            get
            {
                return GetString("EditingUI.AssetMenuRename");
            }
        }

        public static string EditingUIAssetMenuSceneDetection
        {
            get
            {
                return GetString("EditingUI.AssetMenuSceneDetection");
            }
        }

        /// <summary>
        /// Shares its key with AssetsManagerGroupFavorites above.
        /// </summary>
        public static string AssetsManagerMenuItemMyFavorites
        {
            get
            {
                return GetString("AssetsManager.MenuItemMyFavorites");
            }
        }

        public static string EditingUIAssetMenuLabel
        {
            get
            {
                return GetString("EditingUI.AssetMenuLabel");
            }
        }

        /// <summary>
        /// Speed property options: three fill modes and two ways to treat linked audio, each under
        /// its own PropertyPalette key.
        /// </summary>
        public static string PropertyPaletteSpeedFillModeUseGapItemPropertyName
        {
            get
            {
                return GetString("PropertyPalette.SpeedFillModeUseGapItemPropertyName");
            }
        }

        public static string PropertyPaletteSpeedFillModeShiftItemPropertyName
        {
            get
            {
                return GetString("PropertyPalette.SpeedFillModeShiftItemPropertyName");
            }
        }

        public static string PropertyPaletteSpeedFillModeOverWriteItemPropertyName
        {
            get
            {
                return GetString("PropertyPalette.SpeedFillModeOverWriteItemPropertyName");
            }
        }

        public static string PropertyPaletteSpeedLinkedAudioUnlinkAndMuteItemPropertyName
        {
            get
            {
                return GetString("PropertyPalette.SpeedLinkedAudioUnlinkAndMuteItemPropertyName");
            }
        }

        public static string PropertyPaletteSpeedLinkedAudioUnlinkAndDeleteItemPropertyName
        {
            get
            {
                return GetString("PropertyPalette.SpeedLinkedAudioUnlinkAndDeleteItemPropertyName");
            }
        }

        /// <summary>
        /// Beat marker navigation and delete captions, continuing the marker menu entries above.
        /// </summary>
        public static string EditingUIMenuPreviousBeatMarker
        {
            get
            {
                return GetString("EditingUI.MenuPreviousBeatMarker");
            }
        }

        public static string EditingUIMenuNextBeatMarker
        {
            get
            {
                return GetString("EditingUI.MenuNextBeatMarker");
            }
        }

        public static string EditingUIMenuDeleteBeatMarker
        {
            get
            {
                return GetString("EditingUI.MenuDeleteBeatMarker");
            }
        }

        public static string EditingUIMenuDeleteAllBeatMarker
        {
            get
            {
                return GetString("EditingUI.MenuDeleteAllBeatMarker");
            }
        }

        /// <summary>
        /// Vision group texts used outside the editing views, resolved the same way as the rest.
        /// </summary>
        public static string PreProjectName
        {
            get
            {
                return GetString("Vision.PreProjectName");
            }
        }

        public static string SystemOnBatteryWarning
        {
            get
            {
                return GetString("Vision.SystemOnBatteryWarning");
            }
        }

        /// <summary>
        /// Start page captions from here through CaptureToDiscAgain read StartPage keys. The key is
        /// the property name with the StartPage prefix split off by a dot.
        /// </summary>
        public static string StartPageEditableDVD
        {
            get
            {
                return GetString("StartPage.EditableDVD");
            }
        }

        public static string StartPageRecordDirectlyToDisc
        {
            get
            {
                return GetString("StartPage.RecordDirectlyToDisc");
            }
        }

        public static string StartPageDisc
        {
            get
            {
                return GetString("StartPage.Disc");
            }
        }

        public static string StartPageAVCHD
        {
            get
            {
                return GetString("StartPage.AVCHD");
            }
        }

        public static string StartPageDVD
        {
            get
            {
                return GetString("StartPage.DVD");
            }
        }

        public static string StartPageHardDriveFolder
        {
            get
            {
                return GetString("StartPage.HardDriveFolder");
            }
        }

        public static string StartPageMemoryStick
        {
            get
            {
                return GetString("StartPage.MemoryStick");
            }
        }

        public static string StartPageSDCard
        {
            get
            {
                return GetString("StartPage.SDCard");
            }
        }

        public static string StartPageUSBStick
        {
            get
            {
                return GetString("StartPage.USBStick");
            }
        }

        public static string StartPageImportFromAVCHD
        {
            get
            {
                return GetString("StartPage.ImportFromAVCHD");
            }
        }

        public static string StartPageCamera
        {
            get
            {
                return GetString("StartPage.Camera");
            }
        }

        public static string StartPageHardDrive
        {
            get
            {
                return GetString("StartPage.HardDrive");
            }
        }

        public static string StartPageDVDVideo
        {
            get
            {
                return GetString("StartPage.DVDVideo");
            }
        }

        /// <summary>
        /// The key keeps the lowercase miniDVD form that appears in the property name.
        /// </summary>
        public static string StartPageminiDVD
        {
            get
            {
                return GetString("StartPage.miniDVD");
            }
        }

        public static string StartPageSuperVideoCD
        {
            get
            {
                return GetString("StartPage.SuperVideoCD");
            }
        }

        public static string StartPageVideoCD
        {
            get
            {
                return GetString("StartPage.VideoCD");
            }
        }

        public static string StartPageBlurayDisc
        {
            get
            {
                return GetString("StartPage.BlurayDisc");
            }
        }

        public static string StartPageMakePortraitVideo
        {
            get
            {
                return GetString("StartPage.MakePortraitVideo");
            }
        }

        public static string StartPageMakeSlideShow
        {
            get
            {
                return GetString("StartPage.MakeSlideShow");
            }
        }

        public static string StartPageMakeExpressMovie
        {
            get
            {
                return GetString("StartPage.MakeExpressMovie");
            }
        }

        public static string StartPageMakeAdvancedMovie
        {
            get
            {
                return GetString("StartPage.MakeAdvancedMovie");
            }
        }

        public static string StartPageEditMovieOrSlideShow
        {
            get
            {
                return GetString("StartPage.EditMovieOrSlideShow");
            }
        }

        public static string StartPageStartNewEllemexVideoProject
        {
            get
            {
                return GetString("StartPage.StartNewEllemexVideoProject");
            }
        }

        public static string StartPageCaptureFromCameraOrTV
        {
            get
            {
                return GetString("StartPage.CaptureFromCameraOrTV");
            }
        }

        public static string StartPageExport
        {
            get
            {
                return GetString("StartPage.Export");
            }
        }

        public static string StartPageImportFile
        {
            get
            {
                return GetString("StartPage.ImportFile");
            }
        }

        public static string StartPageOpenEllemexVideoProject
        {
            get
            {
                return GetString("StartPage.OpenEllemexVideoProject");
            }
        }

        public static string StartPageOpenWindowsLiveMovieMakerProject
        {
            get
            {
                return GetString("StartPage.OpenWindowsLiveMovieMakerProject");
            }
        }

        /// <summary>
        /// Action captions for discs and projects: create, save, save as, burn again and edit. Each
        /// is a separate key.
        /// </summary>
        public static string StartPageCreateADisc
        {
            get
            {
                return GetString("StartPage.CreateADisc");
            }
        }

        public static string StartPageSave
        {
            get
            {
                return GetString("StartPage.Save");
            }
        }

        public static string StartPageSaveAs
        {
            get
            {
                return GetString("StartPage.SaveAs");
            }
        }

        public static string StartPageBurnAgain
        {
            get
            {
                return GetString("StartPage.BurnAgain");
            }
        }

        public static string StartPageEditCreatedProject
        {
            get
            {
                return GetString("StartPage.EditCreatedProject");
            }
        }

        public static string StartPageEditCurrentDisc
        {
            get
            {
                return GetString("StartPage.EditCurrentDisc");
            }
        }

        public static string StartPageCaptureToDiscAgain
        {
            get
            {
                return GetString("StartPage.CaptureToDiscAgain");
            }
        }

        /// <summary>
        /// Converts escaped line breaks so that the question can be shown over several lines.
        /// </summary>
        public static string StartPageAskLoadLastSavedProject
        {
            get
            {
                return GetString("StartPage.AskLoadLastSavedProject").Replace("\\r\\n", "\r\n");
            }
        }

        /// <summary>
        /// The same line-break conversion; like the other Replace getters it needs a string
        /// resource under its key.
        /// </summary>
        public static string StartPageAskMissingComponent
        {
            get
            {
                return GetString("StartPage.AskMissingComponent").Replace("\\r\\n", "\r\n");
            }
        }

        /// <summary>
        /// These four keys have no dotted prefix: each key is exactly the property name, such as
        /// idsMenuApplicationSettingsSelectTempFileFolder.
        /// </summary>
        public static string idsMenuApplicationSettingsSelectTempFileFolder
        {
            get
            {
                return GetString("idsMenuApplicationSettingsSelectTempFileFolder");
            }
        }

        public static string idsMenuApplicationSettingsSelectImportFileFolder
        {
            get
            {
                return GetString("idsMenuApplicationSettingsSelectImportFileFolder");
            }
        }

        public static string idsMenuApplicationSettingsSelectPictureFolder
        {
            get
            {
                return GetString("idsMenuApplicationSettingsSelectPictureFolder");
            }
        }

        /// <summary>
        /// Last entry of the table. A new text needs a matching key in NVStringResources.xaml,
        /// otherwise its getter returns the key.
        /// </summary>
        public static string idsMenuApplicationSettingsAutoSaveProjectFolder
        {
            get
            {
                return GetString("idsMenuApplicationSettingsAutoSaveProjectFolder");
            }
        }
    }
}
