// Stand-in for the movie options' IMovieSetting: a movie's resolution, aspect ratio, frame rate and sampling rate.

using SelleVan.Common;

namespace SelleVan.MovieOption.Interface
{
    public interface IMovieSetting
    {
        VMDResolution Resolution { get; set; }

        VMDAspectRatio AspectRatio { get; set; }

        VMDFrameRate FrameRate { get; set; }

        VMDSamplingRate SamplingRate { get; set; }

        VMDAudioChannel AudioChannel { get; set; }

        bool IsSame(IMovieSetting other);
    }
}
