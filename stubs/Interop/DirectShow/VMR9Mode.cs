// Stand-in for the DirectShow VMR-9 rendering modes: the mode the players set on the renderer.
namespace SelleVan.Common.Interop
{
    public enum VMR9Mode
    {
        Windowless = 0x2,
        Renderless = 0x4,
    }
}
