/*
 * Represents one media file as a tree: the root source, one stream container per child of the
 * transcoder's root configurator, and video, audio and subtitle stream items under each container.
 * Create reads the file metadata and thumbnail, runs the private constructor, and then optionally
 * applies a FileAnalysis. Create returns null when there is no metadata, there are no streams, or
 * construction throws. After construction, callers push encoder profiles onto titles, refresh the
 * estimated size and target duration, and toggle audio-only mode. Audio-only mode writes into
 * every descendant configurator's options and changes Enabled on non-audio, non-subtitle items.
 */
namespace Ellemex.Recode.Encoding
{
    using NMTTranscoderLib;
    using Ellemex.Framework.SmmBasics;
    using Ellemex.Framework.SmmContracts;
    using Ellemex.Recode.CommonContracts;
    using Ellemex.Recode.CommonContracts.Encoding;
    using Ellemex.Recode.Encoding.PTT;
    using Ellemex.Recode.Encoding.PTT.Helpers;
    using Ellemex.Recode.Encoding.PTT.MediaSource;
    using Ellemex.Recode.Helper;
    using Ellemex.Recode.Resources;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;

    public class PttFileMediaSource : PttFileItem, IMediaSource, IMediaItem, IItem, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Titles get the ids "Title0", "Title1" and so on, in configurator child order.
        /// </summary>
        public static readonly string RootTitleName = "Title";

        /// <summary>
        /// Backing field for CompressedSize; writes go through UpdateNotifyableProperty so
        /// listeners are notified.
        /// </summary>
        private long _compressedSize;

        private bool _isAudioOnly;

        public bool IsInterlaced
        {
            get;
            private set;
        }

        public bool IsTelecined
        {
            get;
            private set;
        }

        public bool IsTopFieldFirst
        {
            get;
            private set;
        }

        public CropRect CropRectangle
        {
            get;
            private set;
        }

        /// <summary>
        /// Every exception from the constructor is caught and gives null, including a missing file
        /// and an unsupported video codec in any stream. analysis may be null, in which case the
        /// interlacing and crop properties keep their defaults.
        /// </summary>
        public static PttFileMediaSource Create(INMTranscoder transcoder, string path, FileAnalysis analysis = null)
        {
            PttFileMediaSource source = null;
            System.Drawing.Bitmap bitmap;
            IObjectMetadata fileMetaDataAndThumbnail = MetadataHelper.GetFileMetaDataAndThumbnail(path, MetadataHelper.PropertySets.All, out bitmap);
            if (fileMetaDataAndThumbnail != null && (fileMetaDataAndThumbnail.StreamCount > 0))
            {
                try
                {
                        source = new PttFileMediaSource(fileMetaDataAndThumbnail, transcoder, path, bitmap);

                        if (source != null && analysis != null)
                        {
                            source.SetAnalysis(analysis);
                        }
                }
                catch (System.Exception)
                {
                }
            }
            return source;
        }
        /// <summary>
        /// A null analysis is ignored. Otherwise every PttFileVideoStream descendant gets its
        /// ScanType replaced from IsInterlaced, which overrides the value set at construction.
        /// Chapters go to the first child only, and only if it is a PttItem.
        /// </summary>
        public void SetAnalysis(FileAnalysis analysis)
        {
            if (analysis != null)
            {
                this.IsInterlaced = analysis.IsInterlaced;
                this.IsTelecined = analysis.IsTelecined;
                this.IsTopFieldFirst = analysis.IsTopFieldFirst;
                this.CropRectangle = analysis.CropRectangle;
                foreach (PttFileVideoStream stream in this.Descendants().Where<IItem>(s => s is PttFileVideoStream).Select<IItem, PttFileVideoStream>(s => s as PttFileVideoStream))
                {
                    stream.ScanType = this.IsInterlaced ? VideoScanType.Interlaced : VideoScanType.Progressive;
                }
                PttItem item = this.FirstChild as PttItem;
                if (item != null)
                {
                    item.SetChapters(analysis.Chapters);
                }
            }
        }

