// Stand-in for the movie options' MovieSetting: a movie's name, resolution, aspect ratio, frame rate and sampling rate, kept as set and copied.

using SelleVan.Common;

namespace SelleVan.MovieOption.Interface
{
    public class MovieSetting : IMovieSetting
    {
        public MovieSetting()
        {
        }

        public MovieSetting(IMovieSetting other)
        {
            if (other != null)
            {
                Resolution = other.Resolution;
                AspectRatio = other.AspectRatio;
                FrameRate = other.FrameRate;
                SamplingRate = other.SamplingRate;
                AudioChannel = other.AudioChannel;
                MovieSetting setting = other as MovieSetting;
                if (setting != null)
                {
                    MovieName = setting.MovieName;
                }
            }
        }

        public string MovieName { get; set; }

        public VMDResolution Resolution { get; set; }

        public VMDAspectRatio AspectRatio { get; set; }

        public VMDFrameRate FrameRate { get; set; }

        public VMDSamplingRate SamplingRate { get; set; }

        public VMDAudioChannel AudioChannel { get; set; }

        public bool IsSame(IMovieSetting other)
        {
            return other != null
                && Resolution.Equals(other.Resolution)
                && AspectRatio.Equals(other.AspectRatio)
                && FrameRate.Equals(other.FrameRate)
                && SamplingRate.Equals(other.SamplingRate);
        }
    }
}
