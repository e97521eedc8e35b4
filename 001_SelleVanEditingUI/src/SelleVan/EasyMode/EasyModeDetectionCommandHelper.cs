/*
 * Decides whether each easy-mode detection command may run for the current selection, then runs
 * it. Music and commercial detection split a clip and its linked audio into the segments a dialog
 * returns. Scene detection cuts the clip at detected scene starts, beat detection replaces an
 * audio item's beat markers, and beat readjust re-applies beat rules. CanExecute checks the
 * selection count and item types. Execute shows a modal dialog, reads the clips it returns and
 * applies every edit inside one undo unit, converting dialog durations to frame counts with the
 * frame rate.
 */
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;


namespace SelleVan.EasyMode
{
    /// <summary>
    /// Holds no state: both methods work only on the DetectionType and the EasyModeViewModel passed
    /// in, whose SelectedItems drive every decision.
    /// </summary>
    public static class EasyModeDetectionCommandHelper
    {
        /// <summary>
        /// Chooses the branch in CanExecute and Execute; Music and Commerical share one branch and
        /// differ only in the dialog's detection type and the undo label.
        /// </summary>
        public enum DetectionType
        {
            Music = 0,
            Commerical,
            Scene,
            Beat,
            BeatReadjust
        }

        /// <summary>
        /// Returns true only when exactly one item is selected and it fits the type. Music and
        /// commercial need a no-easy item whose linked audio comes from the same file at the same
        /// trim and left offset. Scene needs an AV file with positive duration, and both beat types
        /// need a music item outside the narration track. A speed effect, or any other case, gives
        /// false.
        /// </summary>
        public static bool CanExecute(DetectionType type, EasyModeViewModel viewModel)
        {
            var selectedItems = viewModel.SelectedItems;

            if (type == DetectionType.Music || type == DetectionType.Commerical)
            {
                if (selectedItems.Count != 1)
                {
                    return false;
                }

                // The as cast gives null for any other view-model type, which then falls through
                // to the final false.
                EasyModeNoEasyItemViewModel noEasyItem = selectedItems.FirstOrDefault() as EasyModeNoEasyItemViewModel;
                EasyModeAudioItemViewModel audioItem = null;
                if (noEasyItem != null)
                {
                    // The linked audio view model; if it or either DataModel is null the checks
                    // below fail and the method returns false.
                    audioItem = noEasyItem.AudioItem;
                }

                if (noEasyItem != null
                    && noEasyItem.DataModel != null
                    && audioItem != null && audioItem.DataModel != null)
                {
                    if (noEasyItem.HasSpeedEffect())
                    {
                        // Speed up/slow down, do not support detection.
                        return false;
                    }

                    // Can only allow to do detection, when source media file, trim offset and left offset are equal.
                    string fileName           = "";
                    string detectFileName     = "";
                    long trimOffset           = 0;
                    long detectTrimOffset     = 0;
                    long duration             = 0;
                    long detectDuration       = 0;
                    long fadeInDuration       = 0;
                    long fadeOutDuration      = 0;
                    long detectFadeInDuration = 0;
                    long detectFadeOutDuration= 0;

                    // Only the file names and trim offsets filled here are compared below,
                    // together with each DataModel's LeftOffset.
                    noEasyItem.GetItemInfo(ref detectFileName, ref detectTrimOffset, ref fadeInDuration, ref duration, ref fadeOutDuration);
                    audioItem.GetItemInfo(ref fileName, ref trimOffset, ref detectFadeInDuration, ref detectDuration, ref detectFadeOutDuration);

                    // Example: video and audio both from the same file with trim 120 and left
                    // offset 0 pass; if the audio alone had a trim of 150, the segments would not
                    // line up and detection is refused.
                    if (detectFileName.Equals(fileName)
                     && detectTrimOffset == trimOffset
                     && noEasyItem.DataModel.LeftOffset == audioItem.DataModel.LeftOffset)
                    {
                        return true;
                    }
                }
            }
            else if (type == DetectionType.Scene)
            {
                if (selectedItems.Count != 1)
                {
                    return false;
                }

                EasyModeNoEasyItemViewModel noEasyItem = selectedItems.FirstOrDefault() as EasyModeNoEasyItemViewModel;

                // Scene detection needs a file with video (AVFile) and a non-zero length; no
                // linked audio is required.
                if (noEasyItem != null
                    && noEasyItem.DataModel != null
                    && noEasyItem.AssetType == AssetType.AVFile
                    && noEasyItem.Duration > 0)
                {
                    if (noEasyItem.HasSpeedEffect())
                    {
                        // Speed up/slow down, do not support detection.
                        return false;
                    }

                    return true;
                }
            }
            else if (type == DetectionType.Beat)
            {
                if (selectedItems.Count != 1)
                {
                    return false;
                }

                // With the count fixed at 1, the first item is the only one, so this checks the
                // whole selection.
                if (selectedItems.FirstOrDefault() is EasyModeMusicItemViewModel)
                {
                    AudioItem audioItem = (selectedItems.FirstOrDefault().DataModel as AudioItem);
                    // Audio on the narration track is excluded from beat detection and readjust.
                    if (AudioBeatRuleHelper.IsInNarrationTrack(audioItem))
                    {
                        return false;
                    }
                    return true;
                }
            }
            else if (type == DetectionType.BeatReadjust)
            {
                if (selectedItems.Count != 1)
                {
                    return false;
                }

                if (selectedItems.FirstOrDefault() is EasyModeMusicItemViewModel)
                {
                    AudioItem audioItem = (selectedItems.FirstOrDefault().DataModel as AudioItem);
                    if (AudioBeatRuleHelper.IsInNarrationTrack(audioItem))
                    {
                        return false;
                    }
                    if (type == DetectionType.BeatReadjust)
                    {
                        // With a single selected item, Any reduces to whether that music item's
                        // CanRemoveAllBeatMarkers returns true.
                        return selectedItems.Any((item) =>
                        {
                            EasyModeMusicItemViewModel musicItem = item as EasyModeMusicItemViewModel;
                            return (musicItem != null && musicItem.CanRemoveAllBeatMarkers());
                        });
                    }
                    return true;
                }
            }

            // Reached whenever a type's conditions fail, including a music or commercial pair
            // whose file, trim or left offset differ.
            return false;
        }

