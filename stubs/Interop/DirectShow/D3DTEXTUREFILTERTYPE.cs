// Stand-in for the Direct3D 9 texture filter types: the filter type the players pass when they draw frames.
namespace SelleVan.Common.Interop
{
    public enum D3DTEXTUREFILTERTYPE
    {
        D3DTEXF_NONE = 0,
    }
}
