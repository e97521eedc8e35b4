// Stand-in for the editing engine's IEffectManager: the effects of a text item.

namespace SelleVan.Editing
{
    public interface IEffectManager
    {
    }
}
