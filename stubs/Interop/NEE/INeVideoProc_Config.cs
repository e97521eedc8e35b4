// Stand-in for the editing engine video processor's output settings (NEE type library).
namespace NEE
{
    public struct INeVideoProc_Config
    {
        public INeVideoProc_Colorspace colorspace;
        public INeVideoProc_FrameStructure framestructure;
        public INeVideoProc_DeinterlaceMethod deinterlacemethod;
        public int width;
        public int height;
        public int par_w;
        public int par_h;
    }
}
