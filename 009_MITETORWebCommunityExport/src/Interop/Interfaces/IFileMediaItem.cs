/*
 * Exposed to COM so the host fills in one per file: name, title, description, a thumbnail as a COM
 * stream, a duration and whether transcoding is needed.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace MITETOR.WebCommunity.Export.Interop.Interfaces
{
    /// <summary>
    /// A file the host hands over for upload.
    /// </summary>
    [Guid("c69f0726-e3d1-41a8-b394-6fbf36bd7c2d")]
    [ComVisible(true)]
    public interface IFileMediaItem
    {
        string FileName { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        IStream Thumbnail { get; set; }
        long Duration { get; set; }
        bool NeedsTranscoding { get; set; }
    }
}
