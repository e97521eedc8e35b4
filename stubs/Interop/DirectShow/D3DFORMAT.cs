// Stand-in for the Direct3D 9 D3DFORMAT enumeration: the surface format the players use, by its native number.
namespace SelleVan.Common.Interop
{
    public enum D3DFORMAT
    {
        D3DFMT_X8R8G8B8 = 22,
    }
}
