namespace SelleVan.EditingUI
{
    /// <summary>
    /// Drop of media library assets onto a movie view.
    /// </summary>
    public interface IAssetDragDrop : IDragDrop
    {
    }
}
