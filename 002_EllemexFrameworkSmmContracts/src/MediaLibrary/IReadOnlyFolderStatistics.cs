/*
 * Read-only per-folder statistics: long media counts by kind, plus flags for playlist, slideshow
 * and edited-picture use.
 */
namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    public interface IReadOnlyFolderStatistics
    {
        long MediaCount { get; }

        long PictureCount { get; }

        long MusicCount { get; }

        long VideoCount { get; }

        bool IsUsedByPlaylist { get; }

        bool IsUsedBySlideshow { get; }

        bool HasEditedPictures { get; }
    }
}
