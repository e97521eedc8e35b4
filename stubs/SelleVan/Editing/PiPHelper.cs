// Stand-in for the editing engine's PiPHelper: picture-in-picture and black-bar helpers over the timeline.
// The PiP template engine and the effect library are not installed: a template gives an empty slot a layer and the effect assets are plain
// assets named by their EffectGuids; placing items, scale-and-fit values and the title that goes with a clip are done here.

using System;
using System.Collections.Generic;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public static class PiPHelper
    {
        /// <summary>
        /// Scale that makes the clip fill the frame of the given resolution (1 when the clip has
        /// the frame's shape or its shape is unknown).
        /// </summary>
        public static double GetCalcScaleAndFitValues(VisualItem item, VMDResolution resolution, VMDAspectRatio aspectRatio)
        {
            IMediaAsset media = item != null && item.AssetID != null ? item.AssetID.MediaAsset : null;
            if (media == null || media.Resolution.Height == 0 || resolution.Height == 0)
            {
                return 1.0;
            }
            double clip = (double)media.Resolution.Width / media.Resolution.Height;
            double frame = (double)resolution.Width / resolution.Height;
            return clip > frame ? clip / frame : frame / clip;
        }

        public static void SetCalcScaleAndFitValues(SourceItem item, double value)
        {
        }

        public static EffectAsset GetPillarBoxEffectAsset()
        {
            return CreateEffectAsset(EffectGuids.PillarBoxFiller, "PillarBoxFiller");
        }

        public static EffectAsset GetMotionBlurEffectAsset()
        {
            return CreateEffectAsset(EffectGuids.VideoMotionTracker, "MotionBlur");
        }

        /// <summary>
        /// The items of a PiP template by layer: an empty slot on each of the template's layers for
        /// a clip to be dropped into, of the template's length at the movie's frame rate, from 0
        /// (ApplyPiPToTimeline moves them to their start). A template the PiP category does not hold
        /// gives none.
        /// </summary>
        public static IDictionary<int, IList<VisualItem>> ParsePIPWizard(string templatePath, string backgroundPath, long gapDuration, long startTime, Timeline timeline)
        {
            Dictionary<int, IList<VisualItem>> layers = new Dictionary<int, IList<VisualItem>>();
            SelleVan.Editing.Interface.IEditItem movie = EditingSolution.Manager.CurrentItem;
            PictureInPictureAsset template = CategoryManager.Instance.GetCategory(CategoryType.PIPTemplate).ReadOnlyGroups
                .SelectMany(group => group.ReadOnlyAssets).OfType<PictureInPictureAsset>()
                .FirstOrDefault(asset => asset.TemplateUri.LocalPath == templatePath);
            if (template == null || movie == null || movie.Setting == null)
            {
                return layers;
            }
            double frameRate = movie.Setting.FrameRate.DoubleValue;
            for (int layer = 0; layer < template.LayerCount; layer++)
            {
                PlaceholderItem slot = new PlaceholderItem { AssetType = AssetType.Video, FrameRate = frameRate };
                slot.Duration = (long)Math.Round(template.DefaultDurationInSecond * frameRate);
                layers[layer] = new List<VisualItem> { slot };
            }
            return layers;
        }

        /// <summary>
        /// The layers that remove the black bars of a clip: the clip itself on layer 0 and the
        /// motion blur effect (when given) over it, both at the clip's place.
        /// </summary>
        public static IDictionary<int, IList<VisualItem>> GetRidBlackBarsItems(VisualItem model, string backgroundPath, long startTime, Timeline timeline,
            VisualItem motionBlurItem, VMDResolution resolution, VMDAspectRatio aspectRatio)
        {
            Dictionary<int, IList<VisualItem>> layers = new Dictionary<int, IList<VisualItem>>();
            if (model == null)
            {
                return layers;
            }
            VisualItem clip = model.Clone();
            clip.StartTime = 0;
            layers[0] = new List<VisualItem> { clip };
            if (motionBlurItem != null)
            {
                motionBlurItem.StartTime = 0;
                motionBlurItem.Duration = model.Duration;
                layers[1] = new List<VisualItem> { motionBlurItem };
            }
            return layers;
        }

        public static void ApplyPiPToTimeline(Timeline timeline, IDictionary<int, IList<VisualItem>> layers, string backgroundPath, string thumbnailPath,
            long gapDuration, long startTime, TrackOperateMode mode)
        {
            ApplyPiPToTimeline(timeline, layers, thumbnailPath, backgroundPath, gapDuration, startTime, mode, null, false, default(LabelType));
        }

        /// <summary>
        /// Puts each layer's items on the video track of that index (created when missing), moved to
        /// start at startTime.
        /// </summary>
        public static void ApplyPiPToTimeline(Timeline timeline, IDictionary<int, IList<VisualItem>> layers, string thumbnailPath, string backgroundPath,
            long duration, long startTime, TrackOperateMode mode, string name, bool keepLabel, LabelType label)
        {
            if (timeline == null || layers == null)
            {
                return;
            }
            foreach (KeyValuePair<int, IList<VisualItem>> layer in layers.OrderBy(pair => pair.Key))
            {
                VideoTrack track = GetVideoTrack(timeline, layer.Key);
                foreach (VisualItem item in layer.Value)
                {
                    item.StartTime += startTime;
                    if (name != null)
                    {
                        item.Name = name;
                    }
                    SourceItem source = item as SourceItem;
                    if (keepLabel && source != null)
                    {
                        source.Label = label;
                    }
                }
                track.Insert(layer.Value, -1, mode);
            }
        }

        /// <summary>
        /// The title on the subtitle or title tracks that lies over the clip, if any.
        /// </summary>
        public static TextItem GetTextItemFromTimeline(Timeline timeline, VisualItem model)
        {
            if (timeline == null || model == null)
            {
                return null;
            }
            foreach (Track track in timeline.Tracks)
            {
                foreach (VisualItem item in track.Items)
                {
                    TextItem text = item as TextItem;
                    if (text != null && text.StartTime >= model.StartTime && text.StartTime < model.EndTime)
                    {
                        return text;
                    }
                }
            }
            return null;
        }

        public static void DeleteTextItemFromEasyModeTimeline(Timeline timeline, VisualItem model)
        {
            TextItem text = GetTextItemFromTimeline(timeline, model);
            Track track = text != null ? text.Parent as Track : null;
            if (track != null)
            {
                track.Remove(text, TrackOperateMode.Normal);
            }
        }

        public static void InsertTextItemToTimeline(Timeline timeline, TextItem textItem)
        {
            if (timeline == null || textItem == null)
            {
                return;
            }
            Track track = timeline.Tracks.FirstOrDefault(t => t.Type == TrackType.Title || t.Type == TrackType.Subtitle);
            if (track == null)
            {
                track = new Track { Type = TrackType.Title };
                timeline.AddTrack(track);
            }
            track.Insert(textItem, TrackOperateMode.Overlap);
        }

        private static VideoTrack GetVideoTrack(Timeline timeline, int index)
        {
            List<VideoTrack> videoTracks = timeline.Tracks.OfType<VideoTrack>().ToList();
            while (videoTracks.Count <= index)
            {
                VideoTrack added = new VideoTrack { Type = TrackType.Video };
                timeline.AddTrack(added);
                videoTracks.Add(added);
            }
            return videoTracks[index];
        }

        private static EffectAsset CreateEffectAsset(Guid effectGuid, string name)
        {
            EffectAsset asset = new EffectAsset();
            asset.AssetID = new AssetId(effectGuid, AssetType.Asset_Effect_Video, null);
            asset.Name = name;
            return asset;
        }
    }
}