        /// <summary>
        /// Precondition: CanExecute returned true for the same type and selection. The music and
        /// commercial path, for example, uses noEasyItem and audioItem without checking them again.
        /// </summary>
        public static void Execute(DetectionType type, EasyModeViewModel viewModel)
        {
            // While AMCMethods.ExpressFunc is null, no detection type runs at all.
            if (AMCMethods.ExpressFunc == null)
            {
                return;
            }

            if (type == DetectionType.Music || type == DetectionType.Commerical)
            {
                string fileName = null;
                long trimOffset = 0;
                long audioFadeInDuration = 0;
                long duration = 0;
                long audioFadeOutDuration = 0;
                long fadeInDuration = 0;
                long fadeOutDuration = 0;
                long audioDuration = 0;

                // Only the first selected item is used.
                EasyModeNoEasyItemViewModel noEasyItem = viewModel.SelectedItems.FirstOrDefault() as EasyModeNoEasyItemViewModel;
                EasyModeAudioItemViewModel audioItem = null;
                EasyModeTextItemViewModel textItem = null;
                AssetId assetId = null;

                if (noEasyItem != null)
                {
                    // The video values are read first, then the audio call overwrites fileName and
                    // trimOffset. CanExecute required both to be equal, so the overwrite leaves
                    // them unchanged, while fades and durations go to separate variables.
                    noEasyItem.GetItemInfo(ref fileName, ref trimOffset, ref fadeInDuration, ref duration, ref fadeOutDuration);
                    assetId = noEasyItem.DataModel.AssetID;
                    textItem = noEasyItem.TextItem;
                    audioItem = noEasyItem.AudioItem;
                    if (audioItem != null)
                    {
                        audioItem.GetItemInfo(ref fileName, ref trimOffset, ref audioFadeInDuration, ref audioDuration, ref audioFadeOutDuration);
                    }
                }

                double frameRate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;

                ClipInfo clipsInfo = new ClipInfo();
                // The dialog range starts at the smaller fade-in value and lasts the smaller
                // duration, so it covers only the span that video and audio share. Example:
                // fade-ins 10 and 12 and durations 300 and 290 give start frame 10 and a length of
                // 290 frames, both converted to durations.
                clipsInfo.StartTime = SelleVan.Common.RefTime.FrameCountToDuration(System.Math.Min(audioFadeInDuration, fadeInDuration), viewModel.FrameRate);
                clipsInfo.Duration = SelleVan.Common.RefTime.FrameCountToDuration(System.Math.Min(audioDuration, duration), viewModel.FrameRate);

                System.Collections.ObjectModel.Collection<ClipInfo> clips = null;
                int width = 0;
                int height = 0;
                if (noEasyItem != null)
                {
                    // The width and height passed to the dialog are read from the VideoItem's
                    // ThumbnailSource; the cast expects the no-easy item's DataModel to be a
                    // VideoItem.
                    width = (noEasyItem.DataModel as VideoItem).ThumbnailSource.Width;
                    height = (noEasyItem.DataModel as VideoItem).ThumbnailSource.Width;
                }

                // Commercial detection is the default; only Music switches to ScSongDetect.
                ExtDetectionType detectionType = ExtDetectionType.CommericalDetect;
                if (type == DetectionType.Music)
                {
                    detectionType = ExtDetectionType.ScSongDetect;
                }
                AdDetectDlg dialog = new AdDetectDlg(detectionType, assetId, fileName,
                    clipsInfo, width, height);
                // ShowDialog blocks until the dialog closes. clips stays null unless the result is
                // true, so cancelling leaves the timeline untouched.
                bool? result = dialog.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    clips = (dialog.DataContext as DetectViewModel).Clips;
                }

                // An empty clip list also skips the edit, so no undo unit is opened.
                if (clips != null && clips.Count > 0)
                {
                    if (type == DetectionType.Music)
                    {
                        // The undo label depends on the type; both labels pass OnTimelineChanged
                        // to Start.
                        viewModel.UndoHistory.Start("UndoUnit_MusicDetection", EditingViewSolution.OnTimelineChanged);
                    }
                    else
                    {
                        viewModel.UndoHistory.Start("UndoUnit_CommericalDetection", EditingViewSolution.OnTimelineChanged);
                    }

                    // The models are cloned before RemoveItSelf below, so a template for every
                    // segment is kept after the originals leave the tracks.
                    VisualItem visualItem = noEasyItem.DataModel.Clone() as VisualItem;
                    VisualItem audioItemModel = audioItem.DataModel.Clone() as VisualItem;
                    VisualItem textItemModel = null;
                    if (textItem != null &&  textItem.DataModel != null)
                    {
                        textItemModel = textItem.DataModel.Clone() as VisualItem;
                    }
                    //Anchor item.
                    VisualItem anchorItemVideo = null;
                    VisualItem anchorItemAudio = null;

                    // The items that follow the video and the audio are taken before the removal,
                    // since they mark where later content starts.
                    if (noEasyItem.NextItem != null)
                    {
                        anchorItemVideo = noEasyItem.NextItem.DataModel;
                    }
                    if (audioItem.NextItem != null)
                    {
                        anchorItemAudio = audioItem.NextItem.DataModel;
                    }

                    // Remove the media item.
                    noEasyItem.RemoveItSelf(TrackOperateMode.RippleAll);
                    // Video and linked audio are both removed with RippleAll before any segment is
                    // built, so the anchors' StartTime is read after these removals.
                    audioItem.RemoveItSelf(TrackOperateMode.RippleAll);

                    System.Collections.Generic.List<VisualItem> videoItems = new System.Collections.Generic.List<VisualItem>();
                    System.Collections.Generic.List<VisualItem> audioItems = new System.Collections.Generic.List<VisualItem>(); // For audio track.
                    System.Collections.Generic.List<VisualItem> textItems = new System.Collections.Generic.List<VisualItem>(); // For text track.

                    // timeIndex is where the next segment is placed; it starts at trimOffset, the
                    // same value the scene branch uses as the clip's timeline start, and grows by
                    // each segment's length.
                    long timeIndex = trimOffset;
                    if (anchorItemVideo != null || anchorItemAudio != null)
                    {
                        long clipsDuration = 0;
                        foreach (ClipInfo detectedClip in clips)
                        {
                            // The total frames that all segments will take up, summed after each
                            // duration is converted to frames.
                            clipsDuration += SelleVan.Common.RefTime.DurationToFrameCount(detectedClip.Duration, viewModel.FrameRate);
                        }

                        // The earlier of the two anchors' start times; a missing anchor counts as
                        // long.MaxValue so that it never wins.
                        long anchorTime = System.Math.Min(anchorItemVideo != null ? anchorItemVideo.StartTime : long.MaxValue,
                                                          anchorItemAudio != null ? anchorItemAudio.StartTime : long.MaxValue);

                        // Make room for the detected clips before the following items.
                        if (timeIndex + clipsDuration > anchorTime)
                        {
                            // All three tracks shift from anchorTime by the overlap. Example:
                            // timeIndex 100, segments of 250 frames in total and an anchor at 300
                            // shift by 50, so the following items start at 350.
                            viewModel.VideoTrack.DataModel.Shift(anchorTime, timeIndex + clipsDuration - anchorTime);
                            viewModel.VideoTrack.AudioTrack.Shift(anchorTime, timeIndex + clipsDuration - anchorTime);
                            viewModel.VideoTrack.TextTrack.Shift(anchorTime, timeIndex + clipsDuration - anchorTime);
                        }
                    }

                    // totalDuration starts at the first clip's start frame and then grows by the
                    // gap before each later clip; the text placement below subtracts it from the
                    // text model's times.
                    long totalDuration = 0;
                    for (int i = 0; i < clips.Count; i++)
                    {
                        ClipInfo clip = clips[i];

                        long clipStartTime = SelleVan.Common.RefTime.DurationToFrameCount(clip.StartTime, viewModel.FrameRate);
                        long clipDuration = SelleVan.Common.RefTime.DurationToFrameCount(clip.Duration, viewModel.FrameRate);

                        // First time to process.
                        if (i == 0)
                        {
                            totalDuration = clipStartTime;
                        }
                        else
                        {
                            VisualItem lastItem = videoItems.LastOrDefault();
                            if (lastItem != null)
                            {
                                // The gap is floored at zero. Example: the last inserted item
                                // starts at 100 and lasts 60, so it ends at 160; a clip starting
                                // at 200 adds 40, and one starting at 150 adds 0.
                                totalDuration += System.Math.Max(0, clipStartTime - lastItem.StartTime - lastItem.Duration);
                            }
                            
                        }

                        // Each segment is built from its own clone of the saved video and audio
                        // models.
                        VisualItem insertedItemVideo = visualItem.Clone() as VisualItem;
                        VisualItem insertedItemAudio = audioItemModel.Clone() as VisualItem;

                        insertedItemVideo.StartTime = timeIndex;
                        insertedItemAudio.StartTime = timeIndex;

                        if (clipStartTime >= 0)
                        {
                            // The left trim passes the clip's start frame minus the model's
                            // LeftOffset. Example: a clip starting at source frame 200 and a
                            // LeftOffset of 30 pass 170.
                            insertedItemVideo.TrimEx(true, clipStartTime - insertedItemVideo.LeftOffset, false);
                            insertedItemAudio.TrimEx(true, clipStartTime - insertedItemAudio.LeftOffset, false);
                        }

                        // itemStartTime holds the frame where the clip ends, computed from
                        // StartTime plus Duration.
                        long itemStartTime = SelleVan.Common.RefTime.DurationToFrameCount(clip.StartTime + clip.Duration, viewModel.FrameRate);

                        // The right trim applies only when fadeOutDuration is at least the clip's
                        // end frame. Example: fadeOutDuration 500 and end frame 420 give 80, so
                        // RightOffset minus 80 is passed. Audio uses its own fade-out value.
                        long tempOffet = fadeOutDuration - itemStartTime;
                        if (tempOffet >= 0)
                        {
                            insertedItemVideo.TrimEx(false, insertedItemVideo.RightOffset - tempOffet, false);
                        }

                        tempOffet = audioFadeOutDuration - itemStartTime;
                        if (tempOffet >= 0)
                        {
                            insertedItemAudio.TrimEx(false, insertedItemAudio.RightOffset - tempOffet, false);
                        }

                        (insertedItemVideo as SourceItem).LinkedItem = insertedItemAudio as SourceItem;
                        (insertedItemAudio as SourceItem).LinkedItem = insertedItemVideo as SourceItem;
                        // Each video segment is linked to its audio segment, and the two lists
                        // stay index-aligned with one pair per clip.
                        videoItems.Add(insertedItemVideo);
                        audioItems.Add(insertedItemAudio);

                        // timeIndex moves on by the clip's own length, so segments sit back to
                        // back with no gaps.
                        timeIndex = timeIndex + clipDuration;
                        // Add text item.
                        if (textItemModel != null)
                        {
                            // Text starting at or before the segment is trimmed on the left by the
                            // segment start minus the text start plus totalDuration, then clipped
                            // to the segment's length. Example: text at 50, segment at 100 and
                            // totalDuration 40 trim by 90.
                            if (textItemModel.StartTime <= insertedItemVideo.StartTime)
                            {
                                VisualItem insertedItemText = textItemModel.Clone() as VisualItem;
                                insertedItemText.TrimEx(true, insertedItemVideo.StartTime - insertedItemText.StartTime + totalDuration, false);
                                insertedItemText.StartTime = insertedItemVideo.StartTime;
                                if (insertedItemText.Duration > insertedItemVideo.Duration)
                                {
                                    insertedItemText.TrimEx(false, insertedItemVideo.Duration - insertedItemText.Duration, false);
                                }
                                textItems.Add(insertedItemText);
                            }
                            else
                            {
                                // Otherwise the text is kept only if, once shifted left by
                                // totalDuration, it overlaps the segment. Example: text at 300
                                // lasting 100, totalDuration 40 and a segment from 200 to 280: the
                                // shifted text from 260 to 360 overlaps, its end is trimmed by -80
                                // and it starts at 260, so it ends at 280.
                                if (((textItemModel.StartTime - totalDuration) < (insertedItemVideo.StartTime + insertedItemVideo.Duration))
                                     && ((textItemModel.StartTime + textItemModel.Duration - totalDuration) > insertedItemVideo.StartTime))
                                {
                                    VisualItem insertedItemText = textItemModel.Clone() as VisualItem;

                                    if ((insertedItemText.StartTime + insertedItemText.Duration - totalDuration) > (insertedItemVideo.StartTime + insertedItemVideo.Duration))
                                    {
                                        insertedItemText.TrimEx(false, insertedItemVideo.StartTime + insertedItemVideo.Duration + totalDuration - (insertedItemText.StartTime + insertedItemText.Duration), false);
                                    }
                                    // A shifted start before the segment is moved up to the
                                    // segment start; otherwise the text keeps its shifted start.
                                    if ((insertedItemText.StartTime - totalDuration) <= insertedItemVideo.StartTime)
                                    {
                                        insertedItemText.StartTime = insertedItemVideo.StartTime;
                                    }
                                    else
                                    {
                                        insertedItemText.StartTime = insertedItemText.StartTime - totalDuration;
                                    }

                                    textItems.Add(insertedItemText);

                                }
                            }
                        }
                    }

                    // Insertion waits until every segment is built; video and audio go in as one
                    // batch each, and text items one at a time.
                    if (videoItems.Count > 0)
                    {
                        viewModel.VideoTrack.InsertItems(videoItems, -1, TrackOperateMode.None);
                    }
                    if (audioItems.Count>0)
                    {
                        viewModel.VideoTrack.InsertAudioItems(audioItems, -1, TrackOperateMode.None);
                    }
                    if (textItems.Count > 0)
                    {
                        foreach (VisualItem item in textItems)
                        {
                            viewModel.VideoTrack.InsertTextItem(item);
                        }
                    }

                    // Commit closes the undo unit opened above, so the removal, the shift and all
                    // insertions undo as one step.
                    viewModel.UndoHistory.Commit();
                }
            }
            else if (type == DetectionType.Scene)
            {
                string fileName = null;
                long trimOffset = 0;
                long duration = 0;
                long fadeInDuration = 0;
                long fadeOutDuration = 0;
                // Scene detection.
                EasyModeNoEasyItemViewModel noEasyItem = viewModel.SelectedItems.FirstOrDefault(item => item is EasyModeNoEasyItemViewModel) as EasyModeNoEasyItemViewModel;
                // Unlike the other branches, this one searches the whole selection for the first
                // no-easy item rather than taking the first item.
                if (noEasyItem != null)
                {
                    noEasyItem.GetItemInfo(ref fileName, ref trimOffset, ref fadeInDuration,  ref duration, ref fadeOutDuration);

                    ClipInfo clipsInfo = new ClipInfo();
                    clipsInfo.StartTime = SelleVan.Common.RefTime.FrameCountToDuration(fadeInDuration, viewModel.FrameRate);
                    clipsInfo.Duration = SelleVan.Common.RefTime.FrameCountToDuration(duration, viewModel.FrameRate);

                    // The dialog gets the file and the item's range, with the start from the third
                    // GetItemInfo value and the length from duration, both converted to durations.
                    SceneDetectionDlg sceneDlg = new SceneDetectionDlg(fileName, 0, clipsInfo);
                    bool? result = sceneDlg.ShowDialog();
                    // The chosen sensitivity is saved to configuration whether the dialog was
                    // confirmed or cancelled.
                    EditingSolution.Configuration.Editing.SceneDetectionSensitivity = sceneDlg.Sensitivity;
                    EditingSolution.Configuration.Save();

                    if (result.HasValue && result.Value)
                    {
                        System.Collections.ObjectModel.Collection<ClipInfo> clips = sceneDlg.Clips;
                        if (clips.Count>0)
                        {
                            viewModel.UndoHistory.Start("UndoUnit_Scene Detection", EditingViewSolution.OnTimelineChanged);
                            // Working from the last scene start back to the first means every new
                            // cut lies to the left of all cuts already made.
                            for (int i = clips.Count - 1; i >= 0; i--)
                            {
                                // Scene starts at or past the clip's length are skipped. Example:
                                // a clip 10 s long with starts at 3 s and 12 s is cut only at
                                // trimOffset plus 3 s in frames.
                                if (clips[i].StartTime < clipsInfo.Duration)
                                {
                                    long timeIndex = trimOffset + SelleVan.Common.RefTime.DurationToFrameCount(clips[i].StartTime, EditingViewSolution.Current.Setting.FrameRate.DoubleValue);

                                    try
                                    {
                                        // A position outside the item throws
                                        // ArgumentOutOfRangeException, which is ignored so that
                                        // the other cuts still run; the undo unit still commits.
                                        viewModel.VideoTrack.CutItem(noEasyItem.DataModel, timeIndex);
                                    }
                                    catch (System.ArgumentOutOfRangeException)
                                    {
                                    }
                                }
                            }

                            viewModel.UndoHistory.Commit();
                        }
                    }
                }
            }
            else if (type == DetectionType.Beat)
            {
               // Beat detection depends on a license limit; a value of zero or less ends the
               // command with no message.
               if ( LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Limit_Editing_UltraEditing_RhythmApply_Menu, true, true) <= 0)
               {
                    return;
               }

