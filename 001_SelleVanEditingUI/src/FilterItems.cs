/*
 * Two read-only flag sets: general media filters for last imported, used and favorite, and audio
 * filters that add sample music and my music.
 */
namespace SelleVan.EditingUI
{
    public interface IFilterItems
    {
        bool FilterLastImported { get; }
        bool FilterUsed { get; }
        bool FilterFavorite { get; }
    }
    public interface IAudioFilterItems
    {
        bool FilterAudioLastImported { get; }
        bool FilterAudioUsed { get; }
        bool FilterAudioFavorite { get; }
        bool FilterAudioSampleMusic { get; }
        bool FilterAudioMyMusic { get; }
    }
}
