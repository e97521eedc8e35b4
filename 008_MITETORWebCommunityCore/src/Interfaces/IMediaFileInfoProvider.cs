namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Reads the MIME type and length of the file it is pointed at.
    /// </summary>
    public interface IMediaFileInfoProvider
    {
        void PointToFile(string filename);
        string GetMimeTypeFromCoreComponents();
        long Length { get; }
        void Reset();
    }
}
