// Stand-in for the DirectShow VMR aspect ratio modes: the mode the players set on the renderer.
namespace SelleVan.Common.Interop
{
    public enum VMRAspectRatioMode
    {
        LetterBox = 1,
    }
}
