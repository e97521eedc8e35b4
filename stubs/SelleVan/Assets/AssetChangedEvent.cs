// Stand-in for the asset library's AssetChangedEvent: raised when a media asset's file came back or changed.

using SelleVan.Common;

namespace SelleVan.Assets.Interface
{
    public class AssetChangedEvent : CompositeWpfEvent<AssetChangedEventArgs>
    {
    }
}
