/*
 * Read-only preview data for one asset: display strings, reference count, thumbnail frame source,
 * media type, start and stop as longs, a source-exists flag and the asset itself.
 */
namespace SelleVan.EditingUI
{
    public interface IAssetPreviewer
    {
        string Name { get; }
        string FullName { get; }
        string Duration { get; }
        string FormatDescription { get; }
        int ReferenceCount { get; }
        SelleVan.Assets.Interface.FrameSource PreviewThumbnail { get; }

        SelleVan.AssetsManager.MediaTypes MediaType { get; }

        long Start { get; }

        long Stop { get; }

        bool IsSourceFileExist { get; }

        SelleVan.AssetsManager.Asset Asset { get; }
    }
}
