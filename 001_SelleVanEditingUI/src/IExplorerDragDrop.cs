/*
 * Adds a supported asset type and a drop callback to IDragDrop.
 */
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    public interface IExplorerDragDrop : IDragDrop
    {
        void SetSupportedTypes(AssetType type);

        void OnDrop(PreAddedFilesArgs args);
    }
}
