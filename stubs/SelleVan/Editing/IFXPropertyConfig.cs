// Stand-in for the editing engine's IFXPropertyConfig: the configuration of an effect property.

namespace SelleVan.Editing
{
    public interface IFXPropertyConfig
    {
    }
}
