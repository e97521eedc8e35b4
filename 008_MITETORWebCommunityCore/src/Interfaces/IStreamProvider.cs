namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Opens a media item's file as the stream an upload reads.
    /// </summary>
    public interface IStreamProvider
    {
        ITransferStream ConvertToStream(IMediaItem mediaItem);
    }
}
