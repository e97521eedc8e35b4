// Stand-in for the editing engine's intro/outro auto filler: finds the movie's first and last clips and puts the generated intro and outro pictures before and after them.

using System.Linq;
using SelleVan.Assets.Interface;

namespace SelleVan.Editing
{
    public static class IntroOutroAutoFillerHelper
    {
        /// <summary>
        /// The description that marks a generated intro or outro item.
        /// </summary>
        public const string AUTO_FILLER_TAG = "IntroOutroAutoFiller";

        /// <summary>
        /// True while the movie has no generated intro or outro.
        /// </summary>
        public static bool IsIntroOutroProxyEmpty(Timeline timeline)
        {
            return !timeline.ReadOnlyTracks.SelectMany(t => t.Items).Any(i => i.Description == AUTO_FILLER_TAG);
        }

        /// <summary>
        /// The first and last clips of the main video track (null when it is empty).
        /// </summary>
        public static void GetFirstAndLastItem(Timeline timeline, ref VisualItem first, ref VisualItem last)
        {
            VideoTrack track = timeline.MainVideoTrack;
            if (track == null || track.Items.Count == 0)
            {
                return;
            }
            first = track.Items.OrderBy(i => i.StartTime).First();
            last = track.Items.OrderBy(i => i.EndTime).Last();
        }

        public static AssetId GetAsset(Timeline timeline, string fileName)
        {
            return LibraryHelper.GetMediaAssetSwiftly(fileName);
        }

        /// <summary>
        /// The intro goes before the first clip (the clips move right), the outro after the last.
        /// </summary>
        public static void AddDefaultIntroOutroProxyItem(Timeline timeline, VisualItem item, bool isIntro)
        {
            VideoTrack track = timeline.MainVideoTrack;
            if (track == null)
            {
                return;
            }
            if (isIntro)
            {
                item.StartTime = 0;
                track.Insert(new System.Collections.Generic.List<VisualItem> { item }, 0, SelleVan.Common.TrackOperateMode.Insert);
            }
            else
            {
                item.StartTime = track.Duration;
                track.Insert(item, SelleVan.Common.TrackOperateMode.Normal);
            }
        }
    }
}