                string fileName = null;
                long trimOffset = 0;
                long duration = 0;
                long curMarkerTime = 0;
                long offsetCurMarkerTime = 0;
                // Beat detection.
                EasyModeNoEasyItemViewModel noEasyItem = viewModel.SelectedItems.FirstOrDefault() as EasyModeNoEasyItemViewModel;
                EasyModeAudioItemViewModel audioItem = null;
                AudioItem audio = null;
                // The audio comes either from the linked audio of a no-easy item or from a music
                // item used directly.
                if (noEasyItem != null)
                {
                    audioItem = noEasyItem.AudioItem;
                    audio = (audioItem.DataModel as AudioItem);
                    if (audioItem != null && audioItem.DataModel != null)
                    {
                        audioItem.GetItemInfo(ref fileName, ref trimOffset, ref curMarkerTime, ref duration, ref offsetCurMarkerTime);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    EasyModeMusicItemViewModel musicItem = viewModel.SelectedItems.FirstOrDefault() as EasyModeMusicItemViewModel;
                    audio = (musicItem.DataModel as AudioItem);
                    if (musicItem != null)
                    {
                        musicItem.GetItemInfo(ref fileName, ref trimOffset, ref curMarkerTime, ref duration, ref offsetCurMarkerTime);
                    }
                    else
                    {
                        return;
                    }
                }

                ClipInfo clipsInfo = new ClipInfo();
                // Seamless audio opens the dialog from time 0; otherwise it starts from the third
                // GetItemInfo value, held in curMarkerTime.
                clipsInfo.StartTime = audio.IsSeamless ? 0 : Common.RefTime.FrameCountToDuration(curMarkerTime, viewModel.FrameRate);
                clipsInfo.Duration  = Common.RefTime.FrameCountToDuration(duration, viewModel.FrameRate);

                // A snapshot of the current beat markers, put back below once the dialog closes,
                // so any marker changes made on the AudioItem while the dialog was open are
                // replaced.
                System.Collections.Generic.List<Marker> markerLis = new System.Collections.Generic.List<Marker>();
                foreach (Marker c in audio.BeatMarkerManager.ReadOnlyMarkers)
                {
                    markerLis.Add(c);
                }

                System.Collections.ObjectModel.Collection<ClipInfo> clips = null;
                bool isUseTransition = EditingSolution.Configuration.ConfirmDialog.UseTransitionsWhenSnappingClips;
                bool isKeepManually = true;
                // The options start from saved configuration, except isKeepManually, which always
                // starts true.
                double sensitivity = EditingSolution.Configuration.Assets.RhythmDetectSensitivity;

                BeatDetectDlg dialog = new BeatDetectDlg(fileName, audio.StreamIndex, clipsInfo, new BeatDetectViewModel(
                    isUseTransition, isKeepManually, sensitivity, audio, clipsInfo.StartTime));
                bool? result = dialog.ShowDialog();
                // On confirm, the chosen options and clips are read back and saved. On cancel
                // clips stays null, and only the marker restore below runs.
                if (result.HasValue && result.Value)
                {
                    BeatDetectViewModel beatViewModel = dialog.DataContext as BeatDetectViewModel;
                    isUseTransition = beatViewModel.IsUseTransition;
                    isKeepManually = beatViewModel.IsKeepManually;
                    sensitivity = beatViewModel.RhythmSensitivity;

                    clips = beatViewModel.Clips;

                    EditingSolution.Configuration.ConfirmDialog.UseTransitionsWhenSnappingClips = isUseTransition;
                    EditingSolution.Configuration.ConfirmDialog.KeepManuallyRhythmDetectMarkers = isKeepManually;
                    EditingSolution.Configuration.Assets.RhythmDetectSensitivity = sensitivity;

                    EditingSolution.Configuration.Save();
                }

                // The restore runs on both confirm and cancel, before any undo unit is started.
                audio.BeatMarkerManager.RemoveAllEx();
                audio.BeatMarkerManager.AddRangeEx(markerLis);
                if (audio != null && clips != null)
                {
                    viewModel.UndoHistory.Start("Beat Detect");

                    // Keep-manually calls RemoveAllButManually; otherwise RemoveAll clears every
                    // marker before the new ones are added.
                    if (isKeepManually)
                    {
                        audio.BeatMarkerManager.RemoveAllButManually();
                    }
                    else
                    {
                        audio.BeatMarkerManager.RemoveAll();
                    }

                    System.Collections.Generic.List<Marker> newMarkers = new System.Collections.Generic.List<Marker>();
                    foreach (ClipInfo clip in clips)
                    {
                        // Marker positions are relative to the dialog's start. Example: a dialog
                        // start of 2 s and a beat at 5 s at 30 fps give a marker at frame 90.
                        newMarkers.Add(new Marker(ClipMarkerType.RhythmDetect, Common.RefTime.DurationToFrameCount(clip.StartTime - clipsInfo.StartTime, viewModel.FrameRate)));
                    }
                    audio.BeatMarkerManager.AddRange(newMarkers);
                    viewModel.UndoHistory.Commit();

                    // The rhythm zoom is applied at most once, if any marker is enabled, and is
                    // skipped when there is no current easy model.
                    foreach (Marker marker in audio.BeatMarkerManager.ReadOnlyMarkers)
                    {
                        if (marker.IsEnabled)
                        {
                            if (EditingViewSolution.EditViewModel.CurrentEasyModel == null)
                            {
                                break;
                            }
                            EditingViewSolution.EditViewModel.CurrentEasyModel.ApplyRhythmApplyZoom();
                            break;
                        }
                    }
                }
            }
            else if (type == DetectionType.BeatReadjust)
            {
                // Readjust depends on the same license limit as beat detection.
                if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Limit_Editing_UltraEditing_RhythmApply_Menu, true, true) <= 0)
                {
                    return;
                }

