// Stand-in for the asset library's AssetDeleteEvent: raised when assets leave a library or their files vanish.

using SelleVan.Common;

namespace SelleVan.Assets.Interface
{
    public class AssetDeleteEvent : CompositeWpfEvent<AssetDeleteEventArgs>
    {
    }
}
