// Stand-in for the editing engine's timeline video format (NEE type library): size, aspect ratio, colour space, preview quality and frame duration.
namespace NEE
{
    public struct TLVideoFormat
    {
        public int Width;
        public int Height;
        public TLAspectRatio AspectRatio;
        public TLColorSpace Color;
        public int PreviewQuality;
        public long FrameDuration;
    }
}
