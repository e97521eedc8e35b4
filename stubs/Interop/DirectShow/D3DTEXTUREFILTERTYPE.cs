// Stand-in for the Direct3D 9 texture filter types.
namespace SelleVan.Common.Interop
{
    public enum D3DTEXTUREFILTERTYPE
    {
        D3DTEXF_NONE = 0,
        D3DTEXF_POINT = 1,
        D3DTEXF_LINEAR = 2,
    }
}
