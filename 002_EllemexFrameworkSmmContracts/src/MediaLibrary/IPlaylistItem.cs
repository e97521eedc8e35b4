namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    /// <summary>
    /// A media item with a position in a playlist. A position of 0 means the item is not in a
    /// playlist.
    /// </summary>
    public interface IPlaylistItem : IMediaItem, IMediaItemBase
    {
        /// <summary>
        ///   returns the position of the media item in a playlist. If the media item is not part of a playlist
        ///   0 is returned.
        /// </summary>
        int Position { get; set; }
    }
}
