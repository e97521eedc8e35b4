namespace MITETOR.WebCommunity.Core.Interfaces
{
    public interface IStreamProvider
    {
        ITransferStream ConvertToStream(IMediaItem mediaItem);
    }
}
