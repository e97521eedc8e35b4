using System.Windows.Media.Imaging;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// A file to upload, with what is known about it and the state it has reached.
    /// </summary>
    public interface IMediaItem
    {
        string Id { get; }
        string Title { get; set; }
        string Description { get; set; }
        string URI { get; }
        string MimeType { get; }
        long Size { get; }
        long Duration { get; }
        bool NeedsTranscoding { get; set; }
        ResultType Result { get; set; }
        string ErrorDescription { get; set; }
        BitmapFrame Thumbnail { get; }
    }
}
