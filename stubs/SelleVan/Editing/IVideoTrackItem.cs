// Stand-in for the editing engine's IVideoTrackItem: an item of a video track seen through its frames (first, last and a row of frames for the thumbnails).

using System.Collections.ObjectModel;
using SelleVan.Assets.Interface;

namespace SelleVan.Editing
{
    public interface IVideoTrackItem
    {
        FrameSource FirstFrame { get; }

        FrameSource LastFrame { get; }

        ObservableCollection<FrameSource> SerialFrames { get; }

        /// <summary>
        /// Makes the first frame at the size (pixels).
        /// </summary>
        void LoadFirstFrame(int width, int height);
    }
}
