/*
 * Turns assets dragged onto the timeline into either light DraggingItem previews or real
 * VisualItem objects. Both list builders read a DragAssets payload from a WPF IDataObject, replace
 * each slideshow asset with its slides, and lay the resulting assets end to end from zero.
 * GetDraggingItemFromDataObject sizes each entry in frames from the current solution's frame rate
 * and the asset configuration, then turns offsets and lengths into UI widths with the movie's zoom
 * ratio. GetVisualItemFromDataObject hands each asset id to CreateVisualItemFromAssetID and places
 * the built items by their own durations. Flag masks back the video and audio content tests.
 */
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Preview data for one asset while it is dragged; StartOffset and Duration hold UI widths
    /// already scaled by the zoom ratio, not frame counts.
    /// </summary>
    public sealed class DraggingItem
    {
        public double StartOffset { get; set; }
        public double Duration { get; set; }

        public string Text { get; set; }
        public AssetType Type { get; set; }

        /// <summary>
        /// True when a video or audio asset reports an audio stream; it is cleared after each
        /// preview is added, so it does not leak into the next asset.
        /// </summary>
        public bool HasInnerAudio { get; set; }

        public AudioFadeType Fadetype { get; set; }

        public Guid EffectGuid{ get; set; }

        public AssetType OriginalType { get; set; }
    }

    public static partial class TimelineHelper
    {
        /// <summary>
        /// Flag masks: a type belongs to a group when it shares any bit with the mask, so combined
        /// flag values also match.
        /// </summary>
        private const AssetType VideoTypes = AssetType.PVImageDir | AssetType.PVVideo | AssetType.Image | AssetType.Video | AssetType.Photo | AssetType.Picture | AssetType.Title | AssetType.SlideShow;
        private const AssetType AudioTypes = AssetType.Audio | AssetType.Music | AssetType.Narration;
        private const AssetType EffectTypes = AssetType.Filter | AssetType.FilterGroup | AssetType.Transition | AssetType.AudioTransition;

        /// <summary>
        /// True when the item's asset type overlaps any video-like flag, which includes titles and
        /// slideshows; a value with bits in both masks tests true here and in IsAudioContent.
        /// </summary>
        public static bool IsVideoContent(VisualItem item)
        {
            return (item.AssetType & VideoTypes) != 0;
        }

        public static bool IsAudioContent(VisualItem item)
        {
            return (item.AssetType & AudioTypes) != 0;
        }

        /// <summary>
        /// Builds drag previews in UI units and returns an empty list when the data has no
        /// DragAssets or the cast fails. Lengths are counted in frames and converted to widths only
        /// when each preview is made, so offsets add up in frames.
        /// </summary>
        public static List<DraggingItem> GetDraggingItemFromDataObject(IDataObject data, bool onlyOne = false)
        {
            List<DraggingItem> result = new List<DraggingItem>();
            double DurationOffset = 0;
            if (data.GetDataPresent(typeof(DragAssets)))
            {
                DragAssets assets = data.GetData(typeof(DragAssets)) as DragAssets;
                if (assets != null)
                {
                    List<AssetId> assetList = new List<AssetId>();
                    // Slideshows are replaced by their slide ids so each slide gets its own entry;
                    // onlyOne stops after the first dragged asset, but a slideshow there still
                    // adds all of its slides.
                    foreach (AssetId assetID in assets.Assets)
                    {
                        IMediaAsset ma = assetID.MediaAsset;
                        if (ma != null && ma.IsSlideShow)
                        {
                            assetList.AddRange(ma.SlidesList);
                        }
                        else
                        {
                            assetList.Add(assetID);
                        }
                        if (onlyOne)
                        {
                            break;
                        }
                    }
                    // Both values come from the current solution, so a solution whose Movie is a
                    // Timeline must be loaded before this runs.
                    double FrameRate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
                    double zoomRatio = (EditingViewSolution.Current.Movie as Timeline).ZoomRatio;


                    DraggingItem draggingItem = null;
                    double startOffset = DurationOffset;
                    double duration = 0;
                    bool hasInnerAudio = false;
                    Guid effectGuid = Guid.Empty;
                    // These locals live outside the loop; only duration and hasInnerAudio are
                    // cleared after a preview is added, so effectGuid and fadetype keep whatever
                    // an earlier asset set.
                    AssetType type = 0;
                    AssetType originalType = 0;
                    AudioFadeType fadetype = 0;

                    foreach (AssetId id in assetList)
                    {

                        IEffectAsset ef = id.EffectAsset;
                        IMediaAsset ma = id.MediaAsset;

                        // Media assets take their name from the media side, all others from the
                        // effect asset.
                        string name = ma != null ? ma.Name : ef.Name;

                        type = id.Type;
                        originalType = id.Type;

                        // The switch matches exact type values: each case turns a configured
                        // length in seconds, or the media's marked range, into frames, and types
                        // with no case leave duration at 0.
                        switch (id.Type)
                        {
                            case AssetType.Title:
                                duration = RefTime.DurationToFrameCount(AssetConfiguration.TextDuration * RefTime.UNIT_PER_SECOND, FrameRate);
                                break;
                            case AssetType.Transition:
                                duration = RefTime.DurationToFrameCount(AssetConfiguration.VideoTransitionDuration * RefTime.UNIT_PER_SECOND, FrameRate);
                                break;
                            case AssetType.AudioTransition:
                                duration = RefTime.DurationToFrameCount(AssetConfiguration.AudioTransitionDuration * RefTime.UNIT_PER_SECOND, FrameRate);
                                fadetype = id.EffectAsset.AudioFadeType;
                                break;
                            case AssetType.Filter:
                            case AssetType.FilterGroup:
                                duration = RefTime.DurationToFrameCount(AssetConfiguration.EffectDuration * RefTime.UNIT_PER_SECOND, FrameRate);
                                effectGuid = ef.NeeGuid;
                                break;
                            case AssetType.Video:
                            case AssetType.Audio:
                                // The marked range MarkOut minus MarkIn, in RefTime units, is
                                // converted to frames, so only the trimmed part of the clip sets
                                // the width.
                                duration = RefTime.DurationToFrameCount(ma.MarkOut - ma.MarkIn, FrameRate);
                                hasInnerAudio = ma.HasAudioStream;
                                type = id.Type == AssetType.Music ? AssetType.Audio : type;
                                break;
                            case AssetType.Image:
                                duration = RefTime.DurationToFrameCount(ma.Duration, FrameRate);
                                type = id.Type == AssetType.Photo ? AssetType.Image : type;
                                break;
                            default:
                                break;
                        }

                        // Zero-length entries are dropped and do not move startOffset forward.
                        if (duration > 0)
                        {
                            draggingItem = new DraggingItem
                            {
                                StartOffset = TimeLineConstant.ConvertTimeToUIWidth(zoomRatio, (long)startOffset),
                                Duration = TimeLineConstant.ConvertTimeToUIWidth(zoomRatio, (long)duration),
                                Type = type,
                                Text = name,
                                HasInnerAudio = hasInnerAudio,
                                Fadetype = fadetype,
                                EffectGuid = effectGuid,
                                OriginalType = originalType,
                            };

                            // Previews sit end to end: with lengths of 125 and 75 frames, the
                            // second starts at frame 125 and a third would start at 200, each
                            // converted to width when it is created.
                            startOffset = startOffset + duration;
                            duration = 0;
                            hasInnerAudio = false;

                            result.Add(draggingItem);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds real timeline items from the same payload, placed back to back in time. Returns
        /// null when no DragAssets format is present, but an empty list when the payload cast
        /// fails, so callers meet both results.
        /// </summary>
        public static List<VisualItem> GetVisualItemFromDataObject(IDataObject data)
        {
            List<VisualItem> results = new List<VisualItem>();
            long startTime = 0;
            if (data.GetDataPresent(typeof(DragAssets)))
            {
                DragAssets assets = data.GetData(typeof(DragAssets)) as DragAssets;
                if (assets != null)
                {
                    List<AssetId> assetList = new List<AssetId>();
                    foreach (AssetId assetID in assets.Assets)
                    {
                        IMediaAsset ma = assetID.MediaAsset;
                        if (ma != null && ma.IsSlideShow)
                        {
                            assetList.AddRange(ma.SlidesList);
                        }
                        else
                        {
                            assetList.Add(assetID);
                        }
                    }

                    // Ids that CreateVisualItemFromAssetID cannot build are skipped without moving
                    // startTime; each built item starts where the previous one ended.
                    foreach (AssetId assetID in assetList)
                    {
                        VisualItem item = CreateVisualItemFromAssetID(assetID);
                        if (item != null)
                        {
                            results.Add(item);
                            item.StartTime = startTime;
                            startTime += item.Duration;
                        }
                    }
                }
                return results;
            }
            return null;
        }

        /// <summary>
        /// Creates the VisualItem subtype for the id's exact type, starting at time 0; returns null
        /// for a null id, for a media type whose MediaAsset is null, and for any type without a
        /// case.
        /// </summary>
        public static VisualItem CreateVisualItemFromAssetID(AssetId assetID)
        {
            VisualItem item = null;
            if (assetID == null)
            {
                return item;
            }

            double FrameRate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;

            IEffectAsset ef;
            IMediaAsset ma;
            switch (assetID.Type)
            {
                case AssetType.Title:
                    {
                        ef = assetID.EffectAsset;
                        item = new TextItem(assetID, ef.NeeGuid, 0, RefTime.DurationToFrameCount(AssetConfiguration.TextDuration * RefTime.UNIT_PER_SECOND, FrameRate), FrameRate);
                        break;
                    }
                case AssetType.Transition:
                    {
                        item = new TransitionItem(assetID, 0, RefTime.DurationToFrameCount(AssetConfiguration.VideoTransitionDuration * RefTime.UNIT_PER_SECOND, FrameRate), FrameRate);
                        break;
                    }
                case AssetType.AudioTransition:
                    {
                        item = new TransitionItem(assetID, 0, RefTime.DurationToFrameCount(AssetConfiguration.AudioTransitionDuration * RefTime.UNIT_PER_SECOND, FrameRate), FrameRate);
                        break;
                    }
                case AssetType.Filter:
                    {
                        ef = assetID.EffectAsset;
                        item = new EffectItem(assetID, ef.NeeGuid, 0, RefTime.DurationToFrameCount(AssetConfiguration.EffectDuration * RefTime.UNIT_PER_SECOND, FrameRate), FrameRate);
                        break;
                    }
                case AssetType.FilterGroup:
                    {
                        ef = assetID.EffectAsset;
                        item = new EffectItem(assetID, ef.NeeGuid, 0, RefTime.DurationToFrameCount(AssetConfiguration.EffectDuration * RefTime.UNIT_PER_SECOND, FrameRate), FrameRate);
                        break;
                    }
                case AssetType.Video:
                    {
                        ma = assetID.MediaAsset;
                        if (ma == null)
                        {
                            break;
                        }
                        // The last two arguments come from MarkIn and from the distance between
                        // MarkOut and the end of the video stream, both in frames; Math.Max keeps
                        // the second at 0 or more when MarkOut lies past the stream's end.
                        item = new VideoItem(assetID, 0, FrameRate, RefTime.DurationToFrameCount(ma.MarkIn, FrameRate), Math.Max(0L, RefTime.DurationToFrameCount(ma.VideoStreamDuration - ma.MarkOut, FrameRate)));
                        ((SourceItem)item).Label = ma.Label2;
                        break;
                    }
                case AssetType.Audio:
                    {
                        ma = assetID.MediaAsset;
                        if (ma == null)
                        {
                            break;
                        }
                        // Same as the video case, but the tail is measured against the audio
                        // stream's duration.
                        item = new AudioItem(assetID, 0, FrameRate, RefTime.DurationToFrameCount(ma.MarkIn, FrameRate), Math.Max(0L, RefTime.DurationToFrameCount(ma.AudioStreamDuration - ma.MarkOut, FrameRate)));
                        ((SourceItem)item).Label = ma.Label2;
                        break;
                    }
                case AssetType.Image:
                    {

                        ma = assetID.MediaAsset;
                        if (ma != null)
                        {
                            // Images take their length from the asset's Duration instead of a
                            // marked range.
                            item = new ImageItem(assetID, 0, RefTime.DurationToFrameCount(ma.Duration, FrameRate), FrameRate);
                            if (assetID.Type == AssetType.Image)
                            {
                                ((SourceItem)item).Label = ma.Label2;
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
            return item;
        }
    }
}
