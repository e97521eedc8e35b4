// Stand-in for the asset library's FrameManager: takes the asked frame from the grabber (at once, on the caller's thread) and tells the frame how it went.

namespace SelleVan.AssetsManager.Frame
{
    public class FrameManager
    {
        private static readonly FrameManager _instance = new FrameManager();

        public static FrameManager Instance
        {
            get { return _instance; }
        }

        public void RetrieveFrame(FrameGrabber grabber, AssetFrame frame)
        {
            frame.Complete(grabber.GrabFrame(frame.Position, frame.ActualSize));
        }
    }
}
