// Stand-in for the editing engine's IFXBase: an effect seen through its properties.

namespace SelleVan.Editing
{
    public interface IFXBase
    {
    }
}
