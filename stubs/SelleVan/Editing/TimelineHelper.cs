// Stand-in for the editing engine's TimelineHelper: makes the default fade transitions, copies an easy movie into the expert timeline, adds a file to a movie, and lets a lengthened clip overwrite what follows it.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public static class TimelineHelper
    {
        public static TransitionItem CreateFadeInTransition(double frameRate)
        {
            return CreateTransition(TransitionType.FadeIn, AudioFadeType.FadeIn, frameRate);
        }

        public static TransitionItem CreateFadeOutTransition(double frameRate)
        {
            return CreateTransition(TransitionType.FadeOut, AudioFadeType.FadeOut, frameRate);
        }

        public static TransitionItem CreateCrossFadeTransition(double frameRate)
        {
            return CreateTransition(TransitionType.CrossFade, AudioFadeType.CrossFade, frameRate);
        }

        /// <summary>
        /// A transition as long as the configured audio transition (seconds) at the frame rate.
        /// </summary>
        private static TransitionItem CreateTransition(TransitionType type, AudioFadeType fade, double frameRate)
        {
            TransitionItem transition = new TransitionItem();
            transition.TransitionType = type;
            transition.AudioFadeType = fade;
            transition.AssetType = AssetType.AudioTransition;
            transition.Duration = (long)Math.Round(AssetConfiguration.AudioTransitionDuration * frameRate);
            return transition;
        }

        /// <summary>
        /// The expert timeline gets a copy of each item of the easy movie, track by track: the video
        /// on the main video track and the video's audio on its audio track, the text on a video
        /// track added above them, the music and the narration on the expert movie's audio tracks.
        /// </summary>
        public static void ExpressToAdvancedTimeline(Timeline easyMovie, Timeline advancedMovie)
        {
            if (easyMovie == null || advancedMovie == null)
            {
                return;
            }
            List<VideoTrack> easyVideoTracks = easyMovie.ReadOnlyTracks.OfType<VideoTrack>().ToList();
            List<AudioTrack> easyAudioTracks = easyMovie.ReadOnlyTracks.OfType<AudioTrack>().ToList();
            List<AudioTrack> advancedAudioTracks = advancedMovie.ReadOnlyTracks.OfType<AudioTrack>().ToList();
            VideoTrack mainTrack = advancedMovie.MainVideoTrack;
            List<Track> sourceTracks = new List<Track>();
            List<Track> targetTracks = new List<Track>();
            if (easyVideoTracks.Count > 0 && mainTrack != null)
            {
                sourceTracks.Add(easyVideoTracks[0]);
                targetTracks.Add(mainTrack);
                if (easyAudioTracks.Count > 0 && mainTrack.AudioTrack != null)
                {
                    sourceTracks.Add(easyAudioTracks[0]);
                    targetTracks.Add(mainTrack.AudioTrack);
                }
            }
            if (easyVideoTracks.Count > 1 && easyVideoTracks[1].Items.Count > 0)
            {
                advancedMovie.AddTrack(true, true);
                sourceTracks.Add(easyVideoTracks[1]);
                targetTracks.Add(advancedMovie.ReadOnlyTracks.OfType<VideoTrack>().First());
            }
            for (int i = 1; i < easyAudioTracks.Count && i <= advancedAudioTracks.Count; i++)
            {
                sourceTracks.Add(easyAudioTracks[i]);
                targetTracks.Add(advancedAudioTracks[i - 1]);
            }
            // A copied clip gets copies of its transitions (one copy of a transition two clips share),
            // so the movies share none and a frame-rate change rescales each transition once.
            Dictionary<TransitionItem, TransitionItem> transitions = new Dictionary<TransitionItem, TransitionItem>();
            Dictionary<SourceItem, SourceItem> clips = new Dictionary<SourceItem, SourceItem>();
            for (int i = 0; i < sourceTracks.Count; i++)
            {
                foreach (VisualItem item in sourceTracks[i].Items.ToList())
                {
                    VisualItem copy = item.Clone();
                    SourceItem clip = copy as SourceItem;
                    if (clip != null)
                    {
                        clips[(SourceItem)item] = clip;
                        clip.FadeInTransition = CopyTransition(clip.FadeInTransition, transitions);
                        clip.FadeOutTransition = CopyTransition(clip.FadeOutTransition, transitions);
                    }
                    targetTracks[i].Insert(copy, TrackOperateMode.Overwrite);
                }
            }
            // A copied cross transition joins the copies of the clips it joined.
            foreach (KeyValuePair<TransitionItem, TransitionItem> pair in transitions)
            {
                if (pair.Key.CrossItem != null && clips.ContainsKey(pair.Key.CrossItem))
                {
                    pair.Value.CrossItem = clips[pair.Key.CrossItem];
                }
            }
        }

        private static TransitionItem CopyTransition(TransitionItem transition, Dictionary<TransitionItem, TransitionItem> copies)
        {
            if (transition != null && !copies.ContainsKey(transition))
            {
                copies.Add(transition, (TransitionItem)transition.Clone());
            }
            return transition == null ? null : copies[transition];
        }

        /// <summary>
        /// Puts the file at the end of the movie's first video track; false when the file is missing
        /// or the movie has no video track.
        /// </summary>
        public static bool AddVideoToTimeline(Timeline movie, string filePath)
        {
            if (movie == null || !File.Exists(filePath))
            {
                return false;
            }
            Track track = movie.ReadOnlyTracks.OfType<VideoTrack>().FirstOrDefault();
            if (track == null)
            {
                return false;
            }
            VideoItem item = new VideoItem();
            item.AssetID = AssetId.FromFile(filePath);
            item.AssetType = item.AssetID.Type;
            item.Name = Path.GetFileName(filePath);
            item.StartTime = track.Items.Count == 0 ? 0 : track.Items.Max(i => i.EndTime);
            track.Insert(item, TrackOperateMode.Overwrite);
            return true;
        }

        /// <summary>
        /// The media files a project stream names; the project format is read by the engine, which
        /// is not part of this build, so none are found.
        /// </summary>
        public static IList<string> GetFileNamesFromNeeStream(string neeStream)
        {
            return new List<string>();
        }

        /// <summary>
        /// True when the clip the speed effect is on, as lengthened, reaches into picture-in-picture
        /// items of other tracks.
        /// </summary>
        public static bool IsOverwriteToPip(EffectItem effect)
        {
            VisualItem clip = effect == null ? null : effect.Parent as VisualItem;
            Track track = clip == null ? null : clip.Parent as Track;
            Timeline movie = track == null ? null : track.Parent as Timeline;
            if (movie == null)
            {
                return false;
            }
            return movie.ReadOnlyTracks.Where(t => t != track).SelectMany(t => t.Items)
                .Any(i => (i.GroupType == ItemGroupType.PiP || i.GroupType == ItemGroupType.Pip) && i.StartTime < clip.EndTime && i.EndTime > clip.StartTime);
        }

        /// <summary>
        /// The lengthened clip overwrites the items after it on its track: items it now covers are
        /// removed, an item it partly covers starts where the clip ends.
        /// </summary>
        public static void Overwrite(EffectItem effect)
        {
            VisualItem clip = effect == null ? null : effect.Parent as VisualItem;
            Track track = clip == null ? null : clip.Parent as Track;
            if (track == null)
            {
                return;
            }
            foreach (VisualItem item in track.Items.Where(i => i != clip && i.StartTime >= clip.StartTime && i.StartTime < clip.EndTime).ToList())
            {
                if (item.EndTime <= clip.EndTime)
                {
                    track.Remove(item, TrackOperateMode.Overwrite);
                }
                else
                {
                    long cut = clip.EndTime - item.StartTime;
                    item.LeftOffset += cut;
                    item.StartTime = clip.EndTime;
                    item.Duration -= cut;
                }
            }
        }
    
        /// <summary>
        /// Frames to 100-ns units at the given frame rate (the pre-trim players work in time, the views in frames).
        /// </summary>
        public static long FrameCountToDuration(long frameCount, double frameRate)
        {
            return SelleVan.Common.RefTime.FrameCountToDuration(frameCount, frameRate);
        }

        public static long DurationToFrameCount(long duration, double frameRate)
        {
            return SelleVan.Common.RefTime.DurationToFrameCount(duration, frameRate);
        }
    }
}
