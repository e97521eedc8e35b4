/*
 * Holds two unrelated groups. The first is plain property bags for the media interfaces: video,
 * audio and image stream descriptions, plus one MediaFile class that serves as a media file, an
 * audio file and a slideshow file at once. The second is UserDataConfig, the per-user XML file
 * that keeps the analytics client id and the last collection time. AppSolution caches one loaded
 * instance, and Load, ReLoad, Reset and Save read or rewrite the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SelleVan.Common
{

    #region IMediaStream
    /// <summary>
    /// Fields only, with no checks; each value is whatever the creator assigns.
    /// </summary>
    class VideoStream : IVideoStream
    {
        private int streamIndex;

        public int StreamIndex
        {
            get { return streamIndex; }
            set { streamIndex = value; }
        }

        private VMDDuration duration;

        public VMDDuration Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        private VMDResolution resolution;

        public VMDResolution Resolution
        {
            get { return resolution; }
            set { resolution = value; }
        }

        private VMDStreamFormat streamFormat;

        public VMDStreamFormat StreamFormat
        {
            get { return streamFormat; }
            set { streamFormat = value; }
        }

        private VMDFrameRate frameRate;

        public VMDFrameRate FrameRate
        {
            get { return frameRate; }
            set { frameRate = value; }
        }

        private VMDAspectRatio aspectRatio;

        public VMDAspectRatio AspectRatio
        {
            get { return aspectRatio; }
            set { aspectRatio = value; }
        }

        private VMDFrameStruct frameStruct;

        public VMDFrameStruct FrameStruct
        {
            get { return frameStruct; }
            set { frameStruct = value; }
        }

        private VMDBitrate bitRate;

        public VMDBitrate BitRate
        {
            get { return bitRate; }
            set { bitRate = value; }
        }
    }

    class AudioStream : IAudioStream
    {
        private int streamIndex;

        public int StreamIndex
        {
            get { return streamIndex; }
            set { streamIndex = value; }
        }

        private VMDDuration duration;

        public VMDDuration Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        private VMDStreamFormat streamFormat;

        public VMDStreamFormat StreamFormat
        {
            get { return streamFormat; }
            set { streamFormat = value; }
        }

        private VMDSamplingRate samplingRate;

        public VMDSamplingRate SamplingRate
        {
            get { return samplingRate; }
            set { samplingRate = value; }
        }

        private VMDAudioChannel audioChannel;

        public VMDAudioChannel AudioChannel
        {
            get { return audioChannel; }
            set { audioChannel = value; }
        }

        private VMDBitrate bitRate;

        public VMDBitrate BitRate
        {
            get { return bitRate; }
            set { bitRate = value; }
        }
    }


    class ImageStream : IImageStream
    {
        private int streamIndex;

        public int StreamIndex
        {
            get { return streamIndex; }
            set { streamIndex = value; }
        }

        private VMDResolution resolution;

        public VMDResolution Resolution
        {
            get { return resolution; }
            set { resolution = value; }
        }

        private VMDColorDepth colorDepth;

        public VMDColorDepth ColorDepth
        {
            get { return colorDepth; }
            set { colorDepth = value; }
        }

        private VMDStreamFormat streamFormat;

        public VMDStreamFormat StreamFormat
        {
            get { return streamFormat; }
            set { streamFormat = value; }
        }

        private VMDOrientation orientation;

        public VMDOrientation Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
    }

    #endregion
    #region IMediaFile
    /// <summary>
    /// One object backs three interfaces, so slides, tag text and the stream list are all set on
    /// the same instance. Members that a given kind of file does not use stay null.
    /// </summary>
    class MediaFile : IMediaFile, IAudioFile, ISlideShowFile
    {
        private string filePath;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private VMDMimeType mimeType;

        public VMDMimeType MimeType
        {
            get { return mimeType; }
            set { mimeType = value; }
        }

        private string artist;

        public string Artist
        {
            get { return artist; }
            set { artist = value; }
        }

        private string album;

        public string Album
        {
            get { return album; }
            set { album = value; }
        }

        private string genre;

        public string Genre
        {
            get { return genre; }
            set { genre = value; }
        }

        private IEnumerable<SlideshowSegment> slideArray;

        public IEnumerable<SlideshowSegment> SlideArray
        {
            get { return slideArray; }
            set { slideArray = value; }
        }

        private IEnumerable<IMediaStream> mediaSteams;

        public IEnumerable<IMediaStream> MediaSteams
        {
            get { return mediaSteams; }
            set { mediaSteams = value; }
        }
    }
    #endregion
    #region UserDataConfig

    /// <summary>
    /// Saved by XmlSerializer through its public fields, so renaming a field changes its element
    /// name in the file. Older files then lose that value on load.
    /// </summary>
    public class ProjectUserData
    {
        /// <summary>
        /// MinValue marks that no collection time was recorded; Reset sets it to local now.
        /// </summary>
        public DateTime LastDataCollectTime = DateTime.MinValue;
        /// <summary>
        /// Empty until GetClientId generates a GUID.
        /// </summary>
        public string ClientId = string.Empty;
    }

    public class UserDataConfig
    {
        /// <summary>
        /// Static, so writes from every instance in the process are serialized.
        /// </summary>
        private static object saveLock = new object();
        /// <summary>
        /// Computed once, when the type is initialized, from the application data folder.
        /// </summary>
        private static string configFilePath = AppData.AppDataFolder + @"\UserData.config";
        internal static UserDataConfig Load()
        {
            try
            {
                UserDataConfig userDataConfig;
                // A missing file gets a default config, which Save writes only if data collection
                // is allowed.
                if (File.Exists(configFilePath))
                {
                    using (FileStream stream = new FileStream(configFilePath, FileMode.Open))
                    {

                        stream.Seek(0, SeekOrigin.Begin);
                        XmlSerializer ser = new XmlSerializer(typeof(UserDataConfig));
                        userDataConfig = ser.Deserialize(stream) as UserDataConfig;
                        stream.Close();
                    }
                }
                else
                {
                    userDataConfig = new UserDataConfig();
                    userDataConfig.Save();
                }

                return userDataConfig;
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
            // Any read or parse error, including a corrupt file, yields fresh defaults. The bad
            // file stays as it is until the next successful Save.
            return new UserDataConfig();
        }

        public ProjectUserData UserData = new ProjectUserData();

        /// <summary>
        /// Replaces only UserData, so this instance, which AppSolution caches, stays the one
        /// callers hold. References to the old ProjectUserData see no update.
        /// </summary>
        public void ReLoad()
        {
            var userDataConfig = UserDataConfig.Load();

            UserData = userDataConfig.UserData;
        }

        public void Reset()
        {
            // Stamps local time; the change is kept in memory even when Save writes nothing.
            UserData.LastDataCollectTime = DateTime.Now;
            Save();
        }

        public void Save()
        {
            try
            {
                // When collection is not allowed nothing is written. The first read of
                // CanCollectData also fixes this answer for the rest of the run.
                if (!GAnalyticsHelper.Instance.CanCollectData)
                    return;

                lock (saveLock)
                {
                    // Serializing into memory first means a serializer error is thrown before the
                    // file is opened, so a failed save does not truncate the old file.
                    using (MemoryStream stream = new MemoryStream())
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(UserDataConfig));
                        ser.Serialize(stream, this);
                        stream.Seek(0, SeekOrigin.Begin);
                        // FileMode.Create truncates an existing file or makes a new one.
                        using (FileStream fileStream = new FileStream(configFilePath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            fileStream.Write(stream.ToArray(), 0, (int)stream.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }
    }
    #endregion
}