        /// <summary>
        /// The root item is built from stream 0's metadata and the root configurator, with id
        /// "Root" and no parent or previous item. RetrievedMetaData and SourcePath must be set
        /// before AddTitles, because AddChildren reads the metadata and video streams read
        /// SourcePath through their parent chain.
        /// </summary>
        private PttFileMediaSource(IObjectMetadata metaData, INMTranscoder transcoder, string path, System.Drawing.Bitmap thumbnail)
            : base(metaData.GetStreamMetadata(0), transcoder.GetRootItemConfigurator(), null, null, "Root")
        {
            this.RetrievedMetaData = metaData;
            this.Transcoder = transcoder;
            this.Thumbnail = thumbnail;
            this.Uri = new Uri(path);
            this.SourcePath = path;
            this.Size = new FileInfo(path).Length;
            this.AddTitles(this, base.PttConfigurator);
            // MainTitle is null if MediaTitles(false) is empty or its first entry is not an
            // IStreamContainer, and then IsUltraHD stays false.
            this.MainTitle = this.MediaTitles(false).FirstOrDefault() as IStreamContainer;
            
            this.IsUltraHD = false;
            if (this.MainTitle != null)
            {
                IVideoStream videoStream = this.MainTitle.VideoStreams.FirstOrDefault();

                if (videoStream != null)
                {
                    // The product of the width and height is compared with the threshold; for
                    // example, 1920x1080 gives 2,073,600, which is below it, so the result is
                    // false.
                    this.IsUltraHD = videoStream.VideoResolution.Horizontal * videoStream.VideoResolution.Vertical >= 8294400;
                }
            }
            // This replaces the Duration that AddChildren set from video streams with the first
            // child's duration.
            this.Duration = ((PttFileItem)(this.FirstChild)).Duration;
            if (this.Duration == 0)
            {
                // The fallback to the general metadata applies only when the first child's stream
                // type is "audio", ignoring case.
                string streamType = ((PttFileItem)(this.FirstChild)).StreamType;
                if (string.Compare(streamType, "audio", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    this.Duration = PttFileItem.GetDuration(metaData.GeneralMetadata);
                }
            }
            // With no first-child name, C:\clips\holiday.mp4 becomes "holiday".
            this.Name = string.IsNullOrEmpty(this.FirstChild.Name) ? Path.GetFileNameWithoutExtension(this.SourcePath) : this.FirstChild.Name;
            // Runs last, after the whole title and stream tree exists.
            this.PostConstruct();
        }

        /// <summary>
        /// A null container does nothing. Titles without a PttEncoder or without a profile keep
        /// their current profile. The foreach casts each title to PttItem, so any other type throws
        /// InvalidCastException.
        /// </summary>
        public virtual void SetEncoderProfile(IEncoderContainer encoderContainer)
        {
            if (encoderContainer != null)
            {
                foreach (PttItem item in this.MediaTitles(true))
                {
                    PttEncoder encoder = encoderContainer[item] as PttEncoder;
                    if ((encoder != null) && (encoder.Profile != null))
                    {
                        item.SetProfile(encoder.Profile);
                    }
                }
            }
        }

        public bool IsUltraHD
        {
            get;
            private set;
        }

        /// <summary>
        /// CompressedSize raises its change notification through its setter. TargetDuration has a
        /// plain setter, so the change is reported explicitly at the end.
        /// </summary>
        public void UpdateEstimatedSize()
        {
            try
            {
                this.CompressedSize = OptionsHelper.GetEstimatedSize(base.PttConfigurator.GetItemOptions());
            }
            catch (Exception)
            {
                // A failed estimate becomes 0 instead of propagating.
                this.CompressedSize = 0;
            }
            PttItem item = this.FirstChild as PttItem;
            long duration = item.Duration;
            // The same audio-only duration fallback as in the constructor, this time using the
            // stored metadata.
            if (duration == 0L)
            {
                string streamType = ((PttFileItem)(this.FirstChild)).StreamType;
                if (String.Compare(streamType, "audio", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    duration = PttFileItem.GetDuration(RetrievedMetaData.GeneralMetadata);
                }
            }
            // The trim is applied to the chosen duration; a null first child gives TimeSpan.Zero.
            this.TargetDuration = (item == null) ? TimeSpan.Zero : item.Trim.GetTrimmedDuration(duration);
            base.ReportPropertyChanged("TargetDuration");
        }

        public string SourcePath
        {
            get;
            private set;
        }

        public long CompressedSize
        {
            get
            {
                return this._compressedSize;
            }
            // The protected setter lets subclasses update the size with notification;
            // UpdateEstimatedSize is the caller in this class.
            protected set
            {
                base.UpdateNotifyableProperty<long>(ref this._compressedSize, value, "CompressedSize");
            }
        }

        public TimeSpan TargetDuration
        {
            get;
            private set;
        }

        public Uri Uri
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates one stream container per child of the given configurator and chains them through
        /// previous. Each container is filled by AddChildren and then enabled with EnableAll(true).
        /// </summary>
        private void AddTitles(PttFileItem item, INMTranscoderItemConfigurator configurator)
        {
            if (item != null)
            {
                PttFileItem previous = null;
                int childItemCount = configurator.GetChildItemCount();
                for (int index = 0; index < childItemCount; ++index)
                {
                    string childItemId = configurator.GetChildItemId(index);
                    INMTranscoderItemConfigurator childItemConfigurator = configurator.GetChildItemConfigurator(childItemId);
                    // Stream metadata is picked by the same index as the configurator child.
                    IPropertyContainer streamMetaData = RetrievedMetaData.GetStreamMetadata(index);
                    PttFileStreamContainer container = new PttFileStreamContainer(streamMetaData, childItemConfigurator, item, previous, RootTitleName + index.ToString());
                    if (container != null)
                    {
                        this.AddChildren(container, container.PttConfigurator);
                  
                        container.EnableAll(true);
                        previous = container;
                    }
                }
            }
        }

        /// <summary>
        /// Creates stream items for one container. Types are compared exactly against "VIDEO",
        /// "AUDIO" and "SUBPICTURE", and any other type gets no item. previous advances only on
        /// recognised streams, so an item's previous skips unrecognised ones. Because AddChildren
        /// runs once per title, the last title processed decides SourceType and SingleAudioTrack.
        /// </summary>
        private void AddChildren(PttFileItem item, INMTranscoderItemConfigurator configurator)
        {
            int audioCount = 0;
            int videoCount = 0;
            PttFileItem previous = null;
            IPropertyContainer streamMetaData = null;
            IPropertyKey streamType = PropertyKeyFactory.Create(PredefinedPropertyKey.StreamType);
            // The child count is the smaller of the two counts; for example, 3 metadata streams
            // and 5 configurator children give 3.
            int childCount = (RetrievedMetaData.StreamCount < configurator.GetChildItemCount()) ? RetrievedMetaData.StreamCount : configurator.GetChildItemCount();
            int streamIndex = 0;
            int audioIndex = 0;
            int subtitleIndex = 0;

            for (int index = 0; index < childCount; index++)
            {
                INMTranscoderItemConfigurator childConfigurator = configurator.GetChildItemConfigurator(configurator.GetChildItemId(index));
                PttFileItem stream = null;
                streamMetaData = RetrievedMetaData.GetStreamMetadata(index);

                if (streamMetaData == null)
                {
                    // Returning here skips ReindexStreams and leaves SourceType and
                    // SingleAudioTrack at their previous values.
                    return;
                }
                string type = streamMetaData.GetString(streamType);
                MetadataHelper.GetMetaInfoStringValue(childConfigurator, "NMT.MetaData.Item.Type");
                // streamIndex increases on every pass, so ids match the loop index ("Stream0",
                // "Stream1", and so on) even for unrecognised types.
                string uniqueId = "Stream" + streamIndex++;
                switch (type)
                {
                    case "VIDEO":
                        stream = new PttFileVideoStream(streamMetaData, childConfigurator, item, previous, uniqueId, this.IsInterlaced, index);
                        videoCount++;
                        // Video names use a 1-based count, so the second video stream is formatted
                        // with 2.
                        stream.Name = string.Format(StringLoader.Load("idsVideoTitle"), videoCount);
                        // With several video streams, the last one's duration is kept here, until
                        // the constructor replaces it from the first child.
                        this.Duration = stream.Duration;
                        break;

                    case "AUDIO":
                        stream = new PttFileAudioStream(streamMetaData, childConfigurator, item, previous, uniqueId, audioIndex++);
                        audioCount++;
                        break;

                    case "SUBPICTURE":
                        stream = new PttFileSubtitleStream(streamMetaData, childConfigurator, item, previous, uniqueId, subtitleIndex++);
                        break;
                }
                if (stream != null)
                {
                    stream.PostConstruct();
                    stream.EnableAll(true);
                    previous = stream;
                }
            }

            // Reindexing runs once, after all of the container's streams exist.
            item.ImmediateChildren().ReindexStreams();
            // A title without video is MusicOnly, even if it has no audio either.
            this.SourceType = (videoCount == 0) ? MediaSourceType.MusicOnly : MediaSourceType.Movie;
            // True only for exactly one audio stream; zero or two gives false.
            this.SingleAudioTrack = audioCount == 1;
        }

        public MediaSourceType SourceType
        {
            get;
            private set;
        }

        public bool SingleAudioTrack
        {
            get;
            private set;
        }

        public INMTranscoder Transcoder
        {
            get;
            private set;
        }

        public System.Drawing.Bitmap Thumbnail
        {
            get;
            protected set;
        }

        public IObjectMetadata RetrievedMetaData
        {
            get;
            protected set;
        }


        public void Dispose()
        {
            this.Dispose(true);
        }


        protected void Dispose(bool releaseManagedResources)
        {
            if (releaseManagedResources)
            {
                var transcoder = this.Transcoder;
            }
        }

        /// <summary>
        /// Setting true also marks every configurator's options as audio-only, and setting false
        /// afterwards clears that mark, ignoring per-item failures. Either value then sets Enabled
        /// on every item other than audio and subtitle
        /// streams, so false re-enables them.
        /// </summary>
        public bool IsAudioOnly
        {
            get
            {
                return _isAudioOnly;
            }

            set
            {
                // Keeping the previous value lets a true-to-false change clear the audio-only
                // mark, while a false-to-false set skips the configurator loop.
                bool wasAudioOnly = this._isAudioOnly;
                this._isAudioOnly = value;
                if (this._isAudioOnly || wasAudioOnly)
                {
                    foreach (INMTranscoderItemConfigurator configurator in TranscodeHelper.Descendants(base.PttConfigurator))
                    {
                        try
                        {
                            // Each configurator's failure is swallowed on its own, so the loop
                            // still reaches the remaining configurators.
                            OptionsHelper.SetAudioOnly(configurator.GetItemOptions(), this._isAudioOnly);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                // Only descendants of the first child are changed; items outside that subtree keep
                // their Enabled value.
                IItem[] itemArray = this.FirstChild.Descendants().Where<IItem>(i => 
                    ((!(i is IAudioStream) && !(i is ISubtitleStream)))).ToArray<IItem>();
                foreach (IItem item in itemArray)
                {
                    item.Enabled = !this._isAudioOnly;
                }
            }
        }

        /// <summary>
        /// Set once by the constructor from the first media title.
        /// </summary>
        public IStreamContainer MainTitle
        {
            get;
            private set;
        }

    }
}
