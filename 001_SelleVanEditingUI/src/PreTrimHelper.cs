/*
 * Opens the pre-trim dialog either for an asset in the asset manager or for a clip on the
 * timeline, and turns the user's new mark-in and mark-out values, which are in frames, back into
 * edits. The asset path converts the asset's marks to frames and shows PreTrimDlg. When the result
 * differs from the asset, it publishes a PreTrimActionEvent carrying durations instead of changing
 * the asset. The timeline path records the item's original start, duration and source offsets,
 * then shows PreTrimDlg or SubtitleTrimDlg. On OK it applies frame deltas inside one history
 * transaction, trims any linked source item as well and, for Move cuts, shifts neighbouring tracks
 * by the length change. IsValidItem and GetPreTrimType decide which asset types are accepted and
 * which dialog mode is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using SelleVan.Preview.Interface;
using SelleVan.Assets.Interface;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public class PreTrimHelper
    {
        public static void ShowPreTrimDlg(AssetId assetID, bool isSubClip = true)
        {
            AssetType assetType = assetID.Type;
            // GetPreTrimType falls back to Video for unmatched types, but IsValidItem then still
            // rejects any type that is not video, audio or picture.
            PreTrimType preTrimType = GetPreTrimType(assetType);
            IMediaAsset mediaAsset = assetID.MediaAsset;

            if (mediaAsset != null
                && IsValidItem(assetType, preTrimType))
            {
                AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
                // The project frame rate is the default; a video asset with a positive rate of its
                // own uses that rate, so its marks go to frames and back at the same rate.
                double frameRate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
                if (assetType == AssetType.Video
                    && mediaAsset.FrameRate.DoubleValue > 0)
                {
                    frameRate = mediaAsset.FrameRate.DoubleValue;
                }

                long markIn = RefTime.DurationToFrameCount(mediaAsset.MarkIn, frameRate);
                long markOut = RefTime.DurationToFrameCount(mediaAsset.MarkOut, frameRate);
                PreTrimViewModel vmVideo = new PreTrimViewModel(assetID, preTrimType, PreTrimPlace.AssetManager, isSubClip, markIn, markOut);

                Window dlg = new PreTrimDlg(vmVideo);
                dlg.ShowDialog();
                if ((bool)dlg.DialogResult)
                {
                    if (preTrimType == PreTrimType.Subtitle)
                    {
                        // Subtitles only change length: the dialog's Length in frames is converted
                        // back, and the event is published only when it differs from the asset's
                        // duration.
                        long duration_2 = RefTime.FrameCountToDuration(vmVideo.Length, frameRate);
                        if (duration_2 != mediaAsset.Duration)
                        {
                            EditingSolution.GetEvent<PreTrimActionEvent>().Publish(new PreTrimActionEventArgs(PreTrimAction.UpdateDuration, duration_2, null));
                        }
                    }
                    else
                    {
                        long markInNew = RefTime.FrameCountToDuration(vmVideo.MarkIn, frameRate);
                        long markOutNew = RefTime.FrameCountToDuration(vmVideo.MarkOut, frameRate);
                        // Clamps mark-out to the source length, e.g. MediaDuration 1000 and a
                        // converted mark-out of 1020 give 1000.
                        markOutNew = (markOutNew > mediaAsset.MediaDuration) ? mediaAsset.MediaDuration : markOutNew;
                        // Publishes only when at least one mark actually changed, so an unchanged
                        // OK produces no edit.
                        if (mediaAsset.MarkIn != markInNew
                            || mediaAsset.MarkOut != markOutNew)
                        {
                            EditingSolution.GetEvent<PreTrimActionEvent>().Publish(new PreTrimActionEventArgs(PreTrimAction.UpdateAssetMarkInOut, markInNew, markOutNew));
                        }
                    }
                }
            }
        }

        public static bool ShowPreTrimDlg(ExpressTrackOperation trackOperation, VisualItem item, PreTrimType type, PreTrimPlace place)
        {
            // EasyMode trims go through the ExpressTrackOperation, so without one there is nothing
            // to apply them with.
            if (place == PreTrimPlace.EasyMode && trackOperation == null)
            {
                return false;
            }

            // The item must sit directly on a Track, whose neighbours and shift operations are
            // used below.
            Track vt = item.Parent as Track;
            if (item == null || vt == null || !IsValidItem(item.AssetID.Type, type))
                return false;

            // Stays -1 when no item follows; otherwise it is the frame distance between start
            // times, e.g. start 100 and next start 250 give 150, handed to the dialog as
            // MaxInterval.
            long nextItemInterval = -1; // in frame count.
            VisualItem nextVI = vt.GetNextItem(item);
            if (nextVI != null)
            {
                nextItemInterval = nextVI.StartTime - item.StartTime;
            }

            long originalStarttime = item.StartTime;
            long originalDuration = item.Duration;
            long originalMarkin = item.LeftOffset;
            // Marks are in source frames: LeftOffset 30 with Duration 120 gives the range 30 to
            // 150.
            long originalMarkout = item.LeftOffset + originalDuration;

            long linkedMarkIn = 0;
            long linkedMarkOut = 0;
            // A linked source item later receives the same deltas on its own track.
            SourceItem li = GetLinkedItem(item, out linkedMarkIn, out linkedMarkOut);
            PreTrimViewModel vmVideo;
            Window win;

            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
            vmVideo = new PreTrimViewModel(item, type, place, originalMarkin, originalMarkout);
            if (vmVideo != null)
            {
                vmVideo.MaxInterval = nextItemInterval;

                if (type == PreTrimType.Subtitle)
                {
                    // Uses the larger of the native length and the current end, e.g. native 200
                    // with LeftOffset 50 and Duration 180 gives 230, so an item already extended
                    // past its media stays in range.
                    long maximalEnd = Math.Max(item.NativeMediaDuration, item.LeftOffset + item.Duration);
                    vmVideo.TotalDuration = RefTime.FrameCountToDuration(maximalEnd, vmVideo.TimelineFrameRate);
                }
            }

            if (type == PreTrimType.Subtitle)
            {
                win = new SubtitleTrimDlg(vmVideo);
            }
            else
            {
                win = new PreTrimDlg(vmVideo);
            }

            win.ShowDialog();
            if ((bool)win.DialogResult)
            {
                // Everything below is one undoable step, committed on both the normal and the
                // exception exit.
                EditingViewSolution.Current.History.Start("Trim the Clip", new Action(EditingViewSolution.OnTimelineChanged));
                // Updates on the track are batched between BeginUpdate and the EndUpdate calls on
                // both exit paths.
                vt.BeginUpdate();
                try
                {
                    // Original 30 to 150 edited to 40 to 150 gives a mark-in delta of +10, a
                    // mark-out delta of 0 and newOffset 110 - 120 = -10, the length change that
                    // Move shifts later items by.
                    long markInOffsetChanged = vmVideo.MarkIn - originalMarkin;
                    long markOutOffsetChanged = vmVideo.MarkOut - originalMarkout;
                    PreTrimCutType cutType = vmVideo.TrimCutType;
                    long newOffset = vmVideo.MarkOut - vmVideo.MarkIn - originalDuration;

                    if (place == PreTrimPlace.EasyMode)
                    {
                        // The trim order depends on whether the new mark-in is at or before the
                        // old mark-out. For 30 to 150 edited to 200 to 300, mark-out is applied
                        // first, so mark-in never passes mark-out between the two trims.
                        TrimItem(trackOperation, item, markInOffsetChanged, markOutOffsetChanged, vmVideo.MarkIn <= originalMarkout ? true : false);
                    }
                    else if (vmVideo.ShouldPopWarning && vmVideo.TrimCutType != PreTrimCutType.Unknown
                        || !vmVideo.ShouldPopWarning)
                    {
                        // Applied when no warning is needed, or when a warning was needed and a
                        // concrete cut type was chosen; otherwise the transaction is committed
                        // without changes.
                        TrimItem(vt, item, markInOffsetChanged, markOutOffsetChanged, newOffset, cutType, place, vmVideo.MarkIn <= originalMarkout ? true : false);
                        if (li != null)
                        {
                            // The linked item gets identical deltas, cut type and order, so the
                            // pair keeps its alignment.
                            TrimItem(li.Parent as Track, li, markInOffsetChanged, markOutOffsetChanged, newOffset, cutType, place, vmVideo.MarkIn <= originalMarkout ? true : false);
                        }

                        // TrimItem has already shifted the items after this one on its own track;
                        // the code below also shifts the related track.
                        if (cutType == PreTrimCutType.Move)
                        {
                            // close the gap starting after the orginal item.
                            if (vt.Type == TrackType.VideoTrack)
                            {
                                AudioTrack at = (vt as VideoTrack).AudioTrack;
                                // The audio track is shifted from the item's original end by
                                // newOffset. This is skipped when the linked item is on that audio
                                // track, because TrimItem has already shifted it there.
                                if (at != null            // with audio track
                                    && (li != null && ((li.Parent as Track) != at)      // and linked to other tracks than audio
                                                        || li == null
                                        )
                                    )
                                {
                                    // shift all the audio tracks
                                    at.BeginUpdate();
                                    at.ShiftWithGroupedPiPs(originalStarttime + originalDuration, newOffset);
                                    at.EndUpdate();
                                }
                            }
                            else if (vt.Type == TrackType.PiPTrack)
                            {
                                // For a PiP item, the owning video track is shifted the same way,
                                // unless the linked item lives on it and was already shifted.
                                VideoTrack vTrack = vt.FindParent<VideoTrack>();
                                if (vTrack != null)
                                {
                                    if (li == null
                                        || ((li.Parent as Track) != vTrack)  // linked to items that aren't on the parent video track.
                                        )
                                    {
                                        vTrack.BeginUpdate();
                                        vTrack.ShiftWithGroupedPiPs(originalStarttime + originalDuration, newOffset);
                                        vTrack.EndUpdate();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // A trim that throws still ends the batch update and commits whatever was
                    // applied before the throw.
                    vt.EndUpdate();
                    EditingViewSolution.Current.History.Commit();
                    return false;
                }

                vt.EndUpdate();
                EditingViewSolution.Current.History.Commit();
            }
            else
            {
                return false;
            }

            return false;
        }

        public static bool ShowPreTrimDlg(VisualItem item, PreTrimType type, PreTrimPlace place)
        {
            return ShowPreTrimDlg(null, item, type, place);
        }

        /// <summary>
        /// Overwrite applies the trims with a true third argument and then re-packs the item with a
        /// zero-distance Magnetic move. Move shifts the following items by newOffset first and then
        /// trims with false. Unknown only trims with false. A pure rightward mark-in change outside
        /// Storyboard uses Trim with 0 instead of TrimEx.
        /// </summary>
        private static void TrimItem(Track track, VisualItem item, long markInOffset, long markOutOffset, long newOffset, PreTrimCutType cutType, PreTrimPlace place, bool leftOffsetChangedFirst)
        {
            // shrink current item
            if (cutType == PreTrimCutType.Overwrite)
            {
                if (leftOffsetChangedFirst)
                {
                    if (markInOffset > 0 && markOutOffset == 0 && place != PreTrimPlace.Storyboard)
                        item.Trim(true, markInOffset, true, 0);
                    else
                        item.TrimEx(true, markInOffset, true);

                    item.TrimEx(false, markOutOffset, true);
                }
                else
                {
                    item.TrimEx(false, markOutOffset, true);

                    if (markInOffset > 0 && markOutOffset == 0 && place != PreTrimPlace.Storyboard)
                        item.Trim(true, markInOffset, true, 0);
                    else
                        item.TrimEx(true, markInOffset, true);
                }

                // magnetize
                track.Move(track, item, 0, TrackOperateMode.Magnetic);
            }
            else if (cutType == PreTrimCutType.Move)
            {
                // The shift starts at the next item's current start, so only items after this one
                // move.
                VisualItem vi = track.GetNextItem(item);
                if (vi != null)
                {
                    track.ShiftWithGroupedPiPs(vi.StartTime, newOffset);
                }
            }

            if (cutType == PreTrimCutType.Unknown || cutType == PreTrimCutType.Move)
            {
                if (leftOffsetChangedFirst)
                {
                    if (markInOffset > 0 && markOutOffset == 0 && place != PreTrimPlace.Storyboard)
                        item.Trim(true, markInOffset, false, 0);
                    else
                        item.TrimEx(true, markInOffset, false);

                    item.TrimEx(false, markOutOffset, false);
                }
                else
                {
                    item.TrimEx(false, markOutOffset, false);
                    if (markInOffset > 0 && markOutOffset == 0 && place != PreTrimPlace.Storyboard)
                        item.Trim(true, markInOffset, false, 0);
                    else
                        item.TrimEx(true, markInOffset, false);
                }
            }
        }

        /// <summary>
        /// Express mode applies both deltas through the track operation, with the same ordering
        /// rule as the timeline path.
        /// </summary>
        private static void TrimItem(ExpressTrackOperation trackOperation, VisualItem item, long markInOffset, long markOutOffset, bool leftOffsetChangedFirst)
        {
            if (leftOffsetChangedFirst)
            {
                trackOperation.Trim(item, markInOffset, true, false);
                trackOperation.Trim(item, markOutOffset, false, false);
            }
            else
            {
                trackOperation.Trim(item, markOutOffset, false, false);
                trackOperation.Trim(item, markInOffset, true, false);
            }
        }

        /// <summary>
        /// Only a SourceItem can have a linked item; in every other case the result is null and
        /// both marks are 0.
        /// </summary>
        private static SourceItem GetLinkedItem(VisualItem vi, out long linkedMarkIn, out long linkedMarkOut)
        {
            SourceItem retItem = null;
            linkedMarkIn = 0;
            linkedMarkOut = 0;

            SourceItem si = vi as SourceItem;
            if (si != null)
            {
                retItem = si.LinkedItem;
                if (retItem != null)
                {
                    linkedMarkIn = retItem.LeftOffset;
                    linkedMarkOut = retItem.LeftOffset + retItem.Duration;
                }
            }

            return retItem;
        }

        /// <summary>
        /// Subtitle mode accepts only Text; every other mode accepts video, wave or storyboard
        /// audio, and picture or storyboard picture.
        /// </summary>
        private static bool IsValidItem(AssetType type, PreTrimType tt)
        {
            if (tt == PreTrimType.Subtitle)
            {
                return type == AssetType.Text;
            }
            else
            {
                if (type == AssetType.Video)
                {
                    return true;
                }
                if (type == AssetType.WaveAudio || type == AssetType.StoryboardAudio)
                {
                    return true;
                }
                if (type == AssetType.Picture || type == AssetType.StoryboardPicture)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Video is the default for any type that matches no branch.
        /// </summary>
        private static PreTrimType GetPreTrimType(AssetType type)
        {
            PreTrimType tt = PreTrimType.Video;
            if (type == AssetType.Video)
            {
                tt = PreTrimType.Video;
            }
            else if (type == AssetType.WaveAudio || type == AssetType.StoryboardAudio)
            {
                tt = PreTrimType.Audio;
            }
            else if (type == AssetType.Picture || type == AssetType.StoryboardPicture)
            {
                tt = PreTrimType.Picture;
            }
            else if (type == AssetType.Text)
            {
                tt = PreTrimType.Subtitle;
            }
            return tt;
        }
    }
}
