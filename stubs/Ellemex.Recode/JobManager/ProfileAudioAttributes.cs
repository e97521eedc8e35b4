// Stand-in for the engine's audio part of a profile: format, channels, bit rate and sampling rate of the output audio.
using System.ComponentModel;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.JobManager
{
    public class ProfileAudioAttributes : INotifyPropertyChanged
    {
        public ProfileAudioAttributes()
        {
            AmpFactor = 1000;
            AudioFormatID = new ProfileAttribute<AudioEncoding>();
            AudioChannelID = new ProfileAttribute<AudioChannel>();
            AudioBitRateID = new ProfileAttribute<AudioBitRate>();
            AudioSamplingRateID = new ProfileAttribute<AudioSamplingRate>();
            AudioBitRateModeID = new ProfileAttribute<BitrateMode>();
            BitsPerSample = new ProfileAttribute<int?>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ProfileAttribute<AudioEncoding> AudioFormatID { get; set; }
        public ProfileAttribute<AudioChannel> AudioChannelID { get; set; }
        public ProfileAttribute<AudioBitRate> AudioBitRateID { get; set; }
        public ProfileAttribute<AudioSamplingRate> AudioSamplingRateID { get; set; }
        public ProfileAttribute<BitrateMode> AudioBitRateModeID { get; set; }
        public ProfileAttribute<int?> BitsPerSample { get; set; }

        /// <summary>Volume factor times 1000 (1000: unchanged).</summary>
        public int AmpFactor { get; set; }

        /// <summary>Audio quality times 1000.</summary>
        public int AudioQuality { get; set; }

        /// <summary>Compression level times 1000.</summary>
        public int CompressionLevel { get; set; }

        public void CopyFrom(ProfileAudioAttributes other)
        {
            if (other == null)
            {
                return;
            }
            AudioFormatID.CopyFrom(other.AudioFormatID);
            AudioChannelID.CopyFrom(other.AudioChannelID);
            AudioBitRateID.CopyFrom(other.AudioBitRateID);
            AudioSamplingRateID.CopyFrom(other.AudioSamplingRateID);
            AudioBitRateModeID.CopyFrom(other.AudioBitRateModeID);
            BitsPerSample.CopyFrom(other.BitsPerSample);
            AmpFactor = other.AmpFactor;
            AudioQuality = other.AudioQuality;
            CompressionLevel = other.CompressionLevel;
        }

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
