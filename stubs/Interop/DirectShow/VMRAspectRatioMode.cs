// Stand-in for the DirectShow VMR aspect ratio modes.
namespace SelleVan.Common.Interop
{
    public enum VMRAspectRatioMode
    {
        None = 0,
        LetterBox = 1,
    }
}
