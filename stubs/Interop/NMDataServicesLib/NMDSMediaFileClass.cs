// Stand-in for the NMDataServices COM access to a media file: reads the file's general properties and streams with TagLibSharp.
namespace NMDataServicesLib
{
    using System;
    using System.IO;
    using NMCoFoundationLib;

    public class NMDSMediaFileClass : INMDSGetObjectMetaData2
    {
        private readonly string _path;

        public NMDSMediaFileClass(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The file's size and, where TagLibSharp reads the file, its duration and picture size
        /// and one container per video and audio stream; a file it can't read has no streams.
        /// The include set is not narrowed: the caller copies the properties it asked for.
        /// </summary>
        public INMCFMediaObjectMetaData GetObjectMetaData(uint flags, INMCFConstStringList includeSet)
        {
            var metaData = new NMCFMediaObjectMetaDataClass();
            metaData.General.Add("NMDS.MetaData.ObjectFileSize", new FileInfo(_path).Length);
            TagLib.Properties properties;
            try
            {
                using (TagLib.File file = TagLib.File.Create(_path))
                {
                    properties = file.Properties;
                }
            }
            catch (Exception e)
            {
                if (e is TagLib.UnsupportedFormatException || e is TagLib.CorruptFileException || e is IOException)
                {
                    return metaData;
                }
                throw;
            }
            if (properties == null)
            {
                return metaData;
            }

            double duration = properties.Duration.TotalMilliseconds;
            if (duration > 0)
            {
                metaData.General.Add("NMDS.MetaData.DurationPrecise", duration);
            }
            int width = Math.Max(properties.VideoWidth, properties.PhotoWidth);
            int height = Math.Max(properties.VideoHeight, properties.PhotoHeight);
            if (width > 0 && height > 0)
            {
                metaData.General.Add("NMDS.MetaData.Resolution", new[] { width, height });
                metaData.General.Add("NMDS.MetaData.AspectRatio", (double)width / height);
            }

            foreach (TagLib.ICodec codec in properties.Codecs)
            {
                var video = codec as TagLib.IVideoCodec;
                var audio = codec as TagLib.IAudioCodec;
                if (video == null && audio == null)
                {
                    continue;
                }
                NMCFPropertyContainerClass stream = metaData.AddStream();
                stream.Add("NMDS.MetaData.StreamType", video != null ? "VIDEO" : "AUDIO");
                stream.Add("NMDS.MetaData.StreamCodec", codec.Description);
                if (codec.Duration.TotalMilliseconds > 0 || duration > 0)
                {
                    stream.Add("NMDS.MetaData.DurationPrecise", codec.Duration.TotalMilliseconds > 0 ? codec.Duration.TotalMilliseconds : duration);
                }
                if (video != null)
                {
                    stream.Add("NMDS.MetaData.StreamResolution", new[] { video.VideoWidth, video.VideoHeight });
                    if (video.VideoHeight > 0)
                    {
                        stream.Add("NMDS.MetaData.StreamVideoAspectRatio", (double)video.VideoWidth / video.VideoHeight);
                    }
                }
                else
                {
                    stream.Add("NMDS.MetaData.NMTAcdLCP2.AudioFormat", codec.Description);
                    stream.Add("NMDS.MetaData.NMTAcdLCP2.ChannelNumber", audio.AudioChannels);
                    stream.Add("NMDS.MetaData.NMTAcdLCP2.SampleRate", audio.AudioSampleRate);
                    stream.Add("NMDS.MetaData.NMTAcdLCP2.BitRate", audio.AudioBitrate * 1000);
                }
            }
            return metaData;
        }
    }
}
