namespace MITETOR.WebCommunity.Core.Model.Data
{
    /// <summary>
    /// The kind of a media file; the names match the top-level MIME types (video/..., audio/...,
    /// image/...).
    /// </summary>
    public enum MediaType
    {
        Unknown,
        Any,
        Video,
        Audio,
        Image
    }
}
