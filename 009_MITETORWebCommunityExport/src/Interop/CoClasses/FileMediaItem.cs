/*
 * Describes one file a COM client hands in for export: its name, title, description, optional
 * thumbnail stream, duration and whether it still needs transcoding.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using MITETOR.WebCommunity.Export.Interop.Interfaces;

namespace MITETOR.WebCommunity.Export.Interop.CoClasses
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("f11dbf05-797d-41fd-8a65-b412927c7175")]
    [ComVisible(true)]
    public class FileMediaItem : IFileMediaItem
    {
        /// <summary>
        /// The public parameterless constructor lets COM clients create the object and fill in the
        /// properties afterwards; NeedsTranscoding then starts false, the bool default.
        /// </summary>
        public FileMediaItem()
        {
        }

        public FileMediaItem(string fileName,
            string title,
            string description,
            IStream thumbnail,
            long duration)
        {
            FileName = fileName;
            Title = title;
            Description = description;
            Thumbnail = thumbnail;
            Duration = duration;
            NeedsTranscoding = false;
        }

        public string FileName { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public IStream Thumbnail { get; set; }
        public long Duration { get; set; }
        public bool NeedsTranscoding { get; set; }
    }
}