                string fileName = null;
                long trimOffset = 0;
                long duration = 0;
                long curMarkerTime = 0;
                long offsetCurMarkerTime = 0;

                EasyModeNoEasyItemViewModel noEasyItem = viewModel.SelectedItems.FirstOrDefault() as EasyModeNoEasyItemViewModel;
                EasyModeAudioItemViewModel audioItem = null;
                AudioItem audio = null;
                if (noEasyItem != null)
                {
                    audioItem = noEasyItem.AudioItem;
                    audio = (audioItem.DataModel as AudioItem);
                    if (audioItem != null && audioItem.DataModel != null)
                    {
                        audioItem.GetItemInfo(ref fileName, ref trimOffset, ref curMarkerTime, ref duration, ref offsetCurMarkerTime);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    EasyModeMusicItemViewModel musicItem = viewModel.SelectedItems.FirstOrDefault() as EasyModeMusicItemViewModel;
                    audio = (musicItem.DataModel as AudioItem);
                    if (musicItem != null)
                    {
                        musicItem.GetItemInfo(ref fileName, ref trimOffset, ref curMarkerTime, ref duration, ref offsetCurMarkerTime);
                    }
                    else
                    {
                        return;
                    }
                }

                // No dialog is shown; BeatDetectionReadjust runs on the audio item inside its own
                // undo unit.
                viewModel.UndoHistory.Start("UndoUnit_Beat Readjust", EditingViewSolution.OnTimelineChanged);
                AudioBeatRuleHelper.BeatDetectionReadjust(audio);
                viewModel.UndoHistory.Commit();
            }
        }
    }
}
