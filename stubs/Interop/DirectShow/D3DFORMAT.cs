// Stand-in for the Direct3D 9 D3DFORMAT enumeration: the surface formats by their native numbers.
namespace SelleVan.Common.Interop
{
    public enum D3DFORMAT
    {
        D3DFMT_UNKNOWN = 0,
        D3DFMT_R8G8B8 = 20,
        D3DFMT_A8R8G8B8 = 21,
        D3DFMT_X8R8G8B8 = 22,
        D3DFMT_R5G6B5 = 23,
        D3DFMT_X1R5G5B5 = 24,
    }
}
