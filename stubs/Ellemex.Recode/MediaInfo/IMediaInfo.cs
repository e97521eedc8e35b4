// Stand-in for the engine's media information: what is known about an imported medium.
namespace Ellemex.Recode.MediaInfo
{
    public interface IMediaInfo
    {
        /// <summary>Number of audio channels of the medium.</summary>
        int AudioChannels { get; }
    }
}
