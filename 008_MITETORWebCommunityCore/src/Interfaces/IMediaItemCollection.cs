namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// A collection of media items of type T that is also their source.
    /// </summary>
    public interface IMediaItemCollection<T> : IMediaItemSource where T : IMediaItem
    {
    }
}
