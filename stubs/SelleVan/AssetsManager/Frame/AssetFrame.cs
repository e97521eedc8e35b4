// Stand-in for the asset library's AssetFrame: one thumbnail frame asked of a FrameManager; it reports RetrieveCompleted (FrameSource set) or RetrieveFailed.

using System;
using System.Drawing;
using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager.Frame
{
    public class AssetFrame
    {
        public AssetFrame(long position, Size requestSize, Size actualSize)
        {
            Position = position;
            ActualSize = actualSize;
        }

        public long Position { get; private set; }

        public Size ActualSize { get; private set; }

        public FrameSource FrameSource { get; private set; }

        public event EventHandler RetrieveCompleted;

        public event EventHandler RetrieveFailed;

        internal void Complete(FrameSource frameSource)
        {
            FrameSource = frameSource;
            EventHandler handler = frameSource != null ? RetrieveCompleted : RetrieveFailed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
